/*
 * Binds the sound, music, vibration, unit-system and language toggles to the shared Settings and
 * saves the profile on each change. Awake wires the toggle callbacks once; OnEnable, through Init,
 * reloads toggle states from Settings every time the screen shows and snaps the toggle animators
 * to those states. Language changes are debounced by a coroutine, and when language selection was
 * enabled the chosen language is applied again on pop. The bank button state is captured in
 * OnAwake and restored in OnPop, while Init forces the button on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OptionsScreen : IScreen
{
	[SerializeField]
	protected UILabel titleLabel;
	[SerializeField]
	protected UIToggle sound;
	[SerializeField]
	protected UIToggle music;
	[SerializeField]
	protected UIToggle vibration;
	[SerializeField]
	protected UIToggle metric;
	[SerializeField]
	protected UIToggle imperial;
	[SerializeField]
	protected UILabel version;
	[SerializeField]
	protected UIButton moreGameButton;

    [SerializeField, Header("Settings")]
    protected UIToggle settings;
    [SerializeField]
    protected GameObject settingsGroup;

    [SerializeField, Header("Languages")]
    protected UIToggle languages;
    [SerializeField]
    protected GameObject languagesGroup;
    
	public List<LangToggle> langTouggles;
	protected AnimatorState vibraState;
	protected BoxCollider vibraCollider;

	protected bool langSelect = false;
	/// <summary>
	/// Holds the bank button state read in OnAwake so OnPop can put it back after Init has turned
	/// the button on.
	/// </summary>
	protected bool isBankWasEnabled = false;

	public override void OnPop ()
	{
		CarInfoDesk.Instance.bankButtonEnable = isBankWasEnabled;
		base.OnPop();
		if (langSelect)
			DoSwitch ();
	}

	[Serializable]
	public class LangToggle
	{
		public LocaleContainer.Lang lang;
		public UIToggle button;
	}

	protected void OnLang()
	{
        StartCoroutine(OnLangWait());
	}

    /// <summary>
    /// Lets only the latest OnLangWait coroutine act: each call takes a new id, and after its
    /// one-second wait it quits if a newer call has taken a higher id. E.g. taps at 0s and 0.5s get
    /// ids 1 and 2, and only id 2 switches, at 1.5s.
    /// </summary>
    private int workerId;
    IEnumerator OnLangWait()
    {
        var currId = ++workerId;
        yield return new WaitForSeconds(1f);
        if (currId != workerId)
            yield break;

        DoSwitch();
    }

	void DoSwitch()
	{
		// Switch to the slected option
		foreach (var b in langTouggles) 
		{
			// Only the first selected toggle is considered; the loop breaks after it whether or
			// not SelectLang reports a change, and saving and reloading the garage happen only
			// when it does.
			if (b.button.value) 
			{
				if (LocaleContainer.Instance.SelectLang (b.lang)) 
				{
                    Notifications.SetNotificationTranslations();
					Settings.Instance.profile.LangSelected = (int)b.lang;
					Settings.Instance.SaveProfile ();

                    ActionButton.LoadGarage ();
				}
				break;
			}
		}
	}

	void Awake ()
	{
		OnAwake ();
	}

	protected virtual void OnAwake ()
	{
		vibraState = vibration.GetComponent<AnimatorState>();
		vibraCollider = vibration.GetComponent<BoxCollider>();
        isBankWasEnabled = CarInfoDesk.Instance.bankButtonEnable;
		sound.onChange.Add (new EventDelegate (UpdateSound));
        music.onChange.Add (new EventDelegate (UpdateMusic));
		vibration.onChange.Add (new EventDelegate (UpdateVibration));

		// Starting on the settings tab and calling OnGroup directly sets both groups' visibility
		// before any change event fires.
		settings.value = true;
		settings.onChange.Add(new EventDelegate(OnGroup));
		OnGroup();

		UIEventListener.Get (metric.gameObject).onClick += delegate {
            UpdateMetric();
        };

		UIEventListener.Get (imperial.gameObject).onClick += delegate {
            UpdateImperial();
        };

		version.gameObject.SetActive (Application.platform == RuntimePlatform.Android);
		if (ScreenController.instance.ScreenInStack<GarageMenu> () && LocaleContainer.Instance) 
		{
			titleLabel.gameObject.SetActive (false);
            moreGameButton.gameObject.SetActive (!Settings.TvVersion);
            settings.gameObject.SetActive(true);
			var call = new EventDelegate (OnLang);
			for (int i = 0; i < langTouggles.Count; i++) 
			{
				langTouggles [i].button.value = LocaleContainer.Instance.Current == langTouggles [i].lang;
				langTouggles [i].button.onChange.Add (call);
			}

			langSelect = true;
		}
		else
        {
            titleLabel.gameObject.SetActive (true);
            moreGameButton.gameObject.SetActive (false);
            settings.gameObject.SetActive(false);
            languages.gameObject.SetActive(false);

            langSelect = false;
		}

	    titleLabel.gameObject.SetActive(true);
	    moreGameButton.gameObject.SetActive(false);
	    settings.gameObject.SetActive(false);
	    languages.gameObject.SetActive(false);
	}

    protected void OnGroup()
    {
        settingsGroup.SetActive(settings.value);
        languagesGroup.SetActive(!settings.value);

        // The groups' visibility just changed, so the toggle animators are resynced to their
        // values.
        StartCoroutine(ImmediatelyTransactions());
    }

	public static string Version()
	{
		return string.Format("{0}{1}{2}.{3}", GooglePlayDownloader.GetVersion().ToString (), string.Empty, string.Empty, "17165");
	}

	public static string GetVendorName(){
		return "a";
	}

	void OnEnable()
	{
		Init ();
	}

	protected virtual void Init() 
	{
		sound.value = Settings.Instance.soundEnabled;
		music.value = Settings.Instance.MusicEnabled;
		vibration.value = Settings.Instance.vibraEnabled;
		metric.value = Settings.Instance.metric;
		imperial.value = !Settings.Instance.metric;

		if (version)
			version.text = Version();

		// On devices without vibration, the vibration toggle is locked and its collider is off.
		// The music toggle is unclickable while external music plays, which matches UpdateMusic
		// leaving musicEnabled unchanged in that case.
		vibraState.locked = !HapticIntegration.HasVibra();
		vibraCollider.enabled = HapticIntegration.HasVibra();
		music.GetComponent<Collider> ().enabled = !ExternalMusicPlayer.isPlaying;


		UpdateMetricInput ();
		StartCoroutine(ImmediatelyTransactions());

        if (CarInfoDesk.Instance)
            CarInfoDesk.Instance.bankButtonEnable = true;

        ScreenController.UpdatePlatformFilterComponents(this);
	}

	IEnumerator ImmediatelyTransactions()
	{
		// Only toggles on active objects are collected, since includeInactive is not passed.
		// Immediate triggers make each animator show its value without a transition; after one
		// frame both triggers are reset so a leftover trigger cannot fire later.
		var toggles = GetComponentsInChildren<UIToggle>();

		foreach (var toggle in toggles)
		{
			var animator = toggle.GetComponent<Animator>();
			if (animator.isActiveAndEnabled)
			{
				animator.SetTrigger(toggle.value ? "immediatelyOn" : "immediatelyOff");
			}
		}

		yield return null;

		foreach (var toggle in toggles)
		{
			var animator = toggle.GetComponent<Animator>();
			animator.ResetTrigger("immediatelyOn");
			animator.ResetTrigger("immediatelyOff");
		}
	}

	protected void UpdateSound()
	{
		bool old = Settings.Instance.soundEnabled;
		Settings.Instance.soundEnabled = sound.value;
		Settings.Instance.SaveProfile();
		Settings.Instance.Apply();
		// The press sound plays only when sound goes from off to on, after Apply has enabled it.
		if (sound.value && !old)
			sound.GetComponent<PlaySound2> ().OnPress (true);
	}

	protected void UpdateMusic()
	{
		if (!ExternalMusicPlayer.isPlaying)
			Settings.Instance.musicEnabled = music.value;
		Settings.Instance.SaveProfile();
        Settings.Instance.Apply();
	}

    protected void UpdateImperial()
    {
        // Metric and imperial stay opposite: this derives metric from imperial, and UpdateMetric
        // then sets imperial back from metric, so both click paths end in the same save.
        metric.value = !imperial.value;
        UpdateMetric();
    }

    protected void UpdateMetric()
    {
        imperial.value = !metric.value;
        Settings.Instance.metric = metric.value;
        Settings.Instance.SaveProfile();
        UIKeyNavigation.SelectKeyNavigation(Settings.Instance.metric ? imperial.GetComponent<UIKeyNavigation>() : metric.GetComponent<UIKeyNavigation>());
        UpdateMetricInput();
    }

    protected void UpdateMetricInput()
    {
        StartCoroutine(this.WaitAndSetMetricInput());
    }

    protected IEnumerator WaitAndSetMetricInput()
    {
        // Collider input is set one frame later; the selected unit's collider gets input false and
        // the other true, so only the unselected unit stays clickable.
        yield return null;
        ScreenController.ScreenInput.SetColliderInput(metric.GetComponent<BoxCollider>(), !Settings.Instance.metric);
        ScreenController.ScreenInput.SetColliderInput(imperial.GetComponent<BoxCollider>(), Settings.Instance.metric);
    }

    protected void UpdateVibration() {
		Settings.Instance.vibraEnabled = vibration.value;
		Settings.Instance.SaveProfile();
	}
}
