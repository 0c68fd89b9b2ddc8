/*
 * Shows a pending loading message on whichever screen is active; PushMessage stores it statically
 * and refreshes the current screen, and Activate shows it on screens opened later.
 */
using UnityEngine;

public class LoadingMessage : IScreen
{
	private static LoadingMessage current;

	public UILabel message;
	public GameObject messageRoot;
	
	private static string loadingMessage;
	private static bool persistant;

	public static void PushMessage(string message, bool persistant=false) {
		loadingMessage = message;
		LoadingMessage.persistant = persistant;
		if (current) current.SetMessage();
	}

	public override void Activate () {
		current = this;
		SetMessage();
	}

	public override void OnDeactivate()	{
		if (current == this) {
			current = null;
		}
	}

	public void SetMessage() {
		if (loadingMessage!=null && loadingMessage.Length>0) {
			message.text = loadingMessage;
			messageRoot.SetActive(true);
			// A non-persistent message is consumed after one display, so later activations hide
			// the message root.
			if (!persistant) {
				loadingMessage=null;
			}
		} else {
			messageRoot.SetActive(false);
		}
	}

}
