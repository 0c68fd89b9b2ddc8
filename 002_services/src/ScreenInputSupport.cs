/// <summary>
/// Input of single widgets; a missing widget is skipped.
/// </summary>
public static class ScreenInputSupport
{
    public static void SetInput(UIButton button, bool accept)
    {
        if (button)
            ScreenController.ScreenInput.SetInput(button.gameObject, accept);
    }
}
