/*
 * Base map pin tied to a LevelsSequence. It derives availability, completion and progress from its
 * chapter, and on enable paints the title, progress bar, completion animation and a person icon.
 * Turning its UIToggle on raises OnClickAction. A pin with a locatorName hides its widgets, then
 * one frame after Start or enable anchors its widget to a named AttachPoint transform and reads
 * that point's angle. Subclasses override isAvailable, isLocked, isCompleted and progress01 to
 * change these rules.
 */
using System.Collections;
using UnityEngine;

public class MapPin : MonoBehaviour
{
    public virtual bool isAvailable
    {
        get { return levels.ChapterIsAvailable(ignoreHiddenState); }
    }

    public virtual bool isLocked
    {
        get { return false; }
    }

    public virtual bool isCompleted
    {
        // A Slalom pin never counts as completed, and a chapter with enableLastLevel set stays
        // open even after it is finished.
        get { return gameMode != GameMode.Slalom && levels.ChapterIsCompleted() && !levels.enableLastLevel; }
    }

    public string chapterName
    {
        get
        {
            return levels.chapterName;
        }
    }

    public string description
    {
        get
        {
            return levels.description;
        }
    }

    public virtual float progress01
    {
        get
        {
            // Completed share of the sequence, e.g. 3 of 12 levels gives 0.25.
            return (float)levels.GetCompletedLevels().Count / (float)levels.levelsSequence.Count;
        }
    }

    public float Angel
    {
        get
        {
            // Attaches the locator on demand, so the angle comes from the AttachPoint even if it
            // is read before the coroutine has run.
            if (locator == null)
                AttachLocator();
            return _angel;
        }
        set
        {
            _angel = value;
        }
    }

    public enum GameMode
    {
        Story,
        Ladder,
        Slalom,
        Tournament,
        Tutorial,
        UpgradeShop,
        DailyRace,
        StoryBoss,
        Workshop,
        OnlineLadder,
        BlackMarket,
        SplitScreen,
        ATV,
    }

    public string locatorName;
    public Transform locator;

    public GameMode gameMode;

    public UILabel title;
    public UISprite succeedBar;

    public LevelsSequence levels;
    public Animator animator;

    public UITexture icon;
    public UITexture iconShadow;

    public MapPaintData mapPaintData;

    public bool ignoreHiddenState = false;
    float _angel = 0;

    UIToggle _toggle;
    public event System.Action OnClickAction;

    UIWidget _widget;

    public UIToggle toggle { get { return _toggle; } }
    protected UIWidget cachedWidget
    {
        get
        {
            if (_widget == null)
                _widget = GetComponent<UIWidget>();
            return _widget;
        }
        set { _widget = value; }
    }

    #region MonoBehaviour
    protected virtual void Awake()
    {
        _toggle = GetComponent<UIToggle>();
        // onChange is hooked only when the toggle exists and is enabled at Awake; a toggle enabled
        // later never raises clicks.
        if (_toggle && _toggle.enabled)
            _toggle.onChange.Add(new EventDelegate(() =>
            {
                OnSelect(_toggle.value);
            }));

        // Widgets stay hidden until the locator is attached, so the pin does not show for a frame
        // at an unanchored position.
        if (!string.IsNullOrEmpty(locatorName))
            SetVisible(false);
    }

    void SetVisible(bool activate)
    {
        foreach (var item in GetComponentsInChildren<UIWidget>())
        {
            item.enabled = activate;
        }
    }

    void Start()
    {
        StartCoroutine(WaitAndAttachLocator());
    }

    protected virtual void OnEnable()
    {
        if (title)
            title.text = chapterName;

        if (succeedBar)
            succeedBar.fillAmount = progress01;

        if (animator)
            animator.SetBool("complete", isCompleted);

        // The icon shows the person of the last available level; FettyWap and Monty both use the
        // DaFly texture.
        if (isAvailable && icon != null && mapPaintData != null)
        {
            var level = levels.LastAvailableLevel(LevelData.Difficulty.Nothing);
            if(level != null)
            {
                var person = level.personOnMap;
                if(person == LevelData.Comics.PersonList.FettyWap || person == LevelData.Comics.PersonList.Monty)
                    person = LevelData.Comics.PersonList.DaFly;
                if (iconShadow != null)
                    iconShadow.mainTexture = mapPaintData.GetTexNameForPin(person);
                icon.mainTexture = mapPaintData.GetTexNameForPin(person);
            }
        }

        // Unavailable or completed pins lose both toggle and collider, so they cannot be selected.
        if (_toggle)
            _toggle.enabled = isAvailable && !isCompleted;

        Collider cld = GetComponent<Collider>();
        if (cld)
            cld.enabled = isAvailable && !isCompleted;

        // OnDisable cleared the anchor, so a pin re-enabled with a locator hides itself and
        // re-anchors on the next frame.
        if (locator)
        {
            SetVisible(false);
            StartCoroutine(WaitAndAttachLocator());
        }
    }

    protected void OnDisable()
    {
        // A typed null variable makes the call pick the Transform overload of SetAnchor, which
        // clears the anchor.
        Transform nullTransform = null;
        cachedWidget.SetAnchor(nullTransform);
    }

    void AttachLocator()
    {
        locator = AttachPoint.GetTransformByName(locatorName);

        cachedWidget.SetAnchor(locator);
        Angel = AttachPoint.GetAngle(locatorName);
    }

    /// <summary>
    /// Waits one frame, then shows the widgets whether or not a locator name is set.
    /// </summary>
    IEnumerator WaitAndAttachLocator()
    {
        yield return null;

        SetVisible(true);

        if (!string.IsNullOrEmpty(locatorName))
        {
            AttachLocator();
        }
    }
    #endregion

    #region events
    void OnSelect(bool selected)
    {
        if (selected)
            OnClick();
    }

    void OnClick()
    {
        // Forces the toggle on before raising OnClickAction, so listeners see the pin as selected.
        if (_toggle && !_toggle.value)
            _toggle.value = true;

        if (OnClickAction != null)
            OnClickAction();
    }
    #endregion
}
