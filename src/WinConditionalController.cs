using dependency;
using UnityEngine;

/// <summary>
/// Decides whether the person won the race: first over the finish, with no false start or crash,
/// and inside the time limit if the race has one; a team race, whose legs ran one after another, by
/// the team's total time against the opponents'.
/// </summary>
public class WinConditionalController : MonoBehaviour
{
    void Awake()
    {
        this.RegisterDependency(string.Empty);
    }

    void OnDestroy()
    {
        this.UnregisterDependency(string.Empty);
    }

    public bool CheckWinConditionals()
    {
        CarDragRace player = CarDragRace.holder.Resolve("player");
        if (!player || player.isFalseStart || player.crashed)
            return false;
        RaceStats.CarStats stats = RaceStats.Instance.GetCarStats(player);
        if (Race.Instance && Race.Instance.leg > 0)
            return stats.place > 0 && RaceStats.Instance.TotalTime(true) < RaceStats.Instance.TotalTime(false);
        return stats.place == 1 && (!TimeLimit.instance || stats.raceTime <= TimeLimit.instance.limit);
    }
}
