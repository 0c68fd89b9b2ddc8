/*
 * Placeholder shown while the real tournament pin is unavailable. Each LateUpdate works out a
 * state and shows the matching label. States are checked in order: fewer than 5 completed career
 * levels gives CareerLocked, no championship or one still to be announced gives SoonBeAvailable,
 * and one not yet started gives StartIn; otherwise the placeholder is hidden.
 */
using UnityEngine;

public class MapPinTournamentLocked : MapPin
{
    enum State
    {
        CareerLocked,
        SoonBeAvailable,
        StartIn,
        Hide,
    }

    [SerializeField, Space(10)] MapPinTournament tournamentPin;
    [SerializeField] GameObject root;
    [SerializeField] UILabel raceCountLabel;
    [SerializeField] UILabel soonBeAvailableLabel;
    [SerializeField] UILabel startInLabel;
    [SerializeField] TimerContainer timerStartIn;
    [SerializeField] MapPin careerPin;

    string cachedTxt;

    #region MapPin
    public override bool isAvailable
    {
        get { return !tournamentPin.isAvailable; }
	}

    public override bool isCompleted
    {
        get { return false; }
	}
    #endregion

    #region MonoBehaviours
    protected override void Awake()
    {
        // Set before base.Awake so anchoring and clearing act on root's widget rather than this
        // object's.
        cachedWidget = root.GetComponent<UIWidget>();
        base.Awake();

        // Keeps the "%num%" template, because the label's text is overwritten on every repaint.
        cachedTxt = raceCountLabel.text;
    }

    void LateUpdate()
    {
        Repaint();
    }
    #endregion

    void Repaint()
    {
        DrawState(CurrentState());
    }

    State CurrentState()
    {
        if (!isAvailable)
            return State.Hide;

        if (careerPin)
        {
            var careerProgress = careerPin.levels.GetCompletedLevels().Count;
            // Example: 3 completed career levels leave 2 races to go; the unlockAll cheat skips
            // this lock.
            var raceCount = 5 - careerProgress;
            var complitedCareer = raceCount <= 0 || CheatMenu.unlockAll;
            if (!complitedCareer)
                return State.CareerLocked;
        }

        if (Championship.Instance == null || Championship.Instance.WillBeAnnounced)
            return State.SoonBeAvailable;

        if (!Championship.Instance.Started)
            return State.StartIn;

        return State.Hide;
    }

    void DrawState(State state)
    {
        root.SetActive(state != State.Hide);
        raceCountLabel.gameObject.SetActive(state == State.CareerLocked);
        soonBeAvailableLabel.gameObject.SetActive(state == State.SoonBeAvailable);
        startInLabel.gameObject.SetActive(state == State.StartIn);

        switch (state)
        {
            case State.CareerLocked:
                var careerProgress = careerPin.levels.GetCompletedLevels().Count;
                var raceCount = 5 - careerProgress;
                raceCountLabel.text = cachedTxt.Replace("%num%", raceCount.ToString());
                break;

            case State.StartIn:
                // Restarts the countdown every LateUpdate with the current seconds until the
                // start.
                timerStartIn.StartTimer((int)Championship.Instance.StartsInSeconds, false);
                break;
        }
    }

}
