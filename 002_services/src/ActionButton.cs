using System;
using System.Collections;
using com.selsario.services;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes and the server connection, each going through the loading screen.
/// </summary>
public class ActionButton : MonoBehaviour
{
    public const string defaultLoadingScreen = "LoadingScreen";

    public static IEnumerator TryConnectToServer(Action<LoginServiceResult> onLoginResult, IEnumerator afterLoginRoutine)
    {
        return LoadingScreen.TryConnectToServer(onLoginResult, afterLoginRoutine);
    }

    /// <summary>
    /// A level given here becomes the current level that the loaded scene reads from Settings.
    /// </summary>
    public static void LoadScene(string sceneName, LevelData levelData = null, string loadingScreen = null)
    {
        if (levelData != null)
            Settings.Instance.levelData = levelData;
        LoadingScreen.StartLoading(sceneName, loadingScreen ?? defaultLoadingScreen);
    }

    public static void LoadGarage()
    {
        LoadScene("Garage");
    }

    /// <summary>
    /// Loads the current scene again; the current level stays the same.
    /// </summary>
    public static void Restart()
    {
        LoadScene(SceneManager.GetActiveScene().name);
    }
}
