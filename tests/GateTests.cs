using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The asset-download gates of the mobile builds as the player's table holds them, and the prefab link of
// the race scene's info desk.
public class GateTests
{
    // A new device; the connect scene the gates hand on to is left empty (logging in is the start tests' job).
    static void NewDevice(RuntimePlatform platform)
    {
        Engine.Reset();
        Engine.Platform = platform;
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "gate-test-" + Guid.NewGuid().ToString("N"));
        TestServer.Start();
        Engine.SceneBuilder = scene => scene == "ConnectToServer" || scene == "Start" || Player.Scenes.Build(scene);
        Engine.PrefabBuilder = Player.Scenes.Prefab;
    }

    static GameObject Find(string path)
    {
        string[] names = path.Split(new[] { '/' }, 2);
        return GameObject.Find(names[0]).transform.Find(names[1]).gameObject;
    }

    static bool InScene(string name)
    {
        return SceneManager.GetActiveScene().name == name;
    }

    [Fact]
    public void TheExpansionGateWaitsForTheStoragePermissionFetchesTheMainFileAndGoesOnToTheConnectScene()
    {
        NewDevice(RuntimePlatform.Android);
        SceneManager.LoadScene("download");
        Engine.Wait(2f);
        Assert.True(InScene("download"));
        Assert.StartsWith("Access photos, media and files", Find("ObbDownload/permissionLabel").GetComponent<UILabel>().text);

        Find("ObbDownload/permissionButton").SendMessage("OnClick");

        // the file is read on a worker thread: frames run until it is in
        Assert.True(SpinWait.SpinUntil(() => { Engine.Step(); return InScene("ConnectToServer"); }, 5000));
        Assert.True(Engine.RunUntil(() => !LoadingScreen.loadingInProgress, 2f));
        Assert.NotNull(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()));
    }

    // A later start finds the main file and goes on without asking.
    [Fact]
    public void WithTheMainFileThereTheExpansionGateGoesOnAtOnce()
    {
        NewDevice(RuntimePlatform.Android);
        GooglePlayDownloader.FetchOBB();
        SceneManager.LoadScene("download");
        Assert.True(Engine.RunUntil(() => InScene("ConnectToServer") && !LoadingScreen.loadingInProgress, 2f));
    }

    [Fact]
    public void AFailedOnDemandDownloadIsSaidAndRetriedAndThenStartLoads()
    {
        NewDevice(RuntimePlatform.LinuxPlayer);
        Engine.InternetReachability = NetworkReachability.NotReachable;
        SceneManager.LoadScene("ODR");
        Engine.Wait(1.5f);
        GameObject error = Find("ODRLoader/errorRoot");
        Assert.True(error.activeSelf);
        Assert.Equal("The Internet connection appears to be offline.", Find("ODRLoader/errorRoot/msgTxt").GetComponent<UILabel>().text);

        Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Find("ODRLoader/errorRoot/retryBtn").SendMessage("OnClick");
        Engine.Step();
        Assert.False(error.activeSelf);
        Assert.False(InScene("Start"));

        Assert.True(Engine.RunUntil(() => InScene("Start"), 2f));
        Assert.NotNull(AssetBundleLoader.instance); // it stays for the bundles of later scenes
    }

    // The desk is the one the Tricolor alternative names; links to it share one copy, under the link
    // enabled last, which goes back to the one before when that link goes off.
    [Fact]
    public void TheRaceScenesLinkBringsInTheTricolorDeskSharedByItsLinks()
    {
        var log = new StringWriter();
        Engine.Log = log;
        RaceTests.LoadRace("Level");
        CarInfoDesk desk = CarInfoDesk.Instance;
        Transform link = desk.transform.parent;
        Assert.Equal("TRICOLOR_TopInfoDesk", desk.name);
        Assert.Equal("UIRoot/TopInfoDesk", link.parent.name + "/" + link.name);

        var second = new GameObject("SecondLink");
        second.SetActive(false);
        Link(second, "AlternativePrefabs", Link(link.gameObject, "AlternativePrefabs"));
        second.SetActive(true);
        Engine.Step();
        Assert.Same(second.transform, desk.transform.parent);
        second.SetActive(false);
        Engine.Step();
        Assert.Same(link, desk.transform.parent);
        link.gameObject.SetActive(false);
        Engine.Log = Console.Error;
        Assert.DoesNotContain("ArgumentOutOfRangeException", log.ToString()); // no new top when none is left
        Assert.DoesNotContain("Multiply instance", log.ToString());
    }

    // Any other prefab gets a copy of its own under each link, in the link's place, its particles optimized.
    [Fact]
    public void AnOwnCopyTakesTheLinksPlaceWithItsParticlesOptimized()
    {
        Engine.Reset();
        GameObject prefab = Engine.NewPrefab("Smoke");
        prefab.AddComponent<ParticleSystemRenderer>();
        var go = new GameObject("SmokeLink");
        go.SetActive(false);
        go.transform.localPosition = new Vector3(1f, 2f, 3f);
        Link(go, "_prefab", prefab);
        go.SetActive(true);
        Engine.Step();

        Transform copy = go.transform.Find("Smoke");
        Assert.Equal(new Vector3(1f, 2f, 3f), copy.localPosition);
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        Assert.True(copy.GetComponent<ParticleSystemOptimizer>());
    }

    // A link's serialized field, as the editor sets it; setting one adds the link to the (inactive) object.
    static object Link(GameObject go, string field, object value = null)
    {
        var f = typeof(PrefabLink).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if (value == null)
            return f.GetValue(go.GetComponent<PrefabLink>());
        f.SetValue(go.AddComponent<PrefabLink>(), value);
        Engine.FillPlaceholders(go);
        return value;
    }
}
