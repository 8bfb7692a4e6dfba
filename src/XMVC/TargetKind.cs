namespace XMVC
{
    /// <summary>
    /// Item ids given to PlayerInfoProxy.UpdateItem: 0 to 3 are coin, red soul, blue soul and
    /// crystal, higher ids are bag items (4 the revive crystal, 6 to 11 the six runes).
    /// </summary>
    public static class TargetKind
    {
        public const int Coin = 0;
        public const int Soul1 = 1;
        public const int Soul2 = 2;
        // Sign-in gifts; DailyAward's sound list covers ids 0 to 4 only.
        public const int Crystal = 3;
        public const int ReviveCrystal = 4;
        // First and last rune item; the runes lie in between.
        public const int ColdDecFire = 6;
        public const int ThunderCherry = 11;
    }
}
