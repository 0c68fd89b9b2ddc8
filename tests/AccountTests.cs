/*
 * Exercises the game's account flows two ways: scripted PlayerRun command strings (wait, scene,
 * click, toggle, type, show) whose printed labels are searched, and in-process helpers that build
 * the game with Engine, step frames and read the UI directly. Each test first registers whatever
 * accounts it needs on the test server, then drives the screens and checks both the labels and the
 * server's records (ByLogin, SentMail, Reserved, ByToken). xUnit calls Dispose after every test,
 * so the login worker is logged out each time.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Accounts through the options' account tab: a guest saves its progress under a confirmed e-mail,
// another account logs in, a password is restored; the account screen's checks.
public class AccountTests : IDisposable
{
    // A game run in this process stops pinging the login service, whose connection other tests share.
    public void Dispose()
    {
        JcLoginServiceWorker.LogOut();
    }

    /// <summary>
    /// Waits, loads the Garage, opens the options and switches to the account tab; tests that need
    /// the labels append "show" to the end of it.
    /// </summary>
    static readonly string[] AccountTab = { "wait 6", "scene Garage", "wait 2", "click UIRoot/CarInfoDesk/optionsButton", "toggle UIRoot/OptionsScreen/AccountToogle" };

    // An account made on the server as another device would.
    static void Register(string login, string password)
    {
        // The server is started before the manager connects, so the registration has something to
        // answer it.
        TestServer.Start();
        JcLoginServiceManager.Init();
        JcLoginServiceManager.Registration(login, password, "Racer");
        JcLoginServiceManager.Disconnect();
    }

    [Fact]
    public void SecondAccountLogsInThroughTheChangeAccountScreenAndStaysAfterARestart()
    {
        Register("second@mail.example", "password2");
        using (var player = new PlayerRun())
        {
            player.Do(AccountTab);
            // The change-account button first raises a dialog that must be confirmed before the
            // change-account screen's fields exist to be typed into.
            player.Do("click UIRoot/OptionsScreen/AccountGroupContainer/AccountChangeButton", "click UIRoot/DialogBox/_doneButton",
                "type UIRoot/GSChangeAccountScreen/EmailInputField second@mail.example", "type UIRoot/GSChangeAccountScreen/PasswordInputField password2",
                "click UIRoot/GSChangeAccountScreen/ButtonDone", "wait 8");

            // After the restart the account tab is opened again; the label can only show the
            // second address if the login was kept across the restart.
            player.Restart();
            string shown = player.Do(AccountTab.Concat(new[] { "show" }).ToArray());

            Assert.Contains("AccountNameLabel = \"second@mail.example\"", shown);
        }
    }

    // Each mistake is said on the screen, and no account, reservation or mail reaches the server.
    [Fact]
    public void CheckedMistakesAreSaidAndNothingIsSent()
    {
        Register("named@mail.example", "password3");
        Register("taken@mail.example", "password4");
        var server = TestServer.Server;
        using (var player = new PlayerRun("", "named@mail.example", "password3"))
        {
            player.Do(AccountTab);
            player.Do("click UIRoot/OptionsScreen/AccountGroupContainer/AccountCreateButton", "click UIRoot/DialogBox/_doneButton");
            // The counts are taken once the create screen is open, so the final asserts catch
            // anything the four failed attempts sent.
            int accounts = server.Accounts.ByLogin.Count, mails = server.Accounts.SentMail.Count;
            const string screen = "UIRoot/GSChangeAccountScreen/";

            // With nothing typed, the empty address is the first mistake reported.
            Assert.Contains("WarningLabel = \"NOT CORRECT EMAIL\"", player.Do("click " + screen + "ButtonDone", "show"));
            // An address with no domain part is still rejected as malformed.
            Assert.Contains("WarningLabel = \"NOT CORRECT EMAIL\"", player.Do("type " + screen + "EmailInputField named@mail", "click " + screen + "ButtonDone", "show"));
            Assert.Contains("WarningLabel = \"PASSWORD IS DIFFERENT\"", player.Do("type " + screen + "EmailInputField new@mail.example",
                "type " + screen + "PasswordInputField secret12", "type " + screen + "PasswordConfirmInputField secret13", "click " + screen + "ButtonDone", "show"));
            // The confirmation now matches the password, so only the taken address is left to
            // fail; that answer comes from the server, hence the wait.
            Assert.Contains("WarningLabel = \"CURRENT EMAIL ALLREADY IN USE\"", player.Do("type " + screen + "EmailInputField taken@mail.example",
                "type " + screen + "PasswordConfirmInputField secret12", "click " + screen + "ButtonDone", "wait 2", "show"));

            Assert.Equal(accounts, server.Accounts.ByLogin.Count);
            Assert.Equal(mails, server.Accounts.SentMail.Count);
            // No reservation may remain for either address, including the one that failed only on
            // its password.
            lock (server.Accounts) Assert.DoesNotContain(server.Accounts.Reserved.Keys, name => name == "new@mail.example" || name == "taken@mail.example");
        }
    }

    // In this process: the connect scene with the championship service (where the account's e-mail is
    // sent for confirmation) pointed at the server stand-in, up to the career's first race.
    internal static ServerStandIn.GameServer StartGame(string data)
    {
        // Engine.Reset clears the previous game; the data path decides where saved prefs and
        // progress are read from, so reusing it acts as a restart.
        Engine.Reset();
        Engine.PersistentDataPath = data;
        var server = TestServer.Start();
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        // A new process: no credentials read yet, the championship not yet shut down.
        typeof(JcConnectionHelper).GetField("_jcLogin", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(Championship).GetField("_exit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Championship.Instance.productionAddr = server.Settings.championshipUrl;
        SceneManager.LoadScene("ConnectToServer");
        // The career's first race is reached once the Tutorial scene is active, loading has
        // finished and the screen controller exists.
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial" && !LoadingScreen.loadingInProgress && ScreenController.instance));
        return server;
    }

    // Frames until the condition holds, for up to 20 s of real time (the login pings on its own thread).
    internal static bool RunUntil(Func<bool> condition)
    {
        // Real time is used rather than frames, and a 10 ms sleep between steps gives the login
        // thread time to answer.
        for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20; System.Threading.Thread.Sleep(10))
        {
            Engine.Step();
            if (condition()) return true;
        }
        return false;
    }

    static GameObject Find(string path)
    {
        var names = path.Split('/');
        // The path is matched from the first root transform with that name, then descended one
        // child name at a time; a missing child leaves t null, and the next step throws.
        var t = UnityEngine.Object.FindObjectsOfType<Transform>().First(r => r.parent == null && r.name == names[0]);
        foreach (var name in names.Skip(1))
            t = t.Find(name);
        return t.gameObject;
    }

    static void Click(string path)
    {
        // One frame is stepped after the click so that anything the handler starts takes effect
        // before the next check.
        Find(path).SendMessage("OnClick");
        Engine.Step();
    }

    static void Type(string path, string text)
    {
        // Setting the value directly stands for the person typing into the field.
        Find(path).GetComponent<UIInput>().value = text;
    }

    static string Text(string path)
    {
        return Find(path).GetComponent<UILabel>().text;
    }

    static void OpenAccountTab()
    {
        SceneManager.LoadScene("Garage");
        Assert.True(RunUntil(() => ScreenController.instance && ScreenController.instance.IsTop<GarageMenu>()));
        Click("UIRoot/CarInfoDesk/optionsButton");
        Find("UIRoot/OptionsScreen/AccountToogle").SendMessage("OnClick");
        Engine.Step();
    }

    [Fact]
    public void GuestSavesItsProgressUnderAnEmailConfirmedByMail()
    {
        // A new temporary directory means no saved credentials, so the game starts as a guest.
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "account-test-" + Guid.NewGuid().ToString("N"));
        var server = StartGame(data);
        Assert.True(JcConnectionHelper.JcLogin.IsTempLogin());
        OpenAccountTab();
        Click("UIRoot/OptionsScreen/AccountGroupContainer/AccountTiedButtonCentre");
        Type("UIRoot/GSChangeAccountScreen/EmailInputField", "tied@mail.example");
        Type("UIRoot/GSChangeAccountScreen/PasswordInputField", "secret12");
        Type("UIRoot/GSChangeAccountScreen/PasswordConfirmInputField", "secret12");
        Click("UIRoot/GSChangeAccountScreen/ButtonDone");
        Assert.True(RunUntil(() => ScreenController.instance.IsTop<GSConfirmMailScreen>()));
        Assert.Equal("tied@mail.example", Text("UIRoot/GSConfirmMailScreen/email"));

        // The person opens the link the server mailed; the next ping tells the game.
        string mail;
        // The newest confirmation mail for the address is used; its link begins at the first
        // "http".
        lock (server.Accounts) mail = server.Accounts.SentMail.Last(m => m.StartsWith("tied@mail.example: confirm at "));
        // Fetching the link confirms the address on the server, as the person opening it would.
        new WebClient().DownloadString(mail.Substring(mail.IndexOf("http")));
        Assert.True(RunUntil(() => ScreenController.instance.IsTop<GSRegistrationCompleteScreen>()));
        Assert.Equal("tied@mail.example", Text("UIRoot/GSRegistrationCompleteScreen/_mailLabel"));
        // Saving here lets the second start, which reads the same data directory, find the new
        // login.
        PlayerPrefs.Save();

        StartGame(data);
        Assert.Equal("tied@mail.example", JcConnectionHelper.JcLogin.Login);
        // The server's session for the address carries the same UUID the guest had, so the guest's
        // progress now belongs to the account.
        lock (server.Accounts) Assert.Contains(server.Accounts.ByToken.Values, s => s.Login == "tied@mail.example" && s.Account.Uuid == JcConnectionHelper.JcUUID);
    }

    // Asked from the log-in screen: a malformed address is said and not sent, an unknown one is told
    // by the server, a known one gets the restore mail.
    [Fact]
    public void PasswordRestoreIsAskedAndTheServerAnswers()
    {
        Register("forgot@mail.example", "password5");
        // A fresh directory starts a guest, whose change-account screen offers the password
        // restore.
        var server = StartGame(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "account-test-" + Guid.NewGuid().ToString("N")));
        OpenAccountTab();
        Click("UIRoot/OptionsScreen/AccountGroupContainer/AccountChangeButton");
        Click("UIRoot/DialogBox/_doneButton");
        Click("UIRoot/GSChangeAccountScreen/ButtonPasswordRestore");
        const string screen = "UIRoot/GSRestorePasswordScreen/_restoreContainer/";

        // The malformed address is rejected on the screen itself, so its warning appears without
        // waiting.
        Type(screen + "_emailInput", "forgot@mail");
        Click(screen + "_buttonRestore");
        Assert.Equal("NOT CORRECT EMAIL", Text(screen + "_warningLabel"));

        Type(screen + "_emailInput", "nobody@mail.example");
        Click(screen + "_buttonRestore");
        // An unknown address is only reported once the server answers, which takes some frames.
        Assert.True(RunUntil(() => Text(screen + "_warningLabel") == "NO ACCOUNT WITH THIS EMAIL"));

        Type(screen + "_emailInput", "forgot@mail.example");
        Click(screen + "_buttonRestore");
        Assert.True(RunUntil(() => Find("UIRoot/GSRestorePasswordScreen/_successContainer").activeInHierarchy));
        Assert.Equal("A new password was sent to forgot@mail.example", Text("UIRoot/GSRestorePasswordScreen/_successContainer/_successLabel"));
        lock (server.Accounts) Assert.Single(server.Accounts.SentMail, m => m.StartsWith("forgot@mail.example: password restore"));
        Assert.DoesNotContain(server.Accounts.SentMail, m => m.StartsWith("nobody@") || m.StartsWith("forgot@mail:"));
    }
}
