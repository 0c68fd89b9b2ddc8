/*
 * Turns on Firebase Analytics once Firebase reports its dependencies as available, and first tries
 * to fix them if they are not. It then tags the user. Two coroutines poll every frame until the
 * login UUID and the AppsFlyer id are non-empty. They then store these as the Firebase user id and
 * as a user property.
 */
using System.Collections;
using UnityEngine;
using Firebase;
using Firebase.Analytics;

public class FirebaseEvents : MonoBehaviour
{
	DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

	void Start()
	{
		dependencyStatus = FirebaseApp.CheckDependencies();

		if (dependencyStatus != DependencyStatus.Available)
		{
			// The status is checked again after the fix attempt. Initialization runs only if that
			// second check reports Available; otherwise the status is logged as an error.
			FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
			{
				dependencyStatus = FirebaseApp.CheckDependencies();

				if (dependencyStatus == DependencyStatus.Available)
				{
					InitializeFirebase();
				}
				else
				{
					Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
				}
			});
		}
		else
		{
			InitializeFirebase();
		}
	}

	void InitializeFirebase()
	{
		Debug.Log("Firebase. Enabling data collection.");
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

		Debug.Log("Set user properties.");
		FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
		StartCoroutine(WaitForUUID());
		StartCoroutine(WaitForAppsFlyerId());
	}

	IEnumerator WaitForUUID()
	{
		while (string.IsNullOrEmpty(JcLoginServiceWorker.GetUUID()))
		{
			yield return null;
		}
		FirebaseAnalytics.SetUserId(JcLoginServiceWorker.GetUUID());
	}

	IEnumerator WaitForAppsFlyerId()
	{
		while (string.IsNullOrEmpty(AppsFlyer.getAppsFlyerId()))
		{
			yield return null;
		}
		string appsFlyerid = AppsFlyer.getAppsFlyerId();
		Debug.Log("AppsFlyerDeviceID =>"+ appsFlyerid);
		FirebaseAnalytics.SetUserProperty("AppsFlyerDeviceID", appsFlyerid);
	}
}
