/*
 * Drives the tournament strip on the map screen. UpdateBar reads the selected pin and championship
 * state and moves two state machines: one for the timer and description, one for the map race
 * button versus the paid-entry group. Each state setter returns early when nothing changed, so
 * UpdateBar can run repeatedly without restarting timers. Both states start at Last, which
 * UpdateBar never requests, so the first call always applies. mapScreen must be assigned first,
 * since both UpdateBar and the race state read it.
 */
using UnityEngine;

public class TournamentBar : MonoBehaviour
{
    [Header("Timer")]
    public TimerContainer timer;

    [Header("Description")]
    public UILabel descriptionLabel;

    [Header("Race")]
    public GameObject payRaceGroup;
    public UILabel racePriceLabel;
    public UIButton raceBuyButton;

    [SerializeField]
    private GameObject buttonsRoot;

    /// <summary>
    /// Premium cost to race without a ticket, read from booster data in Awake.
    /// </summary>
    private Money racePrice;
    /// <summary>
    /// Last flag passed to UpdateRaceButton; applied to the map race button on entering Disabled or
    /// Ticket.
    /// </summary>
    private bool raceButtonState = false;

    [Header("Messages")]
    public string noInternetConnection = "Internet connection needed to taking part in championship!";
    public string inProgress = "Championship ends in:";

    public string nextIn = "Championship starts in:";
    public string willBeAnonced = "Championship to be announced soon";
    public string singIn = "SignIn";
    public string rules = "Rules";

    private TimerState timerState = TimerState.Last;
    private RaceState raceState = RaceState.Last;

    private enum TimerState
    {
        Disabled,
        NoInternet,
        InProgress,
        NextIn,
        WillBeAnonced,
        Last
    }

    private enum RaceState
    {
        Disabled,
        Ticket,
        Payment,
        Last
    }

    public MapScreen mapScreen { get; set; }

	void Awake()
	{
		// Booster data must be loaded before the price is read from it.
		UpgradeData2.CheckLoaded();
		
		racePrice = new Money(0, UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "PremiumPrice"));
        racePriceLabel.text = racePrice.premium.ToString();
        raceBuyButton.onClick.Add(new EventDelegate(BuyRace));
	}

    /// <summary>
    /// On a successful payment it starts the tournament with true; otherwise it opens the bank with
    /// this price.
    /// </summary>
    public void BuyRace()
    {
        if (racePrice.SpendIt(Money.SpendType.SkipTournamentTimer))
        {
            mapScreen.StartTournament(true);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BuyTournamentFromBar, racePrice);
        }
    }

	/// <summary>
	/// Toggles only the timer and description objects; the buttons root is set by each case of the
	/// timer-state setter.
	/// </summary>
	private void SetState(bool timerState = false, bool descriptionState = false, bool actionButtonState = false)
    {
        timer.gameObject.SetActive(timerState);
        descriptionLabel.gameObject.SetActive(descriptionState);
    }

    /// <summary>
    /// Timers start only on entering InProgress or NextIn, each fed by championship seconds; the
    /// buttons root is hidden only in Disabled and NoInternet.
    /// </summary>
    private void SetState(TimerState state)
    {
        if (state == timerState)
            return;

        timerState = state;
        switch (timerState)
        {
            case TimerState.Disabled:
                SetState(false, false, false);
                buttonsRoot.SetActive(false);
                break;
            case TimerState.NoInternet:
                SetState(false, true, false);
                descriptionLabel.text = noInternetConnection;
                buttonsRoot.SetActive(false);
                break;
            case TimerState.InProgress:
                SetState(timerState: true, descriptionState: true, actionButtonState: true);
                descriptionLabel.text = inProgress;
                timer.StartTimer(EndsInTimer, true);
                buttonsRoot.SetActive(true);
                break;
            case TimerState.NextIn:
                SetState(true, true, true);
                descriptionLabel.text = nextIn;
                timer.StartTimer(StartsInTimer, true);
                buttonsRoot.SetActive(true);
                break;
            case TimerState.WillBeAnonced:
                SetState(false, true, false);
                descriptionLabel.text = willBeAnonced;
                buttonsRoot.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Stores the caller's flag and returns whether the race button may show: false whenever
    /// payment is required, since the pay group takes its place.
    /// </summary>
    public bool UpdateRaceButton(bool mainState)
    {
        raceButtonState = mainState;

        return mainState && raceState != RaceState.Payment;
    }

    private void SetState(RaceState state)
    {
        if (state == raceState)
            return;

        raceState = state;
        switch (raceState)
        {
            // Disabled and Ticket both show the map race button per the stored flag.
            case RaceState.Disabled:
            case RaceState.Ticket:
                payRaceGroup.SetActive(false);
                mapScreen.raceButton.gameObject.SetActive(raceButtonState);
                break;
            case RaceState.Payment:
                payRaceGroup.SetActive(true);
                mapScreen.raceButton.gameObject.SetActive(false);
                break;
        }
    }


    /// <summary>
    /// Timer callbacks truncate the championship's seconds to whole ints.
    /// </summary>
    private int EndsInTimer()
    {
        return (int)(Championship.Instance.ChampionshipEndsInSeconds);
    }

    private int StartsInTimer()
    {
        return (int)(Championship.Instance.StartsInSeconds);
    }

    /// <summary>
    /// Non-tournament pins disable both parts. Race state is Disabled on a failed car class check,
    /// Ticket with at least one ticket, else Payment. Timer state goes by priority: tutorial not
    /// passed, no internet, announced later, not started, in progress; e.g. an offline player past
    /// the tutorial sees the no-internet text even while a championship runs.
    /// </summary>
    public void UpdateBar(UIButton raceButton)
    {
        MapPin pin = mapScreen.currentPin;
        if (pin == null || pin.gameMode != MapPin.GameMode.Tournament)
        {
            SetState(TimerState.Disabled);
            SetState(RaceState.Disabled);
            return;
        }

        if (!mapScreen.carClassCheck)
            SetState(RaceState.Disabled);
        else
            SetState((Championship.Instance.TicketsCount > 0) ? RaceState.Ticket : RaceState.Payment);

        if (!Championship.TutorPassed)
            SetState(TimerState.Disabled);
        else if (Application.internetReachability == NetworkReachability.NotReachable)
            SetState(TimerState.NoInternet);
        else if (Championship.Instance.WillBeAnnounced)
            SetState(TimerState.WillBeAnonced);
        else if (!Championship.Instance.Started)
            SetState(TimerState.NextIn);
        else
            SetState(TimerState.InProgress);
    }
}
