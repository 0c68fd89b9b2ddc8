using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The start as users run it: the player program (mono player.exe) against the server stand-in.
public class StartTests
{
    // A new player: a guest account is registered on the server, logged in, and the career activates.
    [Fact]
    public void NewPlayerRegistersAGuestAndActivatesTheCareer()
    {
        var server = TestServer.Start();
        using (var player = new PlayerProcess(TestServer.Resources))
        {
            player.Send("wait 6");
            player.Send("screens");

            Assert.Contains("; career active", player.ReadUntil("career active"));
            Assert.Contains(server.Accounts.ByLogin.Keys, login => login.EndsWith(JcLogin.FakeLoginPostfix));
        }
    }

    // The server's message after a login (a returning player's start) shows over the garage the login
    // leads to, with its header and body.
    [Fact]
    public void TheServersLoginMessageShowsOnTheGarage()
    {
        InGame.StartInGarage();
        var settings = TestServer.Server.Settings;
        settings.inGamePopup = new com.selsario.services.InGamePopup { Header = "Server news", Body = "Double VP this weekend" };
        try
        {
            InGame.Start(restart: true);
            Assert.True(Engine.RunUntil(() => ScreenController.instance && ScreenController.instance.IsTop<GSMessageOnLogin>(), 15f));
            Assert.True(ScreenController.instance.ScreenInStack<GarageMenu>());
            Engine.Step(); // its Start sets the texts
            Assert.Equal("Server news", InGame.Text("GSMessageOnLogin/_headerLabel"));
            Assert.Equal("Double VP this weekend", InGame.Text("GSMessageOnLogin/_bodyLabel"));
        }
        finally
        {
            settings.inGamePopup = null;
            InGame.Stop();
        }
    }

    // A stored login that is not a guest's, with a wrong password: the account screen asks again.
    [Fact]
    public void WrongStoredPasswordShowsTheAccountScreen()
    {
        TestServer.Start();
        using (var player = new PlayerProcess(TestServer.Resources, "racer@mail.example", "wrong-password"))
        {
            player.Send("wait 4");
            player.Send("screens");

            Assert.Contains("UIRoot/GSChangeAccountScreen (top); no career", player.ReadUntil("GSChangeAccountScreen"));
        }
    }

    // No server: the connection-error popup; its retry reconnects once the server is up.
    [Fact]
    public void ConnectionErrorRetryReconnectsOnceTheServerIsUp()
    {
        string resources = TestServer.CopyWithFreePorts();
        using (var player = new PlayerProcess(resources))
        {
            player.Send("wait 4");
            Assert.Contains("UIRoot/GSConnectionErrorScreen (top)", player.ReadUntil("GSConnectionErrorScreen"));

            var server = new ServerStandIn.GameServer();
            server.Start(resources);
            try
            {
                player.Send("click UIRoot/GSConnectionErrorScreen/buttonRetry");
                player.Send("wait 6");
                player.Send("screens");
                Assert.Contains("; career active", player.ReadUntil("career active"));
            }
            finally
            {
                server.Stop();
            }
        }
    }

    // A banned account: the banned popup, and no career.
    [Fact]
    public void BannedAccountShowsTheBannedScreen()
    {
        var server = TestServer.Start();
        JcLoginServiceManager.Init();
        JcLoginServiceManager.Registration("banned@mail.example", "password1", "Banned");
        JcLoginServiceManager.Disconnect();
        server.Ban("banned@mail.example", "cheating", 3600);
        using (var player = new PlayerProcess(TestServer.Resources, "banned@mail.example", "password1"))
        {
            player.Send("wait 4");
            player.Send("screens");

            Assert.Contains("UIRoot/GSBannedScreen (top); no career", player.ReadUntil("GSBannedScreen"));
        }
    }

    // A client older than the server accepts: the version-expired message, and confirming it quits.
    [Fact]
    public void ExpiredClientVersionShowsTheMessageAndQuits()
    {
        string resources = TestServer.CopyWithFreePorts();
        var settings = ServerStandIn.ServerSettings.Load(resources);
        settings.minClientVersion = long.MaxValue;
        var server = new ServerStandIn.GameServer();
        server.Start(settings);
        try
        {
            using (var player = new PlayerProcess(resources))
            {
                player.Send("wait 4");
                player.Send("show");
                Assert.Contains("label  UIRoot/MsgBox/label = \"This version of the game is out of date", player.ReadUntil("MsgBox/label"));

                player.Send("click UIRoot/MsgBox/button");
                Assert.True(player.Exited());
            }
        }
        finally
        {
            server.Stop();
        }
    }

    // The player program with its own data folder (optionally holding a stored login), fed line by line.
    class PlayerProcess : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public PlayerProcess(string resources, string login = null, string password = null)
        {
            string data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
            if (login != null)
            {
                Engine.Reset();
                Engine.PersistentDataPath = data;
                JcConnectionHelper.ChangeLoginAndPassword(login, password);
                PlayerPrefs.Save();
            }
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" --data \"{1}\" --resources \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "player.exe"), data, resources))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine("ERR " + e.Data); };
            process.BeginErrorReadLine();
        }

        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
        }

        // Everything printed so far, once it holds the text (or after 30 s).
        public string ReadUntil(string text)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 30; System.Threading.Thread.Sleep(100))
                lock (output)
                    if (output.ToString().Contains(text)) break;
            lock (output) return output.ToString();
        }

        public bool Exited()
        {
            return process.WaitForExit(30000);
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(10000)) process.Kill();
        }
    }
}
