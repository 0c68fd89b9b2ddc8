using UnityEngine;

/// <summary>
/// Input of a whole screen, or of single widgets; a missing widget is skipped.
/// </summary>
public static class ScreenInputSupport
{
    public static void SetInput(this IScreen screen, bool accept)
    {
        screen.input.inputAccept = accept;
    }

    public static void SetInput(this Component widget, bool accept)
    {
        if (widget)
            ScreenController.ScreenInput.SetInput(widget.gameObject, accept);
    }
}
