using System;
using System.Collections;
using com.selsario.services;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A button's action, run on its click while the component is enabled: load the scene, push the
/// screen its argument names, or go back to the screen below. Also the scene changes and the server
/// connection, each going through the loading screen.
/// </summary>
public class ActionButton : MonoBehaviour
{
    public enum ActionType
    {
        LoadScene,
        PushScreen,
        PopScreen
    }

    public const string defaultLoadingScreen = "LoadingScreen";

    public ActionType action;
    public string actionArgument;

    void OnClick()
    {
        if (!enabled)
            return;
        switch (action)
        {
            case ActionType.LoadScene:
                LoadScene(actionArgument);
                break;
            case ActionType.PushScreen:
                ScreenController.instance.PushScreen(actionArgument);
                break;
            case ActionType.PopScreen:
                ScreenController.instance.PopScreen();
                break;
        }
    }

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
