/*
 * Shows the championship jackpot and the big-prize distance. OnEnable starts a loop that refreshes
 * both every _updateTimeSeconds. While the jackpot is loading, the loop shows a loading text;
 * otherwise it tweens the label from the last shown value to the new one, and _lastJackpotvalue
 * links consecutive tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class JackpotScreen : IScreen {

	//UIELEMENTS
	[SerializeField] private TextTweener _labelTweener;
	[SerializeField] private UILabel _jackpotLabel;
	
	[Header("Distance")]
	[SerializeField] private UILabel _distanceCountLabel;

	//OTHER
	[SerializeField] private string _textOnLoading = "loading";
	[SerializeField] private float _tweenDurationSeconds = 1f;
	[SerializeField] private float _updateTimeSeconds = 1f;
	/// <summary>
	/// The value the previous tween ended on, used as the start of the next one.
	/// </summary>
	private int _lastJackpotvalue;

    void Awake() {
        _distanceCountLabel.text = "0";
    }
	void OnEnable() {
		// Each enable starts a new refresh loop.
		StartCoroutine(UpdateLabelAsync());
		if (JcJackpotServiceHelper.IsLoading) {
            _jackpotLabel.text = _textOnLoading;
        } else {
            // Sets the value directly with no tween. Decimal.ToInt32 truncates, and throws
            // OverflowException outside the int range.
            _lastJackpotvalue = Decimal.ToInt32(JcJackpotServiceHelper.Jackpot);
            _labelTweener.value = _lastJackpotvalue;
        }
    }

	IEnumerator UpdateLabelAsync() {
		WaitForSeconds waitForSeconds = new WaitForSeconds(_updateTimeSeconds);
		while (true) {
			if (JcJackpotServiceHelper.IsLoading) {
				_jackpotLabel.text = _textOnLoading;
			} else {
				TweenText(Decimal.ToInt32(JcJackpotServiceHelper.Jackpot));
			}
			
			BigPrizeStatusResponse bigPrize = Championship.Instance.BigPrizeResponse;
			if (bigPrize != null) {
				// Shown with two decimals; for example, 3.5 becomes "3.50". The label keeps its
				// last text while no response exists.
				_distanceCountLabel.text = string.Format("{0:0.00}", Championship.Instance.BigPrizeResponse.TotalDistanceKm);
			}
			
			yield return waitForSeconds;
		}
	}

	void TweenText(int to) {
		// Tweens from the previous value. For example, 1000 to 1200 over _tweenDurationSeconds,
		// after which 1200 becomes the start of the next tween.
		_labelTweener.from = _lastJackpotvalue;
		_labelTweener.to = to;
		_labelTweener.duration = _tweenDurationSeconds;
		_labelTweener.PlayForward();
		_lastJackpotvalue = to;
	}
}
