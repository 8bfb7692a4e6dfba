/// <summary>
/// Game mode, the key of PlayerInfoProxy.RecordVO. The first five are the record keys; every
/// other name is one of them as the screens (BigMap, PassLevel), the commands (SceneCommand,
/// InfiniteSceneRewardVO) or the scenes (SceneManager) call it.
/// </summary>
public enum SceneMode
{
    // Story levels.
    Normal,
    // Escape mode: run from the chasing giant; records distance and souls.
    Great_Explorer,
    // Coin mode: an endless timed run; records coins.
    Treasurer,
    // Rune mode: run a set distance in time for a random rune; records souls.
    Hell,
    // Kill mode: beat the giant floor by floor; records the floor.
    Massacre,

    MutiPlayer = Normal,
    ScrollForward = Normal,

    Fight = Great_Explorer,
    BATTLE = Great_Explorer,
    Survival = Great_Explorer,
    Chase = Great_Explorer,

    Coin = Treasurer,
    COIN = Treasurer,
    Endness = Treasurer,
    CoinScene = Treasurer,
    Infinite = Treasurer,

    Soul = Hell,
    FIGHT = Hell,
    Challenge = Hell,
    Symbol = Hell,
    Turning = Hell,

    Kill = Massacre,
    KILL = Massacre,
    massacreMode = Massacre,
}
