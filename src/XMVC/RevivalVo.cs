/*
 * Data for a finished level: RewardVo is an item ID with a count, and AccomplishInfo holds times,
 * hits, stars and rewards.
 */
using System.Collections;
using XUtility;

namespace XMVC
{
    public class RewardVo
    {
        public int ID;
        public int Count;
    }

    public class AccomplishInfo
    {
        public float RunTime;
        public float BattleTime;
        public int HurtCount;
        public bool[] Stars;
        public IList RewardVOS;
    }
}
