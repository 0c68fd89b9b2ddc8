using UnityEngine;

/// <summary>
/// Remote focus of a screen: the selected control gets NGUI's selection.
/// </summary>
public class TvOSInputController : MonoBehaviour
{
    public bool enableInput;

    private TvOSNavigation selected;

    public void ResetController()
    {
        selected = null;
    }

    /// <summary>
    /// Without force, nothing is selected while input is off.
    /// </summary>
    public void Select(TvOSNavigation navigation, bool force)
    {
        if (!enableInput && !force)
            return;
        selected = navigation;
        UICamera.selectedObject = navigation != null ? navigation.gameObject : null;
    }
}
