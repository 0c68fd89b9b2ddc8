using System;

/// <summary>
/// Warns once that the car is of another class than the open tracks; OnResult gets the answer.
/// </summary>
public class WarningAnotherCarClass : IScreen
{
    public static bool isPopUpShowed;

    public UIButton okButton;
    public UIButton cancelButton;

    public Action<bool> OnResult;

    void Awake()
    {
        okButton.onClick.Add(new EventDelegate(() => Close(true)));
        cancelButton.onClick.Add(new EventDelegate(() => Close(false)));
    }

    public override void OnPush()
    {
        base.OnPush();
        isPopUpShowed = true;
    }

    void Close(bool result)
    {
        ScreenController.instance.PopScreen(1);
        OnResult.SafetyInvoke(result);
    }
}
