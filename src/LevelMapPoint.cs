/*
 * Sets up one level button on a map: on enable it works out whether the level is hidden, open or
 * completed, then shows, colours and links the button to match.
 */
using UnityEngine;

public class LevelMapPoint : MonoBehaviour {
	public LevelData levelData;
	public UIImageButton button;
	public State state;
	public Color enabledColor = Color.yellow;
	public Color completedColor = Color.green;

	private void OnEnable() {
		UpdateState();
		var bg = button.GetComponentInChildren<UISprite>();
		var label = button.GetComponentInChildren<UILabel>();
		bool enabled = state != State.Hide;
		bool completed = state == State.Complete;
		button.enabled = enabled;
		label.text = levelData.name;
		label.enabled = enabled;
		bg.enabled = enabled;
		bg.color = enabledColor;
		if (completed) bg.color = completedColor;
		button.GetComponent<ActionButton>().actionArgument = levelData.sceneName;
	}

	private void UpdateState() {
		if (Settings.Instance) {
			if (LevelsSequence.LevelIsComplete(levelData.name)) state = State.Complete;
			else state = CheckAvailable() ? State.Open : State.Hide;
		} else state = State.Open;
		// The cheat only lifts Hide; a completed level stays Complete.
		if (CheatMenu.unlockAll && state == State.Hide) state = State.Open;
	}

	private bool CheckAvailable() {
		var sequence = levelData.gameObject.GetComponentInParent<LevelsSequence>();
		// Levels listed as opened by default skip the progression check.
		if (sequence.defaultOpened.IndexOf(levelData) >= 0) return true;

		var result = true;
		var index = sequence.levelsSequence.IndexOf(levelData);
		// The level is open only if every earlier level in the sequence is complete, e.g. index 3
		// needs levels 0 to 2; a level missing from the sequence gets index -1, so the loop never
		// runs and it stays open.
		for (int i = index - 1; i >= 0; i--) {
			if (!LevelsSequence.LevelIsComplete(sequence.levelsSequence[i].name)) {
				result = false;
				break;
			}
		}
		return result;
	}
	
	private void OnClick() {
		Settings.Instance.levelData = levelData;
	}
	
	public enum State {
		Hide, Open, Complete
	}
}
