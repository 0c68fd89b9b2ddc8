using System;
using System.Collections.Generic;
using NetworkModel.Support;
using UnityEngine;
using Xunit;

// The support request over the support channel, and the solutions support sends back for it.
public class SupportTests : IDisposable
{
    public void Dispose()
    {
        InGame.Stop();
    }

    static string SendRequest()
    {
        ScreenController.instance.PushScreen("SupportRequest");
        InGame.Click("SupportRequest/request");
        Assert.True(Engine.RunUntil(() => Settings.Instance.profile.ServiceData.RequestId != null, 5f));
        return Settings.Instance.profile.ServiceData.RequestId;
    }

    static Solution Money(int premium, int common, bool forced)
    {
        return new Solution { Forced = forced, Actions = new List<SolutionAction> { new SolutionAction { PremiumDelta = premium, CommonDelta = common } } };
    }

    // The support button sends the request and shows its code; the solution support then holds for it is
    // offered on the next start of the game, in the garage, and applied when the person agrees.
    [Fact]
    public void RequestIsSentAndItsSolutionIsAppliedOnTheNextStart()
    {
        InGame.StartInGarage();
        string requestId = SendRequest();
        Assert.Equal(requestId, InGame.Text("SupportRequest/supportCodeRoot/supportCode"));
        Money before = Settings.Instance.UpdateAndGetFund();
        Assert.True(TestServer.Server.SetSolution(requestId, Money(100, 2000, false)));

        Engine.Wait(2f); // the profile with the request goes to the cloud save
        InGame.StartInGarage(true);
        Assert.True(Engine.RunUntil(() => ScreenController.instance.IsTop<ConfirmSolutionScreen>(), 5f));
        InGame.Click("ConfirmSolutionScreen/yesButton");

        Assert.Equal(new Money(before.common + 2000, before.premium + 100), Settings.Instance.UpdateAndGetFund());
        Assert.Null(Settings.Instance.profile.ServiceData.RequestId);
    }

    // A forced solution that comes while the garage is up is applied at once; a profile richer than the
    // limits is reported with a status check and marked as checked.
    [Fact]
    public void ForcedSolutionIsAppliedAtOnceAndARichProfileIsReported()
    {
        InGame.StartInGarage();
        string requestId = SendRequest();
        Money before = Settings.Instance.UpdateAndGetFund();
        TestServer.Server.SetSolution(requestId, Money(0, 2000001, true));
        SupportRequest.CheckForSolution();
        Assert.True(Engine.RunUntil(() => Settings.Instance.profile.ServiceData.RequestId == null, 5f));
        Assert.Equal(before.common + 2000001, Settings.Instance.UpdateAndGetFund().common);
        Assert.False(ScreenController.instance.IsTop<ConfirmSolutionScreen>());

        Assert.False(Settings.Instance.profile.ServiceData.ProfileCheck);
        SupportRequest.ValidateProfile();
        Assert.True(Engine.RunUntil(() => Settings.Instance.profile.ServiceData.ProfileCheck, 5f));
    }
}
