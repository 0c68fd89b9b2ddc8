/*
 * Sends a profile that has not yet won the first tutorial level into that level. Init checks each
 * frame from the ConnectToServer or Garage scene and requests the load once. When the level is
 * already won, skipped in the editor, or the save is unsupported, ConnectToServer moves straight
 * on to Garage instead. On unsupported GPUs the hardware warning is shown as a loading message.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialFirst : TutorialBase
{
	public LevelData firstTutorial;

	public bool skipTutorialInEditor;
	/// <summary>
	/// Requires both the inspector flag and running inside the editor, so a build never skips.
	/// </summary>
	public bool skipTutorial
	{
		get
		{
			return skipTutorialInEditor && Application.isEditor;
		}
	}

	/// <summary>
	/// Static, so once a load is issued no later frame or instance of this component issues it
	/// again.
	/// </summary>
	public static bool loadRequested;

	public string hardwareWarning = "We apologize, but game is not optimized for your device configuration, so you may experience issues while playing.";
	LevelData.Comics.Phrase DeviceWarning()
	{
		LevelData.Comics.Phrase ret = new LevelData.Comics.Phrase();
		ret.person = LevelData.Comics.PersonList.JustinCarr;
		ret.action = LevelData.Comics.Phrase.PhraseAction.Nothing;
		ret.text = hardwareWarning;

		return ret;
	}

	protected override IEnumerator Activate()
	{
		yield return Init();
	}

	IEnumerator Init()
	{
		var levelsStats = Settings.Instance.profile.Stats;

		System.Func<bool> firstTutorialCompleted = () => levelsStats.ContainsKey(firstTutorial.name) && levelsStats [firstTutorial.name].IsWon;

		if(!Settings.UnsupportedSave && !skipTutorial && !firstTutorialCompleted ())
		{
			while (!firstTutorialCompleted())
			{
				var currentSceneName = SceneManager.GetActiveScene().name;
				if(!loadRequested)
				{
					if (currentSceneName == "ConnectToServer" || currentSceneName == "Garage")
					{
						if(SceneManager.GetActiveScene ().isLoaded)
						{
							LevelData firstTutorialInst = firstTutorial;
							if (GpuInfo.UnsupportedModel())
							{
								// On unsupported GPUs a copy gets the warning as its first comics
								// phrase, leaving the shared asset unchanged; the copy keeps the
								// original name so the stats lookup by name still matches, and it
								// survives the scene load.
								firstTutorialInst = GameObject.Instantiate(firstTutorial.gameObject).GetComponent<LevelData>();
								firstTutorialInst.name = firstTutorial.name;
								firstTutorialInst.comics.phrases.Insert(0, DeviceWarning());
								DontDestroyOnLoad(firstTutorialInst);
							}
							ActionButton.LoadScene
								(
									firstTutorialInst.sceneName,
									firstTutorialInst
								);

							loadRequested = true;
						}
					}
				}

				yield return null;
			}
		}
		else
		{
			if (SceneManager.GetActiveScene().name == "ConnectToServer")
			{
				if (GpuInfo.UnsupportedModel())
					LoadingMessage.PushMessage(hardwareWarning, false);

				yield return null;
				// loading garage
				ActionButton.LoadScene
					(
						"Garage"
					);
			}
		}
	}
}
