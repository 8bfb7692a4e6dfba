/// <summary>
/// Payload of "Game_Over_G". Fight branches on Win, Lose and WinInParkour; the senders' names
/// are those outcomes.
/// </summary>
public enum GameOverResult
{
    Win,
    Lose,
    // The run ended short of its goal: a failed level, with no revive offer.
    WinInParkour,

    // Kill mode: the giant is dead.
    Victory = Win,
    // Rune mode: the set distance is reached.
    Success = Win,
    // Coin mode: the timed endless run is over.
    TimeOver = Win,

    // The player died (UnluckyDie) or fell off an endless run (Normal).
    UnluckyDie = Lose,
    Normal = Lose,

    // Time ran out before the goal (a level's run, the rune mode's distance).
    GoalTimeOver = WinInParkour,
}
