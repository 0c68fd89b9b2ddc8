/*
 * Shows a jackpot amount on a label by polling shared jackpot and championship state at a fixed
 * interval. Enabling starts a coroutine whose passes hide the root while disconnected, otherwise
 * show a loading text or tween the label from the last shown amount to the current one, and keep
 * the root visible only while the big prize is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;

public class JackpotWidget : MonoBehaviour
{
    [SerializeField]
    private GameObject _root;
    [SerializeField]
    private UILabel _jackpotLabel;
    [SerializeField]
    private TextTweener _labelTweener;
    private int _lastJackpotvalue;
    [SerializeField]
    private float _updateTimeSeconds = 1f;
    [SerializeField]
    private float _tweenDurationSeconds = 1f;
    [SerializeField]
    private string _textOnLoading = "loading";

    private void OnEnable ()
    {
        // Unity runs the coroutine up to its first yield right here, so its first pass happens
        // before the lines below.
        StartCoroutine (UpdateLabelAsync ());

        if (JcJackpotServiceHelper.IsLoading) {
            _jackpotLabel.text = _textOnLoading;
            return;
        }

        _lastJackpotvalue = decimal.ToInt32 (JcJackpotServiceHelper.Jackpot);
        _labelTweener.value = _lastJackpotvalue;
    }

    private IEnumerator UpdateLabelAsync ()
    {
        // Built once and reused, so the interval is read only when the coroutine starts.
        var waitForSeconds = new WaitForSeconds (_updateTimeSeconds);

        while (true) {
            if (!Championship.Instance.Connected) {
                _root.SetActive (false);
                yield return waitForSeconds;
                continue;
            }

            if (JcJackpotServiceHelper.IsLoading) {
                _jackpotLabel.text = _textOnLoading;
            } else {
                TweenText (decimal.ToInt32 (JcJackpotServiceHelper.Jackpot));
            }

            var bigPrize = Championship.Instance.BigPrizeResponse;
            _root.SetActive (bigPrize != null && bigPrize.IsEnable);

            yield return waitForSeconds;
        }
    }

    private void TweenText (int to)
    {
        // Starting from the last shown value keeps tweens continuous: a jackpot going from 100 to
        // 150 animates 100 to 150, then the next tween starts at 150.
        _labelTweener.from = _lastJackpotvalue;
        _labelTweener.to = to;
        _labelTweener.duration = _tweenDurationSeconds;
        _labelTweener.PlayForward ();
        _lastJackpotvalue = to;
    }
}
