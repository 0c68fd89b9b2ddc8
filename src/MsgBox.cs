/*
 * Shows a single-button message popup. ShowMsgBox fills the shared MsgBox screen's label and
 * stored callback and pushes it; the button click pops the box and then runs that callback.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MsgBox : IScreen
{
    public const string networkNotReachableText = "Internet connection needed";
    public UILabel label;
    public UIButton button;
    [System.NonSerialized]
    public EventDelegate eventDelegate;

    /// <summary>
    /// Clears before adding so re-enabling the box doesn't register OnClick twice.
    /// </summary>
    private void OnEnable()
    {
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(this, "OnClick"));
    }

    private void OnClick()
    {
        // The box is off the stack before the callback runs.
        ScreenController.instance.PopScreen(1);
        if (eventDelegate != null)
            eventDelegate.Execute();
    }

	public static void ShowMsgBox(string text, EventDelegate.Callback callback)
	{
		ShowMsgBox(text, new EventDelegate (callback));
	}
	
	/// <summary>
	/// One MsgBox instance is reused, so a new message overwrites the text and callback of a box
	/// already up. Returns null without showing anything when no screen controller exists.
	/// </summary>
	public static IScreen ShowMsgBox(string text, EventDelegate del = null)
	{
        if (ScreenController.instance == null)
        {
            Debug.LogError("MsgBox.ShowMsgBox : ScreenController is NULL");
            return null;
        }
        MsgBox msgBox = ScreenController.instance.GetScreen<MsgBox>();
        msgBox.label.text = text;
        msgBox.eventDelegate = del;
        return ScreenController.instance.PushScreen(msgBox.name, ignoreSameId : true);
    }

    public static IScreen ShowMsgBoxNetworkNotReachable(EventDelegate del = null)
    {
        return ShowMsgBox(networkNotReachableText, del);
    }
}
