using UnityEngine;

/// <summary>
/// An upgrade part's icon: the picture of its category in the look of its grade.
/// </summary>
public class UpgradePart : MonoBehaviour
{
    public UpgradeData2.UpgradeCategory category;
    public UpgradeData2.UpgradeGrade grade;

    [SerializeField] private UISprite icon;

    public void Repaint()
    {
        icon.spriteName = string.Format("GUI_upgrade_{0}_{1}", category, grade).ToLower();
    }
}
