/*
 * Chooses a reward by the current scene mode. Coin and symbol modes build a fresh reward and
 * credit it to the player through the player info proxy. Massacre mode returns whatever list was
 * last assigned to MassacreModelReward. The proxy is looked up once, when the type is first used.
 */
using System;
using System.Collections.Generic;
using XUtility;
using UnityEngine;


namespace XMVC
{
    public class InfiniteSceneRewardVO
    {
        static PlayerInfoProxy playerInfoProxy;
        /// <summary>
        /// Runs once on first access, so a null result here stays null for every later call.
        /// </summary>
        static InfiniteSceneRewardVO()
        {
            playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
        }
        static List<RewardVo> massacreModelReward;
        public static List<RewardVo> MassacreModelReward
        {
            get
            {
                return massacreModelReward;
            }
            set
            {
                massacreModelReward = value;
            }
        }
        static List<RewardVo> SymbolModel()
        {
            // Unity's integer Random.Range excludes the maximum, so the ID falls between 6 and 11.
            List<RewardVo> result = new List<RewardVo>
            {
                new RewardVo{ID = UnityEngine.Random.Range(6,12),Count= 1}
            };

            // Without a proxy, the reward is still returned but never credited.
            if (playerInfoProxy != null)
            {
                playerInfoProxy.UpdateItem(result[0].ID, result[0].Count);
            }

            return result;
        }
        static List<RewardVo> CoinModel()
        {
            List<RewardVo> result = new List<RewardVo>
            {
                new RewardVo{ID = TargetKind.Coin,Count= 600}
            };

            if (playerInfoProxy != null)
            {
                playerInfoProxy.UpdateItem(result[0].ID, result[0].Count);
            }

            return result;
        }
        /// <summary>
        /// Each coin or symbol call credits again; massacre mode credits nothing here, and other
        /// modes return null.
        /// </summary>
        public static List<RewardVo> GetReward()
        {
            List<RewardVo> result = null;
            switch (SceneWraper.Mode)
            {
                case SceneMode.CoinScene:
                    result = CoinModel();
                    break;
                case SceneMode.Symbol:
                    result = SymbolModel();
                    break;
                case SceneMode.massacreMode:
                    result = MassacreModelReward;
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
