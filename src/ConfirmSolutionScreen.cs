using NetworkModel.Support;

/// <summary>
/// Asks whether to apply the fix that support sent; either answer closes the popup.
/// </summary>
public class ConfirmSolutionScreen : IScreen
{
    public static Solution solution;

    public UIButton yesButton;
    public UIButton noButton;

    void Awake()
    {
        yesButton.onClick.Add(new EventDelegate(() => Close(true)));
        noButton.onClick.Add(new EventDelegate(() => Close(false)));
    }

    void Close(bool apply)
    {
        ScreenController.instance.PopScreen(1);
        var s = solution;
        solution = null;
        if (apply && s != null)
            SupportRequest.ApplySolution(s);
    }
}
