/*
 * Car card for race results that also shows one of the win, lose or crash markers; None hides all
 * three, and unassigned markers are skipped.
 */
using UnityEngine;

public class CarTextureWinScreen : CarTexture
{
	public enum RaceResultType
	{
		None,
		Win,
		Lose,
		Crash
	}

	[SerializeField] private GameObject crash;
	[SerializeField] private GameObject win;
	[SerializeField] private GameObject lose;

	public void SetRaceResult(RaceResultType type)
	{
		if(win) win.SetActive(type == RaceResultType.Win);
		if(lose) lose.SetActive(type == RaceResultType.Lose);
		if(crash) crash.SetActive(type == RaceResultType.Crash);
	}
}
