/*
 * Opens an external web page in the browser when its button is clicked.
 */
using UnityEngine;

public class MoreGamesButton : MonoBehaviour {

	void OnClick () {
		Application.OpenURL("https://games.example/more");
    }
}
