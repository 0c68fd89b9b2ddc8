/*
 * Sends analytics events to Firebase and attaches screen-tracking components to UI objects.
 * PushEvent checks the name, adds the user id, flattens the dictionary into one "key=value; "
 * string and logs it as a single Firebase parameter, catching exceptions. TagEventData subclasses
 * add BaseTagEvent components to screens, toggles, map pins or multi-page views. Each component
 * re-checks its Validate rule on start, on enable or on a change event; when the rule passes, it
 * waits half a second and logs the screen name its ITagEventName yields, skipping null or empty
 * names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Firebase.Analytics;

public class TagManager : SingletonMonoBehaviour<TagManager> {

    private TagManagerEvents tagManagerEvents;
    private Dictionary<string, object> containersDict = new Dictionary<string, object>();

    void Start()
    {
        tagManagerEvents = SingletonMonoBehaviour<TagManagerEvents>.instance ?? gameObject.AddComponent<TagManagerEvents>();
    }

    static Dictionary<string, string> dictEmpty = new Dictionary<string, string>();

    public static void PushEvent(string eventName, Dictionary<string, string> dict = null)
    {
        // A bad name is only logged; the event is still sent.
        if (!Regex.IsMatch (eventName, @"^[0-9a-z_]+$", RegexOptions.IgnoreCase)) {
			Debug.LogErrorFormat ("Bad name for TagManager event ({0})!\nUse only [0-9a-z_]", eventName);
        }
        if (dict == null)
        {
            // All callers without a dictionary share this single static instance, emptied for each call.
            dictEmpty.Clear();
            dict = dictEmpty;
        }
		// The user id overwrites any userid key the caller passed, and it is written into the
		// caller's own dictionary.
		if (JcLoginServiceWorker.GetUUID () != null) {
			dict["userid"] = JcLoginServiceWorker.GetUUID ();
		}
		
		try {
			_PushEvent (eventName, dict);
		
		} catch (Exception e) {
			Debug.LogError (e.Message);
		}
	}

	static void _PushEvent (string eventName, Dictionary<string, string> dict)
	{
        var sb = StringBuilderSingleton.NewString();
        var count = dict.Count;
        var cur = 0;
        foreach (var kv in dict)
        {
            sb.Append(kv.Key);
            sb.Append("=");
            sb.Append(kv.Value);
            // The separator goes only between pairs: {a=1, b=2} gives "a=1; b=2" with no trailing
            // separator.
            if (++cur < count)
            {
                sb.Append("; ");
            }
        }
		Debug.Log ("_PushEvent " + eventName + "   " + sb.ToString ());
		FirebaseAnalytics.LogEvent (eventName, "value", sb.ToString ());
    }
}

public class TagEventNameVal : ITagEventName
{
	protected string _eventName;
	
	public TagEventNameVal(string eventName)
	{
		_eventName = eventName;
	}
	
	public virtual string GetEventName()
	{
		return _eventName;
	}
}

public class TagEventTournamentNameVal : TagEventNameVal
{
	public TagEventTournamentNameVal(string eventName) : base(eventName)
	{
	}
	
	/// <summary>
	/// Returns null outside a started championship, which makes SendEvent skip the event.
	/// </summary>
	public override string GetEventName()
	{
		if (Championship.Instance && Championship.Instance.Started) {
			return _eventName;
		}
		return null;
	}
}

public class TagEventNameFunc : ITagEventName
{
	protected Func<string> _eventName;
	
	public TagEventNameFunc (Func<string> eventName)
	{
		_eventName = eventName;
	}
	
	public string GetEventName()
	{
		return _eventName();
	}
}

public class BaseTagEvent : MonoBehaviour
{
	public ITagEventName eventName;
	
	protected bool inited = false;
	
	private Coroutine coroutine;
	private static readonly WaitForSeconds waitForEvent = new WaitForSeconds(0.5f);
	
	protected virtual void Start()
	{
		// inited is set before the first check, because OnEnable runs before Start and the
		// show-based Validate rules must fail until then.
		inited = true;
		CheckEvent();
	}
	protected virtual bool Validate()
	{
		return false;
	}
	
	protected virtual void OnEnable()
	{
		CheckEvent();
	}
	
	protected virtual void CheckEvent()
	{
		// Any pending send is cancelled first, so a change during the half-second wait either
		// replaces it or, if Validate now fails, drops it.
		if (coroutine != null) {
			StopCoroutine (coroutine);
		}
		
		if (Validate ()) {
			coroutine = StartCoroutine (SendEvent ());
		}
	}
	
	IEnumerator SendEvent()
	{
		yield return waitForEvent;
		
		string tagEvent = eventName.GetEventName();
		if (!string.IsNullOrEmpty(tagEvent)) {
		
			TagManagerEvents.LogScreen(tagEvent);
		}
	}
}

public class TagEventOnShow : BaseTagEvent
{
	protected override bool Validate()
	{
		return inited;
	}
}

public class TagEventOnToggle : TagEventOnShow
{
	protected UIToggle toggle;
	
	protected override void Start ()
	{
		toggle = GetComponent<UIToggle>();
		toggle.onChange.Add(new EventDelegate(CheckEvent));
		base.Start();
	}
	
	protected override bool Validate()
	{
		return inited && toggle != null && toggle.value;
	}
}

public class TagEventMapPin : TagEventOnToggle
{
	private MapSelector mapSelector;
	private MapLevelSelector mapLevelSelector;
	
	protected override void Start ()
	{
		mapSelector = GetComponentInParent<MapSelector> ();
		mapLevelSelector = GetComponentInParent<MapLevelSelector> ();

		mapSelector.OnMapChaged += CheckEvent;

		base.Start ();
	}
	
	protected override bool Validate()
	{
		// Passes only for the toggle of the pin inside the currently selected map.
		return base.Validate() && mapSelector.maps[mapSelector.currentIdx] == mapLevelSelector;
	}
}

public class TagEventMultiPage : TagEventOnShow
{
	public List<string> eventNames;
	
	private MultiPage multiPage;
	
	private void Start ()
	{
		multiPage = GetComponent<MultiPage>();
		multiPage.OnMapChaged += CheckEvent;
		// The name comes from the current page index at send time; an index past the end of the
		// list gives null, and no event is sent.
		eventName = new TagEventNameFunc (GetEventName);
		base.Start();
	}
	
	protected override void CheckEvent()
	{
		base.CheckEvent();
	}
	
	private string GetEventName()
	{
		if (multiPage.currentIdx < eventNames.Count) {
			return eventNames [multiPage.currentIdx];
		}
		return null;
	}
}

public class TagEventData
{
	public Type screenType;
	public ITagEventName eventName;
	public Type compType = typeof(TagEventOnShow);
	
	public virtual void Check(GameObject screen)
	{
		// The component is added only once per screen and component type; an existing one keeps
		// its old eventName.
		if (screen.GetComponent (compType) == null) {
			var tagEvent = screen.AddComponent(compType) as BaseTagEvent;
			tagEvent.eventName = eventName;
		}
	}
}

public class TagEventObjectData : TagEventData
{
	public string objectName;
	
	public override void Check (GameObject screen)
	{
		base.Check(screen.gameObject.GetFirstChildByName(objectName));
	}
}

public class TagEventMapPinData : TagEventData
{
	public LevelsSequence.RaceEventMode raceMode;
	
	public override void Check (GameObject screen)
	{
		foreach (var pin in screen.GetComponentsInChildren<MapPin>(true)) {
			if (pin.levels != null && pin.levels.mode == raceMode) {
				// Looks for the toggle on the pin first, then among its children, including
				// inactive ones.
				var toggle = pin.GetComponent<UIToggle>() ?? pin.GetComponentInChildren<UIToggle>(true);
				if (toggle.GetComponent<TagEventMapPin>() == null) {
					// The event name is a format template filled with the pin's chapter, so "{0}"
					// becomes "2" for chapter 2.
					var tagName = string.Format(eventName.GetEventName(), pin.levels.chapter);
					toggle.gameObject.AddComponent<TagEventMapPin>().eventName = new TagEventNameVal(tagName);
				}
			}
		}
	}
}

public class TagEventUpgradeScreenData : TagEventData
{
	public UpgradeData2.UpgradeCategory upgradeCategory;
	
	public override void Check (GameObject screen)
	{
		var selector = screen.GetComponent<UpgradeScreen>().upgradeCategorySelector;
		// The toggle shares its index with the category's position in the selector's list.
		var categoryIdx = selector.categories.FindIndex(a => upgradeCategory == a);
		var toggle = selector.toggles[categoryIdx];
		if (toggle.GetComponent<TagEventOnToggle>() == null) {
			toggle.gameObject.AddComponent<TagEventOnToggle>().eventName = eventName;
		}		
	}
}

public class TagEventMultiPageData : TagEventData
{
	public List<string> eventNames = new List<string>();
	
	public override void Check (GameObject screen)
	{
		var multiPage = screen.GetComponentInChildren<MultiPage>(true);
		if (multiPage.GetComponent<TagEventMultiPage>() == null) {
			// The list of page names is shared by reference with this data object.
			multiPage.gameObject.AddComponent<TagEventMultiPage>().eventNames = eventNames;
		}
	}
}
