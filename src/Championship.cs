/*
 * Keeps one persistent Unity component that talks to a championship server over Thrift (HTTP
 * transport, compact protocol) and exposes the current championship state to the game. Each call
 * builds its request on the main thread, runs a blocking Worker with retries on a new thread, and
 * a coroutine polls that thread every frame before passing the response on, so callbacks run on
 * the main thread. A status response goes through the Status setter, which re-initialises three
 * countdown timers and the rank table. Update reads those timers and a shared timeout to decide
 * when to poll again. Prize collection and rank thresholds are written into the saved profile.
 */
using System;
using com.cyrevex.dragracing.protocol.championship;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using com.cyrevex.dragracing.protocol.common;

/// <summary>
/// Reached through the static Instance property, which creates the GameObject on first use; Awake
/// keeps only the first component as the singleton.
/// </summary>
public class Championship : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of CollectPrize, only on a call that actually pays a prize.
    /// </summary>
    public static event Action OnCollectPrize;
    #region Singleton

    /// <summary>
    /// 1 * 60 * 60 * 24 = 86400, the number of seconds in one day.
    /// </summary>
    public static int DayDurartion = 1 * 60 * 60 * 24;
    public static WaitForSeconds WAIT_FOR_SECOND = new WaitForSeconds(1);

    /// <summary>
    /// Assigned in Awake, including when Instance itself calls AddComponent, because Awake runs
    /// inside that call.
    /// </summary>
    private static Championship _instance = null;
    /// <summary>
    /// Set once the singleton is destroyed, so Instance stops creating a new GameObject during
    /// shutdown and returns null instead.
    /// </summary>
    private static bool _exit = false;

    /// <summary>
    /// Lazily creates the component on first access. After OnDestroy has set _exit it returns null,
    /// so static helpers that dereference Instance throw at that point.
    /// </summary>
    public static Championship Instance
    {
        get
        {
            if (!_exit && _instance == null)
            {
                GameObject go = new GameObject("Championship");
                _instance = go.AddComponent<Championship>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Returns the current component without creating one; callers must handle null.
    /// </summary>
    public static Championship NonsafeInstance { get { return _instance; } }

    /// <summary>
    /// Points into the saved profile, not into server data. Inside this class the name also denotes
    /// the protocol type ChampionshipResult, and C# resolves each use by context.
    /// </summary>
    public static NetworkModel.ChampionshipResultInfo ChampionshipResult
    {
        get { return Settings.Instance.profile.ProgressEvents.ChampResult; }
    }

    /// <summary>
    /// True when there is no last result. Otherwise it is true only if the id stored in the profile
    /// matches the last result's Id byte for byte.
    /// </summary>
    public static bool IsCollectedPrize
    {
        get
        {
            ChampionshipResult lastres = Instance.LastResult;
            if (lastres == null)
                return true;
            return ByteArrayCompare(ChampionshipResult.ChampID, lastres.Id);
        }
    }

    /// <summary>
    /// Pays the last finished championship's prize at most once per result id; repeated calls after
    /// the first see IsCollectedPrize as true and do nothing.
    /// </summary>
    public static void CollectPrize()
    {
        ChampionshipResult result = Instance.LastResult;
        if (result == null) return;
        if (!IsCollectedPrize)
        {
            // The id is stored before the money is added, so the record of the claim is in the
            // profile before any payout side effects run.
            ChampionshipResult.ChampID = result.Id;
            if (result.Prize != null)
            {
                // The gold prize goes into the second Money slot, the same slot
                // UpdateResourcesStatusAsync uses for HARD resources.
                new Money(0, result.Prize.Gold).AddIt();
            }
            else
            {
                Debug.LogError("Championship prize is null!!!");
            }
            // Persists the stored id so the claim survives a restart.
            Settings.Instance.SaveProfile();
            // The player enters the running championship with the prize's boost; the status then shows it.
            if (Instance.Status != null)
                Instance.StartNewStage(response => Instance.Connect(false));

            if (OnCollectPrize != null)
            {
                OnCollectPrize();
            }
        }
    }

    //CHAMPIONSHIP
    public static bool TutorPassed { get { return Instance != null && (Instance.tournamentLevel.ChapterIsAvailable(true) || Tournament.current != null); } }

    /// <summary>
    /// Both a running championship (Started) and TutorPassed are required.
    /// </summary>
    public static bool IsChampionshipDay()
    {
        return Instance.Started && TutorPassed;
    }

    /// <summary>
    /// Unlike IsChampionshipDay, this does not check TutorPassed.
    /// </summary>
    public static bool IsChampionshipDayForCar(InfoCarData.CarClass carClass)
    {
        return Instance.Started && DayForCarClass == carClass;
    }
    /// <summary>
    /// Returns CarClass.Last as a "no class" value when it is not a championship day. Otherwise it
    /// looks up today's entry in Status.Days, indexed by Status.Day.
    /// </summary>
    public static InfoCarData.CarClass DayForCarClass
    {
        get
        {
            if(!IsChampionshipDay())
                return InfoCarData.CarClass.Last;

            ChampionshipStatus status = Instance.Status;
            return GetCarClass(status.Days[status.Day].BonusCarClass);
        }
    }

    /// <summary>
    /// Exact, case-sensitive name match against today's BonusCars list. The list is walked from its
    /// end; the order does not change the result.
    /// </summary>
    public static bool IsBonusCarToday(string carName)
    {
        if (!Instance.Started)
            return false;

        ChampionshipStatus status = Instance.Status;
        for (int i = status.Days[status.Day].BonusCars.Count; i > 0; i--)
        {
            if (status.Days[status.Day].BonusCars[i - 1] == carName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps protocol values by a fixed offset: proto 1 gives 11 and proto 2 gives 12, so each step
    /// in the protocol enum is one step in InfoCarData.CarClass.
    /// </summary>
    public static InfoCarData.CarClass GetCarClass(com.cyrevex.dragracing.protocol.common.CarClass proto)
    {
        return (InfoCarData.CarClass) ((int) proto - 1 + 11);
    }
    //////////
    public static bool ByteArrayCompare(byte[] first, byte[] second)
    {
        // Arrays of different lengths are unequal without comparing any elements; otherwise every
        // byte must match.
        if (first.Length != second.Length)
            return false;

        for (int i = 0; i < first.Length; i++)
            if (first[i] != second[i])
                return false;

        return true;
    }
    
    /// <summary>
    /// Every worker call in the class is sent to this address, which returns productionAddr as set
    /// on the component.
    /// </summary>
    public string ServerAddr
    {
        get
        {
            return productionAddr;
        }
    }

    #endregion

    public string productionAddr;
    public string testAddr = "http://test.champ-server.example/championship";
    public string testAddrTTV = "http://test-tv.champ-server.example/championship";

    /// <summary>
    /// Read once when UpdateGetBigPrizeStatusAsync starts, because the WaitForSeconds is built
    /// before its loop; later changes take effect only on the next OnEnable.
    /// </summary>
    public float updateBigPrizeInfoSec = 5;
    /// <summary>
    /// Read once at the start of UpdateResourcesStatusAsync, in the same way as
    /// updateBigPrizeInfoSec.
    /// </summary>
    public float updateResourcesInfoSec = 5;

    /// <summary>
    /// Countdown in unscaled seconds, decremented every frame in Update. Update reconnects when it
    /// goes negative and resets it to 60 or 600; the Status setter also sets it to 600 when no
    /// championship is running.
    /// </summary>
    public float timeout;
    /// <summary>
    /// Prize image addresses parsed from the XML at Status.Url. LoadInfo keeps an instance only
    /// when all three are non-empty.
    /// </summary>
    public class ChampionshipInfo
    {
        public string prizeUrl1;
        public string prizeUrl2;
        public string prizeUrl3;
    }

    /// <summary>
    /// Countdown that combines a server-given duration with two clocks: UnbiasedTime ticks taken at
    /// receipt, and Unity's unscaled time since the last Init or Refresh.
    /// </summary>
    public class Timer
    {
        public Timer()
        {
        }

        public void Init(int duration)
        {
            // Anchor for Refresh, so the elapsed wall-clock time can later be measured from the
            // moment the duration was received.
            receiveTime = UnbiasedTime.Instance.Now().Ticks;

            initialDuration = duration;
            startTime = Time.unscaledTime;
            secondsLeft = initialDuration;
        }

        /// <summary>
        /// Rebuilds secondsLeft from UnbiasedTime, so time that passed while the app was paused is
        /// counted. Example: duration 3600 with 600 s elapsed since receipt gives 3000, and
        /// SecondsLeft then subtracts the unscaled time since this call.
        /// </summary>
        public void Refresh()
        {
            long now = UnbiasedTime.Instance.Now().Ticks;
            secondsLeft = initialDuration - (float) TimeSpan.FromTicks(now - receiveTime).TotalSeconds;
            startTime = Time.unscaledTime;
        }

        /// <summary>
        /// Can go negative once the duration has passed. Update compares it with 0 and -5, and
        /// Started requires a value above 0.
        /// </summary>
        public float SecondsLeft()
        {
            return secondsLeft - (Time.unscaledTime - startTime);
        }

        private long receiveTime;
        private float initialDuration;
        private float startTime;
        private float secondsLeft;
    }

    /// <summary>
    /// Used only by TutorPassed, to check whether a chapter is available.
    /// </summary>
    public LevelsSequence tournamentLevel;

    /// <summary>
    /// Backing field for Status. Assign through the property so the timers and rank table stay in
    /// sync with it.
    /// </summary>
    private ChampionshipStatus _status;
    /// <summary>
    /// Both results come from the latest status response and are nulled by DoClear.
    /// </summary>
    private ChampionshipResult lastResult;
    private ChampionshipResult lastlastResult;
    /// <summary>
    /// Set by OnRaceResponse, possibly to null when a race call fails. OnBoosterResponse then
    /// adjusts it in place.
    /// </summary>
    private ChampionshipRaceResponse raceResponse;
    private BigPrizeStatusResponse bigPrizeResponse;
    private LotteryResponse lotteryResponse;

    /// <summary>
    /// Counts down to the end of the current championship day; Update reconnects when it expires.
    /// </summary>
    private Timer dayTimer = new Timer();
    /// <summary>
    /// Counts down to the end of the whole championship; Started depends on it.
    /// </summary>
    private Timer champTimer = new Timer();
    /// <summary>
    /// Counts down to the next championship's start, exposed as StartsInSeconds.
    /// </summary>
    private Timer nextChampTimer = new Timer();
    private RanksTable ranks = new RanksTable();

    /// <summary>
    /// True only around the first Connect call in Start, so Update skips its own polling decision
    /// during that call.
    /// </summary>
    private bool initialTimeout;
    /// <summary>
    /// Reset when a connect begins and set in OnStatusUpdate. It tells ConnectToChampionat whether
    /// a clearing connect got a usable answer.
    /// </summary>
    private bool wasAnswer;
    /// <summary>
    /// Handle to the pending ticket refresh, so a new schedule or a failure can stop it and at most
    /// one stays queued.
    /// </summary>
    private Coroutine _refreshTicketsInfoOnNextTTlRoutine = null;
    private ChampionshipInfo championshipInfo;

    /// <summary>
    /// A second component is disabled rather than destroyed; a disabled component gets no Update
    /// calls and does not reach OnEnable, so it runs no polling.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            enabled = false;
            return;
        }
        
        Connecting = false;
        // The singleton survives scene loads, so the timers and the polling coroutines keep
        // running.
        DontDestroyOnLoad(gameObject);

        _instance = this;
    }

    /// <summary>
    /// First status poll, without clearing cached data when it fails.
    /// </summary>
    private void Start()
    {
        initialTimeout = true;
        Connect(false);
        initialTimeout = false;
    }

    /// <summary>
    /// Only the registered instance marks the exit, so disabled duplicates being destroyed do not
    /// block Instance.
    /// </summary>
    private void OnDestroy()
    {
        if (_instance == this)
        {
            _exit = true;
            _instance = null;
        }
    }

    private void Update()
    {
        // Counts down every frame, even while a connect is in progress, so a long request shortens
        // the wait before the next poll.
        timeout -= Time.unscaledDeltaTime;

        // At most one status request runs at a time; Connecting is cleared when
        // ConnectToChampionat finishes.
        if (Connecting || initialTimeout)
            return;

        //status is null, try to request again later
        if (_status == null)
        {
            // No status has been received yet, so the server is retried every 60 s.
            if (timeout < 0)
            {
                Connect(false);
                timeout = 60f;
            }
        }
        else if (_status.__isset.id)
        {
            // The current day has ended, so a fresh status is needed for the next day.
            if (dayTimer.SecondsLeft() < 0)
            {
                if (timeout < 0)
                {
                    Connect(false);
                    timeout = 60f;
                }
                else if (dayTimer.SecondsLeft() < -5)
                {
                    // Once the day has been over for more than 5 s without a new status, the
                    // cached status is dropped. The setter zeroes all timers, and the next frames
                    // use the 60 s null branch above.
                    Status = null;
                }
            }
        }
        else
        {
            // A status without an id means no championship is running, so the server is polled
            // every 600 s.
            if (timeout < 0)
            {
                Connect(false);
                timeout = 600f;
            }
        }
    }

    /// <summary>
    /// Starts the two endless polling loops. They run on this component, so their lifetime follows
    /// it.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(UpdateGetBigPrizeStatusAsync());
        StartCoroutine(UpdateResourcesStatusAsync());
    }

    /// <summary>
    /// On resume each timer is re-synced from the unbiased clock, so the countdowns include the
    /// paused time.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            dayTimer.Refresh();
            champTimer.Refresh();
            nextChampTimer.Refresh();
        }
    }

    #region Private

    /// <summary>
    /// When offline, no request is made and Connecting is not set. With clear=true the cached
    /// championship state is wiped and listeners are notified.
    /// </summary>
    public void Connect(bool clear = true)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (clear)
                DoClear();
            return;
        }

        Connecting = true;
        StartCoroutine(ConnectToChampionat(clear));
    }

    /// <summary>
    /// Rechecks reachability, then waits frame by frame until JcConnectionHelper.JcUUID is
    /// non-empty before sending the status request.
    /// </summary>
    private IEnumerator ConnectToChampionat(bool doClear)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (doClear)
                DoClear();
            yield break;
        }

        wasAnswer = false;
        while (string.IsNullOrEmpty(JcConnectionHelper.JcUUID))
            yield return null;

        yield return StartCoroutine(StatusRequest());

        // Clears only if the caller asked for it and the server gave no usable status. This also
        // covers a locked account, because StatusRequest returns without answering.
        if (doClear && !wasAnswer)
            DoClear();

        Connecting = false;
    }

    /// <summary>
    /// Resets all cached server data through the Status setter, so the timers drop to zero, and
    /// then notifies listeners so the UI shows the cleared state.
    /// </summary>
    private void DoClear()
    {
        Status = null;
        lastResult = null;
        lastlastResult = null;
        raceResponse = null;

        if (onStatusUpdate != null)
            onStatusUpdate();
    }

    /// <summary>
    /// championshipInfo is nulled first, so a failed download or parse leaves null rather than a
    /// previous championship's addresses.
    /// </summary>
    private IEnumerator LoadInfo(string url)
    {
        championshipInfo = null;

        if (string.IsNullOrEmpty(url))
            yield break;

        WWW www = new WWW(url);
        while (!www.isDone)
            yield return null;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            yield break;
        }

        // Parse errors are logged and leave championshipInfo null.
        try
        {
            ChampionshipInfo info = FromXml(www.text);
            if (!string.IsNullOrEmpty(info.prizeUrl1) &&
                !string.IsNullOrEmpty(info.prizeUrl2) &&
                !string.IsNullOrEmpty(info.prizeUrl3))
            {
                championshipInfo = info;
            }
            else
            {
                Debug.LogError("Invalid championat info");
                yield break;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Reads a row table whose first cell is the tag, compared case-insensitively, and whose second
    /// cell is the value, or empty when it is missing. Unknown tags are ignored, and a repeated tag
    /// overwrites the earlier one. An empty table makes data.data[0] throw, which LoadInfo's catch
    /// logs.
    /// </summary>
    private ChampionshipInfo FromXml(string content)
    {
        Xml2Table.XmlData data = Xml2Table.LoadXmlFromString(content);
        ChampionshipInfo result = new ChampionshipInfo();
        
        List<string> tagRow = data.data[0]; 
        for (int i = 0; i < data.data.Count; i++)
        {
            List<string> row = data.data[i];
            if (row.Count == 0)
                continue;
            
            string tag = row[0].ToLower();

            string value = row.Count <= 1 ? string.Empty : row[1];

            if (tag.Equals("url1"))
                result.prizeUrl1 = value;
            else if (tag.Equals("url2"))
                result.prizeUrl2 = value;
            else if (tag.Equals("url3"))
                result.prizeUrl3 = value;
        }

        return result;
    }

    /// <summary>
    /// Builds the request that OnRaceResult later sends and whose ids BoosterRequest reuses. The
    /// previous race response and progress flag are reset before the Started check, so they are
    /// cleared even when no request is built.
    /// </summary>
    public void SetupRace(int raceNum, int opponentRating, NetworkModel.Car car, List<BoosterData.Type> boosters)
    {
        //reset from prev results
        raceResponse = null;
        raceRequestInProgress = false;

        if (!Started)
            return;

        raceRequest = new ChampionshipRaceRequest();
        // A fresh RequestId per race; BoosterRequest copies it so the bonus is tied to this race.
        raceRequest.RequestId = Settings.CreateNetworkId();
        raceRequest.ChampionshipId = Status.Id;
        raceRequest.ChampionshipDay = Status.Day;
        raceRequest.OpponentCarRating = opponentRating;
        raceRequest.RaceNumber = raceNum;
        // Model and RaceMod come from the car argument, while CarClass and CarRank below are read
        // from Settings.Instance.currentCar.
        raceRequest.CarId = car.Model;
        raceRequest.RaceCar = car.Upgrades.RaceMod;
        // True only when the booster list contains VPBooster; a null list gives false.
        raceRequest.PurchasedBooster = boosters != null && boosters.Contains(BoosterData.Type.VPBooster);
        raceRequest.PlayerId = SessionInfo.Instance.GetPlayerId(); 
        raceRequest.CarClass = (ChampionshipCarClass)InfoCarData.CarClassByName(Settings.Instance.currentCar.Model);
        raceRequest.Boosters = new List<BoosterType>();
        if (boosters != null)
        {
            for (int i = 0; i < boosters.Count; i++)
            {
                // Each BoosterData.Type is cast to BoosterType by its numeric value, so the two
                // enums must keep matching values.
                raceRequest.Boosters.Add((BoosterType)boosters[i]);
            }
        }
        raceRequest.CarRank = (int)Settings.Instance.currentCar.Rating;
    }

    /// <summary>
    /// The status call is tried up to three times; see Worker.
    /// </summary>
    private static StatusResult StatusWorker(string serverAddr, ChampionshipStatusRequest request)
    {
        StatusResult innerResult = new StatusResult { data = null, message = string.Empty };
        return Worker(serverAddr, (client) => client.status(request), innerResult, 3);
    }

    private IEnumerator StatusRequest()
    {
        // A locked account sends nothing, so wasAnswer stays false.
        if (Settings.Instance.profile.Account.ILocked) yield break;

        StatusResult result = null;
        ChampionshipStatusRequest request = new ChampionshipStatusRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();

        Action worker = () => { result = StatusWorker(ServerAddr, request); };

        // The Thrift call blocks, so it runs on its own thread while the coroutine yields every
        // frame until the thread ends.
        Thread oThread = new Thread(new ThreadStart(worker));
        oThread.Start();

        do
        {
            yield return null;
        } while (oThread.IsAlive);

        // When every attempt fails, the error is logged and cached state is left untouched.
        if (result.data == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            //load xml
            if (result.data != null && result.data.Status != null)
                yield return StartCoroutine(LoadInfo(result.data.Status.Url));

            OnStatusUpdate(result.data, championshipInfo);
        }
    }

    /// <summary>
    /// Order matters: Status must be set, which re-inits the timers and ranks, before SaveRanks
    /// reads Status.Prizes and before Started is checked. Listeners are notified after all fields
    /// are updated, and the ticket refresh is started last.
    /// </summary>
    private void OnStatusUpdate(ChampionshipStatusResponse response, ChampionshipInfo info)
    {
        this.Info = info;
        wasAnswer = true;

        lastResult = response.LastResult;
        lastlastResult = response.LastLastResult;
        Status = response.Status;
        SupportRequest.ValidateChampionshipResult();
        IsHaveQueuedChampionships = response.IsHaveQueuedChampionships;

        SaveRanks();

        // With no running championship, the stored announce day is reset to -1.
        if (!Started) ResetAnnounceCurrentDay();

        if (onStatusUpdate != null)
            onStatusUpdate();

        UpdateTicketsInfo();
    }

    /// <summary>
    /// On success, stores the server count, sets TicketRefreshTime to now plus NextTicketTTL
    /// milliseconds, and schedules the next poll for that moment. On RequestResult false, tickets
    /// drop to 0 and the pending refresh is stopped. A null response throws in this callback, and
    /// Request's catch logs it.
    /// </summary>
    private void UpdateTicketsInfo()
    {
        ChampionshipTicketsStatus(response =>
        {
            if(!response.RequestResult)
            {
                Debug.LogError("ticket status error " + response.RequestResult);
                TicketsCount = 0;
                if (_refreshTicketsInfoOnNextTTlRoutine != null)
                {
                    CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
                }
                return;
            }
            TicketsCount = response.TicketsCount;
            TicketRefreshTime = UnbiasedTime.Instance.Now() + TimeSpan.FromMilliseconds(response.NextTicketTTL);
            RefreshTicketsInfoOnNextTTl(response.NextTicketTTL);
        });
    }

    public void SendUseTickets()
    {
        // Decremented locally before the call so the UI updates at once; a successful response
        // replaces it with the server count.
        TicketsCount = TicketsCount -1;
        EnterChampionship(response =>
        {
            if (!response.RequestResult)
            {
                Debug.LogError("ticket status error " + response.RequestResult);
                TicketsCount = 0;
                if (_refreshTicketsInfoOnNextTTlRoutine != null)
                {
                    CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
                }
                return;
            }
            TicketsCount = response.TicketsCount;
            TicketRefreshTime = UnbiasedTime.Instance.Now() + TimeSpan.FromMilliseconds(response.NextTicketTTL);
            RefreshTicketsInfoOnNextTTl(response.NextTicketTTL);
        });
    }

    public void SendAddTickets(int count)
    {
        // Added locally before the call. Success leaves this local value as it is and schedules no
        // refresh; failure resets it to 0.
        TicketsCount = TicketsCount + count;
        AddTicketsToPlayer(count, response =>
        {
            if (!response.RequestResult)
            {
                Debug.LogError("ticket status error " + response.RequestResult);
                TicketsCount = 0;
                if (_refreshTicketsInfoOnNextTTlRoutine != null)
                {
                    CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
                }
                return;
            }
        });
    }

    /// <summary>
    /// Any pending refresh is stopped first, so at most one is queued.
    /// </summary>
    private void RefreshTicketsInfoOnNextTTl(long msToNextTicketTTL)
    {
        if (_refreshTicketsInfoOnNextTTlRoutine != null)
        {
            CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
        }
        _refreshTicketsInfoOnNextTTlRoutine = CoroutineStarter.StartCoroutine(RefreshTicketsInfoOnNextTTlAsync(msToNextTicketTTL));
    }

    private IEnumerator RefreshTicketsInfoOnNextTTlAsync(long msToNextTicketTTL)
    {
        // Integer division truncates: 1500 ms waits 1 s, and anything under 1000 ms gives a
        // zero-second wait.
        yield return new WaitForSeconds( msToNextTicketTTL / 1000);
        UpdateTicketsInfo();
    }

    /// <summary>
    /// Sets the stored announce day to -1 and writes the profile only when the value actually
    /// changes.
    /// </summary>
    private void ResetAnnounceCurrentDay()
    {
        int newValue = -1;
        if (ChampionshipResult.CurrentAnnounceDay != newValue)
        {
            ChampionshipResult.CurrentAnnounceDay = newValue;
            Settings.Instance.SaveProfile();
        }
    }
    
    /// <summary>
    /// Stores the response even when it is null after a failed race call, and passes it to
    /// onRaceUpdate listeners.
    /// </summary>
    private void OnRaceResponse(ChampionshipRaceResponse response)
    {
        raceResponse = response;
        if (onRaceUpdate != null)
            onRaceUpdate(response);
    }

    /// <summary>
    /// Copies each prize's RankInPercent threshold into the profile once. A list that is already
    /// non-empty is kept, so later prize lists do not replace it.
    /// </summary>
    private void SaveRanks()
    {
        if (Status == null) return;
        
        if (ChampionshipResult.RankInPercentList == null || ChampionshipResult.RankInPercentList.Count == 0)
        {
            ChampionshipResult.RankInPercentList = new List<int>();
            for (int i = 0; i < Status.Prizes.Count; i++)
            {
                ChampionshipResult.RankInPercentList.Add(Status.Prizes[i].RankInPercent);
            }
            Settings.Instance.SaveProfile();
        }
    }

    /// <summary>
    /// Turns the bonus result into deltas on the stored race response. Example: Rank 50 with
    /// RankEarned 5 and a bonus Rank of 45 gives RankEarned 0 and Rank 45; ScoreTotal 1000 with a
    /// new total of 1100 adds 100 to ScoreEearnedWithBonus. A null raceResponse or response throws,
    /// and BoosterRequest logs it.
    /// </summary>
    private void OnBoosterResponse(ChampionshipBonusResponse response)
    {
        raceResponse.Participants = response.Participants;
        raceResponse.RankEarned += response.Rank - raceResponse.Rank;
        raceResponse.Rank = response.Rank;
        raceResponse.ScoreEearnedWithBonus += response.ScoreTotal - raceResponse.ScoreTotal;
        raceResponse.ScoreTotal = response.ScoreTotal;
        raceResponse.BonusPurchasedBoosterInPercent = response.BonusPurchasedBoosterInPercent;

        if (onRaceUpdate != null)
            onRaceUpdate(raceResponse);
    }

    #endregion

    #region ResourceInfo

    /// <summary>
    /// Every updateResourcesInfoSec, while connected, asks the server for resources granted to the
    /// player. All of them are credited first, then each one is shown on its own screen.
    /// </summary>
    private IEnumerator UpdateResourcesStatusAsync()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(updateResourcesInfoSec);
        while (true)
        {
            if (JcConnectionHelper.IsConnected())
            {
                AddResourceToPlayerCheckResponse response = null;
                bool isLoading = true;
                // Request invokes the callback even when data is null, so this wait always ends.
                AddResourceToPlayerCheck(received =>
                {
                    response = received;
                    isLoading = false;
                });

                while (isLoading)
                {
                    yield return null;
                }

                if (response != null && response.ContainsResource && response.ResourceList != null)
                {
                    for (int i = 0; i < response.ResourceList.Count; i++)
                    {
                        AddingResource resource = response.ResourceList[i];
                        // Only HARD and SOFT are credited; other types are still shown on a screen
                        // below.
                        switch (resource.ResourceType)
                        {
                                case ResourceType.HARD:
                                    new Money(0, resource.Count).AddIt();
                                    break;
                                case ResourceType.SOFT:
                                    new Money(resource.Count, 0).AddIt();
                                    break;
                        }
                    }

                    for (int i = 0; i < response.ResourceList.Count; i++)
                    {
                        AddingResource resource = response.ResourceList[i];
                        // During a race the pause screen is pushed first, unless it is already the
                        // current screen.
                        if (Race.Instance && !(ScreenController.instance.current is PauseScreen))
                        {
                            ScreenController.instance.PushScreen<PauseScreen>(true);
                        }
                        // Waits until a screen controller exists and has at least one screen
                        // before pushing the resource screen.
                        while (ScreenController.instance == null || ScreenController.instance.stackScreenCount == 0)
                        {
                            yield return null;
                        }
                        GSResourcesGettingScreen screen = ScreenController.instance.PushScreen<GSResourcesGettingScreen>(true);

                        screen.SetResourcesInfo(resource);
                        // One screen at a time: the loop moves to the next resource only after
                        // this screen stops being current.
                        while (screen.isCurrent)
                        {
                            yield return null;
                        }
                    }
                }
            }
            yield return waitForSeconds;
        }
    }
    #endregion

    #region BigPrize

    /// <summary>
    /// Runs one big-prize request, then waits updateBigPrizeInfoSec seconds, for as long as the
    /// component lives.
    /// </summary>
    public IEnumerator UpdateGetBigPrizeStatusAsync()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(updateBigPrizeInfoSec);
        while (true)
        {
            if (!Connected)
            {
                yield return null;
            }
            // Yielding the IEnumerator runs BigPrizeRequest as a nested coroutine and resumes
            // after it finishes.
            yield return BigPrizeRequest();
            yield return waitForSeconds;
        }
    }

    private static BigPrizeResult BigPrizeWorker(string serverAddr)
    {
        var innerResult = new BigPrizeResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.bigPrize(), innerResult, attemptCount: 3);
    }

    private IEnumerator BigPrizeRequest()
    {
        BigPrizeResult result = null;

        Action worker = () => { result = BigPrizeWorker(ServerAddr); };

        Thread oThread = new Thread(new ThreadStart(worker));
        oThread.Start();

        do
        {
            yield return null;
        } while (oThread.IsAlive);

        // On failure the cached response is overwritten with null, so BigPrizeResponse reflects
        // the latest poll only.
        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            OnBigPrizeStatusUpdate(result.data);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private void OnBigPrizeStatusUpdate(BigPrizeStatusResponse responce)
    {
        this.bigPrizeResponse = responce;
    }
    #endregion
    #region DeviceCode

    /// <summary>
    /// Result arrives via onResponse, with null when all three attempts failed.
    /// </summary>
    public void ValidateDeviceCode(string code, Action<DeviceCodeActivationResponse> onResponse)
    {
        StartCoroutine(DeviceCodeActivationRequest(code, onResponse));
    }

    private static DeviceCodeActivationResult DeviceCodeActivationWorker(string serverAddr, DeviceCodeActivationRequest request)
    {
        var innerResult = new DeviceCodeActivationResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.activateDeviceCode(request), innerResult, attemptCount: 3);
    }

    private IEnumerator DeviceCodeActivationRequest(string code, Action<DeviceCodeActivationResponse> onResponse)
    {
        // Only the Uuid of the player id is sent with the code.
        var request = new DeviceCodeActivationRequest(code, SessionInfo.Instance.GetPlayerId().Uuid); 
        yield return Request<DeviceCodeActivationResult, DeviceCodeActivationResponse>(ServerAddr,
            () => DeviceCodeActivationWorker(ServerAddr, request), onResponse);
    }
    #endregion
    #region Lottery

    /// <summary>
    /// The response goes only to onResponse.
    /// </summary>
    public void GetLotteryInfo(Action<LotteryResponse> onResponse)
    {
        StartCoroutine(LotteryRequest(onResponse));
    }

    private static LotteryResult LotteryWorker(string serverAddr, LotteryRequest request)
    {
        var innerResult = new LotteryResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.lottery(request), innerResult, attemptCount: 3);
    }

    private IEnumerator LotteryRequest(Action<LotteryResponse> onResponse)
    {
        var request = new LotteryRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        yield return Request<LotteryResult, LotteryResponse>(ServerAddr, () => LotteryWorker(ServerAddr, request), onResponse);
    }
    #endregion

    #region ExtraBonus

    public void GetExtraBonusInfo(Action<GetExtraBonusOnStartResponse> onResponse)
    {
        StartCoroutine(CheckExtraBonusRequest(onResponse));
    }

    /// <summary>
    /// Called by CollectPrize, and the callback then reconnects. Status must be non-null when this
    /// runs, because StartNewStageRequest reads Status.Id.
    /// </summary>
    public void StartNewStage(Action<ChampionshipStartNewStageResponse> onResponse)
    {
        StartCoroutine(StartNewStageRequest(onResponse));
    }

    private static GetExtraBonusOnStartResult CheckExtraBonusWorker(string serverAddr, GetExtraBonusOnStartRequest request)
    {
        var innerResult = new GetExtraBonusOnStartResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.checkExtraBonus(request), innerResult, attemptCount: 3);
    }

    private IEnumerator CheckExtraBonusRequest(Action<GetExtraBonusOnStartResponse> onResponse)
    {
        var request = new GetExtraBonusOnStartRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        yield return Request<GetExtraBonusOnStartResult, GetExtraBonusOnStartResponse>(ServerAddr, () => CheckExtraBonusWorker(ServerAddr, request), onResponse);
    }
    private static ChampionshipStartNewStageResult StartNewStageWorker(string serverAddr, ChampionshipStartNewStageRequest request)
    {
        var innerResult = new ChampionshipStartNewStageResult {data = null, message = string.Empty};

        return Worker(serverAddr, (client) => client.startNewStage(request), innerResult, attemptCount: 3);
    }

    private IEnumerator StartNewStageRequest(Action<ChampionshipStartNewStageResponse> onResponse)
    {
        var request = new ChampionshipStartNewStageRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        request.ChampionshipId = Status.Id;
        yield return Request<ChampionshipStartNewStageResult, ChampionshipStartNewStageResponse>(ServerAddr, () => StartNewStageWorker(ServerAddr, request), onResponse);
    }

    #endregion

    #region Leaderboard

    /// <summary>
    /// The current championship's entry for this player; Status must be set.
    /// </summary>
    public void LeaderboardGetPlayerRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        StartCoroutine(ChampionshipLeaderboardGetPlayerRequest(onResponse));
    }

    /// <summary>
    /// Same call, but for Status.LastChampionshipId.
    /// </summary>
    public void LeaderboardGetPlayerLastRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        StartCoroutine(ChampionshipLeaderboardGetPlayerLastRequest(onResponse));
    }

    /// <summary>
    /// Paged request: offset is the first entry and count the page size, both for the current
    /// Status.Id.
    /// </summary>
    public void LeaderboarRequest(int offset, int count, Action<ChampionshipLeaderboardResponse> onResponse)
    {
        StartCoroutine(ChampionshipLeaderboarRequest(offset, count, onResponse));
    }

    private static ChampionshipLeaderboardResult ChampionshipLeaderboardWorker(string serverAddr, ChampionshipLeaderboardRequest request)
    {
        var innerResult = new ChampionshipLeaderboardResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.leaderboard(request), innerResult, attemptCount: 3);
    }

    private IEnumerator ChampionshipLeaderboarRequest(int offset, int count, Action<ChampionshipLeaderboardResponse> onResponse)
    {
        var request = new ChampionshipLeaderboardRequest();
        request.ChampionshipId = Status.Id;
        request.Offset = offset;
        request.Count = count;
        yield return Request<ChampionshipLeaderboardResult, ChampionshipLeaderboardResponse>(ServerAddr, () => ChampionshipLeaderboardWorker(ServerAddr, request), onResponse);
    }

    private static ChampionshipLeaderboardGetPlayerResult ChampionshipLeaderboardGetPlayerWorker(string serverAddr, ChampionshipLeaderboardGetPlayerRequest request)
    {
        var innerResult = new ChampionshipLeaderboardGetPlayerResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.leaderboardPlayer(request), innerResult, attemptCount: 3);
    }

    private IEnumerator ChampionshipLeaderboardGetPlayerRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        var request = new ChampionshipLeaderboardGetPlayerRequest();
        request.ChampionshipId = Status.Id;
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        yield return Request<ChampionshipLeaderboardGetPlayerResult, ChampionshipLeaderboardGetPlayerResponse>(ServerAddr, () => ChampionshipLeaderboardGetPlayerWorker(ServerAddr, request), onResponse);
    }

    private IEnumerator ChampionshipLeaderboardGetPlayerLastRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        var request = new ChampionshipLeaderboardGetPlayerRequest();
        request.ChampionshipId = Status.LastChampionshipId;
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        yield return Request<ChampionshipLeaderboardGetPlayerResult, ChampionshipLeaderboardGetPlayerResponse>(ServerAddr, () => ChampionshipLeaderboardGetPlayerWorker(ServerAddr, request), onResponse);
    }
    #endregion

    #region PasswordRestore

    /// <summary>
    /// Sends only the email; no player id is attached.
    /// </summary>
    public void PasswordRestore(string email, Action<PasswordRestoreResponse> onResponse)
    {
        StartCoroutine(PasswordRestoreRequest(email, onResponse));
    }

    private static PasswordRestoreResult PasswordRestoreWorker(string serverAddr, PasswordRestoreRequest request)
    {
        var innerResult = new PasswordRestoreResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.passwordRestore(request), innerResult, attemptCount: 3);
    }

    private IEnumerator PasswordRestoreRequest(string email, Action<PasswordRestoreResponse> onResponse)
    {
        var request = new PasswordRestoreRequest();
        request.Email = email;
        yield return Request<PasswordRestoreResult, PasswordRestoreResponse>(ServerAddr, () => PasswordRestoreWorker(ServerAddr, request), onResponse);
    }

    #endregion

    #region SendLoginToConfirm
    /// <summary>
    /// Fields are sent as given; the hash must already be computed by the caller.
    /// </summary>
    public void SendLoginToConfirm(string tempLogin, string login, string loginPassHash, string userName, Action<SendLoginToConfirmResponse> onResponse)
    {
        StartCoroutine(SendLoginToConfirmRequest(tempLogin, login, loginPassHash, userName, onResponse));
    }

    private static SendLoginToConfirmResult SendLoginToConfirmWorker(string serverAddr, SendLoginToConfirmRequest request)
    {
        var innerResult = new SendLoginToConfirmResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.sendLoginToConfirm(request), innerResult, attemptCount: 3);
    }

    private IEnumerator SendLoginToConfirmRequest(string tempLogin, string login, string loginPassHash, string userName, Action<SendLoginToConfirmResponse> onResponse)
    {
        var request = new SendLoginToConfirmRequest();
        request.TempLogin = tempLogin;
        request.Login = login;
        request.LoginPassHash = loginPassHash;
        request.UserName = userName;
        yield return Request<SendLoginToConfirmResult, SendLoginToConfirmResponse>(ServerAddr, () => SendLoginToConfirmWorker(ServerAddr, request), onResponse);
    }
    #endregion
    
    #region ChampionshipTicketStatus
    /// <summary>
    /// Used by UpdateTicketsInfo to read the ticket count and the time until the next ticket.
    /// </summary>
    public void ChampionshipTicketsStatus(Action<ChampionshipTicketsStatusResponse> onResponse)
    {
        StartCoroutine(ChampionshipTicketsStatusRequest(onResponse));
    }

    private static ChampionshipTicketsStatusResult ChampionshipTicketsStatusWorker(string serverAddr, ChampionshipTicketsStatusRequest request)
    {
        var innerResult = new ChampionshipTicketsStatusResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.championshipTicketsStatus(request), innerResult, attemptCount: 3);
    }

    private IEnumerator ChampionshipTicketsStatusRequest(Action<ChampionshipTicketsStatusResponse> onResponse)
    {
        var request = new ChampionshipTicketsStatusRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        yield return Request<ChampionshipTicketsStatusResult, ChampionshipTicketsStatusResponse>(ServerAddr, () => ChampionshipTicketsStatusWorker(ServerAddr, request), onResponse);
    }
    #endregion

    #region EnterChampionship
    /// <summary>
    /// Used by SendUseTickets; the response carries the updated ticket count.
    /// </summary>
    public void EnterChampionship(Action<EnterChampionshipResponse> onResponse)
    {
        StartCoroutine(EnterChampionshipRequest(onResponse));
    }

    private static EnterChampionshipResult EnterChampionshipWorker(string serverAddr, EnterChampionshipRequest request)
    {
        var innerResult = new EnterChampionshipResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.enterChampionship(request), innerResult, attemptCount: 3);
    }

    private IEnumerator EnterChampionshipRequest(Action<EnterChampionshipResponse> onResponse)
    {
        var request = new EnterChampionshipRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        yield return Request<EnterChampionshipResult, EnterChampionshipResponse>(ServerAddr, () => EnterChampionshipWorker(ServerAddr, request), onResponse);
    }
    #endregion

    #region AddTicketsToPlayer
    /// <summary>
    /// Used by SendAddTickets with the number of tickets to add.
    /// </summary>
    public void AddTicketsToPlayer(int ticketsToAddCount, Action<AddTicketsToPlayerResponse> onResponse)
    {
        StartCoroutine(AddTicketsToPlayerRequest(ticketsToAddCount, onResponse));
    }

    private static AddTicketsToPlayerResult AddTicketsToPlayerWorker(string serverAddr, AddTicketsToPlayerRequest request)
    {
        var innerResult = new AddTicketsToPlayerResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.addTicketsToPlayer(request), innerResult, attemptCount: 3);
    }

    private IEnumerator AddTicketsToPlayerRequest(int ticketsToAddCount, Action<AddTicketsToPlayerResponse> onResponse)
    {
        var request = new AddTicketsToPlayerRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        request.TicketsToAdd = ticketsToAddCount;
        yield return Request<AddTicketsToPlayerResult, AddTicketsToPlayerResponse>(ServerAddr, () => AddTicketsToPlayerWorker(ServerAddr, request), onResponse);
    }


    #endregion

    #region AddResourceToPlayerCheck

    /// <summary>
    /// Polled by UpdateResourcesStatusAsync.
    /// </summary>
    public void AddResourceToPlayerCheck(Action<AddResourceToPlayerCheckResponse> onResponse)
    {
        StartCoroutine(AddResourceToPlayerCheckRequest(onResponse));
    }

    private static AddResourceToPlayerCheckResult AddResourceToPlayerCheckWorker(string serverAddr, AddResourceToPlayerCheckRequest request)
    {
        var innerResult = new AddResourceToPlayerCheckResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.addResourceToPlayerCheck(request), innerResult, attemptCount: 3);
    }

    private IEnumerator AddResourceToPlayerCheckRequest(Action<AddResourceToPlayerCheckResponse> onResponse)
    {
        var request = new AddResourceToPlayerCheckRequest {PlayerId = SessionInfo.Instance.GetPlayerId()};
        yield return Request<AddResourceToPlayerCheckResult, AddResourceToPlayerCheckResponse>(ServerAddr, () => AddResourceToPlayerCheckWorker(ServerAddr, request), onResponse);
    }


    #endregion

    #region Status

    // --------------------
    // Properties
    // --------------------

    public bool Connecting { get; private set; }
    /// <summary>
    /// True for any received status, including one without an id when no championship is running.
    /// </summary>
    public bool Connected { get { return !(_status == null); } }
    /// <summary>
    /// True when nothing is known yet, or when nothing runs and the server reports no queued
    /// championship.
    /// </summary>
    public bool WillBeAnnounced { get { return !Connected || (!Started && !IsHaveQueuedChampionships);} }

    /// <summary>
    /// Needs a status with an id and a positive championship countdown, so it turns false by itself
    /// when champTimer runs out.
    /// </summary>
    public bool Started
    {
        get { return _status != null && _status.__isset.id && champTimer.SecondsLeft() > 0f; }
    }

    /// <summary>
    /// True from the start of RaceRequest until its response has been handled.
    /// </summary>
    public bool RaceResultInProgress { get { return raceRequestInProgress; } }

    public float ChampionshipEndsInSeconds
    {
        get { return champTimer.SecondsLeft(); }
    }
    
    public float DayEndsInSeconds
    {
        get { return dayTimer.SecondsLeft(); }
    }

    public float StartsInSeconds
    {
        get { return nextChampTimer.SecondsLeft(); }
    }

    private bool IsHaveQueuedChampionships { get; set; }

    /// <summary>
    /// Both values come from RanksTable, which is refreshed by the Status setter and by
    /// UpdateCurrentStatus.
    /// </summary>
    public int currentRankInPercent { get { return ranks.currentRankInPercents; } }
    public int currentPrizeIndex { get { return ranks.currentGroupIndex; } }

    /// <summary>
    /// Example: with TOP_PLACES 3, Rank 3 counts and Rank 4 does not.
    /// </summary>
    public bool isTopPlace
    {
        get
        {
            return _status != null && _status.Rank <= TOP_PLACES;
        }
    }

    // --------------------
    // Actions
    // --------------------

    public event Action onStatusUpdate;
    public event Action<ChampionshipRaceResponse> onRaceUpdate;

    public ChampionshipInfo Info { get; private set; }
    /// <summary>
    /// Example: Rank 12 of 100 participants is rated; with 0 participants nothing is.
    /// </summary>
    public bool isRated { get { return Connected && (_status.Rank <= _status.Participants) && _status.Participants > 0; } }

    /// <summary>
    /// Every assignment re-initialises all three timers from the new status, or to zero for null.
    /// </summary>
    public ChampionshipStatus Status
    {
        get { return _status; }
        private set
        {
            _status = value;
            // The rank table is rebuilt only when the status carries prizes.
            if (_status != null && _status.__isset.prizes)
            {
                ranks.UpdateTable(_status);
            }

            if (_status != null)
            {
                dayTimer.Init(_status.DayEndsInSeconds);
                champTimer.Init(_status.ChampionshipEndsInSeconds);
                nextChampTimer.Init(_status.StartsInSeconds);
                if (!Started)
                {
                    // The same Connect call has already set timeout to 60 in Update, so a response
                    // with no running championship stretches the next poll to 600 s.
                    timeout = 600f;
                }
            }
            else
            {
                // Zero durations make every countdown negative, so Started turns false.
                dayTimer.Init(0);
                champTimer.Init(0);
                nextChampTimer.Init(0);
            }
        }
    }

    /// <summary>
    /// Number of top places.
    /// </summary>
    public static int TOP_PLACES = 3;
    
    /// <summary>
    /// Patches the cached status with values known locally and rebuilds the rank table without a
    /// server call; it does nothing when there is no status.
    /// </summary>
    public void UpdateCurrentStatus(int rank, int scores, int participants)
    {
        if (_status == null) return;
        _status.Rank = rank;
        _status.Score = scores;
        _status.Participants = participants;
        ranks.UpdateTable(_status);
    }
    
    public ChampionshipRaceResponse RaceResponse { get { return raceResponse; } }
    
    public ChampionshipResult LastResult { get { return lastResult; } }
    public ChampionshipResult LastLastResult { get { return lastlastResult; } }
    public BigPrizeStatusResponse BigPrizeResponse { get { return bigPrizeResponse; } }


    public LotteryResponse LotteryResponse { get { return lotteryResponse; } }
    /// <summary>
    /// Shown to the UI; tickets methods change it locally first and then on server replies.
    /// </summary>
    public int TicketsCount { get; private set; }

    public DateTime TicketRefreshTime { get; private set; }

    #endregion

    #region Race

    /// <summary>
    /// Built by SetupRace, sent by OnRaceResult, and its RequestId, PlayerId and ChampionshipId are
    /// reused by BoosterRequest.
    /// </summary>
    private ChampionshipRaceRequest raceRequest;
    private bool raceRequestInProgress;

    /// <summary>
    /// Does nothing unless SetupRace has built a request and the device is online.
    /// </summary>
    public void OnRaceResult(bool isWin)
    {
        if (raceRequest == null || Application.internetReachability == NetworkReachability.NotReachable)
            return;

        StartCoroutine(RaceRequest(isWin));
    }

    private static RaceResult RaceWorker(string serverAddr, ChampionshipRaceRequest request)
    {
        var innerResult = new RaceResult { data = null, message = string.Empty };

        // One attempt only, unlike the three used by the other calls.
        return Worker(serverAddr, (client) => client.race(request), innerResult, attemptCount: 1);
    }

    private IEnumerator RaceRequest(bool isWin)
    {
        raceRequestInProgress = true;

        RaceResult result = null;
        raceRequest.IsRaceWin = isWin;
        Action worker = () => { result = RaceWorker(ServerAddr, raceRequest); };

        // The worker lambda reads raceRequest when the thread runs, so this patch is sent along
        // with the request.
        if(raceRequest.PlayerId == null || string.IsNullOrEmpty(raceRequest.PlayerId.Name))
        {
            Debug.LogError("Championship. raceRequest.PlayerId is null!!!!");
            raceRequest.PlayerId = SessionInfo.Instance.GetPlayerId();
        }

        Thread oThread = new Thread(new ThreadStart(worker));
        oThread.Start();

        do
        {
            yield return null;
        } while (oThread.IsAlive);

        try
        {
            if(result.data == null)
            {
                Debug.LogError(result.message);
            }
            // A failed call passes null on, which clears RaceResponse and notifies listeners with
            // null.
            OnRaceResponse(result.data);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        // Set after the try, so a logged exception still ends the in-progress state.
        raceRequestInProgress = false;
    }

    #endregion

    #region Boosters

    /// <summary>
    /// Requires a race request from SetupRace and a reachable network.
    /// </summary>
    public bool CanBuyVPBooster()
    {
        if (raceRequest == null || Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        return true;
    }

    // returns false if boosters cannot be bought
    public bool OnBoosterBuy(List<BoosterData.Type> boosters)
    {
        if (!CanBuyVPBooster()) return false;

        StartCoroutine(BoosterRequest(boosters));
        return true;
    }

    private static BoosterResult BoosterWorker(string serverAddr, ChampionshipBonusRequest request)
    {
        var innerResult = new BoosterResult { data = null, message = string.Empty };

        return Worker(serverAddr, (client) => client.bonus(request), innerResult, attemptCount: 1);
    }

    /// <summary>
    /// The bonus request copies its ids from the current race request, so it applies to that race.
    /// </summary>
    private IEnumerator BoosterRequest(List<BoosterData.Type> boosters)
    {
        BoosterResult result = null;
        ChampionshipBonusRequest request = new ChampionshipBonusRequest();
        request.RequestId = raceRequest.RequestId;
        request.PlayerId = raceRequest.PlayerId;
        request.ChampionshipId = raceRequest.ChampionshipId;
        request.Boosters = new List<BoosterType>();
        if (boosters != null)
        {
            for (int i = 0; i < boosters.Count; i++)
            {
                request.Boosters.Add((BoosterType)boosters[i]);
            }
        }

        Action worker = () => { result = BoosterWorker(ServerAddr, request); };

        Thread oThread = new Thread(new ThreadStart(worker));
        oThread.Start();

        do
        {
            yield return null;
        } while (oThread.IsAlive);

        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            OnBoosterResponse(result.data);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    #endregion

    #region Generics

    /// <summary>
    /// Shared path for the callback-style calls: runs the worker on a new thread, yields every
    /// frame until it ends, then calls onResponse on the main thread with data, null after failure.
    /// An exception thrown by the callback is caught and logged.
    /// </summary>
    private static IEnumerator Request<TResult, TResponse>(string serverAddr, Func<TResult> getResultFromWorker, Action<TResponse> onResponse) 
        where TResult : ResultBase<TResponse>
    {
        TResult result = null;
        //Worker thread
        Action worker = () => { result = getResultFromWorker(); };
        Thread oThread = new Thread(new ThreadStart(worker));
        oThread.Start();

        while (oThread.IsAlive)
        {
            yield return null;
        }
        Debug.Log("Request finish, response = " + result.message);

        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            onResponse(result.data);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Opens a new HTTP transport and client for each attempt. It stops at the first non-null data,
    /// and on failure message holds the last error. Example: attemptCount 3 tries up to three
    /// times; attemptCount 0 or 1 still makes exactly one try, because the do-while body runs once
    /// before --i is checked.
    /// </summary>
    private static T Worker<T, TResponse>(string serverAddr, Func<ChampionshipService.Client, TResponse> sendFunc, T defaultResult, int attemptCount = 1) where T : ResultBase<TResponse>
    {
        int i = attemptCount;
        T result = defaultResult;

        do
        {
            try
            {
                THttpClient trans = new THttpClient(new Uri(serverAddr));
                TProtocol prot = new TCompactProtocol(trans);
                ChampionshipService.Client client = new ChampionshipService.Client(prot);
                // A call that returns null without throwing counts as a failure and is retried.
                result.data = sendFunc(client);
            }
            catch (ServiceException ex)
            {
                result.message = "ChampionshipService: " + ex;
            }
            catch (Exception ex)
            {
                result.message = "ChampionshipService: throws " + ex;
            }

            if (result.data != null) break;
        } while (--i > 0);

        return result;
    }

    private static T getDefaultResut<T, TResponse>() where T : ResultBase<TResponse>
    {
        ResultBase<TResponse> result = new ResultBase<TResponse> { data = default(TResponse), message = string.Empty };
        return (T)(object)result;
    }

    /// <summary>
    /// Result carrier between the worker thread and the coroutine; data is null when the call
    /// failed, and message then holds the error.
    /// </summary>
    private class ResultBase<T>
    {
        internal string message;
        internal T data;
    }


    /// <summary>
    /// Each subclass fixes the response type for one service call, so Worker and Request can be
    /// typed per call.
    /// </summary>
    private class StatusResult : ResultBase<ChampionshipStatusResponse>
    {
    }

    private class RaceResult : ResultBase<ChampionshipRaceResponse>
    {
    }

    private class BoosterResult : ResultBase<ChampionshipBonusResponse>
    {
    }

    private class BigPrizeResult : ResultBase<BigPrizeStatusResponse>
    {
    }

    private class LotteryResult : ResultBase<LotteryResponse>
    {
    }

    private class DeviceCodeActivationResult : ResultBase<DeviceCodeActivationResponse>
    {
    }

    private class GetExtraBonusOnStartResult : ResultBase<GetExtraBonusOnStartResponse>
    {
    }

    private class ChampionshipStartNewStageResult : ResultBase<ChampionshipStartNewStageResponse>
    {
    }

    private class ChampionshipLeaderboardResult : ResultBase<ChampionshipLeaderboardResponse>
    {
    }

    private class ChampionshipLeaderboardGetPlayerResult : ResultBase<ChampionshipLeaderboardGetPlayerResponse>
    {
    }

    private class PasswordRestoreResult : ResultBase<PasswordRestoreResponse>
    {
    }
    private class SendLoginToConfirmResult : ResultBase<SendLoginToConfirmResponse>
    {
    }

    private class ChampionshipTicketsStatusResult : ResultBase<ChampionshipTicketsStatusResponse>
    {
    }

    private class EnterChampionshipResult : ResultBase<EnterChampionshipResponse>
    {
    }

    private class AddTicketsToPlayerResult : ResultBase<AddTicketsToPlayerResponse>
    {
    }

    private class AddResourceToPlayerCheckResult : ResultBase<AddResourceToPlayerCheckResponse>
    {
    }

    #endregion
}
