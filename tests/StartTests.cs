using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    // The start as the player runs it: scene ConnectToServer with a new player registers a guest account
    // on the server, logs in and activates the career.
    [Fact]
    public void ConnectSceneRegistersAGuestAndActivatesTheCareer()
    {
        var server = TestServer.Start();
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "start-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Engine.PersistentDataPath);
        Engine.Paced = true;
        Engine.BuildScenes.Clear();
        Engine.BuildScenes.AddRange(Player.Scenes.Names);
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;

        SceneManager.LoadScene("ConnectToServer");
        bool careerActive = Engine.RunUntil(() => Career.instance && Career.instance.gameObject.activeInHierarchy, 30);

        Assert.True(careerActive);
        Assert.True(JcLoginServiceWorker.IsConnected);
        Assert.Contains(server.Accounts.ByLogin.Values, a => a.Uuid == JcConnectionHelper.JcUUID && a.Login.EndsWith(JcLogin.FakeLoginPostfix));
    }
}
