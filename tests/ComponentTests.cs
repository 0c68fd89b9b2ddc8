using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide frame loop: tests that drive it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests
{
    // A first-commit component run by the frame loop: Start activates exactly the asked number of children.
    [Fact]
    public void RandomObjectActivationTurnsOnTheAskedNumberOfChildren()
    {
        Engine.Reset();
        GameObject root = new GameObject("Pins");
        root.SetActive(false);
        for (int i = 0; i < 5; i++)
            new GameObject("pin" + i).transform.SetParent(root.transform);
        root.AddComponent<RandomObjectActivation>().objectsToActivate = 2;
        root.SetActive(true);

        Engine.Step();

        Assert.Equal(2, Enumerable.Range(0, 5).Count(i => root.transform.GetChild(i).gameObject.activeSelf));
    }

    // The race HUD's controls in a scene with no race: nothing to show them by, and no error each frame.
    [Fact]
    public void HudControlsWithoutARaceLeaveTheirTargetsAsTheyAre()
    {
        Engine.Reset();
        var log = new StringWriter();
        Engine.Log = log;
        var gas = new GameObject("GAS");
        var show = new GameObject("HUD").AddComponent<HUDControlsShow>();
        show.controls = new List<HUDControlsShow.ControlInfo> { new HUDControlsShow.ControlInfo { target = gas.transform, controlType = { Race.Controls.GAS } } };
        Engine.Step(2);
        Engine.Log = Console.Error;

        Assert.True(gas.activeSelf);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    // A message pushed for the loading screen shows once: shown again later, the screen has none.
    [Fact]
    public void ALoadingMessageShowsOnce()
    {
        Engine.Reset();
        var ui = new GameObject("UIRoot").AddComponent<ScreenController>();
        Engine.Step();
        LoadingMessage.PushMessage("Unsupported device");
        ui.PushScreen("LoadingMessage");
        GameObject root = ui.transform.Find("LoadingMessage/messageRoot").gameObject;
        Assert.True(root.activeSelf);
        Assert.Equal("Unsupported device", ui.transform.Find("LoadingMessage/message").GetComponent<UILabel>().text);

        ui.PushScreen("IScreen");
        ui.PopScreen();
        Assert.True(ui.IsTop<LoadingMessage>());
        Assert.False(root.activeSelf);
    }
}
