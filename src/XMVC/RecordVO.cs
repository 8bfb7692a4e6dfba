/*
 * Best coin, soul and distance results, plus the current level, for one game mode.
 */
namespace XMVC {
    public class RecordVO
    {
        public int MaxCoinNum = 0;
        public int MaxRedSoulNum = 0;
        public int MaxBlueSoulNum = 0;
        public float MaxDis = 0;

        public int  CurrentLevel;
    }
}
