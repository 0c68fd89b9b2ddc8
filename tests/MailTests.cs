using System;
using System.Collections.Generic;
using com.selsario.services;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The player's mailbox over the mail service: the top bar's mail button and unread badge, the mail
// screen, and the mail worker's remove and send.
public class MailTests : IDisposable
{
    public MailTests()
    {
        InGame.StartInGarage();
        TestServer.Server.PostMail(JcConnectionHelper.JcLogin.Login, "First", "first body");
        TestServer.Server.PostMail(JcConnectionHelper.JcLogin.Login, "Second", "second body");
    }

    public void Dispose()
    {
        InGame.Stop();
    }

    const string Badge = "CarInfoDesk/mailButton/MailWidget/_unreadedMailCounterContainer";

    static string UnreadCount()
    {
        return InGame.Find(Badge).activeSelf ? InGame.Text(Badge + "/_unreadedMailCounterLablel") : "";
    }

    static List<string> Ids()
    {
        GetIdsResponse ids = null;
        InGame.Run(JcMailServiceWorker.GetIds(JcLoginServiceWorker.GetAccessToken(), 0, 10, r => ids = r));
        return ids.Ids;
    }

    // The badge counts the unread mail; the mailbox opens on the newest and reading it marks it read;
    // removed mail is gone; mail sent to another user reaches them.
    [Fact]
    public void MailboxCountsReadsRemovesAndSends()
    {
        JcMailServiceHelper.Refresh();
        Assert.True(Engine.RunUntil(() => UnreadCount() == "2", 5f));

        InGame.Click("CarInfoDesk/mailButton");
        Assert.True(Engine.RunUntil(() => InGame.Text("MailScreen/_headerLabel") == "Second", 5f));
        Assert.Equal("second body", InGame.Text("MailScreen/_bodyLabel"));
        Assert.Equal("1/2", InGame.Text("MailScreen/_pageLabel"));
        Assert.True(Engine.RunUntil(() => UnreadCount() == "1", 5f));

        string token = JcLoginServiceWorker.GetAccessToken();
        List<string> ids = Ids();
        RemoveResponse removed = null;
        InGame.Run(JcMailServiceWorker.Remove(token, ids[0], r => removed = r));
        Assert.Equal(MailServiceResult.Success, removed.Result);
        Assert.Equal(new List<string> { ids[1] }, Ids());

        var friend = new Account { Login = "friend@player.example", Uuid = Guid.NewGuid().ToString(), NickName = "Friend" };
        lock (TestServer.Server.Accounts)
            TestServer.Server.Accounts.ByLogin[friend.Login] = friend;
        SendToResponse sent = null;
        InGame.Run(JcMailServiceWorker.SendTo(token, new List<string> { friend.Login }, "Hi", "Race me", r => sent = r));
        Assert.Equal(MailServiceResult.Success, sent.MessageToResultList[0].Result);
        Assert.Equal("Race me", friend.Mail[0].Body);
    }

    // A mail the server no longer holds when the person pages to it: the game goes to its disconnect flow,
    // back to the connect scene with the disconnect popup.
    [Fact]
    public void MailGoneWhilePagingLeadsToTheDisconnectFlow()
    {
        InGame.Click("CarInfoDesk/mailButton");
        Assert.True(Engine.RunUntil(() => InGame.Text("MailScreen/_headerLabel") == "Second", 5f));
        InGame.Run(JcMailServiceWorker.Remove(JcLoginServiceWorker.GetAccessToken(), Ids()[1], null));

        InGame.Click("MailScreen/_nextButton");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "ConnectToServer" && ScreenController.instance && ScreenController.instance.IsTop<GSDisconnectScreen>(), 5f));
    }
}
