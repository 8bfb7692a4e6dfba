namespace XDB
{
    /// <summary>
    /// The player's live stats as the game core reads them (implemented by XMVC.PlayerInfoProxy).
    /// </summary>
    public interface IPlayerInfo
    {
        int ID { get; }
        float Mp { get; }
        float Sp { get; }
        int Pet { get; }
        void AddMP(float time);
        void ConsumeMp(int reason, float time = 0f);
    }
}
