/*
 * Handles battle notifications by name: skill use, rune use, symbol buff toggling and dodging. For
 * a skill, the core facade plays it first. If an NPC target exists, damage starts from the
 * player's Ap and is scaled by the skill's buff, the skill coefficient and the equipped weapon's
 * level and monster-type coefficients, then applied along with the skill's buffs. The skill's
 * cooldown in SkillProxy restarts last. Using a rune spends one bag item and applies the rune's
 * buff for its level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace XMVC
{
	/// <summary>
	/// 处理战斗有关的命令
	/// </summary>
	public class BattleCommand : Notifier, ICommand
	{
		/// <summary>
		/// Execute the specified notification.
		/// </summary>
		/// <param name="notification">Notification.</param>
		public void Execute(INotification notification)
		{
			// Fetched once before the switch and shared by the cases; every case except dodge
			// dereferences it directly, so the player info proxy must already be registered.
			PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy; 
			switch (notification.Name)
			{
			case "CommandUseSkill":
				int skillId = (int)notification.Body;
				XApplication.GetInstance().CoreFacade.useSkill(skillId);
				NPCProxy npcProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyNPC) as NPCProxy;
				if (npcProxy != null && npcProxy.NpcVO != null)
				{
					XDB.Skill skill = XDB.DBFacade.Instance.SkillDB.Get(skillId);
					if (skill != null)
					{
						// Worked example: Ap 100, buff EffectPar4 5000 gives 50, HurtCoe 2 gives
						// 100, weapon Coes entry 1.5 gives 150, AICoes entry 1.2 gives 180.
						float damage = playerInfoProxy.Ap;
						XDB.Buff bufInfo = XDB.DBFacade.Instance.BuffDB.Get(skill.BuffId);
						if (bufInfo != null)
						{
							if (bufInfo.EffectId1 == 1)
							{
								// EffectPar4 is applied as parts per 10000, so 10000 leaves the
								// damage unchanged and 5000 halves it.
								damage = damage * bufInfo.EffectPar4 / 10000f;
							}
							// The buff is attached whenever its record exists, even when EffectId1
							// does not change the damage.
							npcProxy.AttachBuff(skill.BuffId);
						}
						// A HurtCoe of -1 skips this multiplier.
						if (skill.HurtCoe != -1)
						{
							damage *= skill.HurtCoe;
						}
						// When the equipped weapon ID is not among the owned weapons, no weapon
						// scaling is applied.
						if (playerInfoProxy.PlayerInfo.Weapons.ContainsKey(playerInfoProxy.PlayerInfo.EquipWeapon))
						{
							ItemVO weaponItem = playerInfoProxy.PlayerInfo.Weapons[playerInfoProxy.PlayerInfo.EquipWeapon];
							XDB.Weapon weaponInfo = XDB.DBFacade.Instance.WeaponDB.Get(weaponItem.ID);
							if (weaponInfo != null)
							{
								// Weapon levels are 1-based: Level 1 reads Coes[0].
								damage *= weaponInfo.Coes[weaponItem.Level-1];
								// AICoes is indexed by MonsterTypeId - 1, so type ID n needs n
								// entries.
								if (weaponInfo.AICoes.Length >= npcProxy.NpcVO.MonsterDB.MonsterTypeId)
								{
									damage *= weaponInfo.AICoes[npcProxy.NpcVO.MonsterDB.MonsterTypeId-1];
								}
							}
						}
						npcProxy.Injure(damage, true);
						npcProxy.AttachBuff(skill.BuffId2);
						// BuffId3 goes on the player rather than the NPC; -1 means there is none.
						if (skill.BuffId3 != -1)
						{
							playerInfoProxy.UseBuff(skill.BuffId3, true);
						}
					}
				}
				// Sits outside the target check, so the cooldown restarts even when there is no
				// NPC or no skill record.
				SkillProxy skillProxy=XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerSkills) as SkillProxy;
				if(skillProxy!=null)
				{
					skillProxy.UpdateCD(skillId);
				}
				break;
			case "CommandUseRunes": //使用符文
				// The body is a key into Runes; an unknown key ends the case without effect.
				ItemVO  itemVO = playerInfoProxy.PlayerInfo.Runes.ContainsKey((int)notification.Body) ? playerInfoProxy.PlayerInfo.Runes[(int)notification.Body] : null;
				if (itemVO == null)
				{
					break;	
				}
				XDB.Rune runeInfo = XDB.DBFacade.Instance.RuneDB.Get(itemVO.ID);
				if (runeInfo == null)
				{
					break;	
				}
				// The rune's ItemId names the bag item that each use consumes.
				ItemVO consumeItem = playerInfoProxy.PlayerInfo.Bags.ContainsKey(runeInfo.ItemId) ? playerInfoProxy.PlayerInfo.Bags[runeInfo.ItemId] : null;
				if (consumeItem == null || consumeItem.Count < 1)
				{
					break;
				}
				playerInfoProxy.UpdateItem(runeInfo.ItemId, -1);
				// The count is read again after UpdateItem, and the entry is dropped from Bags
				// once it falls below 1.
				if (consumeItem.Count < 1)
				{
					playerInfoProxy.PlayerInfo.Bags.Remove(consumeItem.ID);
				}
				//加buff
				playerInfoProxy.UseBuff(runeInfo.BuffIds[itemVO.Level-1], true);
				break;
			case "UseSymbol_G":
				// The body has the form "id,level". A negative ID removes the buff and a
				// non-negative one applies it. For example, "-3,2" looks up rune 3 and removes its
				// level-2 buff, unless Runes has key -3.
				string body = (string)notification.Body;
				if (string.IsNullOrEmpty(body))
				{
					return;	
				}
				string[] parts = body.Split(',');
				if (parts.Length > 1)
				{
					// An owned rune's stored level takes precedence over the level in the body.
					ItemVO  symbolItem = playerInfoProxy.PlayerInfo.Runes.ContainsKey(Convert.ToInt32(parts[0])) ? playerInfoProxy.PlayerInfo.Runes[Convert.ToInt32(parts[0])] : null;
					if (symbolItem == null)
					{
						symbolItem = new ItemVO();
						symbolItem.ID = Convert.ToInt32(parts[0]);
						symbolItem.Level = Convert.ToInt32(parts[1]);
					}
					XDB.Rune symbolRuneInfo = XDB.DBFacade.Instance.RuneDB.Get(Math.Abs(symbolItem.ID));
					if (symbolRuneInfo != null)
					{
						if (symbolItem.ID >= 0)
						{
							playerInfoProxy.UseBuff(symbolRuneInfo.BuffIds[symbolItem.Level-1], true);
						}
						else
						{
							playerInfoProxy.RemoveBuff(symbolRuneInfo.BuffIds[symbolItem.Level-1]);
						}
					}
				}
				break;
			case "CommandPlayerAvoid": //玩家闪避
				// The body must be a boxed DirectionEnum.
				XApplication.GetInstance().CoreFacade.Avoid((DirectionEnum)notification.Body);
				break;
			default:
				break;
			}
		}
	}
}
