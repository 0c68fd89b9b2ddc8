/*
 * Shows a launch image, then a download screen, while AssetBundleLoader fetches the bundles needed
 * to start, and loads the "Start" scene once they are ready. Start prefetches every bundle but
 * requires only the shared, common0, common scene and tutorial bundles. Update polls that
 * requirement each frame, moving the progress bar or showing an error popup whose retry button
 * issues the requirement again. The object persists across scenes until HideAllCameras destroys
 * it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ODRLoader : MonoBehaviour
{
    private static ODRLoader _instance;

    public static ODRLoader instance
    {
        get { return _instance; }
    }


    public void HideAllCameras()
    {
        downloadingScreen.SetActive(false);
        launchImageScreen.SetActive(false);
        DestroyImmediate(gameObject);
    }

    [SerializeField]
    private UIProgressBar progressBar;

    [SerializeField]
    private GameObject errorRoot;
    
    [SerializeField]
    private UILabel msgTxt;
    
    [SerializeField]
    private UIButton retryBtn;

    [SerializeField]
    private GameObject downloadingScreen;

    [SerializeField]
    private GameObject launchImageScreen;

    [SerializeField]
    private UILabel noInternetLabel;

    /// <summary>
    /// Set once the Start scene load begins, so Update stops polling the finished operation.
    /// </summary>
    private bool disableUpdate = false;
    private void Awake()
    {
        if (disableUpdate) return;

        _instance = this;
        DontDestroyOnLoad(gameObject);
        noInternetLabel.enabled = false;

        ShowLaunchImage();
        // The launch image stays up for one second of scaled time before the progress screen
        // replaces it.
        StartCoroutine(ShowLoadingScreenAfterTimeOut(1.0f));
    }

    private void OnDestroy()
    {
        _instance = null;
    }
    
    private IEnumerator ShowLoadingScreenAfterTimeOut(float timeOut)
    {
        yield return new WaitForSeconds(timeOut);

        ShowDownloadingScreen();
    }

    private void Start()
    {
        if (disableUpdate) return;

        retryBtn.AddOnClick(new EventDelegate(OnRetryClick));
        
        //hide error
        errorRoot.SetActive(false);

        // Prefetch covers every bundle LoadingScreen later requires, including the race groups,
        // while RequestLoading waits only for the startup set.
        AssetBundleLoader.instance.Prefetch(new[] {
            "resources_shared.bundle",
            "resources_common0.bundle",
            "scenes_common.bundle",
            "scenes_tutorial.bundle",
            "resources_common1.bundle",
            "resources_common2.bundle",
            "resources_garage1.bundle",
            "scenes_garage.bundle",
            "resources_race1.bundle",
            "resources_race2.bundle",
            "scenes_group2.bundle",
            "scenes_group3.bundle",
            "scenes_group4.bundle",
            "scenes_group5.bundle",
            "scenes_group6.bundle"
        }); 
        RequestLoading();
    }

    AssetBundleLoader.LoadingOperation _loadingOperation;
    
    private void Update()
    {
        if (disableUpdate) return;

        noInternetLabel.enabled = Application.internetReachability == NetworkReachability.NotReachable;

        // While the error popup is open, polling pauses until retry hides it.
        if (!errorRoot.activeSelf)
        {
            if (_loadingOperation.isDone)
            {
                if (_loadingOperation.error != null)
                {
                    ShowErrorPopup(_loadingOperation.error);
                }
                else
                {
                    // Stops the pending one-second coroutine so that the screen swap cannot run
                    // after the handoff.
                    StopAllCoroutines();
                    SetProgress(1f);
                    SceneManager.LoadScene("Start");
                    disableUpdate = true;
                }
            }
            else if (_loadingOperation.error != null)
            {
                ShowErrorPopup(_loadingOperation.error);
            }
            else
            {
                SetProgress(_loadingOperation.progress);
            }
        }
    }

    private void ShowLaunchImage()
    {
        downloadingScreen.SetActive(false);
        launchImageScreen.SetActive(true);
    }

    private void ShowDownloadingScreen()
    {
        downloadingScreen.SetActive(true);
        launchImageScreen.SetActive(false);
    }

    private void SetProgress(float value01)
    {
        progressBar.value = value01;
    }

    private void ShowErrorPopup(string msg)
    {
        ShowDownloadingScreen();
        errorRoot.SetActive(true);
        msgTxt.text = msg;
    }

    /// <summary>
    /// Issues a fresh requirement before hiding the popup, so the next Update polls the new
    /// operation rather than the failed one.
    /// </summary>
    private void OnRetryClick()
    {
	    RequestLoading();
        errorRoot.SetActive(false);
    }

    private void RequestLoading()
    {
        _loadingOperation = AssetBundleLoader.instance.Require(new[] 
        {
            "resources_shared.bundle",
            "resources_common0.bundle",
            "scenes_common.bundle",
            "scenes_tutorial.bundle",
        });
    }
}
