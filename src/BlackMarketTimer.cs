/// <summary>
/// The black market's free crates: each kind is free again once its timer has run out.
/// </summary>
public class BlackMarketTimer
{
    static BlackMarketTimer _instance;

    public static BlackMarketTimer instance
    {
        get
        {
            if (_instance == null)
                _instance = new BlackMarketTimer();
            return _instance;
        }
    }

    public bool IsIronTimerComplete
    {
        get { return TimerEventsContainer.Get(TimerEvents.IronCrate).value <= 0f; }
    }

    public bool IsPlatinumTimerComplete
    {
        get { return TimerEventsContainer.Get(TimerEvents.PlatinumCrate).value <= 0f; }
    }
}
