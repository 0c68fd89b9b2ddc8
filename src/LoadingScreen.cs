/*
 * Drives a persistent loading screen that works through a static queue of scene loads and
 * server-login requests. StartLoading and TryConnectToServer enqueue an item and instantiate the
 * screen prefab only when nothing is loading and no other item is queued. The new instance's Start
 * coroutine then dequeues items one at a time. A scene item passes through an intermediate
 * "Loading" scene, unloads unused assets, requires asset bundles, and preloads the target with
 * activation held back until GoToRace releases it. OnLevelWasLoaded and SheduleDestroy then count
 * down to _DestroyImpl, which clears loadingInProgress so Start takes the next item, or destroys
 * the screen once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using com.selsario.services;
using InfoEventsNamespace;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
	/// <summary>
	/// Maps a comics person to its portrait and name textures, a display name and the colour
	/// applied to every widget in parts; the paths are relative to LoadingTextures/ for
	/// ResourcesLoader.
	/// </summary>
	[Serializable]
	public class PersonData
	{
		public LevelData.Comics.PersonList person;
		public string personTexture;
		public string name;
		public string nameTexture;
		public Color bkgColor;
		public Color partsColor;
		
		public string personTexturePath { get { return "LoadingTextures/" + this.personTexture; } }
		public string nameTexturePath { get { return "LoadingTextures/" + this.nameTexture; } }
	}
	
	/// <summary>
	/// Background texture that StartDialog picks by matching the current comics style.
	/// </summary>
	[Serializable]
	public class StyleData
	{
		public LevelData.Style style;
		public string bkgTexture;
		
		public string bkgTexturePath { get { return "LoadingTextures/" + this.bkgTexture; } }
	}
	
	[Serializable]
	public class SpeachFilter
	{
		public LevelData.Comics.PersonList person;
		public GameEvents.Event requiredEvt;
	}
	
	/// <summary>
	/// True from the private StartLoading until _DestroyImpl; Start's queue loop waits on it
	/// between items, and LoadingPermitted reads it.
	/// </summary>
	public static bool loadingInProgress { get; private set; }
	[NonSerialized]
	private string sceneName;
	[NonSerialized]
	public string chapterName;
	[NonSerialized]
	public string raceName;
	
	[NonSerialized]
	private LevelData.Comics _comics;
	/// <summary>
	/// The setter strips every CustomComics phrase from the assigned object's own phrases list, so
	/// the caller's comics object is changed as well.
	/// </summary>
	public LevelData.Comics comics { get { return _comics; } set { _comics = value; _comics.phrases.RemoveAll((a) => a.person == LevelData.Comics.PersonList.CustomComics); } }
	
	[SerializeField]
	private List<SpeachFilter> dialogsFilter = new List<SpeachFilter>();

	[SerializeField]
	private TextAsset dialogsCSVAsset;

	[Space(5), SerializeField]
	public List<PersonData> personSettings = new List<PersonData>();
	[SerializeField]
	private List<StyleData> styleSettings = new List<StyleData>();

	[Space(5), SerializeField]
	private UITexture personTexLeft;
	[SerializeField]
	private UITexture personTexRight;
    [SerializeField]
    private UITexture nameTex;
    [SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UITexture bkgTex;
	[SerializeField]
	private GameObject bkgDialogTex;

	[Space(5), SerializeField]
	private UILabel textLabel;
	[SerializeField]
	private UILabel chapterLabel;
	[SerializeField]
	private UILabel raceLabel;
	[SerializeField]
	private List<UIWidget> parts = new List<UIWidget>();

	[Space(5), SerializeField]
	
	private UIButton nextBtn;

	[SerializeField]
	private UIButton raceBtn;
	[SerializeField]
	public string buttonTextForRace = "RACE";
	[SerializeField]
	public string buttonTextForGarage = "NEXT";
	/// <summary>
	/// When the destination is Garage the label uses buttonTextForGarage; any other scene name uses
	/// buttonTextForRace.
	/// </summary>
	public string raceBtnText { get { return sceneName == "Garage" ? buttonTextForGarage : buttonTextForRace; } }
	
    [Space(5), SerializeField]
	private UIWidget loading;
	private UITexture personTex { get { return personTexLeft; } }

	[SerializeField]
	private PostProcessor postProcessor;
	[SerializeField]
	private GameObject scene;

	/// <summary>
	/// Every texture loaded for display is recorded here so that _DestroyImpl can unload it; the
	/// set keeps a texture loaded twice from being unloaded twice.
	/// </summary>
	private HashSet<Texture> loadedAssets = new HashSet<Texture>();

	private static LoadingScreen _instance;
	
	/// <summary>
	/// Hides the progress bar root and the loading widget when the screen is created; Update
	/// decides later when the loading widget reappears.
	/// </summary>
	void Awake()
	{
		if(barRoot)
			barRoot.SetActive(false);
		if(loading)
			loading.gameObject.SetActive(false);
	}
	
	[SerializeField]
	private bool isDefault;
	
	/// <summary>
	/// Starts at -1 so that the first NextPhrase call shows phrase 0.
	/// </summary>
	private int phraseIdx = -1;
	
	[SerializeField, Header("LoadingBar")]
	private GameObject barRoot;
	[SerializeField]
	private UIProgressBar progressBar;

	/// <summary>
	/// When set, Start shows the dialog for a scene item and ends its coroutine without loading
	/// anything, leaving loadingInProgress set.
	/// </summary>
	public void StartScreenShoots()
	{
		this.screnShoter = true;
	}

	private bool screnShoter;
	
	/// <summary>
	/// Frame number of the latest private StartLoading call; LoadingPermitted measures its
	/// 100-frame window from here.
	/// </summary>
	private static int loadStartAt = 0;
	
	private AsyncOperation loadOperation;
	private bool levelLoaded = false;
	private bool levelInited = false;
	
	/// <summary>
	/// Shared by every instance. The static entry points enqueue and the running screen's Start
	/// dequeues, so only a request made while idle creates a screen.
	/// </summary>
	public static Queue<LoadItem> loadingQueue = new Queue<LoadItem>();
	
	/// <summary>
	/// True when neither raceBtn nor customComics exists, or, with comics, when showLastButton is
	/// off, or, without comics, when there are no phrases. Update then calls GoToRace by itself
	/// once the level is preloaded.
	/// </summary>
	private bool skipRaceButton
	{
		get { return (raceBtn == null && customComics == null) || (comics == null ? phrases.Count == 0 : !comics.showLastButton); }
	}
	
	/// <summary>
	/// Builds a new list on every read; Update, ForceNextText, NextPhrase and ShowDialog all take
	/// their count and entries through it.
	/// </summary>
	private List<LevelData.Comics.Phrase> phrases
	{
		
			get { return new List<LevelData.Comics.Phrase>(); }
	}
	
	private GameObject customComics;
	private UIButton customComicsBtn;
	
	private GameObject loadingGO { get { return loading.cachedGameObject; } }
	
	/// <summary>
	/// Fills the chapter and race labels, subscribes NextPhrase to the next button and shows the
	/// first phrase, then sets the style background from styleSettings. It also wires raceBtn to
	/// GoToRace with its label taken from raceBtnText. The race button starts hidden; Update
	/// reveals it once no phrases remain and the level is preloaded.
	/// </summary>
	private void StartDialog()
	{
        if (chapterLabel)
            chapterLabel.text = chapterName;
        if (raceLabel)
            raceLabel.text = raceName;
		
		if(nextBtn)
			nextBtn.onClick.Add(new EventDelegate(NextPhrase));
		NextPhrase();
		
		if(comics != null)
		{
			StyleData sData = styleSettings.Find(a => a.style == comics.style);
			if(sData != null)
			{
				if(bkgTex != null)
				{
					bkgTex.mainTexture = ResourcesLoader.Load<Texture>(sData.bkgTexturePath);
					loadedAssets.Add(bkgTex.mainTexture);
				}
			}
		}
		
		if(raceBtn)
		{
			raceBtn.onClick.Add(new EventDelegate(GoToRace));
			var lb = raceBtn.GetComponentInChildren<UILabel>();
			if(lb)
				lb.text = raceBtnText;

            raceBtn.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Measures the wait in Time.unscaledTime, so the delay holds even while SloMoManager or a zero
    /// timeScale slows scaled time; it always yields at least one frame, even for a time of 0.
    /// </summary>
    private IEnumerator UnscaledWait(float time)
    {
        var start = Time.unscaledTime;
        do
        {
            yield return null;
        }while (Time.unscaledTime < start + time);
    }

    /// <summary>
    /// State for DoCheck: the action to re-issue, the calls counted since StartCheck, and the
    /// progress at the last sample.
    /// </summary>
    private StartAction actionDelegate;
    private int checkCount = 0;
    private float prevProgress = 0;
    /// <summary>
    /// Stores the start action so that DoCheck can re-issue it, resets the stall counters, and
    /// returns the first operation, e.g. StartCheck(() =&gt;
    /// SceneManager.LoadSceneAsync("Loading")).
    /// </summary>
    private AsyncOperation StartCheck(StartAction action)
    {
        this.actionDelegate = action;
        checkCount = 0;
        prevProgress = 0;
        return action();
    }

    /// <summary>
    /// Stall watchdog: every 100th call it compares progress with the previous sample. If nothing
    /// moved, it re-issues the same load through actionDelegate, copying over allowSceneActivation
    /// and setting priority 1.
    /// </summary>
    private void DoCheck(ref AsyncOperation operation)
    {
        // Samples are taken when checkCount reaches 100, 200, 300 and so on. prevProgress is 0
        // after StartCheck, so a load still at 0 by the sample at 100 is re-issued. A load that
        // sits at 0.5 from the sample at 100 through the sample at 200 is re-issued at 200.
        if (checkCount % 100 == 0)
        {
            if (checkCount > 0)
            {
                if (operation.progress == prevProgress)
                {
                    Debug.Log(string.Format("{0} % {1} pr {2} act {3}", checkOper, operation.progress, operation.priority, operation.allowSceneActivation));
                    var allowSceneActivation = operation.allowSceneActivation;
                    // Replaces the caller's variable through ref, so the polling loops in Start
                    // keep waiting on the new operation.
                    operation = actionDelegate();
                    operation.priority = 1;
                    operation.allowSceneActivation = allowSceneActivation;
                }
                prevProgress = operation.progress;
            }
        }
        ++checkCount;
    }

    private string checkOper = string.Empty;
    /// <summary>
    /// Wraps the same static callback that TryConnectToServer stores and the ServerConnect branch
    /// of Start invokes.
    /// </summary>
    public static System.Action<LoginServiceResult> OnLoginResult
    {
        get 
        {
            return _onLoginResult;
        }
        set 
        {
            _onLoginResult = value;
        }
        
    }
    
    private static Action<LoginServiceResult> _onLoginResult;
    
    /// <summary>
    /// Refuses a request only when a load is running and fewer than 100 frames have passed since it
    /// began. After that window a new request is allowed even though loadingInProgress is still
    /// true. Example: a load started at frame 500 refuses a request at frame 550 and allows one at
    /// frame 600.
    /// </summary>
    public static bool LoadingPermitted(string request)
    {
        if (loadingInProgress && Time.frameCount < loadStartAt + 100)
        {
            Debug.LogError(string.Format("Invalid loading request {0} - loading in progress", request));
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Marks a load as running, stamps the frame for LoadingPermitted, and clears the
    /// ShopDescription listeners before the scene changes.
    /// </summary>
    private static void StartLoading()
    {
        loadingInProgress = true;
        loadStartAt = Time.frameCount;
        ShopDescription.ClearListeners();
    }
    
    /// <summary>
    /// Queues the scene. A screen prefab is instantiated only when idle and this is the only queued
    /// item; otherwise the running screen picks the item up after its current one.
    /// DontDestroyOnLoad keeps the new screen alive across scene loads.
    /// </summary>
    public static void StartLoading(string sceneName, string screenName)
    {
        loadingQueue.Enqueue(new LoadItem { LoadItemType = LoadItemType.Scene, Data = sceneName });
        if (!loadingInProgress && loadingQueue.Count < 2)
        {
            var screen = Instantiate(ScreenController.Resources_Load(screenName));
            DontDestroyOnLoad(screen);
            screen.SetActive(true);
        }
    }

    private static IEnumerator _afterLoginRoutine;

    /// <summary>
    /// Coroutine for callers: queues a ServerConnect item, creating the "LoadingScreen2" prefab if
    /// idle, and keeps yielding until Start clears _isTryConnectingToServer after reporting the
    /// result. A later call overwrites the stored callback and after-login routine.
    /// </summary>
    public static IEnumerator TryConnectToServer(System.Action<LoginServiceResult> onLoginResult, IEnumerator afterLoginRoutine)
    {
        _afterLoginRoutine = afterLoginRoutine;
        _isTryConnectingToServer = true;
        _onLoginResult = onLoginResult;
        loadingQueue.Enqueue(new LoadItem { LoadItemType = LoadItemType.ServerConnect});
        if (!loadingInProgress && loadingQueue.Count < 2)
        {
            var screen = Instantiate(ScreenController.Resources_Load("LoadingScreen2"));
            DontDestroyOnLoad(screen);
            screen.SetActive(true);
        }
        while (_isTryConnectingToServer)
            yield return null;
    }

    /// <summary>
    /// Before its next dequeue, Start discards queued items until the front one carries the data
    /// "ConnectToServer".
    /// </summary>
    public static void ForceLoadConnectToServerScene()
    {
        _forceLoadConnectToServerScreen = true;
    }

    private static bool firstLaunch = true;

    private static bool _isTryConnectingToServer = false;

    private static bool _forceLoadConnectToServerScreen = false;
    
    /// <summary>
    /// Each new screen runs this coroutine. A screen created while another is within its first 100
    /// frames of loading exits at once. Each item is processed fully, then the loop waits until
    /// _DestroyImpl clears loadingInProgress before it dequeues the next one.
    /// </summary>
    IEnumerator Start()
    {
        _instance = this;

        // requests from other scenes already processing
        if (!LoadingPermitted("LoadingScreen Start")) yield break;

        LoginServiceResult loginResult;

        while (loadingQueue.Count > 0)
        {
            if (_forceLoadConnectToServerScreen)
            {
                while (loadingQueue.Peek().Data != "ConnectToServer")
                    loadingQueue.Dequeue();
                _forceLoadConnectToServerScreen = false;
            }
            var loadedItem = loadingQueue.Dequeue();
            
            switch (loadedItem.LoadItemType)
            {
                case LoadItemType.ServerConnect:
                    // The item is acted on only while a TryConnectToServer call is still waiting;
                    // otherwise it is dropped.
                    if (_isTryConnectingToServer)
                    {
                        StartLoading();
                        // loginResult starts as Fail and stays so unless the login callback
                        // reports Success. A false result from the jackpot init turns Success back
                        // into Fail, which also skips the after-login routine.
                        loginResult = LoginServiceResult.Fail;
                        yield return JcConnectionHelper.LoginOrCreateAccount((result) => loginResult = result);
                        if (loginResult == LoginServiceResult.Success)
                        {
                            yield return JcJackpotServiceHelper.Init((result) => { if (!result) loginResult = LoginServiceResult.Fail; });
                        }
                        if(_afterLoginRoutine != null && loginResult == LoginServiceResult.Success)
                            yield return _afterLoginRoutine;
                        if(_onLoginResult != null)
                            _onLoginResult(loginResult);
                        // Clearing the flag releases the waiting TryConnectToServer coroutine. On
                        // success the screen waits for the frame countdown; on failure
                        // _DestroyImpl runs at once.
                        _isTryConnectingToServer = false;
                        if (loginResult == LoginServiceResult.Success)
                        {
                            SheduleDestroy();
                        }
                        else
                        {
                            _DestroyImpl();
                        }
                    }
                    break;
                case LoadItemType.Scene:
                    sceneName = loadedItem.Data;
                    StartLoading();
                    if (screnShoter)
                    {
                        StartDialog();
                        yield break;
                    }

                    // Keeps the screen alive through both the intermediate "Loading" scene and the
                    // target scene.
                    DontDestroyOnLoad (gameObject);
                    var activeScene = SceneManager.GetActiveScene().name;
                    // From "Start" or "download" the screen goes straight to bundle and scene
                    // loading. From any other scene it first tears down the current level and
                    // passes through the "Loading" scene to release memory.
                    if (activeScene != "Start" && activeScene != "download")
                    {
                        InfoEvents.LevelLoadStart(sceneName);
                        InfoCarData.instance.carThumbnails.OnLevelUnload();
                        SloMoManager.ResetAll();
                        SloMoManager.ForceDeactivate(true);
                        if (ScreenController.instance)
                            ScreenController.instance.gameObject.SetActive(false);
                        // The screen's own scene object is detached, made persistent and shown
                        // with the main camera off, so it stays visible while scenes swap;
                        // OnDestroy removes it.
                        if (scene)
                        {
                            Camera.main.enabled = false;
                            scene.transform.parent = null;
                            scene.SetActive(true);
                            DontDestroyOnLoad(scene);
                            
                            CheckPostProcessor();
                        }
                        if (!isDefault)
                            StartDialog();
                        if (loadingGO)
                            loadingGO.SetActive(true);
						
                        Debug.Log ("(before loading scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);
						
                        // Loading the "Loading" scene replaces the current level before unused
                        // assets are released.
                        var unloadMenu = StartCheck(() => SceneManager.LoadSceneAsync("Loading"));

                        while (!unloadMenu.isDone)
                        {
                            DoCheck(ref unloadMenu);
                            CheckPostProcessor();
                            yield return null;
                            CheckPostProcessor();
                        }

                        yield return StartCoroutine(UnscaledWait(0.1f));
                        
                        if (firstLaunch)
                        {
                            firstLaunch = false;
                        }
                        Debug.Log ("(loading scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);
						
                        // Runs after the old level is gone, so its assets now count as unused.
                        var unloadResources = StartCheck(()=>Resources.UnloadUnusedAssets());

                        while (!unloadResources.isDone)
                        {
                            DoCheck(ref unloadResources);
                            yield return null;
                        }

                        CompressedTexture.UnloadUnusedAssets();

                        yield return StartCoroutine(UnscaledWait(0.1f));

                        Debug.Log ("(after unloading resources)Profiler.usedHeapSize = " + Profiler.usedHeapSize);
						
                    }
                    else
                    {
                        if(!isDefault)
                            StartDialog();
                    }

                    // The bundle set depends on the destination. Start and ConnectToServer need
                    // the shared, common0 and common scene bundles; Tutorial adds its scene
                    // bundle; Garage adds common1, common2, garage resources and its scene bundle.
                    // Any other scene takes the race set, with a scene bundle chosen through
                    // ResourcesLoader.sceneToGroup by the lower-cased scene name.
                    if (AssetBundleLoader.instance != null)
                    {
                        var requiredBundles = new List<string>();
                        if (sceneName == "Start" || sceneName == "ConnectToServer")
                        {
                            requiredBundles.AddRange(new[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "scenes_common.bundle"
                            });

                        } else if (sceneName == "Tutorial")
                        {
                            requiredBundles.AddRange(new[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "scenes_common.bundle",
                                "scenes_tutorial.bundle"
                            });
                        } else if (sceneName == "Garage")
                        {
                            requiredBundles.AddRange(new[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "resources_common1.bundle",
                                "resources_common2.bundle",
                                "resources_garage1.bundle",
                                "scenes_common.bundle",
                                "scenes_garage.bundle"
                            });

                        }
                        else
                        {
                            string group;
                            // Example: if sceneToGroup maps the lower-cased name to "group3", the
                            // last required bundle is "scenes_group3.bundle".
                            if (ResourcesLoader.sceneToGroup.TryGetValue(sceneName.ToLower(), out group))
                            {
                                requiredBundles.AddRange(new[] {
                                    "resources_shared.bundle",
                                    "resources_common0.bundle",
                                    "resources_common1.bundle",
                                    "resources_common2.bundle",
                                    "resources_race1.bundle",
                                    "resources_race2.bundle",
                                    "scenes_common.bundle",
                                    "scenes_" + group + ".bundle"
                                });
                            } else
                            {
                                Debug.LogError("This code should be unreachable. Scene: " + sceneName);
                            }

                        }

                        var asyncLoad = AssetBundleLoader.instance.Require(requiredBundles.ToArray());

                        // Mirrors bundle progress on the bar every frame until all required
                        // bundles are ready.
                        while(!asyncLoad.isDone)
                        {
                            Debug.Log("progress! " + asyncLoad.progress);
                            progressBar.value = asyncLoad.progress;
                            yield return asyncLoad.progress;
                        }
                    }
					
                    // Sets how many frames the screen lingers after the target scene is active;
                    // SheduleDestroy reads it. Garage gets 0 and is destroyed at once, Start gets
                    // 3, and any other scene gets 10.
                    framesBeforeDestroy = (sceneName == "Garage") ? 0 : (sceneName == "Start") ? 3 : 10;
                    
                    // Reset so that Update shows the loading widget and hides the race button
                    // until the new preload reaches 0.9.
                    levelLoaded = levelInited = false;

                    AsyncOperation Run()
                    {
                        return SceneManager.LoadSceneAsync(sceneName);
                    }
                    
                    loadOperation = StartCheck(Run);
                    
                    // With activation held back, the load stops at progress 0.9, so that value
                    // marks a loaded but inactive scene; the switch happens only when GoToRace
                    // sets allowSceneActivation.
                    loadOperation.allowSceneActivation = false;
                    while (!levelLoaded)
                    {
                        DoCheck(ref loadOperation);
                        levelLoaded = loadOperation.progress >= 0.9f;
                        yield return null;
                    }
                    InfoEvents.LevelLoadEnd();
                    Debug.Log ("(after load new scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);
                    break;
                default:
                    throw new NotImplementedException("Haven't implementation for " + loadedItem.LoadItemType);
				
            }
            // _DestroyImpl clears this. When more items are queued the screen survives, and the
            // outer loop takes the next one.
            while (loadingInProgress)
            {
                yield return null;
            }
            
        }
    }

    /// <summary>
    /// Used by the default screen from OnEnable. Hides the name, text and dialog widgets and the
    /// right portrait, and shows a fixed character on the left portrait. The background depends
    /// only on whether Tournament.current is set, replacing the chapter-based path whenever bkgTex
    /// exists.
    /// </summary>
    private void LoadSpeach()
    {
        string person = "Char_Da_Fly";

        string bkg = string.Format("LoadingTextures/GUI_dialog_bkg_lvl_0{0}", Career.currentChapter);

        if (nameLabel)
            nameLabel.gameObject.SetActive(false);
        if (textLabel)
            textLabel.gameObject.SetActive(false);
        if (bkgDialogTex)
            bkgDialogTex.SetActive(false);

        if (personTexRight)
            personTexRight.gameObject.SetActive(false);

        if (personTex)
        {
            personTex.gameObject.SetActive(true);
            personTex.mainTexture = ResourcesLoader.Load("LoadingTextures/" + person) as Texture;
            loadedAssets.Add(personTex.mainTexture);
        }

        if (bkgTex)
        {
            if (Tournament.current)
            {
                bkg = "LoadingTextures/GUI_dialog_bkg_lvl_06";
            } else
            {
                bkg = "LoadingTextures/GUI_dialog_bkg_lvl_07";
            }
            bkgTex.mainTexture = ResourcesLoader.Load(bkg) as Texture;
            loadedAssets.Add(bkgTex.mainTexture);
        }
    }

    /// <summary>
    /// Delay chosen per destination in Start; SheduleDestroy copies it into the per-instance
    /// countdown below, which Update decrements.
    /// </summary>
    private static int framesBeforeDestroy = 0;
    private int _framesBeforeDestroy;
    
    /// <summary>
    /// A countdown of n calls _DestroyImpl on the n-th Update after SheduleDestroy; for Start, 3
    /// becomes 2, then 1, then 0 and destroys.
    /// </summary>
    void Update()
    {
        if (_framesBeforeDestroy > 0)
        {
            --_framesBeforeDestroy;
            if (_framesBeforeDestroy == 0)
            {
                _DestroyImpl();
                return;
            }
        }
        
        // True while a phrase after the current one exists; with 3 phrases it is true at phraseIdx
        // 1 and false at 2.
        bool isPhraseLeft = phraseIdx < phrases.Count - 1;

        if(nextBtn)
            nextBtn.gameObject.SetActive(isPhraseLeft);
        
        // The loading widget shows once the dialog is over, before the preload completes, and
        // again after GoToRace while the scene activates.
        if (loadingGO)
            loadingGO.SetActive(!isPhraseLeft && (!levelLoaded || levelInited));
        
        // When the race button is skipped the level starts as soon as it is preloaded; levelInited
        // then stops repeat calls.
        if(skipRaceButton && levelLoaded && !levelInited)
        {
            GoToRace();
        }
        else if (raceBtn)
        {
            raceBtn.gameObject.SetActive(!isPhraseLeft && levelLoaded && !levelInited);
        }

        if (customComicsBtn)
        {
            customComicsBtn.gameObject.SetActive(levelLoaded && !levelInited);
        }
    }

    /// <summary>
    /// In split screen both car portraits and names come from SplitCarsTexturesHolder, with
    /// textLabel and chapterLabel holding the two names; otherwise a default screen sets up its
    /// fixed speech.
    /// </summary>
    void OnEnable()
    {
        if (Settings.SplitScreen)
        {
            personTexLeft.mainTexture = SplitCarsTexturesHolder.Instance.carTextureLeft;
            personTexRight.mainTexture = SplitCarsTexturesHolder.Instance.carTextureRight;

            textLabel.text = SplitCarsTexturesHolder.Instance.carNameLeft;
            chapterLabel.text = SplitCarsTexturesHolder.Instance.carNameRight;
        }
        else if (isDefault)
        {
            LoadSpeach();
        }
    }
	
    /// <summary>
    /// Advances only when a later phrase exists and reports whether it did, so callers can tell the
    /// last phrase was already showing.
    /// </summary>
    public bool ForceNextText()
    {
        if (phraseIdx >= phrases.Count - 1)
        {
            return false;
        }
        NextPhrase();
        return true;
    }

    /// <summary>
    /// Past the last phrase the index still grows, but nothing is shown.
    /// </summary>
    private void NextPhrase()
    {
        ++phraseIdx;
        if (phraseIdx >= phrases.Count)
        {
            return;
        }
        ShowDialog();
    }

    /// <summary>
    /// Shows the phrase at phraseIdx, enables every child of the first camera found under the
    /// screen, and loads portrait and name art from personSettings.
    /// </summary>
    void ShowDialog()
    {
        LevelData.Comics.Phrase phrase = phrases[phraseIdx];
            
        if (textLabel)
            textLabel.text = phrase.text;

        Camera visualCam = gameObject.transform.GetComponentInChildren<Camera>();
        for (int i = 0; i < visualCam.transform.childCount; ++i)
        {
            visualCam.transform.GetChild(i).gameObject.SetActive(true);
        }
        
        // FettyWap and CustomComics phrases use DaFly's art and Monty's use Petrov's; a person
        // with no PersonData keeps the previous art, name and colours.
        var person = phrase.person;
        if (person == LevelData.Comics.PersonList.FettyWap ||
            person == LevelData.Comics.PersonList.CustomComics)
            person = LevelData.Comics.PersonList.DaFly;
        else if (person == LevelData.Comics.PersonList.Monty)
            person = LevelData.Comics.PersonList.Petrov;
        PersonData pData = personSettings.Find(a => {return a.person == person;});
        
        if(pData != null)
        {
            if (personTex)
            {
                personTex.mainTexture = ResourcesLoader.Load(pData.personTexturePath) as Texture;
                loadedAssets.Add(personTex.mainTexture);
            }
            if (nameTex)
            {
                nameTex.mainTexture = ResourcesLoader.Load(pData.nameTexturePath) as Texture;
                loadedAssets.Add(nameTex.mainTexture);
            }
            if (nameLabel)
                nameLabel.text = pData.name;

            foreach (UIWidget part in parts)
            {
                part.color = pData.partsColor;
            }
        }
        
        // Rewards attached to a phrase are granted at the moment it is displayed, not when the
        // level starts.
        if(phrase.action == LevelData.Comics.Phrase.PhraseAction.AddRewards)
        {
            LevelData.ApplyRewards(phrase.additionalRewards);
        }
    }


    /// <summary>
    /// Lets the preloaded scene activate and marks the level as started; the direct Update call
    /// refreshes the buttons in the same frame. Needs loadOperation from Start, and the race button
    /// appears only after levelLoaded.
    /// </summary>
    void GoToRace()
    {
        InfoEvents.LevelStarted();
        loadOperation.allowSceneActivation = true;
        levelInited = true;
        Update();
    }
    
    /// <summary>
    /// Runs for each scene load, including the intermediate "Loading" scene. Career, settings and
    /// paint state are reset every time, but the destroy countdown starts only once the active
    /// scene is the requested one.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (Career.instance)
        {
            Career.instance.Restart();
        }
        if (Settings.Instance)
        {
            Settings.Instance.ClearStuff();
        }
		
        CarStaticPaintMap.Clear();
        EventsServer.CheckIntegrity();
        Debug.Log ("(after init new scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);

        if (SceneManager.GetActiveScene().name == sceneName)
        {
            SheduleDestroy();
        }
    }

    private void SheduleDestroy()
    {
        // Destroys at once for a zero delay or a connection-error case; otherwise the countdown
        // destroys it.
        if (framesBeforeDestroy == 0 || (GSServerConnectionSceneManager.ShowErrorDisconnectBeforeLoading
            && SceneManager.GetActiveScene().name == "ConnectToServer"))
        {
            _DestroyImpl();
        }
        else
            _framesBeforeDestroy = framesBeforeDestroy;
    }

    /// <summary>
    /// Always clears loadingInProgress so that Start's loop can go on. The screen, its tracked
    /// textures and onLoadFinish are handled only when the queue is empty; with items still queued,
    /// onLoadFinish is reset without being called.
    /// </summary>
    private void _DestroyImpl()
    {
        loadingInProgress = false;

        if (loadingQueue.Count == 0)
        {
            foreach (var asset in loadedAssets)
                ResourcesLoader.UnloadAsset(asset);
            loadedAssets.Clear();

            Destroy(gameObject);

            if (onLoadFinish != null)
                onLoadFinish();
        }

        onLoadFinish = null;
    }

    public delegate void OnLoadFinish();
    public delegate AsyncOperation StartAction();
    public static OnLoadFinish onLoadFinish = null;

    /// <summary>
    /// Enables the screen's own post processor only when no global PostProcessor instance exists;
    /// Start calls this around every frame of the "Loading" scene load.
    /// </summary>
    void CheckPostProcessor()
    {
        if (PostProcessor.instance == null && postProcessor != null)
        {
            postProcessor.enabled = true;
            return;
        }
    }

    /// <summary>
    /// The detached scene object was made persistent in Start, so it must be destroyed explicitly
    /// along with the screen.
    /// </summary>
    private void OnDestroy()
    {
        _instance = null;
        LoadingDialogsController.Unload();
        if (scene)
        {
            Destroy(scene);
        }
    }
}
