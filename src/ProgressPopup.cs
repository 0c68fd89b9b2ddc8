/// <summary>
/// A popup that waits on a running job; Show puts it over the current screen, Hide takes it away.
/// </summary>
public class ProgressPopup : IScreen
{
    public enum Type
    {
        RatingUpdating,
    }

    public UILabel label;

    public static void Show(Type type)
    {
        var popup = ScreenController.instance.PushPopup<ProgressPopup>();
        popup.label.text = type.ToString();
    }

    public static void Hide()
    {
        if (!ScreenController.instance)
            return;
        var popup = ScreenController.instance.GetScreen<ProgressPopup>(false);
        if (popup)
            ScreenController.instance.RemoveScreenFromStack(popup.name);
    }
}
