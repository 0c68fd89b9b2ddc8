using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's screen stack. Screens are its children (inactive until pushed) or prefabs loaded
/// by name from Resources and kept as its children. Only the top screen has focus; the ones below
/// are hidden unless a push shows the new screen over them.
/// </summary>
public class ScreenController : MonoBehaviour
{
    public enum Transition2Bank
    {
        Refill,
        AddTank,
        BluePrintBuyGarage,
        ShopUpgrade,
        ShopBuyRace,
        ShopBuyStreet,
        ShopBuyWithBlueprintsOnly,
        OfferUpgradeCarLikeBestCar,
        CustomizationStock,
        CustomizationDecals,
        GetKristi,
        EstafetaBuyCar,
        BuyTournamentFromBar,
        ChampionshipAddCar,
        TournamentTTVTicket,
        ChampionshipBooster,
    }

    /// <summary>
    /// Input of a screen: NGUI takes clicks through colliders, so input is turned off by
    /// disabling them. The screen controller adds it to every screen it manages.
    /// </summary>
    public class ScreenInput : MonoBehaviour
    {
        private bool _inputAccept = true;
        // Only the colliders this component turned off are turned back on.
        private readonly List<Collider> _disabled = new List<Collider>();

        public bool inputAccept
        {
            get { return _inputAccept; }
            set
            {
                if (_inputAccept == value)
                    return;
                _inputAccept = value;
                if (!value)
                {
                    foreach (var col in GetComponentsInChildren<Collider>(true))
                    {
                        if (col.enabled)
                        {
                            col.enabled = false;
                            _disabled.Add(col);
                        }
                    }
                }
                else
                {
                    foreach (var col in _disabled)
                    {
                        if (col)
                            col.enabled = true;
                    }
                    _disabled.Clear();
                }
            }
        }

        public static void SetInput(GameObject go, bool accept)
        {
            foreach (var col in go.GetComponentsInChildren<Collider>(true))
                col.enabled = accept;
        }

        public static void SetColliderInput(BoxCollider collider, bool accept)
        {
            collider.enabled = accept;
        }
    }

    public static ScreenController instance;

    [Tooltip("Screen pushed when the scene starts")]
    public string startScreen;

    public List<EventDelegate> onScreenStackChanged = new List<EventDelegate>();

    private readonly List<IScreen> stack = new List<IScreen>();

    public IScreen current
    {
        get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
    }

    public string currentScreen
    {
        get { return current != null ? current.name : string.Empty; }
    }

    public int stackScreenCount
    {
        get { return stack.Count; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(startScreen))
            PushScreen(startScreen);
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static GameObject Resources_Load(string name)
    {
        return Resources.Load<GameObject>(name);
    }

    /// <summary>
    /// Platform-specific parts of a screen are switched by filter components; this build has none.
    /// </summary>
    public static void UpdatePlatformFilterComponents(Component root)
    {
    }

    #region Screens
    public T GetScreen<T>(bool create = true) where T : IScreen
    {
        T screen = GetComponentInChildren<T>(true);
        if (screen == null && create)
        {
            var go = Create(typeof(T).Name);
            if (go != null)
            {
                screen = go.GetComponent<T>() ?? go.AddComponent<T>();
            }
        }
        return screen;
    }

    IScreen GetScreen(string screenName)
    {
        foreach (var s in GetComponentsInChildren<IScreen>(true))
        {
            if (s.name == screenName)
                return s;
        }
        var go = Create(screenName);
        if (go == null)
            return null;
        // A prefab without a screen script (a plain popup) gets the base screen.
        return go.GetComponent<IScreen>() ?? go.AddComponent<IScreen>();
    }

    /// <summary>
    /// The prefab is cloned inactive, so the screen's Awake and OnEnable run on its first push.
    /// </summary>
    GameObject Create(string screenName)
    {
        var prefab = Resources_Load(screenName);
        if (prefab == null)
        {
            Debug.LogError("ScreenController: no screen " + screenName);
            return null;
        }
        bool wasActive = prefab.activeSelf;
        prefab.SetActive(false);
        var go = Instantiate(prefab, transform);
        prefab.SetActive(wasActive);
        go.name = screenName;
        return go;
    }

    void Prepare(IScreen screen)
    {
        if (screen.GetComponent<ScreenInput>() == null)
            screen.gameObject.AddComponent<ScreenInput>();
    }

    public void SetScreenInputAccept(IScreen screen, bool accept)
    {
        screen.input.inputAccept = accept;
    }

    public bool IsTop<T>() where T : IScreen
    {
        return current != null && current.GetComponent<T>() != null;
    }

    public bool ScreenInStack<T>() where T : IScreen
    {
        return stack.Exists(s => s.GetComponent<T>() != null);
    }

    public bool ScreenIsActive<T>() where T : IScreen
    {
        T screen = GetScreen<T>(false);
        return screen != null && screen.gameObject.activeInHierarchy;
    }
    #endregion

    #region Push and pop
    /// <summary>
    /// pushCurrent keeps the current screen in the stack under the new one (otherwise it is popped);
    /// showInAdvance leaves it shown. A screen already in the stack is not pushed again unless
    /// ignoreSameId.
    /// </summary>
    public IScreen PushScreen(string screenName, bool pushCurrent = true, bool showInAdvance = false, bool ignoreSameId = false)
    {
        var screen = GetScreen(screenName);
        if (screen != null)
            Push(screen, pushCurrent, showInAdvance, ignoreSameId, false);
        return screen;
    }

    /// <summary>
    /// The current screen stays in the stack under the new one; transition is the screens' animation,
    /// which this build does not play. destroyPrevScreen takes the screen's earlier place in the
    /// stack away, so it comes back on top.
    /// </summary>
    public T PushScreen<T>(bool transition = true, bool showInAdvance = false, bool destroyPrevScreen = false) where T : IScreen
    {
        T screen = GetScreen<T>();
        if (screen != null)
            Push(screen, true, showInAdvance, false, destroyPrevScreen);
        return screen;
    }

    public T PushPopup<T>() where T : IScreen
    {
        return PushScreen<T>(true, true);
    }

    public IScreen PushPopup(string screenName)
    {
        return PushScreen(screenName, true, true);
    }

    public IScreen PushPopup(IScreen screen)
    {
        Push(screen, true, true, false, false);
        return screen;
    }

    void Push(IScreen screen, bool pushCurrent, bool showInAdvance, bool ignoreSameId, bool destroyPrevScreen)
    {
        Prepare(screen);
        if (destroyPrevScreen)
            stack.Remove(screen);
        if (!ignoreSameId && stack.Contains(screen))
            return;

        IScreen prev = current;
        // The new screen is on the stack before the old one is hidden, so hooks of the old one see it.
        stack.Add(screen);
        if (prev != null)
        {
            prev.OnLoseFocus();
            prev.input.inputAccept = false;
            if (!pushCurrent)
            {
                stack.RemoveAt(stack.Count - 2);
                prev.OnPop();
            }
            if ((!pushCurrent || !showInAdvance) && prev != screen)
                Hide(prev);
        }
        Show(screen);
        screen.OnPush();
        screen.Activate();
        screen.input.inputAccept = true;
        EventDelegate.Execute(onScreenStackChanged);
    }

    public void PopScreen(int count = 1)
    {
        if (stack.Count == 0)
            return;
        for (int i = 0; i < count && stack.Count > 0; i++)
        {
            var screen = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            screen.OnLoseFocus();
            screen.OnPop();
            if (screen != current)
                Hide(screen);
        }
        var top = current;
        if (top != null)
        {
            Show(top);
            top.Activate();
            top.input.inputAccept = true;
        }
        EventDelegate.Execute(onScreenStackChanged);
    }

    /// <summary>
    /// Pops the screens above the topmost screen of type T; nothing when none is in the stack.
    /// </summary>
    public void PopScreenTo<T>() where T : IScreen
    {
        int index = stack.FindLastIndex(s => s.GetComponent<T>() != null);
        if (index >= 0 && index < stack.Count - 1)
            PopScreen(stack.Count - 1 - index);
    }

    /// <summary>
    /// The top screen is popped as usual; a screen inside the stack leaves it without touching the top.
    /// </summary>
    public void RemoveScreenFromStack(string screenName)
    {
        int index = stack.FindLastIndex(s => s.name == screenName);
        if (index < 0)
            return;
        if (index == stack.Count - 1)
        {
            PopScreen(1);
            return;
        }
        var screen = stack[index];
        stack.RemoveAt(index);
        screen.OnPop();
        if (!stack.Contains(screen))
            Hide(screen);
        EventDelegate.Execute(onScreenStackChanged);
    }

    void Show(IScreen screen)
    {
        if (!screen.gameObject.activeSelf)
            screen.gameObject.SetActive(true);
    }

    void Hide(IScreen screen)
    {
        if (!screen.gameObject.activeSelf)
            return;
        screen.Deactivate();
        screen.gameObject.SetActive(false);
        screen.OnDeactivate();
    }
    #endregion

    /// <summary>
    /// The bank is opened on top of the current screen; the transition names the reason for analytics.
    /// </summary>
    public void ShowBank(Transition2Bank transition, Money price)
    {
        ShowBank(transition.ToString(), price.premium > 0 ? Money.Type.Premium : Money.Type.Common);
    }

    /// <summary>
    /// The bank shows the packs of the money type asked for.
    /// </summary>
    public void ShowBank(string transition, Money.Type type)
    {
        BankScreen.Transition = transition;
        GetScreen<BankScreen>().moneyType = type;
        PushScreen<BankScreen>(true);
    }
}
