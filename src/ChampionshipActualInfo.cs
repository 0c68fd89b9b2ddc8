/*
 * Shows UnbiasedTime's current time as day.month.year hour:minute, set on Awake and again on each
 * championship status update while enabled.
 */
using UnityEngine;

public class ChampionshipActualInfo : MonoBehaviour {

	[SerializeField] private UILabel timeTxt;

	void Awake(){
		onStatusUpdate();
	}

	void OnEnable(){
		Championship.Instance.onStatusUpdate += onStatusUpdate;
	}

	void OnDisable(){
		if(Championship.Instance){
			Championship.Instance.onStatusUpdate -= onStatusUpdate;
		}
	}

	void onStatusUpdate(){
		timeTxt.text = UnbiasedTime.Instance.Now().ToString("dd.MM.yyyy H:mm");
	}
}
