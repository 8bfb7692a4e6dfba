/*
 * Holds one player's account and run state for a PureMVC application: the PlayerInfoVO stats,
 * currencies and souls, owned roles and pets, per-mode records, timed buffs and the coin-triggered
 * hidden scene, and saves most of it through XPlayerPrefs. SetPlayer() must run before other
 * members read PlayerInfo. It loads owned roles, builds the chosen role's stats in ChangePlayer,
 * and then Read loads saved money, upgrade tables, the bag and the records. A buff starts in
 * UseBuff, which builds a BuffBehaviour from the Buff table. AddBuff applies each of its effects
 * through HandleBuff and tracks timed ones for the per-frame UpdateBuff, and RemoveBuff reverses
 * the same effects. Changes are announced through application notifications and
 * GlobalMessageRouter messages.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using XDB;
using XSocketClient;
using XUtility;
using UnityEngine;

namespace XMVC
{
    /// <summary>
    /// Exposes the player data through IPlayerInfo and applies or reverts buff effects through
    /// IHandleBuff. The static per-run counters are shared by every instance.
    /// </summary>
    public class PlayerInfoProxy:Proxy, IHandleBuff,IPlayerInfo
    {
        /// <summary>
        /// Active timed buffs. A slot holding null is free: UpdateBuff and Die null out expired
        /// entries so indices stay stable while looping, and AddBuff fills the first null slot
        /// before appending.
        /// </summary>
        private List<BuffBehaviour> buffs;
        /// <summary>
        /// True while UpdateBuff is registered with CustomerUpdate, so AddBuff registers it only
        /// once; RemoveBuffAll clears it.
        /// </summary>
        private bool updatebuff;
        /// <summary>
        /// Loop cursor and bound for UpdateBuff, kept as fields rather than locals.
        /// </summary>
        private int indexFor = 0;
        private int maxFor = 0;
        /// <summary>
        /// One record per scene mode, all created in the constructor; SaveRecord and ReadRecord
        /// only touch modes present here.
        /// </summary>
        public Dictionary<SceneMode, RecordVO> RecordVO;
        /// <summary>
        /// Coins to collect during a run before the hidden scene opens; 0 or less turns the check
        /// in GetCoin off.
        /// </summary>
        public int CoinNumToEnterHiddenScene = 0;
        /// <summary>
        /// Seconds the hidden scene lasts once GetCoin opens it.
        /// </summary>
        public float InHiddenSceneTime = 0;
        public int EnterHiddenSceneNum = 0;
        public bool BuyGiftBag;
        /// <summary>
        /// 被攻击伤害点数量
        /// </summary>
        private static int injuryCount = 0;
        /// <summary>
        /// 金币数
        /// </summary>
        private static int coinNum = 0;
        /// <summary>
        /// 红蓝魂数量
        /// </summary>
        private static int redSoulNum = 0, blueSoulNum = 0;
        /// <summary>
        /// XX杀战线
        /// </summary>
        public int battleLevel = 0;

        /// <summary>
        /// 金币倍率
        /// </summary>
        private int coinFactor = 1;

        /// <summary>
        /// 魂倍率
        /// </summary>
        private int soulFactor = 1;

        /// <summary>
        /// 免疫次数总数
        /// </summary>
        int immunityTotalNum = 0;
        /// <summary>
        /// 免疫次数
        /// </summary>
        int immunityNum = 0;
        /// <summary>
        /// 技能内存对象
        /// </summary>
        SkillProxy skillproxy;

        /// <summary>
        /// Upgrade tables for HP (row 0) and MP (row 1), assigned in Read. NeedSouls[level] is the
        /// soul cost of the next level and NeedSoulMaxs[level] is the maximum it adds.
        /// </summary>
        PropertyUpgrade hpUP, mpUP;
        /// <summary>
        /// Owned role ids; role 0 is owned by default until SetPlayer loads a saved list.
        /// </summary>
        private List<int> roles = new List<int>() { 0 };
        private List<int> pets = new List<int>();
        /// <summary>
        /// Coins counted toward the hidden scene in this run, already multiplied by coinFactor.
        /// </summary>
        private int coinCountToEnterHiddenScene = 0;
        private LogWraper log = LogWraper.GetLog<PlayerInfoProxy>();
        /// <summary>
        /// PlayerInfo is still null after construction and is first created by ChangePlayer, so
        /// SetPlayer must be called before stats are used. Pet -1 means no pet.
        /// </summary>
        public PlayerInfoProxy(string name) : base(name)
        {
            Pet = -1;
            buffs = new List<BuffBehaviour>();
            updatebuff = false;
            // Any non-zero saved value counts as bought.
            if (XPlayerPrefs.GetInt("BuyGiftBag", 0) == 0)
                BuyGiftBag=false;
            else
                BuyGiftBag=true;
            RecordVO = new Dictionary<SceneMode, RecordVO>();
            RecordVO.Add(SceneMode.Great_Explorer, new RecordVO());
            RecordVO.Add(SceneMode.Treasurer, new RecordVO());
            RecordVO.Add(SceneMode.Hell, new RecordVO());
            // Only Massacre starts with a saved current level, defaulting to 1.
            RecordVO.Add(SceneMode.Massacre, new RecordVO() { CurrentLevel = XPlayerPrefs.GetInt("MassacreModelLevel", 1) });
            RecordVO.Add(SceneMode.Normal, new RecordVO());
        }

        /// <summary>
        /// Reverses a buff's effects without touching the buffs list, so callers must clear or
        /// remove the slot themselves.
        /// </summary>
        public void RemoveBuff(BuffBehaviour vo)
        {
            if (vo == null)
                return;

            XApplication.GetInstance().CoreFacade.RemoveBuff(vo.ID, 0);
            // For UI-visible buffs, sends a symbol change with Count -1 and the remaining time.
            // Example: Duration 10, Timer 4 gives 6.
            if (vo.NotifyUI)
                XApplication.GetInstance().SendNotification("EventAddSymbol", new SymbolVo() { ID = vo.ID, Count = -1, Timer = vo.Duration - vo.Timer });
            // Each effect is reverted with add=false, which undoes exactly what HandleBuff applied
            // when the buff was added.
            for(int i=0;i<vo.Buffs.Count;i++)
            {
                HandleBuff(vo.Buffs[i],false);
            }
        }

        /// <summary>
        /// Applies all effects at once. Only a buff with a positive Duration is tracked for expiry;
        /// any other buff stays applied until RemoveBuff or RemoveBuffAll reverts it.
        /// </summary>
        public void AddBuff(BuffBehaviour vo)
        {
            if (vo == null)
                return;

            XApplication.GetInstance().CoreFacade.AddBuff(vo.ID, 0);
            for (int i = 0; i < vo.Buffs.Count; i++)
            {
                HandleBuff(vo.Buffs[i], true);
            }
            
            if (vo.Duration > 0)
            {
                // Reuses a slot freed by UpdateBuff or Die instead of growing the list.
                int index = buffs.IndexOf(null);
                if (index != -1)
                    buffs[index] = vo;
                else
                    buffs.Add(vo);

                if (!updatebuff && vo.Duration > 0)
                {
                    CustomerUpdate.Instance.AddUpdate(UpdateBuff);
                    updatebuff = true;
                }
            }
        }

        /// <summary>
        /// Applies (add=true) or reverts (add=false) one effect, chosen by EffectID. Effect ids not
        /// listed here do nothing.
        /// </summary>
        public void HandleBuff(BuffBehaviourParam vo, bool add)
        {
            switch(vo.EffectID)
            {
                case 0://提升攻击力，比率为 0-10000
                    if (add)
                    {
                        // Adds a flat part (Param2) and a share of attribute Param3 in units of
                        // 1/10000 (Param4) to attribute Param1. Example: Param2 5, attribute
                        // Param3 at 200 and Param4 1500 gives 5 + 200*1500/10000 = 35.
                        float value = vo.Param2;
                        value += PlayerInfo.Get(vo.Param3) * vo.Param4 / 10000f;
                        PlayerInfo.Set(vo.Param1, PlayerInfo.Get(vo.Param1) + value);
                        // Stores the exact amount added so removal subtracts the same 35 even if
                        // the source attribute changed in the meantime.
                        vo.Temp = value;
                    }
                    else
                    {
                        PlayerInfo.Set(vo.Param1, PlayerInfo.Get(vo.Param1) - vo.Temp);
                    }
                    // When attribute index 3 changes, the current Sp is pushed to CoreFacade,
                    // truncated to an int.
                    if(vo.Param1==3)
                        XApplication.GetInstance().CoreFacade.ChangeSpeed(0, (int)(PlayerInfo.Sp));
                    break;
                // Param1 is overwritten with 1000, so each such buff lets ChangeHp absorb up to
                // 1000 damage calls.
                case 5://免疫伤害
                    if (add)
                    {
                        vo.Param1 = 1000;
                        immunityTotalNum += vo.Param1;
                    }
                    else
                    {
                        vo.Param1 = 1000;
                        immunityTotalNum -= vo.Param1;
                        // Removing the buff also takes back its share of used absorptions and
                        // clamps at 0. Example: total 1000 with 3 used; after removal total is 0
                        // and used is -997, then 0.
                        immunityNum -= vo.Param1;
                        if (immunityNum < 0)
                            immunityNum = 0;
                    }
                    break;
                case 7:
                    // The skill proxy is looked up lazily and cached. If it cannot be found, the
                    // whole method returns without applying the effect.
                    if (skillproxy == null)
                        skillproxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerSkills) as SkillProxy;
                    if (skillproxy == null)
                        return;
                    if (add)
                        skillproxy.SetCD(vo.Param1, vo.Param2);
                    else
                        skillproxy.ResetCD(vo.Param1);
                    break;
                case 8:
                    // Effects 8 and 9 pass Param1 while active and 0 once removed.
                    XApplication.GetInstance().CoreFacade.SetTriggerCoinSize(add?vo.Param1:0);
                    break;
                case 9:
                    XApplication.GetInstance().CoreFacade.SetGetCoinSize(add ? vo.Param1 : 0);
                    break;
                // Adds Param1 to the coin multiplier used by GetCoin and Param2 to soulFactor.
                // Example: coinFactor 1 with Param1 1 becomes 2, so a 5-coin pickup gives 10.
                case 11:
                    if (add)
                    {
                        coinFactor += vo.Param1;
                        soulFactor += (int)vo.Param2;
                    }
                    else
                    {
                        coinFactor -= vo.Param1;
                        soulFactor -= (int)vo.Param2;
                    }
                    break;
                // An instant restore: HP by Param1 and MP by Param2, each capped at its maximum.
                // Removing the buff changes nothing.
                case 12:
                    if (add)
                    {
                        if (vo.Param1 > 0)
                        {
                            PlayerInfo.Hp += vo.Param1;
                            if (PlayerInfo.Hp >= PlayerInfo.MaxHp)
                            {
                                PlayerInfo.Hp = PlayerInfo.MaxHp;
                            }
                            XApplication.GetInstance().SendNotification("EventPlayerInfoChange", PlayerInfo);
                        }
                        if (vo.Param2 > 0)
                        {
                            PlayerInfo.Mp += vo.Param2;
                            if (PlayerInfo.Mp >= PlayerInfo.MaxMp)
                            {
                                PlayerInfo.Mp = PlayerInfo.MaxMp;
                            }
                            XApplication.GetInstance().SendNotification("EventPlayerMPBuff", PlayerInfo);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Registered with CustomerUpdate and called once per frame. The bound is taken before the
        /// loop, so buffs appended during this pass are first timed on the next frame.
        /// </summary>
        public void UpdateBuff()
        {
            indexFor = 0;
            maxFor =buffs.Count;
            for (; indexFor < maxFor; indexFor++)
            {
                // Buffs without a positive duration never expire here.
                if (buffs[indexFor] == null || buffs[indexFor].Duration <= 0)
                    continue;

                buffs[indexFor].Timer += Time.deltaTime;
                if (buffs[indexFor].Timer >= buffs[indexFor].Duration)
                {
                    // Reverts the effects first, then frees the slot for reuse by AddBuff.
                    RemoveBuff(buffs[indexFor]);
                    buffs[indexFor] = null;
                }
            }
        }

        public int[] GetSkill(int region)
        {
            return PlayerInfo.GetSkill(region);
        }

        public PlayerInfoVO PlayerInfo { get; private set; }
        /// <summary>
        /// Regenerates MP by MpResume per second for the given elapsed time. The check is done
        /// before adding, so Mp can end slightly above MaxMp.
        /// </summary>
        public void AddMP(float time)
        {
            if (PlayerInfo.Mp >= PlayerInfo.MaxMp)
                return;
            PlayerInfo.Mp += PlayerInfo.MpResume * time;
            XApplication.GetInstance().SendNotification("EventPlayerMPChange", PlayerInfo);
        }
        /// <summary>
        /// Reason 0 drains MpConsume per second over the given time; reason 1 takes a fixed
        /// MpConsume2. Either way Mp may go below 0, and the "Mp_Over_G" message fires when it
        /// reaches 0 or less. Other reasons change nothing but still send the change event.
        /// </summary>
        public void ConsumeMp(int reason,float time)
        {
            switch (reason)
            {
                case 0:
                    if (PlayerInfo.Mp > 0)
                    {
                        PlayerInfo.Mp -= time * PlayerInfo.MpConsume;
                        if (PlayerInfo.Mp <= 0)
                        {
                            GlobalMessageRouter.Instance.Notify("Mp_Over_G", null);
                        }
                    }
                    break;
                case 1:
                    if (PlayerInfo.Mp > 0)
                    {
                        PlayerInfo.Mp -= PlayerInfo.MpConsume2;
                        if (PlayerInfo.Mp <= 0)
                        {
                            GlobalMessageRouter.Instance.Notify("Mp_Over_G", null);
                        }
                    }
                    break;
            }
            XApplication.GetInstance().SendNotification("EventPlayerMPChange", PlayerInfo);
        }

        public int ID { get; private set; }
        public float Hp
        {
            get { return PlayerInfo.Hp; }
        }
        public float Mp
        {
            get { return PlayerInfo.Mp; }
        }
        public float Sp
        {
            get { return PlayerInfo.Sp; }
        }
        public float Ap
        {
            get { return PlayerInfo.Ap; }
        }
        public int[] Skills
        {
            get { return PlayerInfo.Skills; }
        }
        public int Pet { get; set; }

        /// <summary>
        /// Number of damage hits applied in the current run, counted by ChangeHp and reset by
        /// EnterScene.
        /// </summary>
        public static int InjuryCount 
        {
            get { return injuryCount; }
        }

        /// <summary>
        /// Resets the per-run counters at the start of a scene and stops any pending hidden-scene
        /// timer.
        /// </summary>
        public void EnterScene()
        {
            coinNum = 0;
            redSoulNum = blueSoulNum = 0;
            injuryCount = 0;
            coinCountToEnterHiddenScene = 0;
            CustomerUpdate.Instance.RemoveUpdate(UpdataInHiddenSceneTime);
        }

        /// <summary>
        /// On death, reverts and frees every tracked buff marked DestroyWhenDie (Buff table
        /// DeathIsVis 0); the other buffs keep running.
        /// </summary>
        public void Die()
        {
            if (buffs == null || buffs.Count < 1)
                return;
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i] == null)
                    continue;
                if (buffs[i].DestroyWhenDie)
                {
                    RemoveBuff(buffs[i]);
                    buffs[i] = null;
                }
            }
        }

        /// <summary>
        /// Raises the battle level by 100 and reports it as the Fight ranking score.
        /// </summary>
        public void AddBattleLevel()
        {
            battleLevel += 100;
            NetworkFacade.UpdateScore((short)RankType.Fight, battleLevel, null);
        }

        /// <param name="maxBlueSoulNum">玩家获取蓝魂的最大数量</param>
        /// <param name="maxRedSoulNum">玩家获取红魂的最大数量</param>
        public void UpdateSoul(ref int maxBlueSoulNum, ref int maxRedSoulNum)
        {
            // Raises the caller's stored best with this run's counts; a smaller value leaves it
            // unchanged.
            if (blueSoulNum > maxBlueSoulNum)
            {
                maxBlueSoulNum = blueSoulNum;
            }
            if (redSoulNum > maxRedSoulNum)
            {
                maxRedSoulNum = redSoulNum;
            }
        }

        public void UpdateCoinNum(ref int maxCoinNum)
        {
            if (coinNum > maxCoinNum)
            {
                maxCoinNum = coinNum;
            }
        }

        /// <summary>
        /// Reads the run distance from CoreFacade and reports the Distance score, truncated to int,
        /// only when it beats the stored best.
        /// </summary>
        public void UpdateDis(ref float maxDis)
        {
            float dis = XApplication.GetInstance().CoreFacade.RunDis;
            if (dis > maxDis)
            {
                maxDis = dis;
                NetworkFacade.UpdateScore((short)RankType.Distance, (int) maxDis, null);
            }
        }

        /// <summary>
        /// Returns a copy, so changes to the array do not affect ownership.
        /// </summary>
        public int[] Roles()
        {
            return roles.ToArray();
        }

        public int[] Pets()
        {
            return pets.ToArray();
        }

        /// <summary>
        /// Rejects an owned or unknown id. The price is CoinMoney when paying in coins and GemMoney
        /// otherwise, and Consume accepts only Coin or Crystal. Only a record with Type 0 is added
        /// to roles, but the price is charged and true returned whatever its Type is.
        /// </summary>
        public bool BuyPlayer(int id, MoneyType moneyType)
        {
            if (roles.Contains(id))
                return false;
            RoleInit role = DBFacade.Instance.RoleInitDB.Get(id);
            if (role == null)
                return false;
            if (Consume(moneyType, moneyType == MoneyType.Coin ? role.CoinMoney : role.GemMoney))
            {
                if (role.Type == 0)
                {
                    roles.Add(id);
                    SaveRoles();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow as BuyPlayer, but only a record with Type 1 is added to pets.
        /// </summary>
        public bool BuyPet(int id, MoneyType moneyType)
        {
            if (pets.Contains(id))
                return false;
            RoleInit role = DBFacade.Instance.RoleInitDB.Get(id);
            if (role == null)
                return false;
            if (Consume(moneyType, moneyType == MoneyType.Coin ? role.CoinMoney : role.GemMoney))
            {
                if (role.Type == 1)
                {
                    pets.Add(id);
                    SavePets();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the owned role ids before SetPlayer(id), because ChangePlayer ignores any id not
        /// in roles. Saved lists are comma-separated integers, and Convert.ToInt32 throws on a
        /// malformed entry.
        /// </summary>
        public void SetPlayer()
        {
            string saved = XPlayerPrefs.GetString("roles", "");
            if (!string.IsNullOrEmpty(saved))
            {
                var roleIds = saved.Split(',');
                roles = new List<int>(roleIds.Length);
                for (int i = 0; i < roleIds.Length; i++)
                {
                    roles.Add(Convert.ToInt32(roleIds[i]));
                }
            }
            SetPlayer(XPlayerPrefs.GetInt("defaultRole", 0));
            saved = XPlayerPrefs.GetString("pets", "");
            if (!string.IsNullOrEmpty(saved))
            {
                var petIds = saved.Split(',');
                pets = new List<int>(petIds.Length);
                for (int i = 0; i < petIds.Length; i++)
                {
                    pets.Add(Convert.ToInt32(petIds[i]));
                }
            }
            // Restores the selected pet; -1 means none.
            Pet = XPlayerPrefs.GetInt("defaultPet", -1);
        }

        /// <summary>
        /// ChangePlayer sets base maxima first; Read then sets them to the base plus the saved level
        /// bonuses.
        /// </summary>
        public void SetPlayer(int id)
        {
            ChangePlayer(id);
            Read();
        }

        /// <summary>
        /// Grants at most one role per call: the first unowned table id whose UnLock equals gateId.
        /// Ids 0 through the table count are scanned and missing records skipped. Returns at once
        /// when every role is owned.
        /// </summary>
        public void UnLockPlayer(int gateId)
        {
            if (roles.Count == DBFacade.Instance.RoleInitDB.Count)
                return;
            RoleInit tempRole = null;
            for (int i = 0, max = DBFacade.Instance.RoleInitDB.Count; i <= max; i++)
            {
                if (roles.Contains(i))
                    continue;
                tempRole = DBFacade.Instance.RoleInitDB.Get(i);
                if (tempRole == null)
                    continue;
                if (tempRole.UnLock == gateId)
                {
                    roles.Add(tempRole.ID);
                    SaveRoles();
                    break;
                }
            }
        }

        /// <summary>
        /// Selects only an owned pet, then announces and saves the choice.
        /// </summary>
        public bool ChangePet(int id)
        {
            if (pets.Contains(id))
            {
                Pet = id;
                XApplication.GetInstance().SendNotification("EventPlayerChangePet");
                XPlayerPrefs.SetInt("defaultPet", Pet);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only an owned role can be selected. Stats are rebuilt only on the first call or when the
        /// role changes; otherwise just the default role is saved again.
        /// </summary>
        public bool ChangePlayer(int id)
        {
            if (roles.Contains(id))
            {
                ID = id;
                if (PlayerInfo == null || PlayerInfo.BasicInfo.ID != id)
                {
                    if (PlayerInfo == null)
                        PlayerInfo = new PlayerInfoVO();
                    PlayerInfo.BasicInfo = DBFacade.Instance.RoleInitDB.Get(id);
                    if (PlayerInfo.BasicInfo != null)
                    {
                        PlayerInfo.MaxSp = PlayerInfo.BasicInfo.InitSp;
                        PlayerInfo.MaxAp = PlayerInfo.BasicInfo.InitAp;
                        // Skills already set are kept; only a fresh PlayerInfoVO takes the role's
                        // initial skill ids.
                        if (PlayerInfo.Skills == null)//判断是否使用升级属性
                        {
                            PlayerInfo.Skills = PlayerInfo.BasicInfo.InitSkillIds;
                        }
                        PlayerInfo.MaxMp = PlayerInfo.BasicInfo.InitMp;
                        PlayerInfo.MaxHp = PlayerInfo.BasicInfo.InitHp;
                        // The level loops read hpUP and mpUP, which only Read assigns. Example:
                        // InitHp 100, HpLevel 2 and NeedSoulMaxs 20 and 30 give MaxHp 150.
                        if (PlayerInfo.MpLevel > 0)
                        {
                            for (int i = 0; i < PlayerInfo.MpLevel; i++)
                            {
                                PlayerInfo.MaxMp += mpUP.NeedSoulMaxs[i]; 
                            }
                        }
                        if (PlayerInfo.HpLevel > 0)
                        {
                            for (int i = 0; i < PlayerInfo.HpLevel; i++)
                            {
                                PlayerInfo.MaxHp += hpUP.NeedSoulMaxs[i]; 
                            }
                        }
                        // Switching roles refills HP and MP to the new maxima.
                        PlayerInfo.Hp = PlayerInfo.MaxHp;
                        PlayerInfo.Mp = PlayerInfo.MaxMp;
                        PlayerInfo.MpConsume = PlayerInfo.BasicInfo.MpConsume;
                        PlayerInfo.MpConsume2 = PlayerInfo.BasicInfo.ContinuousMpConsume;
                        PlayerInfo.MpResume = PlayerInfo.BasicInfo.MpRecover;
                        PlayerInfo.Sp = PlayerInfo.BasicInfo.InitSp;
                        PlayerInfo.Ap = PlayerInfo.BasicInfo.InitAp;
                    }
                    else
                        log.LogError("PlayerInfo.BasicInfo is null, id is " + id);
                }
                XPlayerPrefs.SetInt("defaultRole", ID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 游戏结束
        /// </summary>
        public void Save()
        {
            SaveMoney();
            XPlayerPrefs.SetInt("BlueSoul", PlayerInfo.BlueSoul);
            XPlayerPrefs.SetInt("RedSoul", PlayerInfo.RedSoul);
            XPlayerPrefs.SetInt("MpLevel", PlayerInfo.MpLevel);
            XPlayerPrefs.SetInt("HpLevel", PlayerInfo.HpLevel);
        }

        /// <summary>
        /// Separate from Save so Consume can store a purchase immediately.
        /// </summary>
        private void SaveMoney()
        {
            XPlayerPrefs.SetInt("Crystal", PlayerInfo.Crystal);
            XPlayerPrefs.SetInt("Coin", PlayerInfo.Coin);
        }

        /// <summary>
        /// Needs PlayerInfo and, when a saved level is above 0, BasicInfo, so it runs after
        /// ChangePlayer. A fresh save starts with 4000 coins and 100 of each soul.
        /// </summary>
        private void Read()
        {
            hpUP = DBFacade.Instance.PropertyUpgradeDB.Get(0);
            mpUP = DBFacade.Instance.PropertyUpgradeDB.Get(1);

            PlayerInfo.Coin = XPlayerPrefs.GetInt("Coin", 4000);
            PlayerInfo.BlueSoul = XPlayerPrefs.GetInt("BlueSoul", 100);
            PlayerInfo.RedSoul = XPlayerPrefs.GetInt("RedSoul", 100);
            PlayerInfo.Crystal = XPlayerPrefs.GetInt("Crystal", 0);
            PlayerInfo.MpLevel = XPlayerPrefs.GetInt("MpLevel", 0);
            PlayerInfo.HpLevel = XPlayerPrefs.GetInt("HpLevel", 0);
            // Sets each maximum to the role's base plus the level bonuses (ChangePlayer may have
            // added them already) and refills to the new maximum.
            if (PlayerInfo.MpLevel > 0)
            {
                PlayerInfo.MaxMp = PlayerInfo.BasicInfo.InitMp;
                for (int i = 0; i < PlayerInfo.MpLevel; i++)
                {
                    PlayerInfo.MaxMp += mpUP.NeedSoulMaxs[i];
                }
                PlayerInfo.Mp = PlayerInfo.MaxMp;
            }
            if (PlayerInfo.HpLevel > 0)
            {
                PlayerInfo.MaxHp = PlayerInfo.BasicInfo.InitHp;
                for (int i = 0; i < PlayerInfo.HpLevel; i++)
                {
                    PlayerInfo.MaxHp += hpUP.NeedSoulMaxs[i];
                }
                PlayerInfo.Hp = PlayerInfo.MaxHp;
            }
            ReadBag();
            ReadRecord();
        }

        /// <summary>
        /// Stores the record as "MaxCoinNum,MaxDis,MaxRedSoulNum,MaxBlueSoulNum" under a key ending
        /// in the mode name, for example "120,350.5,3,7".
        /// </summary>
        public void SaveRecord(SceneMode mode)
        {
            if (RecordVO.ContainsKey(mode))
            {
                string record = string.Empty + RecordVO[mode].MaxCoinNum + ',' + RecordVO[mode].MaxDis + ',' +
                         RecordVO[mode].MaxRedSoulNum+','+RecordVO[mode].MaxBlueSoulNum;
                XPlayerPrefs.SetString("gameRecordVO"+mode, record);
            }
        }

        /// <summary>
        /// Parses the same four comma-separated fields in the order SaveRecord writes them; modes
        /// with nothing saved keep their current values.
        /// </summary>
        private void ReadRecord()
        {
            foreach(SceneMode mode in RecordVO.Keys)
            {
                string record = XPlayerPrefs.GetString("gameRecordVO"+mode, "");
                if (string.IsNullOrEmpty(record))
                    continue;
                string[] values = record.Split(',');
                RecordVO[mode].MaxCoinNum = Convert.ToInt32(values[0]);
                RecordVO[mode].MaxDis = Convert.ToSingle(values[1]);
                RecordVO[mode].MaxRedSoulNum = Convert.ToInt32(values[2]);
                RecordVO[mode].MaxBlueSoulNum = Convert.ToInt32(values[3]);
            }
        }

        /// <summary>
        /// Called only after an id is added, so index 0 exists.
        /// </summary>
        private void SaveRoles()
        {
            string ids = "" + roles[0];
            for (int i = 1; i < roles.Count; i++)
            {
                ids+=","+roles[i];
            }
            XPlayerPrefs.SetString("roles", ids);
        }

        private void SavePets()
        {
            string ids = "" + pets[0];
            for (int i = 1; i < pets.Count; i++)
            {
                ids += "," + pets[i];
            }
            XPlayerPrefs.SetString("pets", ids);
        }

        /// <summary>
        /// 读取背包物品存档
        /// </summary>
        private void ReadBag()
        {
            // Ids and counts are saved as two parallel comma lists. If either is empty or their
            // lengths differ, nothing is loaded and Bags is left as it was. A duplicate id makes
            // Dictionary.Add throw.
            string idString = XPlayerPrefs.GetString("BagsID", "");
            string countString = XPlayerPrefs.GetString("BagsCount", "");
            if (string.IsNullOrEmpty(idString) || string.IsNullOrEmpty(countString))
                return;
            var ids = idString.Split(',');
            var counts = countString.Split(',');
            if (ids.Length != counts.Length)
                return;
            ItemVO item = null;
            PlayerInfo.Bags = new Dictionary<int, ItemVO>();
            for (int i = 0; i < ids.Length; i++)
            {
                item = new ItemVO() { ID = Convert.ToInt32(ids[i]), Count = Convert.ToInt32(counts[i]) };
                PlayerInfo.Bags.Add(item.ID, item);
            }
        }

        /// <summary>
        /// 保存背包信息
        /// </summary>
        private void SaveBag()
        {
            // A null or empty bag writes nothing, so earlier saved strings remain.
            if (PlayerInfo.Bags != null && PlayerInfo.Bags.Count>0)
            {
                string idString="";
                string countString="";
                var enumer=PlayerInfo.Bags.GetEnumerator();
                // The first entry is always written so the strings do not begin with a comma;
                // later entries with a count of 0 or less are left out.
                if (enumer.MoveNext()){
                    idString += enumer.Current.Key;
                    countString += enumer.Current.Value.Count;
                }
                while (enumer.MoveNext())
                {
                    var cur = enumer.Current;
                    if (cur.Value.Count <= 0)
                        continue;
                    idString += ","+ enumer.Current.Key;
                    countString += "," + enumer.Current.Value.Count;
                }
                XPlayerPrefs.SetString("BagsID", idString);
                XPlayerPrefs.SetString("BagsCount", countString);
            }
        }

        public void ResetMP()
        {
            PlayerInfo.Mp = PlayerInfo.MaxMp;
        }
        public void ResetSpeed()
        {
            PlayerInfo.Sp = PlayerInfo.MaxSp;
        }
        public void ResetHP()
        {
            PlayerInfo.Hp = PlayerInfo.MaxHp;
        }

        /// <summary>
        /// Spends only when the balance covers a positive count, saves the new money at once and
        /// announces the change. Any money type other than Coin and Crystal returns false.
        /// </summary>
        public bool Consume(MoneyType moneyType, int count)
        {
            if (count <= 0)
                return false;
            switch (moneyType)
            {
                case MoneyType.Coin:
                    if (PlayerInfo.Coin >= count)
                    {
                        PlayerInfo.Coin -= count;
                        SaveMoney();
                        XApplication.GetInstance().SendNotification("EventPlayerMoneyChange",moneyType);
                        return true;
                    }
                    break;
                case MoneyType.Crystal:
                    if (PlayerInfo.Crystal >= count)
                    {
                        PlayerInfo.Crystal -= count;
                        SaveMoney();
                        XApplication.GetInstance().SendNotification("EventPlayerMoneyChange", moneyType);
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Same checks as Consume without spending anything.
        /// </summary>
        public bool TestConsume(MoneyType moneyType, int count)
        {
            if (count <= 0)
                return false;
            switch (moneyType)
            {
                case MoneyType.Coin:
                    if (PlayerInfo.Coin >= count)
                    {
                        return true;
                    }
                    break;
                case MoneyType.Crystal:
                    if (PlayerInfo.Crystal >= count)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// In a run with a hidden-scene threshold, coins count toward it until it is reached once.
        /// Example: threshold 50, count 45, 5 coins at coinFactor 2 gives 55 and opens the scene.
        /// No more coins are counted until the count is reset by UpdataInHiddenSceneTime,
        /// StopUpdataInHiddenSceneTime or EnterScene.
        /// </summary>
        public void GetCoin(int num, bool inRun = false)
        {
            if (inRun && CoinNumToEnterHiddenScene > 0)
            {
                if (coinCountToEnterHiddenScene < CoinNumToEnterHiddenScene)
                {
                    coinCountToEnterHiddenScene += num * coinFactor;
                    if (coinCountToEnterHiddenScene >= CoinNumToEnterHiddenScene)
                    {
                        EnterHiddenSceneNum++;
                        // Sets the closing time, which UpdataInHiddenSceneTime checks each frame.
                        exitHiddSceneTime = Time.time + InHiddenSceneTime;
                        CustomerUpdate.Instance.AddUpdate(UpdataInHiddenSceneTime);
                        XApplication.GetInstance().CoreFacade.EnterHiddenScene(true);
                        XApplication.GetInstance().SendNotification("EventEnterHiddenScene", true);
                    }
                }
            }
            coinNum += num * coinFactor;
            PlayerInfo.Coin += num * coinFactor;
            // Above one billion the balance is set to 999999999. The coins are not saved here.
            if (PlayerInfo.Coin > 1000000000)
            {
                PlayerInfo.Coin = 999999999;
            }
			XApplication.GetInstance().SendNotification("EventPlayerMoneyChange", MoneyType.Coin);
        }

        public void GetCrystal(int num)
        {
            PlayerInfo.Crystal += num;
            // A negative result is clamped: to int.MaxValue when a positive amount wrapped past
            // the limit (default unchecked arithmetic), and to 0 when a negative amount went below
            // zero. Example: 10 + (-20) gives 0.
            if (PlayerInfo.Crystal < 0) PlayerInfo.Crystal = num >= 0 ? int.MaxValue : 0;
			XApplication.GetInstance().SendNotification("EventPlayerMoneyChange", MoneyType.Crystal);
        }

        /// <summary>
        /// Adds val red souls; the per-run counter goes up by one per call whatever val is. At
        /// level 8, or before Read has loaded hpUP, the souls are kept but no money-change event is
        /// sent.
        /// </summary>
        public void GetRedSoul(int val = 1)
        {
            GlobalMessageRouter.Instance.Notify("Player_Get_RedSoul_G", null);
            PlayerInfo.RedSoul += val;
            redSoulNum++;
            if (PlayerInfo.HpLevel >= 8)
                return;
            if (hpUP == null)
                return;
            if (PlayerInfo.RedSoul >= hpUP.NeedSouls[PlayerInfo.HpLevel])
            {
                // Levels up while the souls cover the next cost, spending it, raising MaxHp,
                // refilling HP and saving each time. Example: 120 souls with costs 50 and 100
                // gives one level and leaves 70.
                while (PlayerInfo.RedSoul >= hpUP.NeedSouls[PlayerInfo.HpLevel])
                {
                    PlayerInfo.RedSoul -= hpUP.NeedSouls[PlayerInfo.HpLevel];
                    PlayerInfo.MaxHp += hpUP.NeedSoulMaxs[PlayerInfo.HpLevel];
                    PlayerInfo.Hp = PlayerInfo.MaxHp;
                    PlayerInfo.HpLevel++;
                    Save();
                    if (PlayerInfo.HpLevel >= 8)
                        break;
                }
                XApplication.GetInstance().SendNotification("EventPlayerInfoChange", PlayerInfo);
            }
            XApplication.GetInstance().SendNotification("EventPlayerMoneyChange", MoneyType.RedSoul);
        }

        /// <summary>
        /// Mirrors GetRedSoul for MP, using mpUP and MpLevel with the same level cap of 8.
        /// </summary>
        public void GetBlueSoul(int val = 1)
        {
            GlobalMessageRouter.Instance.Notify("Player_Get_BlueSoul_G", null);
            PlayerInfo.BlueSoul += val;
            blueSoulNum++;
            if (PlayerInfo.MpLevel >= 8)
                return;
            if (mpUP == null)
                return;
            if (PlayerInfo.BlueSoul >= mpUP.NeedSouls[PlayerInfo.MpLevel])
            {
                while (PlayerInfo.BlueSoul >= mpUP.NeedSouls[PlayerInfo.MpLevel])
                {
                    PlayerInfo.BlueSoul -= mpUP.NeedSouls[PlayerInfo.MpLevel];
                    PlayerInfo.MaxMp += mpUP.NeedSoulMaxs[PlayerInfo.MpLevel];
                    PlayerInfo.Mp = PlayerInfo.MaxMp;
                    PlayerInfo.MpLevel++;
                    Save();
                    if (PlayerInfo.MpLevel >= 8)
                        break;
                }
                XApplication.GetInstance().SendNotification("EventPlayerMPChange", PlayerInfo);
            }
            XApplication.GetInstance().SendNotification("EventPlayerMoneyChange", MoneyType.BlueSoul);
        }

        /// <summary>
        /// 改变血量
        /// </summary>
        /// <param name="num">负数表示受伤，正数表示奖励</param>
        public bool ChangeHp(int num)
        {
            // While immunity remains, each damage call uses one absorption and returns false
            // without changing HP.
            if (num < 0 && immunityTotalNum > 0 && immunityNum < immunityTotalNum)
            {
                immunityNum++;
                return false;
            }
            // Damage to a player already at 0 HP or less is ignored; healing is still applied. HP
            // is not clamped to the range 0 to MaxHp here.
            if (PlayerInfo.Hp <= 0 && num < 0)
                return false;
            PlayerInfo.Hp += num;
            if (num < 0)
            {
                injuryCount++;
            }
            return true;
        }

        /// <summary>
        /// 更新背包
        /// </summary>
        /// <param name="id"></param>
        /// <param name="count"></param>
        public void UpdateItem(int id, int count)
        {
            switch (id)
            {
                case TargetKind.Coin://金币
                    GetCoin(count);
                    break;
                case TargetKind.Soul1://红魂
                    GetRedSoul(count);
                    break;
                case TargetKind.Soul2://蓝魂
                    GetBlueSoul(count);
                    break;
                case TargetKind.Crystal://水晶
                    GetCrystal(count);
                    break;
                default:
                    if (PlayerInfo.Bags.ContainsKey(id))
                    {
                        PlayerInfo.Bags[id].Count += count;
                    }
                    else if (count > 0)
                    {
                        PlayerInfo.Bags.Add(id, new ItemVO() { ID = id, Count = count });
                    }
                    SaveBag();
                    XApplication.GetInstance().SendNotification("EventPlayerBagChange", PlayerInfo.Bags);
                    break;
            }
            
        }

        /// <summary>
        /// Restores full HP, tells the core to revive, then applies buff 300 without a UI symbol.
        /// </summary>
        public void Relive()
        {
			PlayerInfo.Hp = PlayerInfo.MaxHp;
            XApplication.GetInstance().CoreFacade.Relive();
            XApplication.GetInstance().SendNotification("EventPlayerInfoChange", PlayerInfo);
            UseBuff(300, false);
        }

        /// <summary>
        /// Applies the buff of each passive skill at its current level (SkillIds[Level - 1]) and of
        /// the pet's first skill, keeping them in passiveSkillBuffs so RemoveBuffAll can revert
        /// them. A passive skill with no Gun record ends the method, skipping the remaining skills
        /// and the pet.
        /// </summary>
        public void UsePassiveSKill()
        {
            foreach (ItemVO passiveSkill in PlayerInfo.PassiveSills.Values)
            {
                Gun gunDB = DBFacade.Instance.GunDB.Get(passiveSkill.ID);
                if (gunDB == null)
                    return;
                if (passiveSkill.Level > 0)
                {
                    XDB.Skill skillDB = DBFacade.Instance.SkillDB.Get(gunDB.SkillIds[passiveSkill.Level - 1]);
                    if (skillDB != null)
                    {                        
                        BuffBehaviour theBuffBehaviour= UseBuff(skillDB.BuffId, false);
                        if (theBuffBehaviour != null)
                        {
                            passiveSkillBuffs.Add(theBuffBehaviour);
                        }
                    }
                }
            }
            if (Pet != -1)
            {
                RoleInit petDB = DBFacade.Instance.RoleInitDB.Get(Pet);
                if (petDB != null)
                {
                    XDB.Skill skillDB = DBFacade.Instance.SkillDB.Get(petDB.InitSkillIds[0]);
                    if(skillDB!=null)
                    {                        
                        BuffBehaviour theBuffBehaviour= UseBuff(skillDB.BuffId, false); 
                        if (theBuffBehaviour != null)
                        {
                            passiveSkillBuffs.Add(theBuffBehaviour);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restarts the timer of every active stack of this buff id and returns how many there are;
        /// UseBuff uses this as the current stack count.
        /// </summary>
        private int UpdateBuff(int id)
        {
            if(buffs==null)
                return 0;
            int count = 0;
            for (int i = 0, max = buffs.Count; i < max; i++)
            {
                if (buffs[i] != null && buffs[i].ID == id)
                {
                    buffs[i].Timer = 0;
                    count++;
                }

            }
            return count;
        }
        private List<BuffBehaviour> passiveSkillBuffs = new List<BuffBehaviour>();
        /// <summary>
        /// Reverts every tracked and passive buff (RemoveBuff ignores null slots), empties both
        /// lists and unregisters UpdateBuff, so the next timed AddBuff registers it again.
        /// </summary>
        public void RemoveBuffAll()
        {
            for (int i = 0, max = buffs.Count; i < max; i++)
            {
                RemoveBuff(buffs[i]);
            }

            buffs.Clear();

            for (int i = 0, max = passiveSkillBuffs.Count; i < max; i++)
            {
                RemoveBuff(passiveSkillBuffs[i]);
            }

            passiveSkillBuffs.Clear();

            updatebuff = false;
            CustomerUpdate.Instance.RemoveUpdate(UpdateBuff);
        }

        /// <summary>
        /// Reverts and removes only the first stack with this id. RemoveAt shifts later entries
        /// down, unlike the null slots used elsewhere.
        /// </summary>
        public void RemoveBuff(int id)
        {
            if (buffs == null)
                return;
            for (int i = 0, max = buffs.Count; i < max; i++)
            {
                if (buffs[i] != null && buffs[i].ID == id)
                {
                    RemoveBuff(buffs[i]);
                    buffs.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 使用增益buff
        /// </summary>
        /// <param name="id"></param>
        /// <param name="notifyUI"></param>
        public BuffBehaviour UseBuff(int id, bool notifyUI = false)
        {
            Buff buffData = DBFacade.Instance.BuffDB.Get(id);
            if (buffData != null)
            {
                SymbolVo symbolVo = new SymbolVo();
                symbolVo.Count = UpdateBuff(id);
                if (buffData.LevelMax <= symbolVo.Count)
                {
                    if (notifyUI)
                    {
                        symbolVo.ID = id;
                        symbolVo.Timer = buffData.ContinuousTime;
                        XApplication.GetInstance().SendNotification("EventAddSymbol", symbolVo);
                    }
                    return null;
                }
                    
                if (notifyUI)
                {
                    symbolVo.Count += 1;
                    symbolVo.ID = id;
                    symbolVo.Timer = buffData.ContinuousTime;
					XApplication.GetInstance().SendNotification("EventAddSymbol", symbolVo);
                }
                // DestroyWhenDie is set when the table's DeathIsVis is 0, so Die removes the buff.
                var behaviour = new BuffBehaviour() { ID = id
                                               , Duration = buffData.ContinuousTime
                                               , DestroyWhenDie = ((buffData.DeathIsVis==0)?true:false)
                                               , NotifyUI = notifyUI};
                // Each of the three table effect slots with an id above -1 becomes one effect, in
                // slot order.
                if (buffData.EffectId1 > -1)
                    behaviour.Buffs.Add(new BuffBehaviourParam()
                    {
                        EffectID = buffData.EffectId1,
                        Param1 = buffData.EffectPar,
                        Param2 = buffData.EffectPar2,
                        Param3 = buffData.EffectPar3,
                        Param4 = buffData.EffectPar4
                    });
                if (buffData.EffectId2 > -1)
                    behaviour.Buffs.Add(new BuffBehaviourParam()
                    {
                        EffectID = buffData.EffectId2,
                        Param1 = buffData.Effect2Par,
                        Param2 = buffData.Effect2Par2,
                        Param3 = buffData.Effect2Par3,
                        Param4 = buffData.Effect2Par4
                    });
                if (buffData.EffectId3 > -1)
                    behaviour.Buffs.Add(new BuffBehaviourParam()
                    {
                        EffectID = buffData.EffectId3,
                        Param1 = buffData.Effect3Par,
                        Param2 = buffData.Effect3Par2,
                        Param3 = buffData.Effect3Par3,
                        Param4 = buffData.Effect3Par4
                    });
                AddBuff(behaviour);
                return behaviour;
            }
            return null;
        }
        /// <summary>
        /// 结束进入隐藏栏
        /// </summary>
        public void StopUpdataInHiddenSceneTime(){
            coinCountToEnterHiddenScene = 0;
            CustomerUpdate.Instance.RemoveUpdate(UpdataInHiddenSceneTime);
        }
        /// <summary>
        /// Time.time at which the open hidden scene closes, set by GetCoin.
        /// </summary>
        private float exitHiddSceneTime = 0;// 存储隐藏栏结束时间
        /// <summary>
        /// 结束隐藏场景
        /// </summary>
        private void UpdataInHiddenSceneTime()
        {
            // Runs every frame while registered. At the closing time it resets the coin count,
            // announces the exit, applies buff 300 with a UI symbol, leaves the scene and
            // unregisters itself.
            if (Time.time >= exitHiddSceneTime)
            {
                coinCountToEnterHiddenScene = 0;
                XApplication.GetInstance().SendNotification("EventEnterHiddenScene", false);
                UseBuff(300, true);
                XApplication.GetInstance().CoreFacade.EnterHiddenScene(false);
                CustomerUpdate.Instance.RemoveUpdate(UpdataInHiddenSceneTime);
            }
        }
    }
}
