using com.cyrevex.dragracing.protocol.championship;

/// <summary>
/// The player's championship rank in percent of the participants and the prize group it falls in.
/// </summary>
public class RanksTable
{
    public int currentRankInPercents { get; private set; }
    /// <summary>
    /// Index of the first prize whose RankInPercent covers the rank; the prize count when none does.
    /// </summary>
    public int currentGroupIndex { get; private set; }

    public void UpdateTable(ChampionshipStatus status)
    {
        currentRankInPercents = status.Participants > 0 ? (int)System.Math.Ceiling(status.Rank * 100.0 / status.Participants) : 100;
        if (status.Prizes == null)
            return;
        currentGroupIndex = status.Prizes.FindIndex(p => currentRankInPercents <= p.RankInPercent);
        if (currentGroupIndex < 0)
            currentGroupIndex = status.Prizes.Count;
    }
}
