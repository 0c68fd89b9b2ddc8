/*
 * Tournament pin that shows tickets. Each Ticket has an on and an off widget; held tickets show
 * on, the rest show off, and tickets beyond the widget count show as a "+n" label. Update switches
 * between Used (fewer than 3 tickets) and Full, and Used shows a countdown to the ticket refresh.
 * When the timer completes, the state becomes Last, so the next Update applies the state again.
 * The static timing fields are set once by the first Awake and shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPinTournament : MapPin
{
    #region Ticket
    [System.Serializable]
    public class Ticket
    {
        public UIWidget on;
        public UIWidget off;
        /// <summary>
        /// First child of the off widget, or null when it has none.
        /// </summary>
        internal GameObject offFx;
    }

    enum TicketsState
    {
        Used,
        Full,
        Last
    }
    #endregion

    static bool timeInited = false;

    /// <summary>
    /// Enabled pins subscribe Repaint here and unsubscribe in OnDisable.
    /// </summary>
    static event System.Action OnSkipTicket;
    static float setupTime;
    static float restoreDuration;
    static float referenceGlobalTime;
    [SerializeField] TimerContainer timer;

    [SerializeField, Header("Tickets")] GameObject ticketsGroup;
    [SerializeField] UILabel ticketCountLabel;
    [SerializeField] List<Ticket> tickets;

    public static float estimatedTime
    {
        // Seconds until the next ticket refresh; negative once that time has passed.
        get { return (float)(Championship.Instance.TicketRefreshTime - UnbiasedTime.Instance.Now()).TotalSeconds; }
    }

    public static void SetupTimer()
    {
        // Loads the booster tables if needed, then records the skip duration, the global time and
        // the unscaled time at setup.
        if(UpgradeData2.boosterData == null)
        {
            UpgradeData2.ReloadTables();
        }
        timeInited = true;
        restoreDuration = UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "Duration");
        referenceGlobalTime = Notifications.GetGlobalTime();
        setupTime = Time.unscaledTime;
    }

    TournamentData _tournamentData;
    public TournamentData tournamentData
    {
        get
        {
            if(_tournamentData == null)
                _tournamentData = GetTournamentData();
            return _tournamentData;
        }
        private set
        {
            _tournamentData = value;
        }
    }

    #region map pin
    public override bool isAvailable
    {
        get
        {
            return base.isAvailable && Championship.Instance != null && Championship.Instance.Started;
        }
    }

    public override bool isLocked
    {
        get
        {
            // Locked only when no tickets remain and a refresh is still pending.
            return Championship.Instance.TicketsCount <= 0 && estimatedTime > 0;
        }
    }
    #endregion

    /// <summary>
    /// Starts as Last, which Update never sets, so the first Update always runs SetState in full.
    /// </summary>
    TicketsState ticketsState = TicketsState.Last;


    #region MonoBehaviours
    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < tickets.Count; i++)
        {
            var fx = tickets[i].off.transform.childCount > 0 ? tickets[i].off.transform.GetChild(0) : null;
            tickets[i].offFx = fx == null ? null : fx.gameObject;
        }

        if (!timeInited)
        {
            SetupTimer();
        }

        timer.OnComplete += Timer_OnComplete;
    }

    void Timer_OnComplete()
    {
        Repaint();
        // Setting Last makes the next Update see a change, which restarts the timer if tickets are
        // still below 3.
        SetState(TicketsState.Last);
    }

    protected override void OnEnable()
    {
        // The tournament is chosen again before the base OnEnable paints the pin.
        tournamentData = GetTournamentData();

        base.OnEnable();
        Repaint();

        OnSkipTicket += Repaint;

    }

    protected void OnDisable()
    {
        OnSkipTicket -= Repaint;
    }

    void Repaint()
    {
        for (int i = 0; i < tickets.Count; i++)
        {
            // Example: 5 widgets and 2 tickets turn widgets 0 and 1 on and 2 to 4 off, with the
            // effect only on widget 2. With 7 tickets, all widgets are on and the label reads
            // "+2".
            var value = i < Championship.Instance.TicketsCount;
            tickets[i].on.gameObject.SetActive(value);
            tickets[i].off.gameObject.SetActive(!value);

            if (!value && tickets[i].offFx)
                tickets[i].offFx.SetActive(i == Championship.Instance.TicketsCount);
        }

        ticketCountLabel.cachedGameObject.SetActive(Championship.Instance.TicketsCount > tickets.Count);
        ticketCountLabel.text = string.Format("+{0}", Championship.Instance.TicketsCount - tickets.Count);
    }

    public TournamentData GetTournamentData()
    {
        // Picks the first tournament in the sequence that has no stats or fewer wins than
        // winsToPass; if all are passed, the last one. Without a non-empty sequence, the
        // TournamentData on the levels object is used.
        var seq = levels.GetComponent<TournamentSequence>();
        if (seq && seq.sequence.Count > 0)
        {
            var champStats = Settings.Instance.profile.Tournaments;
            foreach (var td in seq.sequence)
            {
                if (!champStats.ContainsKey(td.name) || champStats[td.name].Wins < td.winsToPass)
                    return td;
            }
            return seq.sequence.Last();
        }
        else
        {
            return levels.GetComponent<TournamentData>();
        }
    }

    int EstimatedSecs()
    {
        return (int)estimatedTime;
    }

    void SetState(TicketsState state)
    {
        if (ticketsState == state)
            return;

        ticketsState = state;

        var timerState = ticketsState == TicketsState.Used;

        timer.gameObject.SetActive(timerState);


        if (timerState)
        {
            // EstimatedSecs is passed as a method, not as a number.
            timer.StartTimer(EstimatedSecs, true);
        }

        Repaint();
    }

    void Update()
    {
        // Fewer than 3 tickets counts as Used.
        SetState(Championship.Instance.TicketsCount < 3 ? TicketsState.Used : TicketsState.Full);
    }
    #endregion
}
