/*
 * Applies player-state notifications to PlayerInfoProxy: HP changes, coin and soul pickups,
 * revival and an MP refill on entering battle. An HP change counts only when CurrentProgressMap2
 * is above 1. An accepted change broadcasts EventPlayerInfoChange, then either kills the player in
 * both the proxy and the core or triggers the core's hurt response.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace XMVC
{
	/// <summary>
	/// Player info command.
	/// </summary>
	public class PlayerInfoCommand : Notifier, ICommand
	{
		/// <summary>
		/// 执行命令
		/// </summary>
		/// <param name="notification">Notification.</param>
		public void Execute(INotification notification)
		{
			if (notification == null)
			{
				return;
			}
			
			PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy; 
			switch (notification.Name)
			{
			case "Player_Hp_Change_G":
				SceneProxy sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
				// At progress 0 or 1, HP change notifications are dropped entirely.
				if (sceneProxy.CurrentProgressMap2 > 1)
				{
					// When ChangeHp returns false, both the broadcast and the death check are
					// skipped.
					if (playerInfoProxy.ChangeHp(Convert.ToInt32(notification.Body)))
					{
						XApplication.GetInstance().SendNotification("EventPlayerInfoChange", playerInfoProxy.PlayerInfo);
						// Any HP at or below 0 counts as death; the proxy dies before the core
						// facade.
						if (playerInfoProxy.PlayerInfo.Hp <= 0)
						{
							playerInfoProxy.Die();
							XApplication.GetInstance().CoreFacade.Die(0);
						}
						else
						{
							XApplication.GetInstance().CoreFacade.SubHp();
						}
					}
				}
				break;
			case "Player_Coin_Change_G":
				// Convert.ToInt32 accepts any boxed numeric body, while the soul cases below cast
				// directly and need a boxed int.
				playerInfoProxy.GetCoin(Convert.ToInt32(notification.Body), true);
				break;
			case "PlayerHitRedSoul_G":
				playerInfoProxy.GetRedSoul((int)notification.Body);
				break;
			case "PlayerHitBlueSoul_G":
				playerInfoProxy.GetBlueSoul((int)notification.Body);
				break;
			case "CommandPlayerRelive": //玩家复活
				if (playerInfoProxy.PlayerInfo.Bags != null && playerInfoProxy.PlayerInfo.Bags.ContainsKey(TargetKind.ReviveCrystal))
				{
					ItemVO item = playerInfoProxy.PlayerInfo.Bags[TargetKind.ReviveCrystal];
					if (item != null && item.Count > 0)
					{
						// One revive crystal is spent before HP is restored; HP is set before the
						// broadcast so listeners see the full value.
						playerInfoProxy.UpdateItem(TargetKind.ReviveCrystal, -1);
						playerInfoProxy.PlayerInfo.Hp = playerInfoProxy.PlayerInfo.MaxHp;
						XApplication.GetInstance().CoreFacade.Relive();
						XApplication.GetInstance().SendNotification("EventPlayerInfoChange", playerInfoProxy.PlayerInfo);
						playerInfoProxy.UseBuff(300, false);
					}
				}
				break;
			case "EnterBattleScene_G": //进入战斗场景
				// Each battle scene starts with full MP.
				playerInfoProxy.PlayerInfo.Mp = playerInfoProxy.PlayerInfo.MaxMp;
				break;
			default:
				break;
			}
		}
	}
}
