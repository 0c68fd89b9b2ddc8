/*
 * Result screen for an underground event. The static isWin, read on each push, picks the win or
 * lose section and place widget, and a win shows the current tournament's money reward.
 */
using UnityEngine;

public class GSUndergroundWinScreen : IScreen
{
		public static bool isWin;

		[SerializeField] GameObject winGO;
		[SerializeField] GameObject loseGO;
		[SerializeField][Header("Win info")] UILabel money;
		[SerializeField] ChampionshipPlaceResult champPlaceResultWin;
		[SerializeField][Header("Lose info")] ChampionshipPlaceResult champPlaceResultLose;

		/// <summary>
		/// With the custom #,# pattern a reward of 1234567 prints with group separators, while 0
		/// prints as an empty string.
		/// </summary>
		[SerializeField] string moneyFormat = "{0:#,#}";

		ChampionshipPlaceResult champPlaceResult { get { return isWin ? champPlaceResultWin : champPlaceResultLose; } }

		void Awake() {
				money.text = "0";
		}

		public override void OnPush() {
				base.OnPush();
				Repaint();
		}

		private void Repaint() {
				winGO.SetActive(isWin);
				loseGO.SetActive(!isWin);

				if (isWin && Tournament.current) {
						money.text = string.Format(moneyFormat, Tournament.current.GetMoneyReward());
				}

				champPlaceResult.UpdatePlaceGroup(0);
		}
}
