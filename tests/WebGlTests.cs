using System;
using System.IO;
using com.selsario.services;
using Soomla.Store;
using UnityEngine;
using Xunit;

// What the WebGL build runs instead of the market and the TCP services: the web store (a payment page
// per purchase, paid items fetched by a polling loop) and the HTTP login, save and mail clients, against
// the server stand-in.
public class WebGlTests : IDisposable
{
    public void Dispose()
    {
        new SoomlaStore(); // the default market back-end again
        JcLoginServiceManagerHTTP.Disconnect();
        LoginAddress.Forget();
        SaveAddress.Forget();
        MailAddress.Forget();
        InGame.Stop();
    }

    // The TCP and HTTP clients of a service share its address (and the login clients their connection);
    // each kind starts from none.
    class LoginAddress : JcLoginServiceManagerAbstract { public static void Forget() { serverAddress = null; } }
    class SaveAddress : JcSaveServiceManagerAbstract { public static void Forget() { serverAddress = null; } }
    class MailAddress : JcMailServiceManageAbstract { public static void Forget() { serverAddress = null; } }

    // The bank's prices come from the store service; buying opens its payment page once the person
    // confirms; the item the test then marks paid is fetched by the loop, checked and adds its money once.
    [Fact]
    public void WebStoreOpensThePaymentPageAndGrabsTheItemMarkedPaid()
    {
        InGame.StartInGarage(prepare: () => Engine.Platform = RuntimePlatform.WebGLPlayer);
        SoomlaStore.RefreshMarketItemsDetails();
        double premium = Settings.Instance.UpdateAndGetFund().premium;
        InGame.Click("CarInfoDesk/bankButton");
        Assert.True(Engine.RunUntil(() => ShopDescription.GetPriceByItem(ShopDescription.Get(FirstPack())) == "$0.99", 5f));

        TextWriter console = Console.Out;
        var opened = new StringWriter();
        Console.SetOut(opened);
        try
        {
            InGame.Click("BankScreen/gold_pack_1");
            Assert.True(Engine.RunUntil(() => ScreenController.instance.IsTop<ConfirmPayScreen>(), 5f));
            InGame.Click("ConfirmPayScreen/yesButton");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("OpenURL " + TestServer.Server.Settings.storeUrl.Replace("/store", "/pay?id="), opened.ToString());
        Engine.Wait(1f);
        Assert.Equal(premium, Settings.Instance.UpdateAndGetFund().premium);

        TestServer.Server.MarkPaid(JcConnectionHelper.JcUUID, "gold_pack_1");
        WebGlStoreLoader.Instance.SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay.ImmediateDelay);
        Assert.True(Engine.RunUntil(() => Settings.Instance.UpdateAndGetFund().premium > premium, 5f));
        Engine.Wait(3f);
        Assert.Equal(premium + 100, Settings.Instance.UpdateAndGetFund().premium);
    }

    static MoneyPack FirstPack()
    {
        return UnityEngine.Object.FindObjectOfType<ShopDescription>().MoneyPacks[0];
    }

    // The HTTP clients: a registration logs in, a save pushed comes back, mail the server holds is read.
    [Fact]
    public void HttpManagersLogInPushASaveAndReadMail()
    {
        Engine.Reset();
        Engine.Paced = true;
        var server = TestServer.Start();
        JcLoginServiceManagerHTTP.Disconnect();
        LoginAddress.Forget();
        SaveAddress.Forget();
        MailAddress.Forget();
        JcLoginServiceManagerHTTP.Init();
        JcSaveServiceManagerHTTP.Init();
        JcMailServiceManagerHTTP.Init();

        LoginServiceResponse login = null;
        InGame.Run(JcLoginServiceManagerHTTP.Registration("web@player.example", "secret", "WebRacer", r => login = r));
        Assert.Equal(LoginServiceResult.Success, login.LoginResult);

        var save = new byte[] { 1, 2, 3 };
        SaveServiceResult pushed = SaveServiceResult.Fail;
        PullSaveResponse pulled = null;
        InGame.Run(JcSaveServiceManagerHTTP.PushSaveData(save, login.AccessToken, r => pushed = r));
        InGame.Run(JcSaveServiceManagerHTTP.PullSaveData(login.AccessToken, r => pulled = r));
        Assert.Equal(SaveServiceResult.Success, pushed);
        Assert.Equal(save, pulled.SaveData);

        server.PostMail("web@player.example", "Hello", "Welcome to the web");
        GetUnreadCountResponse unread = null;
        GetIdsResponse ids = null;
        GetMessageFullResponse message = null;
        InGame.Run(JcMailServiceManagerHTTP.GetUnreadedCount(login.AccessToken, r => unread = r));
        InGame.Run(JcMailServiceManagerHTTP.GetIds(login.AccessToken, 0, 10, r => ids = r));
        InGame.Run(JcMailServiceManagerHTTP.GetMessageFull(login.AccessToken, ids.Ids[0], r => message = r));
        Assert.Equal(1, unread.Count);
        Assert.Equal("Welcome to the web", message.Message.Body);
    }
}
