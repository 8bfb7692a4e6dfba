/*
 * Keeps the latest leaderboard for each RankType and turns a server Charts reply into a RankVO.
 * ServerProxy passes each successful, non-empty GetRank reply to UpdateRank. UpdateRank splits the
 * list into the player's own entry and everyone else. The returned object is then sent to
 * listeners.
 */
using System.Collections.Generic;
using PureMVC.Patterns;
using XSocketClient;
using RankInfo = XSocketClient.Charts.RankInfo;

namespace XMVC
{
    public class RankVO
    {
        public RankType rankType;
        public RankInfo MyRank;
        public RankInfo[] Ranks;
        public RankVO()
        {
        }
    }

    public class RankProxy : Proxy
    {
        class comparerRank : IComparer<RankInfo>
        {
            public int Compare(RankInfo x, RankInfo y)
            {
                if (x.Rank > y.Rank)
                {
                    return 1;
                }
                if (x.Rank < y.Rank)
                {
                    return -1;
                }
                return 0;
            }
        }
        private Dictionary<RankType, RankVO> Rank;
        public RankProxy(string name): base(name)
        {
            Rank = new Dictionary<RankType, RankVO>();
        }
        /// <summary>
        /// One RankVO instance is reused for each type, so an object returned earlier shows later
        /// updates. charts.Rank needs at least one entry. With 4 entries, MyRank is entry 0 and
        /// Ranks holds entries 1 to 3. With 0 entries, the array size would be -1 and creating it
        /// throws.
        /// </summary>
        public RankVO UpdateRank(Charts charts)
        {
            if (charts == null)
            {
                return null;
            }
            RankType type = (RankType)charts.ScoreType;
            if (!Rank.ContainsKey(type))
            {
                Rank.Add(type, new RankVO());
            }
            Rank[type].rankType = type;
            
            Rank[type].MyRank = charts.Rank[0];
            Rank[type].Ranks = new RankInfo[charts.Rank.Count - 1];
            for (int i = 0, count = Rank[type].Ranks.Length; i < count; i++)
            {
                Rank[type].Ranks[i] = charts.Rank[i + 1];
            }

            return Rank[type];
        }
    }
}
