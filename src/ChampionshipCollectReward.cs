/*
 * Fills a championship prize panel with an optional car render and name, crate icons, a VP boost
 * line, cash and silver upgrade parts. Show maps a ChampionshipPrize onto these parts, and HideAll
 * switches them all off. Crates and silver parts use fixed pools of slots: the first count slots
 * are shown, the rest hidden, and items beyond the pool size are not shown. The Execute
 * context-menu action fills empty references from children named box_1 to box_4.
 */
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;
using System.Collections.Generic;

public class ChampionshipCollectReward : MonoBehaviour {

	public const string VP_BOOST_TXT = "+{0}% VP Boost (next championship)";
	public const string IRON_SPRITE = "GUI_black_market_iron_icon";
	public const string PLATINUM_SPRITE = "GUI_black_market_platinum_icon";
	public const string IRON_TXT = "IRON CRATE";
	public const string PLATINUM_TXT = "PLATINUM CRATE";

	[SerializeField] private UITexture carRender;
	[SerializeField] private UILabel carTxt;
	[SerializeField] private UILabel cashTxt;
	[SerializeField] private UILabel vpTxt;
	[SerializeField] private UILabel crateTxt;

	[SerializeField] private List<GameObject> crateList;

	[SerializeField] private List<UpgradePart> silverModeList;

	public bool isCarRender {get {return carRender != null; }}

	public void Show(ChampionshipPrize prize, bool iswinCar){
		// The car appears only when requested and a render texture is assigned.
		if(iswinCar && isCarRender){
			ShowCar(prize.Car);
		}
		// Both crate kinds share one label and slot pool; when both counts are positive, platinum
		// runs last and its text and sprites replace the iron ones.
		ShowIron(prize.IronCrates);
		ShowPlatinum(prize.PlatinumCrates);
		// VP and cash are set whatever their values, so a zero still shows its text.
		ShowVP(prize.NextChampionshipScoreBoostInPercent);
		ShowCash(prize.Cash);
	}

	public void HideAll(){
		foreach(GameObject go in crateList){
			go.SetActive(false);
		}
		foreach(UpgradePart mod in silverModeList){
			mod.gameObject.SetActive(false);
		}
		if(carRender){
			carRender.gameObject.SetActive(false);
		}
		if(carTxt){
			carTxt.gameObject.SetActive(false);
		}
		if(vpTxt){
			vpTxt.gameObject.SetActive(false);
		}
		if(crateTxt){
			crateTxt.gameObject.SetActive(false);
		}
		SetCashGroupActive(false);
	}

	public void ShowCar(string carID){
		if(carRender){
			carRender.gameObject.SetActive(true);
			InfoCarData.LoadCarTextureAsync(carID, carRender, false);
		}
		if(carTxt){
			carTxt.gameObject.SetActive(true);
			carTxt.text = InfoCarData.instance.CarInfoByName (carID).fullName;
		}
	}

	public void ShowCash(int count){
		if(cashTxt){
			SetCashGroupActive(true);
			cashTxt.text = Money.ToStringCommon(count, true);
		}
	}

	public void ShowIron(int count){
		if(count <= 0){return;}
		ShowCrate(count, true);
	}

	public void ShowPlatinum(int count){
		if(count <= 0){return;}
		ShowCrate(count, false);
	}

	/// <summary>
	/// Example with a pool of 5: count 2 shows slots 0 and 1 with the kind's sprite and hides 2 to
	/// 4; count 7 shows all 5.
	/// </summary>
	private void ShowCrate(int count, bool isIron){
		if(crateTxt){
			crateTxt.gameObject.SetActive(true);
			crateTxt.text = isIron ? IRON_TXT : PLATINUM_TXT;
		}
		for(int i=0; i<count; i++){
			if(i < crateList.Count){
				GameObject go = crateList [i];
				go.SetActive(true);
				go.GetComponent<UISprite>().spriteName = isIron ? IRON_SPRITE : PLATINUM_SPRITE;
			}
		}
		for(int i=count; i < crateList.Count; i++){
			crateList [i].SetActive(false);
		}
	}

	public void ShowVP(int percent){
		if(vpTxt){
			vpTxt.gameObject.SetActive(true);
			vpTxt.text = string.Format(VP_BOOST_TXT, percent);
		}
	}

	private void SetCashGroupActive(bool state){
		if(cashTxt){
			// Toggles the label's parent, so the money icon and text appear together.
			cashTxt.transform.parent.gameObject.SetActive(state);
		}
	}

	/// <summary>
	/// Each category int is cast to UpgradeCategory, set to Silver grade and repainted; unused
	/// slots are hidden.
	/// </summary>
	public void ShowSilverMods(List<int> categoryList){
		for(int i=0; i<categoryList.Count; i++){
			if(i < silverModeList.Count){
                UpgradePart up = silverModeList [i];
				up.gameObject.SetActive(true);
				up.category = (UpgradeData2.UpgradeCategory)categoryList[i];
				up.grade = UpgradeData2.UpgradeGrade.Silver;
				up.Repaint();
			}
		}
		for(int i=categoryList.Count; i < silverModeList.Count; i++){
			silverModeList [i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Editor helper that fills only null or empty references: box_1 gives vpTxt, box_2 gives
	/// crateTxt and every child whose name contains "icon", box_3 gives all UpgradePart children
	/// including inactive ones, and box_4 gives cashTxt under money_icon.
	/// </summary>
	[ContextMenu("Execute")]
	private void Execute(){
		foreach(Transform tran in transform){
			if(tran.name == "box_1" && vpTxt == null){
				vpTxt = tran.FindChild("txt_crate").GetComponent<UILabel>();
			}
			if(tran.name == "box_2"){
				if(crateTxt == null){
                    crateTxt = tran.FindChild("txt_crate").GetComponent<UILabel>();
				}
				if(crateList == null || crateList.Count == 0){
					crateList = new List<GameObject>();
					foreach(Transform trn in tran){
						if(trn.name.Contains("icon")){
							crateList.Add(trn.gameObject);
						}
					}
				}
			}
			if(tran.name == "box_3"){
				if(silverModeList == null || silverModeList.Count == 0){
					silverModeList = new List<UpgradePart>(tran.GetComponentsInChildren<UpgradePart>(true));
				}
			}
			if(tran.name == "box_4" && cashTxt == null){
				cashTxt = tran.FindChild("money_icon").FindChild("money_txt_01").GetComponent<UILabel>();
			}
		}
	}
}
