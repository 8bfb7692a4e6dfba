/*
 * Tracks the current level, its run and battle timing, per-level stars, map progress and reward
 * counters, and keeps them in XPlayerPrefs. The constructor restores saved state through Read.
 * SceneCommand sets CurrentScene and calls RunOk. BattleOk then awards stars, first-clear rewards
 * and NPC rewards, and sends an AccomplishInfo with "EventReward". GetAward rolls an award table
 * and credits the items to PlayerInfoProxy before returning them. SaveStars writes in the same
 * text formats that Read parses.
 */
using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;
using XUtility;

namespace XMVC
{ 
    /// <summary>
    /// 场景管理，关卡记录
    /// </summary>
    public class SceneProxy : Proxy
    {   
        //开始计时刻
        public float RunStartTime;
        //战斗开始时刻
        public float BattleStartTime;
        //每个关卡在定义了几颗星
        public Dictionary<int, SceneVO> scenes;

        private int currentSceneId;
        private float runTime;

        private XDB.Scene runSceneDB;

        private XDB.SmallPass pass;
        
        /// <summary>
        /// Star totals, indexed by the pass's BigId. They are saved as comma-separated text and
        /// reloaded only when exactly five values are stored.
        /// </summary>
        public int[] StarNum=new int[5];

        /// <summary>
        /// Counters raised by UpdateRewardRecord. An index outside 0 to 4 throws before anything is
        /// saved.
        /// </summary>
        public int[] RewardRecord = new int[5] { 0, 0, 0, 0, 0 };

        public SceneProxy(string name)
            : base(name)
        {
          
            scenes = new Dictionary<int, SceneVO>();
            CurrentProgressMap = 0;
            CurrentProgressMap2 = -1;

            // Read runs after the defaults above, so saved values replace them.
            Read();
        }

        public int CurrentScene
        {
            get { return currentSceneId; }
            // Changing the scene resets both start times to -1, so RunOk and BattleOk only measure
            // from times set after this. If no pass is found, pass becomes null but runSceneDB
            // keeps the previous scene's value.
            set
            {
                currentSceneId = value;
                RunStartTime = -1;
                BattleStartTime = -1;

                pass = XDB.DBFacade.Instance.SmallPassDB.Get(currentSceneId);

                if (pass != null)
                {
                    runSceneDB = XDB.DBFacade.Instance.SceneDB.Get(pass.SceneId);
                }
            }
        }

        public XDB.Scene RunSceneDB
        {
            get { return runSceneDB; }
        }

        public int CurrentProgressModel { get; set; }

        /// <summary>
        /// 0是1－30,1是31-60,2是61－90....
        /// </summary>
        public int CurrentProgressMap { get; set; }

        public bool IsBuyScene { get; private set; }

        /// <summary>
        /// 当前通关进度刷新成功的关卡
        /// </summary>
        public int CurrentProgressMap2 { get; set ; }

        /// <summary>
        /// Stored as 1 so that Read can restore IsBuyScene; nothing here sets it back to false.
        /// </summary>
        public void BuyScene()
        {
            IsBuyScene = true;
            XPlayerPrefs.SetInt("IsBuyScene", 1);
        }

        public void UpdateRewardRecord(int index)
        {
            // After the increment, the whole array is rewritten; counts 2,0,1,0,0 are saved as
            // "2,0,1,0,0".
            RewardRecord[index]++;
            string record="";
            record += RewardRecord[0];
            for (int i = 1; i < RewardRecord.Length; i++)
            {
                record += "," +RewardRecord[i] ;
            }
            XPlayerPrefs.SetString("RewardRecord", record);
        }

        /// <summary>
        /// Makes sure the current scene has a SceneVO, which BattleOk needs before it can award
        /// stars. The run duration is measured from RunStartTime to the adjusted end time.
        /// </summary>
        public void RunOk(float time)
        {
            if (scenes.ContainsKey(currentSceneId) == false)
            {
                scenes.Add(currentSceneId, new SceneVO()
                {
                    Id = currentSceneId
                });
            }

            runTime = time - RunStartTime;
        }

        public void BattleOk(float time)
        {
            // Massacre mode has no stars. It grants the current monster's award, stores the
            // monster ID plus 1 under "MassacreModel" and raises the saved Massacre level by one.
            if (SceneWraper.Mode == SceneMode.Massacre)
            {
                NPCProxy npcProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyNPC) as NPCProxy;

                if (npcProxy != null && npcProxy.NpcVO != null && npcProxy.NpcVO.MonsterDB != null)
                {
                    if (npcProxy.NpcVO.MonsterDB.AwardId != -1)
                    {
                        InfiniteSceneRewardVO.MassacreModelReward = GetAward(npcProxy.NpcVO.MonsterDB.AwardId);
                    }
                    else
                    {
                        // An AwardId of -1 skips the roll, and the stored reward is cleared
                        // instead of keeping an earlier value.
                        InfiniteSceneRewardVO.MassacreModelReward = null;
                    }
                    XPlayerPrefs.SetInt("MassacreModel", npcProxy.NpcVO.MonsterDB.ID+1);
                }

                PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                playerInfoProxy.RecordVO[SceneMode.Massacre].CurrentLevel += 1;
                XPlayerPrefs.SetInt("MassacreModelLevel", playerInfoProxy.RecordVO[SceneMode.Massacre].CurrentLevel);
            }
            else
            {

                // Without an earlier RunOk for this scene, or without a SmallPass row, nothing is
                // awarded and no EventReward is sent.
                if (scenes.ContainsKey(currentSceneId) == false)
                {
                    return;
                }

                if (pass == null)
                {
                    return;
                }

                bool isStarChange = false;

                // Each star is tested only while it is still unearned, so an earned star is kept
                // and counted in StarNum once. Star 0 compares injuries with Condition, star 1 the
                // run time with Condition2, and star 2 the battle time with Condition3, all using
                // <=.
                if (scenes[currentSceneId].Stars[0] == false)
                {
                    scenes[currentSceneId].Stars[0] = PlayerInfoProxy.InjuryCount <= pass.Condition;

                    if (scenes[currentSceneId].Stars[0])
                    {
                        StarNum[pass.BigId]++;
                        isStarChange = true;
                    }
                }

                if (scenes[currentSceneId].Stars[1] == false)
                {
                    scenes[currentSceneId].Stars[1] = runTime <= pass.Condition2;

                    if (scenes[currentSceneId].Stars[1])
                    {
                        StarNum[pass.BigId]++;
                        isStarChange = true;
                    }
                }

                if (scenes[currentSceneId].Stars[2] == false)
                {
                    scenes[currentSceneId].Stars[2] = (time - BattleStartTime) <= pass.Condition3;

                    if (scenes[currentSceneId].Stars[2])
                    {
                        StarNum[pass.BigId]++;
                        isStarChange = true;
                    }
                }
                List<RewardVo> rewards = new List<RewardVo>();

                // Only clearing a scene beyond the saved progress counts as new. A new clear moves
                // the map page, grants the pass award, unlocks a player and uploads the level
                // score.
                if (CurrentProgressMap2 < currentSceneId)
                {
                    #region 显示地图
                    // The map page comes from the scene id: 12 gives 0, 45 gives 1 and 70 gives 2.
                    if (currentSceneId < 29)
                        CurrentProgressMap = 0;
                    else if (currentSceneId < 59)
                        CurrentProgressMap = 1;
                    else
                        CurrentProgressMap = 2;

                    CurrentProgressMap2 = currentSceneId;
                    XPlayerPrefs.SetInt("CurrentProgressMap", CurrentProgressMap);
                    XPlayerPrefs.SetInt("CurrentProgressMap2", CurrentProgressMap2);
                    #endregion
                    ///是新刷新的关卡才让其解锁
                    rewards = GetAward(pass.AwardId);
                    PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                    playerInfoProxy.UnLockPlayer(currentSceneId);


                    // The level score is one more than the scene id, so clearing scene 4 uploads
                    // 5.
                    XSocketClient.NetworkFacade.UpdateScore((short)RankType.Level, CurrentProgressMap2 + 1);
                }

                NPCProxy npcProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyNPC) as NPCProxy;

                // NPC rewards are added on every clear, first or repeated; on a repeated clear the
                // list holds only these.
                if (npcProxy != null && npcProxy.NpcVO != null && npcProxy.NpcVO.MonsterDB != null)
                {
                    if (npcProxy.NpcVO.MonsterDB.AwardId != -1)
                    {
                        rewards.AddRange(GetAward(npcProxy.NpcVO.MonsterDB.AwardId));
                    }
                }

                if (isStarChange)
                {
                    SaveStars();

                    // The uploaded star score sums only the first three StarNum entries.
                    XSocketClient.NetworkFacade.UpdateScore((short)RankType.Star, StarNum[0] + StarNum[1] + StarNum[2]);
                }
                // Stars refers to the scene's own array, so receivers see the stored flags.
                AccomplishInfo info = new AccomplishInfo
                {
                    RunTime = runTime,
                    BattleTime = time - BattleStartTime,
                    HurtCount = PlayerInfoProxy.InjuryCount,
                    RewardVOS = rewards,
                    Stars = scenes[currentSceneId].Stars,
                };

                XApplication.GetInstance().SendNotification("EventReward", info);
            }
        }

        /// <summary>
        /// Rolls the award table with this id, merges the drops by item id, credits every merged
        /// item to PlayerInfoProxy and returns the list. A missing table gives an empty list. Each
        /// fixed drop other than -1 is given in full. A random drop passes when Random.Range(0,
        /// 10000) is below its chance, so a chance of 2500 hits a quarter of the time.
        /// </summary>
        public List<RewardVo> GetAward(int id)
        {
            Dictionary<int, RewardVo> rewardsById = new Dictionary<int, RewardVo>();

            XDB.Award award = XDB.DBFacade.Instance.AwardDB.Get(id);

            List<RewardVo> rewards = new List<RewardVo>();
            if (award != null)
            {
                int i = 0;
                int count = 0;
                i = 0;
                count = award.FixedDropIds.Length;
                for (; i < count; i++)
                {
                    if (award.FixedDropIds[i] != -1)
                    {
                        // Dictionary.Add throws if the same fixed id appears twice in one table.
                        rewardsById.Add(award.FixedDropIds[i], new RewardVo()
                        {
                            ID = award.FixedDropIds[i],
                            Count = award.DropNumbers[i],
                        });
                    }
                }
                i = 0;
                count = award.RandomDropIds.Length;
                for (; i < count; i++)
                {
                    if (award.RandomDropIds[i] != -1 && Random.Range(0, 10000) < award.DropChances[i])
                    {
                        if (rewardsById.ContainsKey(award.RandomDropIds[i]))
                        {
                            // A random drop that matches an earlier id adds to that item's count.
                            // The int Random.Range excludes its upper bound, so the +1 makes
                            // DropMaxs inclusive: min 2 and max 4 give 2, 3 or 4.
                            rewardsById[award.RandomDropIds[i]].Count += Random.Range(award.DropMins[i], award.DropMaxs[i] + 1);
                        }
                        else
                        {
                            rewardsById.Add(award.RandomDropIds[i], new RewardVo()
                            {
                                ID = award.RandomDropIds[i],
                                Count = Random.Range(award.DropMins[i], award.DropMaxs[i] + 1)
                            });
                        }
                    }
                }

                rewards = new List<RewardVo>(rewardsById.Values);
                PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                i = 0;
                count = rewards.Count;
                for (; i < count; i++)
                {
                    playerInfoProxy.UpdateItem(rewards[i].ID, rewards[i].Count);
                }
            }
            return rewards;
        }

        /// <summary>
        /// Restores progress, the purchase flag, stars, star totals and reward counters. StarC
        /// holds "id,True,False,True/" for each scene. The trailing slash leaves an empty last
        /// piece, which the loop skips by stopping at Length - 1. starsL only decides whether StarC
        /// is read.
        /// </summary>
        private void Read()
        {
            CurrentProgressMap = XPlayerPrefs.GetInt("CurrentProgressMap", 0);
            CurrentProgressMap2 = XPlayerPrefs.GetInt("CurrentProgressMap2", -1);
            IsBuyScene = (XPlayerPrefs.GetInt("IsBuyScene", 0) == 1);
            int count = XPlayerPrefs.GetInt("starsL", 0);

            if (count > 0)
            {
                string starc = XPlayerPrefs.GetString("StarC", "");

                if (string.IsNullOrEmpty(starc) == false)
                {
                    string[] starcs = starc.Split('/');
                    SceneVO vo = null;

                    for (int i = 0, max = starcs.Length - 1; i < max; i++)
                    {
                        vo = new SceneVO();
                        string[] fields = starcs[i].Split(',');
                        vo.Id = System.Convert.ToInt32(fields[0]);
                        // If a scene id is stored twice, its first entry is kept.
                        if (scenes.ContainsKey(vo.Id))
                            continue;
                        vo.Stars = new bool[3] { System.Convert.ToBoolean(fields[1]), System.Convert.ToBoolean(fields[2]), System.Convert.ToBoolean(fields[3]) };
                        scenes.Add(vo.Id, vo);
                    }
                }
            }
            string saved = XPlayerPrefs.GetString("StarNum", "");
            if (!string.IsNullOrEmpty(saved))
            {
                string[] strs = saved.Split(',');
                // Saved text that does not hold exactly five values is ignored, and the current
                // values stay.
                if (strs.Length == StarNum.Length)
                {
                    for (int i = 0; i < StarNum.Length; i++)
                    {
                        StarNum[i] = System.Convert.ToInt32(strs[i]);
                    }
                }
            }

            saved = XUtility.XPlayerPrefs.GetString("RewardRecord", "");
            if (!string.IsNullOrEmpty(saved))
            {
                string[] strs = saved.Split(',');
                if (strs.Length == RewardRecord.Length)
                {
                    for (int i = 0; i < RewardRecord.Length; i++)
                    {
                        RewardRecord[i] = System.Convert.ToInt32(strs[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every scene's stars in the StarC format that Read parses, with bools as True or
        /// False, and then the StarNum totals. The scene list is skipped when it is empty, but the
        /// totals are still written.
        /// </summary>
        private void SaveStars()
        {
            if (scenes != null && scenes.Count > 0)
            {
                int count = scenes.Count;
                string stars = "";
                foreach (var item in scenes.Values)
                {
                    stars += item.Id + "," + item.Stars[0] + "," + item.Stars[1] + "," + item.Stars[2] + "/";
                }
                XPlayerPrefs.SetInt("starsL", count);
                XPlayerPrefs.SetString("StarC", stars);
            }

            string starNums = "" + StarNum[0];
            for (int i = 1; i < StarNum.Length; i++)
            {
                starNums += "," + StarNum[i];
            }
            XPlayerPrefs.SetString("StarNum", starNums);
        }
    }
}
