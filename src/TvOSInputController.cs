using UnityEngine;

/// <summary>
/// Remote focus of a screen: the selected control gets NGUI's selection.
/// </summary>
public class TvOSInputController : MonoBehaviour
{
    public bool enableInput;

    /// <summary>
    /// The selection lives in NGUI's selected object; the controller keeps nothing to reset.
    /// </summary>
    public void ResetController()
    {
    }

    /// <summary>
    /// Without force, nothing is selected while input is off.
    /// </summary>
    public void Select(TvOSNavigation navigation, bool force)
    {
        if (!enableInput && !force)
            return;
        UICamera.selectedObject = navigation != null ? navigation.gameObject : null;
    }
}
