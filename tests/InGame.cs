using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game as the player program starts it, in this process and in real time: the host's table, the
// server stand-in, and a new guest whose first tutorial race is already won, so the career starts in
// the garage.
static class InGame
{
    // With restart, the same player and device start the game again; prepare changes the new guest's profile or device.
    public static void StartInGarage(bool restart = false, Action prepare = null)
    {
        Start(restart, prepare);
        Assert.True(Engine.RunUntil(() => GarageInitializer.Instance && ScreenController.instance && ScreenController.instance.IsTop<GarageMenu>(), 15f));
    }

    // The game started, its login under way.
    public static void Start(bool restart = false, Action prepare = null)
    {
        Engine.Reset();
        Engine.Paced = true;
        TestServer.Start();
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        if (!restart)
        {
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Settings.Instance.profile.Stats["Tutorial1"] = new NetworkModel.LevelStats { LevelName = "Tutorial1", IsWon = true };
            if (prepare != null)
                prepare();
            // A new device's guest login (the game keeps the login it loaded first for the whole run).
            JcConnectionHelper.ChangeLoginAndPassword(JcConnectionHelper.GetDefaultLogin(), JcConnectionHelper.GetDefaultPass());
        }
        Player.Program.StartGame();
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ShopDescription>(), 5f));
        NewShopChecksPurchases();
    }

    // ShopDescription keeps the store it made in statics, as one run of the game does, and only the first
    // shop of a run is kept across scenes with the purchase checker on it; a test is a new start of the
    // game, so its shop takes that place.
    public static void NewShopChecksPurchases()
    {
        var shop = UnityEngine.Object.FindObjectOfType<ShopDescription>();
        UnityEngine.Object.DontDestroyOnLoad(shop.gameObject);
        typeof(ShopDescription).GetField("checker", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, shop.GetComponent<PurchaseCheck>() ?? shop.gameObject.AddComponent<PurchaseCheck>());
    }

    public static void Stop()
    {
        Engine.Paced = false;
    }

    public static GameObject Find(string path)
    {
        var t = ScreenController.instance.transform.Find(path);
        Assert.True(t != null, "no " + path);
        return t.gameObject;
    }

    public static void Click(string path)
    {
        Find(path).SendMessage("OnClick");
        Engine.Step();
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<UILabel>().text;
    }

    // Runs a coroutine of the game to its end.
    public static void Run(IEnumerator routine)
    {
        bool done = false;
        CoroutineStarter.StartCoroutine(Wrap(routine, () => done = true));
        Assert.True(Engine.RunUntil(() => done, 10f));
    }

    static IEnumerator Wrap(IEnumerator routine, Action onDone)
    {
        yield return routine;
        onDone();
    }
}
