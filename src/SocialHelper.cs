/*
 * Keeps one social-platform component alive across scenes and runs its cloud and achievement work
 * one job at a time. Awake lets only the first instance survive, has the factory attach the
 * platform, copies the save text and image into it, hooks the settings save event and starts a
 * cloud load. Public methods mostly set flags or queue data; Update then starts at most one job
 * per frame through StartProcess, and the busy flag blocks new jobs until the running one ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SocialHelper : MonoBehaviour
{
	
	public static SocialHelper instance { get; protected set; }
	
	private SocialBase platform;

	public bool isSignIn {
		get { return platform.IsSignIn(); }
	}
	
	public bool busy { get; protected set; }
	public bool loadingProfile { get; protected set; }
	
	public bool associated {
		get { return platform.IsAssociated(); }
	}
	
	public bool cloudSaveEnabled {
		get { return platform.IsCloudSaveEnabled(); }
	}
	
	public Texture2D savedImage;
	
	public string fakeDeviceId = string.Empty;
	
	public string userId {
		get { return platform.UserId(); }
	}
	
	public string deviceId {
		get { return platform.DeviceId(); }
	}
	
	public string userName {
		get { return platform.UserName(); }
	}
	
	public string avatarUrl {
		get { return platform.AvatarUrl(); }
	}
	
	public Texture2D avatar {
		get { return platform.Avatar(); }
	}
	
	[Multiline(8)]
	public string icloudErrorText;
	
	public string saveDescr = "Save game at {0}.";
	
	void Awake()
	{
		// A second copy, such as one from a reloaded scene, destroys its own object, so only the
		// first instance and its platform remain.
		if (instance) {
			Destroy (this.gameObject);
			return;
		}
		Debug.Log ("Social: Awake ");
		
		instance = this;
		DontDestroyOnLoad (this.gameObject);
		
		platform = SocialPlatformFactory.AddPlatform(gameObject);
		// The platform builds its save text from its own saveDescr, so the inspector values are
		// copied before any cloud work starts.
		platform.saveDescr = saveDescr;
		platform.savedImage = savedImage;

		Settings.Instance.OnSave += SaveToCloud;
		Debug.Log ("Social: inited " + platform.Name());
		
		if (cloudSaveEnabled) {
			Debug.Log ("Social: platform.LoadFromCloud");
			StartProcess (platform.LoadFromCloud(false));
		}
			
	}
	
	void OnDestroy()
	{
		// Only the surviving instance unsubscribes; copies destroyed in Awake never subscribed.
		if (Settings.Instance && instance == this) {
			Settings.Instance.OnSave -= SaveToCloud;
			Debug.Log ("Social: destroyed");
		}
	}

	
	void Update()
	{
		if (!busy) {
			// A pending save wins over pending achievements; each is cleared once its job starts,
			// and anything queued while busy waits for the next idle frame.
			if (cloudSaveEnabled && platform.needSave) {
				Debug.Log ("Social: platform.SaveToCloud");
				StartProcess (platform.SaveToCloud(false));
				platform.needSave = false;
			} else if (associated && achievementsData != null) {
				Debug.Log ("Social: platform.UpdateAchievements");
				StartProcess (platform.UpdateAchievements(achievementsData));
				achievementsData = null;
			}
		}
	}
	
	void StartProcess(IEnumerator coroutine, System.Action callback = null)
	{
		if (busy) {
			Debug.Log ("Social: Couldn't start new coroutine because previous is running!");
			return;
		}
		
		// StopAllCoroutines runs only when busy is false, so it ends stray coroutines started
		// outside StartProcess, such as the one from ShowSigninUI.
		StopAllCoroutines();
		StartCoroutine(_StartProcess(coroutine, callback));
	}
	
	
	IEnumerator _StartProcess(IEnumerator coroutine, System.Action callback = null)
	{
		// busy stays true until the wrapped coroutine finishes; the callback runs after busy is
		// cleared, so it may start another job.
		busy = true;
		
		yield return StartCoroutine(coroutine);
		
		busy = false;
		if (callback != null) {
			callback();
		}
	}
	
	Dictionary<string, float> achievementsData = null;
	
	public void AssociateWithGameNetwork()
	{
		Debug.Log ("Social: platform.AssociateWithGameNetwork");
		StartProcess(platform.AssociateWithGameNetwork (), ShowMsgBoxIfNotConnected);
	}

	public void SignIn()
	{
		StartProcess(ForceSignIn());
	}

	public bool SaveDataMismatches(NetworkModel.GoogleSave save)
	{
		return platform.SaveDataMismatches(save);
	}

	public void LoadFromCloud()
	{
		Debug.Log ("Social: platform.LoadFromCloud");
		StartProcess (platform.LoadFromCloud(false));
	}

	/// <summary>
	/// Only sets the flag; Update performs the save when no job is running.
	/// </summary>
	public void SaveToCloud()
	{
		Debug.Log ("Social: SaveToCloud");
		platform.needSave = true;
	}
	
	/// <summary>
	/// A later call before Update picks up the data replaces the earlier data rather than merging
	/// with it.
	/// </summary>
	public void UpdateAchievements(Dictionary<string, float> data)
	{
		Debug.Log ("Social: UpdateAchievements");
		achievementsData = data;
	}
	
	public void ShowAchievementsUI()
	{
		Debug.Log ("Social: ShowAchievementsUI");
		if (!isSignIn) {
			ShowMsgBoxIfNotConnected();
		} else {
			platform.ShowAchievementsUI();
		}
	}

	public void ShowSigninUI()
	{
		Debug.Log ("Social: ShowAchievementsUI");
		StartCoroutine(ShowSignIn());
	}
	
	IEnumerator ForceSignIn()
	{
		if (!isSignIn) {
			yield return StartCoroutine(platform.SignIn());
		}
		if (!isSignIn) {
			ShowMsgBoxIfNotConnected();
		}
	}
	
	IEnumerator ShowAchievements()
	{
		if (!isSignIn) {
			yield return StartCoroutine(platform.SignIn());
		}
		
		if (!isSignIn) {
			ShowMsgBoxIfNotConnected();
		} else {
			platform.ShowAchievementsUI();
		}
	}

	IEnumerator ShowSignIn()
	{
		if (!isSignIn) {
			yield return StartCoroutine(platform.SignIn());
		}
		
		if (!isSignIn) {
			ShowMsgBoxIfNotConnected();
		}
	}

	void ShowMsgBoxIfNotConnected()
	{
		if (!isSignIn) {
			Debug.Log ("Cann`t sign in...");
			if (ScreenController.instance) {
				MsgBox.ShowMsgBox("You should authorize to proceed.", (EventDelegate)null);
			}
		}
	}

	void OnApplicationQuit ()
	{
		Debug.LogError("KILL PROCESS!!!");
		var threads = System.Diagnostics.Process.GetCurrentProcess().Threads;
		foreach (System.Threading.Thread thread in threads) {
			thread.Abort();
		}
			
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}
	
}
