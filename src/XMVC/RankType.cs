namespace XMVC
{
    /// <summary>
    /// Ranking, sent to the server as its score type (short, at least 1): SceneProxy uploads
    /// stars as 1 and the level reached as 2.
    /// </summary>
    public enum RankType
    {
        Star = 1,
        Level = 2,
        Distance = 3,
        Fight = 4,
    }
}
