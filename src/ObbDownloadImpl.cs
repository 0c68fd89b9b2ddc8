/*
 * Holds the player on this scene until the expansion data is present and readable, then loads the
 * next scene. In the editor, or when a main OBB path exists and the "Store" resource loads, Start
 * moves on at once. Otherwise the loadLevel coroutine first waits for storage write permission,
 * which RequestPermission, PermissionCallback and OnApplicationPause set through the shared
 * granted and rationale fields. It then fetches the data, polls for the main OBB path, loads that
 * file and switches scenes.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ObbDownloadImpl : MonoBehaviour
{
	private string expPath;
	private bool downloadStarted;
	[SerializeField]
	private GameObject permissionUI;
	[SerializeField]
	private GameObject permissionUIMessageObx;
	[SerializeField]
	private UILabelLegacy permissionLabel;
	[SerializeField]
	private UIButton permissionButton;
	[SerializeField]
	private GameObject permissionOnExplain;
	private static bool _isObbAccessible;
	private bool granted;

	[SerializeField]
	private string nextScene = "Intro";
	[SerializeField]
	private string permissionText = "Access photos, media and files is needed to store graphics resources for your device";

	private bool rationale = true;
	private readonly string[] permissions = new[] { "android.permission.WRITE_EXTERNAL_STORAGE" };

	private static bool IsObbAccessible
	{
		get
		{
			// Only a successful load is cached, so each read after a failed one tries loading
			// again.
			if (!_isObbAccessible)
				_isObbAccessible = ResourcesLoader.Load("Store") != null;
			return _isObbAccessible;
		}
	}

	private void Start()
	{
		if (Application.isEditor)
		{
			ActionButton.LoadScene(nextScene);
			return;
		}

		if (!GooglePlayDownloader.RunningOnAndroid())
		{
			Debug.LogError("Use GooglePlayDownloader only on Android device!");
			return;
		}

		expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath == null)
		{
			Debug.LogError("External storage is not available!");
			return;
		}

		var mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		if (mainPath != null && IsObbAccessible)
		{
			ActionButton.LoadScene(nextScene);
			return;
		}
		else
		{
			Debug.LogWarning("Obb data is not accessible, try to load it");
			// Passing whether a main path already exists lets loadLevel skip the fetch once
			// permission is held and the resource loads.
			StartCoroutine(loadLevel(mainPath != null));
		}
	}

	protected void RequestPermission()
	{
		try
		{
			var pg = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
			// The object and method names are passed so the answer can reach PermissionCallback on
			// this object; renaming either breaks the reply.
			pg.CallStatic("GrantPermission", 1, gameObject.name, "PermissionCallback", permissions);
		}
		catch (System.Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	private void PermissionCallback(string answer)
	{

		granted = answer == "PERMISSION_GRANTED";
		if (!granted)
		{
			// Any denial other than the rationale answer hides the request button and shows the
			// explanation instead; it is saved so a later launch starts the same way.
			rationale = answer == "PERMISSION_RATIONALE";
			PlayerPrefs.SetInt("sd_perm_rationale", rationale ? 1 : 0);
		}
		Debug.Log("Answer from permissions request " + answer);

	}

	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			try
			{
				var pg = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
				// Rechecking on resume lets a permission granted in system settings end the wait
				// loop in loadLevel.
				granted = pg.CallStatic<bool>("CheckPermission", permissions[0]);
			}
			catch (System.Exception ex)
			{
				Debug.LogException(ex);
			}
		}
	}

	protected IEnumerator loadLevel(bool isObbDownloaded)
	{
		#region Check Permission
		try
		{
			var pg = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
			granted = pg.CallStatic<bool>("CheckPermission", permissions[0]);
		}
		catch (System.Exception ex)
		{
			Debug.LogException(ex);
		}

		if (!granted)
		{
			rationale = PlayerPrefs.GetInt("sd_perm_rationale", 1) == 1;

			permissionUI.SetActive(true);
			permissionLabel.text = permissionText;
			permissionButton.AddOnClick(new EventDelegate(RequestPermission));
		}

		// Both views are refreshed each frame because rationale can change in PermissionCallback
		// while this loop waits.
		while (!granted)
		{
			permissionButton.gameObject.SetActive(rationale);
			permissionOnExplain.SetActive(!rationale);
			yield return null;
		}

		if (permissionUIMessageObx)
		{
			permissionUIMessageObx.SetActive(false);
		}
		else
		{
			permissionUI.SetActive(false);
		}

		#endregion

		if (isObbDownloaded && IsObbAccessible)
		{
			ActionButton.LoadScene(nextScene);
			yield break;
		}

		GooglePlayDownloader.FetchOBB();
		string mainPath;
		do
		{
			// Polling has no time limit, so this loop runs for as long as no main path is found.
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			Debug.Log("waiting mainPath " + mainPath);
		}
		while (mainPath == null);

		if (!downloadStarted)
		{
			downloadStarted = true;

			var uri = "file://" + mainPath;
			Debug.Log("downloading " + uri);
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			yield return www;

			// On error the scene is not changed, and downloadStarted stays set.
			if (www.error != null)
			{
				Debug.Log("wwww error " + www.error);
			}
			else
			{
				ActionButton.LoadScene(nextScene);
			}
		}
	}
}
