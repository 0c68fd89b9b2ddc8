using UnityEngine;

/// <summary>
/// A car model's look: its car's paint settings and the paint a preset of them puts on the body.
/// </summary>
public class CarVisual : MonoBehaviour {
    public CarVisualSettings settings;
    public CarPaint carPaint;

    /// <summary>
    /// An unknown preset leaves the paint as it is.
    /// </summary>
    public void ApplyPreset(int presetId) {
        var preset = settings.GetPresetById(presetId);
        if (preset != null) {
            carPaint.Paint(settings.GetCarPaintById(preset.PaintId), settings.GetDecalSetById(preset.DecalSetId));
        }
    }
}
