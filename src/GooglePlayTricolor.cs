/*
 * Links the social layer to Google Play Games. Awake configures and activates the Play Games
 * platform, runs the base setup, then may start the sign-in coroutine, which sends one
 * authentication request and yields each frame until its callback fires. Identity, achievement and
 * UI calls are passed on to the active Play Games instance.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayTricolor : SocialBaseTricolor
{
	private ISavedGameMetadata game;
	
	private bool wasConverted = false;
	
	private bool _silentAuthenticate;
	
	public string saveDescription {
		get {
			// Fills the inherited saveDescr template with the current local time, so each read
			// gives a fresh value.
			return string.Format(saveDescr, DateTime.Now);
		}
	}
	

	protected override void Awake ()
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();

		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;

		PlayGamesPlatform.Activate();
		
		base.Awake ();

		// An associated account signs in silently; otherwise an interactive attempt is made only
		// while the profile records no earlier first attempt.
		if (IsAssociated()) {
			_silentAuthenticate = true;
			StartCoroutine(SignIn());
		} else {
			if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried) {
				StartCoroutine(SignIn());
			}
		}
	}
	
	public override bool IsSignIn()
	{
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}
	
	public override string Name()
	{
		return "GooglePlayTricolor";
	}
	
	public override string UserId()
	{
		return PlayGamesPlatform.Instance.GetUserId();
	}
	
	public override string UserName()
	{
		return PlayGamesPlatform.Instance.GetUserDisplayName();
	}
	
	public override string AvatarUrl()
	{
		return PlayGamesPlatform.Instance.GetUserImageUrl();
	}

	public ISavedGameClient savedGameClient {
		get { 
			return PlayGamesPlatform.Instance.SavedGame;
		}
	}
    
    public override IEnumerator SignIn()
    {
		Log ("Try to sign into Google");
		
		bool requestDone = false;
		
		Action<bool> onAuthenticate = (bool success) =>
		{
			// Only the first callback writes the profile, storing that the attempt happened and
			// whether it succeeded; Awake reads that flag.
			if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried) {
				Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
				Settings.Instance.profile.Account.ConnectToGooglePlus = success;
				Settings.Instance.SaveProfile();
			}

			Log("Authenticate result " + success);
			
			requestDone = true;
		};
		
		PlayGamesPlatform.Instance.Authenticate(onAuthenticate, _silentAuthenticate);
		// The silent flag covers one request only; later SignIn calls are interactive.
		_silentAuthenticate = false;
		
		// wait for authentication callback to finish
		while (!requestDone) {
			yield return null;
		}
    }
	
	public override void ReportProgress(string id, double progress, Action<bool> reportRequest)
	{
		Log (string.Format("report achievement {0} progress {1}", id, progress));
		PlayGamesPlatform.Instance.ReportProgress(id, progress, reportRequest);
	}
	
	public override void ShowAchievementsUI()
	{
		PlayGamesPlatform.Instance.ShowAchievementsUI(OnShowAchievements);
	}
	
	private void OnShowAchievements(GooglePlayGames.BasicApi.UIStatus status)
	{
		// A NotAuthorized status from the dialog clears the saved connection flag, so the profile
		// no longer counts the account as connected.
		if (status == GooglePlayGames.BasicApi.UIStatus.NotAuthorized) {
			Log("User signed-out from achievements dialog");
			Settings.Instance.profile.Account.ConnectToGooglePlus = false;
			Settings.Instance.SaveProfile();

		}
	}
}
