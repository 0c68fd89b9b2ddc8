/*
 * Drives which pin on a map is selected. The toggles list is built from pins in the same order, so
 * `selected` indexes both lists. Awake drops null pins, builds the toggles, hides pins that are
 * unavailable and forwards each pin's click through OnMapPinClick. OnEnable refreshes visibility
 * and either restores the earlier selection or picks a default pin. ProcessEvent finds the pin
 * whose chapter completes on a given game event and pushes that event with level and progress
 * arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapLevelSelector : ToggleSelector
{
    public List<MapPin> pins = new List<MapPin>();

    public event System.Action OnMapPinClick;
    public static bool firstLaunch = true;

    #region info
    /// <summary>
    /// Builds the toggle list first if it is still empty. Returns null when `selected` is out of
    /// range, for example -1 after SetInitPin found no matching pin.
    /// </summary>
    public MapPin currentPin
    {
        get
        {
            if (toggles.Count == 0)
                InitToggleList();
            if (selected >= 0 && selected < toggles.Count)
                return toggles[selected].GetComponent<MapPin>();
            return null;
        }
    }

    /// <summary>
    /// True as soon as one non-null pin reports itself available.
    /// </summary>
    public bool isAvailable
    {
        get
        {
            for (int count = pins.Count, index = 0; index < count; index++)
            {
                var pin = pins[index];
                if (pin != null && pin.isAvailable)
                    return true;
            }
            return false;
        }
    }

    public float width
    {
        get { return GetComponent<UIWidget>().width; }
    }

    /// <summary>
    /// Car class of the first level in the Story pin's sequence, or All when the map has no Story
    /// pin.
    /// </summary>
    public InfoCarData.CarClass carClass
    {
        get
        {
            var pin = GetPinByMode(MapPin.GameMode.Story);
            if (pin)
                return pin.levels.levelsSequence[0].carClass;
            return InfoCarData.CarClass.All;
        }
    }
    #endregion

    #region MonoBehaviours
    protected override void Awake()
    {
        // Nulls are removed before the toggle list is built, so toggles stays index-aligned with
        // pins and the subscription loop below never hits a null pin.
        pins.RemoveAll((p) => p == null);
        InitToggleList();
        UpdateToggles();

        foreach (var pin in pins)
            pin.OnClickAction += Pin_OnClickAction;
    }

    void Pin_OnClickAction()
    {
        if (OnMapPinClick != null)
            OnMapPinClick();
    }

    void InitToggleList()
    {
        toggles = new List<UIToggle>();
        foreach (var pin in pins)
        {
            toggles.Add(pin.GetComponent<UIToggle>());
        }
    }

    /// <summary>
    /// With doit false, neither the selection nor firstLaunch changes. Example: pins [completed
    /// Story, open Story, Slalom] select index 1; if every Story pin is completed, the Slalom index
    /// is used; with neither, selected becomes -1. The pins index is used as a toggle index, which
    /// works because the two lists are aligned.
    /// </summary>
    public void SetInitPin(bool doit = true)
    {
        if (!doit)
            return;

        int index = pins.FindIndex(p => p.gameMode == MapPin.GameMode.Story && !p.isCompleted);
        if (index < 0)
            index = pins.FindIndex(p => p.gameMode == MapPin.GameMode.Slalom);
        selected = index;

        firstLaunch = false;
    }

    protected override void OnEnable()
    {
        UpdateToggles();

        // Visibility is refreshed first. The default pin is applied last, so on a first launch or
        // an initial swipe it replaces any restored selection.
        if (!MapScreen.initialSwipe)
            RestoreSelection();

        SetInitPin(firstLaunch || MapScreen.initialSwipe);
    }

    void UpdateToggles()
    {
        foreach (var pin in pins)
            pin.gameObject.SetActive(pin.isAvailable);
    }

    public MapPin GetPinByMode(MapPin.GameMode mode)
    {
        return pins.Find((p) => p.gameMode == mode);
    }

    /// <summary>
    /// Does nothing when the mode has no pin or its pin is unavailable. A completed pin falls back
    /// to the default pin; otherwise the toggle sharing the pin's GameObject is selected.
    /// </summary>
    public void SelectPinByMode(MapPin.GameMode mode)
    {
        var pin = GetPinByMode(mode);
        if (pin != null && pin.isAvailable)
        {
            UpdateToggles();
            if (pin.isCompleted)
            {
                SetInitPin();
            }
            else
            {
                selected = toggles.FindIndex(toggle =>
                    (toggle.gameObject == pin.gameObject));
            }
        }
    }

    /// <summary>
    /// Name of the Story pin's levels object; the map needs a Story pin for this to work.
    /// </summary>
    public string MapId()
    {
        return GetPinByMode(MapPin.GameMode.Story).levels.name;
    }

    public TournamentData GetCurrentTournament()
    {
        // The Tournament pin must be a MapPinTournament to supply tournament data.
        return (GetPinByMode(MapPin.GameMode.Tournament) as MapPinTournament).tournamentData;
    }
    #endregion

    #region Events
    /// <summary>
    /// Only the first pin whose chapter completes on evt is handled. Its arguments start with "Lvl"
    /// and the fame level. Then, for each mode in reportProgressOnComplete, every pin with an
    /// available chapter in that mode adds its mode name and completed-level count, e.g.
    /// ["Lvl","7","Story","12"]. Returns false when no pin matches.
    /// </summary>
    public bool ProcessEvent(GameEvents.Event evt)
    {
        foreach (var pin in pins)
        {
            if (pin.levels.onComplete == evt)
            {
                var args = new List<string>();
                args.Add("Lvl");
                args.Add(Fame.instance.level.ToString());
                foreach (var mode in pin.levels.reportProgressOnComplete)
                {
                    foreach (var p in pins)
                    {
                        if (p.levels && p.levels.mode == mode && p.levels.ChapterIsAvailable())
                        {
                            args.Add(p.gameMode.ToString());
                            args.Add(p.levels.GetCompletedLevels().Count.ToString());
                        }

                    }
                }

                GameEvents.Push(evt, true, args.ToArray());
                return true;
            }
        }
        return false;
    }
    #endregion
}
