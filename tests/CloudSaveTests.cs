using System.IO;
using System.IO.Compression;
using System.Linq;
using Thrift.Transport;
using Xunit;

// The save on the server against this device's: one account played on three devices.
public class CloudSaveTests
{
    const string Login = "cloud@mail.example", Password = "password6";
    static readonly string[] Garage = { "wait 6", "scene Garage", "wait 3" };

    static NetworkModel.Profile LocalProfile(PlayerRun device)
    {
        return TMemoryBuffer.DeSerialize<NetworkModel.Profile>(File.ReadAllBytes(Path.Combine(device.Data, "profile")));
    }

    static NetworkModel.GoogleSave ServerSave(ServerStandIn.GameServer server)
    {
        byte[] zipped;
        lock (server.Accounts) zipped = server.Accounts.ByLogin[Login].Save;
        using (var unzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
        using (var data = new MemoryStream())
        {
            unzip.CopyTo(data);
            return TMemoryBuffer.DeSerialize<NetworkModel.GoogleSave>(data.ToArray());
        }
    }

    // The first device's save (sound off) reaches the server. A second device is asked and restores it;
    // a third is asked and keeps its own, which the server then holds. Each side then holds the chosen
    // save, and the device whose save the server holds is not asked again.
    [Fact]
    public void ASaveOfAnotherDeviceAsksAndTheChoiceWinsOnBothSides()
    {
        var server = TestServer.Start();
        JcLoginServiceManager.Init();
        JcLoginServiceManager.Registration(Login, Password, "Cloud");
        JcLoginServiceManager.Disconnect();
        // Each device starts when it is used: an idle player's game time would catch up at once.
        string firstSave;
        using (var first = new PlayerRun("", Login, Password))
        {
            Assert.DoesNotContain("SaveDataConflictScreen", first.Do(Garage.Concat(new[] { "click UIRoot/CarInfoDesk/optionsButton", "toggle UIRoot/OptionsScreen/settingsGroup/sound", "wait 2" }).ToArray()));
            firstSave = LocalProfile(first).Version.UniqSaveId;
            Assert.Equal(firstSave, ServerSave(server).Profile.Version.UniqSaveId);
        }

        var second = new PlayerRun("", Login, Password);
        using (second)
        {
            Assert.Contains("UIRoot/SaveDataConflictScreen (top)", second.Do(Garage));
            second.Do("click UIRoot/SaveDataConflictScreen/question/yes", "click UIRoot/SaveDataConflictScreen/restore/yes", "wait 4");
            Assert.Equal(File.ReadAllText(Path.Combine(second.Data, "device-id")), ServerSave(server).DeviceId);
            Assert.Equal(firstSave, ServerSave(server).Profile.Version.UniqSaveId);
        }
        Assert.Equal(firstSave, LocalProfile(second).Version.UniqSaveId);
        Assert.False(LocalProfile(second).Options.SoundEnabled);

        using (var third = new PlayerRun("", Login, Password))
        {
            Assert.Contains("UIRoot/SaveDataConflictScreen (top)", third.Do(Garage));
            third.Do("click UIRoot/SaveDataConflictScreen/question/no", "click UIRoot/SaveDataConflictScreen/overwrite/yes", "wait 2");
            string thirdSave = LocalProfile(third).Version.UniqSaveId;
            Assert.NotEqual(firstSave, thirdSave);
            Assert.Equal(thirdSave, ServerSave(server).Profile.Version.UniqSaveId);
            Assert.True(ServerSave(server).Profile.Options.SoundEnabled);

            third.Restart();
            Assert.DoesNotContain("SaveDataConflictScreen", third.Do(Garage.Concat(new[] { "screens" }).ToArray()));
        }
    }

    // A new player's save, pushed at the first start, is pulled at the next login: the gold is as it was.
    [Fact]
    public void ANewPlayersGoldIsTheSameAfterARestart()
    {
        try
        {
            InGame.StartInGarage();
            Money.AddIt(new Money(0, 10));
            UnityEngine.Engine.Wait(2f); // the profile goes to the cloud save
            InGame.StartInGarage(restart: true);
            Assert.Equal(new Money(0, 10), Settings.Instance.UpdateAndGetFund());
        }
        finally
        {
            InGame.Stop();
        }
    }

    // Signed in to Play Games (its first sign-in links the profile), spending reports each spending
    // achievement's share reached to the platform.
    [Fact]
    public void SignedInSpendingReportsAchievementProgress()
    {
        var log = new StringWriter();
        var output = UnityEngine.Engine.Log;
        GooglePlayGames.PlayGamesPlatform.SignInUser("racer", "Racer");
        try
        {
            AccountTests.StartGame(Path.Combine(Path.GetTempPath(), "social-test-" + System.Guid.NewGuid().ToString("N")));
            UnityEngine.Engine.Log = log;
            Money.ResetBalance(0, 0, 0, 50000);

            Assert.True(new Money(20000, 0).SpendIt(Money.SpendType.Blueprint));

            Assert.True(AccountTests.RunUntil(() => log.ToString().Contains("achievement spend_cash progress 20")));
            Assert.Contains("achievement spend_gold progress 0", log.ToString());
        }
        finally
        {
            JcLoginServiceWorker.LogOut();
            UnityEngine.Engine.Log = output;
            GooglePlayGames.PlayGamesPlatform.SignInUser(null, null);
        }
    }
}
