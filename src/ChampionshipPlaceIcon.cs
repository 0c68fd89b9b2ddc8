/*
 * Shows at most one icon from a list, the one at the given index; any index outside the list, such
 * as the Count that HideAll passes, hides all. The current-place call uses Championship's prize
 * index when the player is rated and hides all otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionshipPlaceIcon : MonoBehaviour {

	[SerializeField] private List<GameObject> placeIconList;

	private Championship championship {get { return Championship.Instance; }}

	public void ShowPlaceIcon(int index){
		for(int i=0; i<placeIconList.Count; i++){
			placeIconList[i].SetActive(i == index);
		}
	}

	public void HideAll(){
		ShowPlaceIcon(placeIconList.Count);
	}

	public void ShowChampionshipCurrentPlace(){
		if (championship.isRated) {
			ShowPlaceIcon(championship.currentPrizeIndex);
		}else{
			HideAll();
		}
	}
}
