/*
 * Asks Android for storage write permission through a Java plugin and records the outcome in
 * isDone and hasAccess, which callers poll.
 */
using System;
using UnityEngine;

public class WriteFilePermission: MonoBehaviour
{
	bool granted = false;
	public bool isDone = false;
	public bool hasAccess = false;
	bool rationale = true;
	string[] permissions = new string[]{ "android.permission.WRITE_EXTERNAL_STORAGE" };
	protected void RequestPermission ()
	{
		try {
			AndroidJavaClass pluginClass = new AndroidJavaClass ("com.selsario.permissions.PermissionGranter");
			// The object's name and the method name are passed so the answer can come back to
			// CheckGrantedPermission.
			pluginClass.CallStatic ("GrantPermission", 3, gameObject.name, "CheckGrantedPermission", permissions);
		} catch (Exception e) {
			Debug.LogException (e);
			hasAccess = false;
			isDone = true;
		}
	}

	private void CheckGrantedPermission (string answer)
	{
		granted = answer == "PERMISSION_GRANTED";
		if (!granted) {
			rationale = answer == "PERMISSION_RATIONALE";
		}
		Debug.Log("InstagramPermission Answer from permissions request " + answer);

		isDone = true;
		// Granted and rationale answers both give access; any other answer leaves hasAccess false.
		hasAccess = granted || rationale;
	}

	public void Check ()
	{
		isDone = true;
		hasAccess = true;
	}
}
