/*
 * Opens the game's dialogs in-process over a plain screen named "Below", reads their labels by
 * child path and clicks their buttons with OnClick messages. One frame is stepped after every
 * action so the screens settle before the asserts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's dialogs as its screens show them: a yes/no question and a message box.
public class DialogTests
{
    /// <summary>
    /// The pushed screen only appears after a frame, hence the Step before returning; dialogs then
    /// open on top of it.
    /// </summary>
    static ScreenController Screens()
    {
        Engine.Reset();
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        var ui = new GameObject("UIRoot").AddComponent<ScreenController>();
        ui.PushScreen("Below");
        Engine.Step();
        return ui;
    }

    static string Label(ScreenController ui, string path)
    {
        return ui.transform.Find(path).GetComponent<UILabel>().text;
    }

    static void Click(ScreenController ui, string path)
    {
        ui.transform.Find(path).gameObject.SendMessage("OnClick");
        Engine.Step();
    }

    // Each click answers once (done true, cancel false) after the dialog is gone; a button without
    // its own text shows the default one.
    [Fact]
    public void DialogBoxAnswersOnceAfterClosing()
    {
        var ui = Screens();
        var answers = new List<bool>();
        // A null done text falls back to "OK". The assert inside the callback is what checks that
        // the answer comes after the dialog has left the top.
        DialogBox.Show("LOG IN", "Log in to another account?", null, "NO", answer => { Assert.False(ui.IsTop<DialogBox>()); answers.Add(answer); });
        Engine.Step();
        Assert.Equal("Log in to another account?", Label(ui, "DialogBox/_mainLabel"));
        Assert.Equal("OK", Label(ui, "DialogBox/_doneButtonLabel"));
        Assert.Equal("NO", Label(ui, "DialogBox/_cancelButtonLabel"));

        Click(ui, "DialogBox/_doneButton");
        // This opens right after the first dialog closed. With no cancel text it shows "CANCEL",
        // and answers.Add receives false from that button.
        DialogBox.Show(new DialogBoxText { Header = "NEW ACCOUNT", MainText = "Start again?" }, answers.Add);
        Engine.Step();
        Assert.Equal("CANCEL", Label(ui, "DialogBox/_cancelButtonLabel"));
        Click(ui, "DialogBox/_cancelButton");

        Assert.Equal(new[] { true, false }, answers);
    }

    [Fact]
    public void MessageBoxRunsItsCallbackOnTheScreenBelow()
    {
        var ui = Screens();
        string top = null;
        // The callback records which screen is current when it runs, so "Below" shows the message
        // box was already gone.
        MsgBox.ShowMsgBox("Internet connection needed", () => top = ui.currentScreen);
        Engine.Step();
        Assert.Equal("Internet connection needed", Label(ui, "MsgBox/label"));

        Click(ui, "MsgBox/button");

        Assert.Equal("Below", top);
    }
}
