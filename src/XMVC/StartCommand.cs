/*
 * Loads game configuration when the start command runs. The player and skill tables are loaded
 * immediately, then the player proxy is filled and its skills are copied into the skill proxy. The
 * remaining config files are loaded one per update tick through a registered callback that walks a
 * stored dictionary enumerator. The server-connect notification is sent without waiting for that
 * per-tick loading to finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XDB;
using XUtility;

namespace XMVC
{
    public class StartCommand : PureMVC.Patterns.Notifier, PureMVC.Interfaces.ICommand
    {
        private Dictionary<string, LoadConfingDelegate> delegates;
        /// <summary>
        /// Kept as a field so each LoadConfig call resumes from where the previous tick stopped; a
        /// local copy would restart every time.
        /// </summary>
        private Dictionary<string, LoadConfingDelegate>.Enumerator enumerator;
        /// <summary>
        /// Loaders return bool, but LoadConfig ignores the result.
        /// </summary>
        delegate bool LoadConfingDelegate(string content);
        private bool nullRun = false;
        public StartCommand()
            : base()
        { }
        public void Execute(PureMVC.Interfaces.INotification notification)
        {
            string content = ResourceWraper.LoadText("Config/roleInit");
            // A missing roleInit text aborts the whole command: no proxies are filled, no tick
            // loading starts and no connect notification is sent.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            DBFacade.Instance.LoadPlayerInit(content);
            DBFacade.Instance.LoadSkill(ResourceWraper.LoadText("Config/Skill"));
            DBFacade.Instance.LoadPropertyUpgrade(ResourceWraper.LoadText("Config/PropertyUpgrade"));

            PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (playerInfoProxy != null)
            {
                playerInfoProxy.SetPlayer();
                if (playerInfoProxy.PlayerInfo.Skills != null)
                {
                    SkillProxy skillProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerSkills) as SkillProxy;
                    if (skillProxy != null)
                    {
                        // Each skill id in the player's array is handed to the skill proxy in
                        // array order.
                        for (int i = 0, count = playerInfoProxy.PlayerInfo.Skills.Length; i < count; ++i)
                        {
                            skillProxy.AddSKill(playerInfoProxy.PlayerInfo.Skills[i]);
                        }
                    }
                }
            }
            // Maps each resource path to the DBFacade loader that parses its text; LoadConfig
            // processes one entry per tick.
            delegates = new Dictionary<string, LoadConfingDelegate>(){
            {"Config/Scene", DBFacade.Instance.LoadScene},
            {"Config/Icon", DBFacade.Instance.LoadIcon},
            {"Config/Stuff", DBFacade.Instance.LoadStuff},
            {"Config/BigPass", DBFacade.Instance.LoadBigPass},
            {"Config/SmallPass", DBFacade.Instance.LoadSmallPass},
            {"Config/Plot", DBFacade.Instance.LoadPlot},
            {"Config/Weapon", DBFacade.Instance.LoadWeapon},
            {"Config/UpgradeConsume", DBFacade.Instance.LoadUpgradeConsume},
            {"Config/Gun", DBFacade.Instance.LoadGun},
            {"Config/Mall", DBFacade.Instance.LoadMall},
            {"Config/Effect", DBFacade.Instance.LoadEffect},
            {"Config/Monster", DBFacade.Instance.LoadMonster},
            {"Config/MonsterAI", DBFacade.Instance.LoadMonsterAI},
            {"Config/MonsterType", DBFacade.Instance.LoadMonsterType},
            {"Config/DynamicBlockRandom", DBFacade.Instance.LoadDynamicBlockRandom},
            {"Config/Buff", DBFacade.Instance.LoadBuff},
            {"Config/Model", DBFacade.Instance.LoadModel},
            {"Config/Rune", DBFacade.Instance.LoadRune},
            {"Config/Award", DBFacade.Instance.LoadAward},
            };
            CustomerUpdate.Instance.AddUpdate(LoadConfig);
            enumerator = delegates.GetEnumerator();
            // Sent right away, so the server connection starts while these configs are still
            // loading.
            SendNotification(XApplication.CommandConnectServer);
            GlobalLog.Log("StartCommand Succed");
        }

        private void LoadConfig()
        {
            if (nullRun)
            {
                nullRun = false;
                return;
            }
            // Each tick advances by exactly one entry, so the dictionary above takes as many ticks
            // as it has entries, plus one to unregister.
            if (enumerator.MoveNext())
            {
                KeyValuePair<string, LoadConfingDelegate> kvp = enumerator.Current;
                string content = ResourceWraper.LoadText(kvp.Key);
                if (string.IsNullOrEmpty(content))
                {
                    // The enumerator has already moved on, so an empty file is skipped and never
                    // retried.
                    return;
                }
                try
                {
                    enumerator.Current.Value(content);
                    // Runs only if the loader did not throw, so an asset whose parse failed is not
                    // unloaded.
                    ResourceWraper.UnloadAsset(enumerator.Current.Key, false);
                }
                catch (Exception e)
                {
                    GlobalLog.LogError(enumerator.Current.Key + " Error " + e.Message);
                }
            }
            else
            {
                // Unregisters once every entry has been visited, ending the per-tick loading.
                CustomerUpdate.Instance.RemoveUpdate(LoadConfig);
            }
        }
    }
}
