/*
 * Fills one leaderboard row from a championship player record, mapping its car class and booster
 * list into the game's own types; a null record clears the row instead.
 */
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;

public class GSResultTableItem : MonoBehaviour
{
		[SerializeField] UILabel nickname;
		[SerializeField] UILabel vpScore;
		[SerializeField] CarClassLabel carClass;
		[SerializeField] CarRaitingLabel carRating;
		[SerializeField] CarBooster carBooster;

		/// <summary>
		/// Resets only the name, score and rating; car class and boosters keep their last values.
		/// </summary>
		public void Clear() {
				nickname.text = string.Empty;
				vpScore.text = string.Empty;
				carRating.rating = 0f;
		}

		public void LoadInfo(ChampionshipLeaderboardPlayerInfo playerInfo) {
				if (playerInfo == null) {
						Debug.LogError("playerInfo is null!");
						Clear();
						return;
				}

				nickname.text = playerInfo.NickName;
				vpScore.text = playerInfo.VictoryPoints.ToString();
				carClass.carClass = (InfoCarData.CarClass)playerInfo.CarClass;
				SetBoosters(playerInfo.Boosters);
				carRating.rating = playerInfo.CarRank;
		}

		/// <summary>
		/// A null list yields an empty container, so the booster display is still refreshed.
		/// </summary>
		private void SetBoosters(System.Collections.Generic.List<BoosterType> boosters) {
				var cont = new BoosterData.BoostersContainer();
				if (boosters != null) {
						for (int i = 0; i < boosters.Count; i++) {
								cont.Add((BoosterData.Type)boosters[i], 0f, 1, 0);
						}
				}
				carBooster.SetBoosters(cont, false);
		}
}
