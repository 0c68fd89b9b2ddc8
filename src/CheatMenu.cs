/// <summary>
/// The developers' cheats; off in the shipped game.
/// </summary>
public static class CheatMenu
{
    /// <summary>
    /// Opens every level and tournament regardless of the career.
    /// </summary>
    public static bool unlockAll;
}
