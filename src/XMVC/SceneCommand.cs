/*
 * Routes scene notifications to the proxies that own game state. Choosing, entering, pausing and
 * quitting a level reset or save player state on PlayerInfoProxy and timing on SceneProxy. NPC and
 * kill-award events go to NPCProxy and SceneProxy.GetAward. Timing needs CommandChooseLevel, then
 * EnterBattleScene_G with false, then with true. Choosing resets the start times to -1, the false
 * entry sets RunStartTime, and the true entry measures from it.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using XUtility;

namespace XMVC
{
    public class SceneCommand : Notifier, ICommand
    {
        public void Execute(INotification notification)
        {
            // When the scene proxy is not registered, every notification is dropped here,
            // including pause and NPC events.
            SceneProxy proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
            if (proxy == null)
            {
                return;
            }
            switch (notification.Name)
            {
                case Events.EnterBattleScene_G:
                    // Body is a bool: false starts the run timer, and true closes the run time and
                    // starts the battle time.
                    bool isCallback = (bool)notification.Body;
                    if (!isCallback)
                    {
                        proxy.RunStartTime = Time.time;

                        PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                        playerInfoProxy.EnterScene();
                    }
                    else
                    {
                        if (XUtility.SceneWraper.Mode != SceneMode.Massacre)
                        {
                            PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                            playerInfoProxy.ResetMP();
                            playerInfoProxy.ResetHP();
                            // Time spent in hidden scenes is subtracted before the run is closed.
                            // With start 10, now 100 and two hidden entries of 15 each, this calls
                            // RunOk(70), so runTime is 60.
                            proxy.RunOk(Time.time - playerInfoProxy.EnterHiddenSceneNum * playerInfoProxy.InHiddenSceneTime);
                            proxy.BattleStartTime = Time.time;
                        }

                        SkillProxy skillProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerSkills) as SkillProxy;
                        // Skill cooldowns are cleared on every true entry, Massacre mode included.
                        skillProxy.ClearCD();
                    }
                    break;
                case Events.CommandGamePause:

                    XApplication.GetInstance().CoreFacade.Pause((bool)notification.Body);

                    break;
                case Events.CommandChooseLevel:

                    // CurrentScene must be set first, because its setter loads the pass and the
                    // RunSceneDB that the lines below read.
                    proxy.CurrentScene = (int)notification.Body;

                    XDB.SmallPass pass = XDB.DBFacade.Instance.SmallPassDB.Get(proxy.CurrentScene);

                    // An id with no SmallPass row still becomes the current scene, but no player
                    // state is reset and no scene is loaded.
                    if (pass != null)
                    {
                        PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                        playerInfoProxy.RemoveBuffAll();
                        playerInfoProxy.ResetMP();
                        playerInfoProxy.ResetSpeed();
                        playerInfoProxy.ResetHP();
                        playerInfoProxy.UsePassiveSKill();
                        playerInfoProxy.CoinNumToEnterHiddenScene = proxy.RunSceneDB.CutoverNeedCoin;
                        playerInfoProxy.InHiddenSceneTime = proxy.RunSceneDB.CutoverNeedTime;
                        playerInfoProxy.EnterHiddenSceneNum = 0;
                        SceneWraper.Load(pass.SceneId, pass.FightId);
                    }
                    break;
                case Events.Quit_Scene_G:

                    PlayerInfoProxy playerInfoProxy3 = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                    // Each mode writes its best results by ref into the fields of its own
                    // RecordVO, so the Update methods change the stored best directly. Modes
                    // without a branch update no record fields here.
                    if (SceneWraper.Mode == SceneMode.Endness)
                    {
                           playerInfoProxy3.UpdateCoinNum(ref playerInfoProxy3.RecordVO[SceneMode.Endness].MaxCoinNum);
                    }
                    else if (SceneWraper.Mode == SceneMode.Survival)
                    {
                    
                        playerInfoProxy3.UpdateSoul(ref playerInfoProxy3.RecordVO[SceneMode.Survival].MaxBlueSoulNum, ref playerInfoProxy3.RecordVO[SceneMode.Survival].MaxRedSoulNum);
                        playerInfoProxy3.UpdateDis(ref playerInfoProxy3.RecordVO[SceneMode.Survival].MaxDis);
                    }
                    else if (SceneWraper.Mode == SceneMode.Challenge)
                    {
                        playerInfoProxy3.UpdateSoul(ref playerInfoProxy3.RecordVO[SceneMode.Challenge].MaxBlueSoulNum, ref playerInfoProxy3.RecordVO[SceneMode.Challenge].MaxRedSoulNum);
                    }
                    // Hidden-scene timing is stopped and state is saved before buffs, MP, speed
                    // and HP are reset. XPlayerPrefs.SaveAll runs last, after every setting write
                    // above.
                    playerInfoProxy3.StopUpdataInHiddenSceneTime();
                    playerInfoProxy3.Save();
                    playerInfoProxy3.SaveRecord(XUtility.SceneWraper.Mode);
                    playerInfoProxy3.RemoveBuffAll();
                    playerInfoProxy3.ResetMP();
                    playerInfoProxy3.ResetSpeed();
                    playerInfoProxy3.ResetHP();
                    // -1 marks that no level is current, and the setter also resets both start
                    // times.
                    proxy.CurrentScene = -1;

                    XPlayerPrefs.SaveAll();
                    break;
                case Events.AddNPC_G:
                    NPCProxy npcProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyNPC) as NPCProxy;
                    if (npcProxy != null)
                    {
                        // Body must be an int; if NPCProxy is missing, the event is dropped.
                        npcProxy.AddNPC((int)notification.Body);
                    }
                    break;
                case Events.KillNPCAward_G:
                     // GetAward credits the items itself, so its returned list is not needed here.
                     proxy.GetAward((int)notification.Body);
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// One effect entry of a buff: an effect id plus its numeric parameters.
    /// </summary>
    public class BuffBehaviourParam
    {
        public int EffectID;
        public int Param1;
        public float Param2;
        public int Param3;
        public int Param4;
        public float Temp;
    }

    /// <summary>
    /// A timed buff grouping its effect entries. Timer starts at 0 and Buffs starts as an empty
    /// list rather than null.
    /// </summary>
    public class BuffBehaviour
    {
        public bool NotifyUI = false;

        public float Duration;
        public float Timer;

        public int ID;

        public bool DestroyWhenDie;

        public List<BuffBehaviourParam> Buffs;

        public BuffBehaviour()
        {
            Buffs = new List<BuffBehaviourParam>();
            Timer = 0;
        }
    }
}
