/*
 * Handles the UI's shop and upgrade requests, choosing a branch by notification name. Most
 * branches read the notification body, either a ConsumeVO (ID, currency and, for purchases, a
 * quantity) or a boxed int. They look up table rows through DBFacade and charge the player through
 * PlayerInfoProxy.Consume. Only after payment succeeds do they change and save player data.
 * Results go out as EventCommandResult or a dedicated result event, and a failed charge reports
 * not enough coin or not enough gem depending on the currency chosen. XPlayerPrefs.SaveAll runs
 * after the switch.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using PureMVC.Core;
using XDB;
using System.Text;
using XUtility;

namespace XMVC
{
	/// <summary>
	/// UI相关操作
	/// </summary>
	public class UICommand : Notifier, ICommand
	{
		#region ICommand 成员

		public void Execute( INotification notification )
		{
            // A null notification returns before the trailing SaveAll, so nothing is persisted.
            if (notification == null)
            {
                return;
            }
            // The player info proxy is fetched once per call, and every branch that reads or
            // changes player data uses this single reference.
            PlayerInfoProxy proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;

			switch ( notification.Name )
			{
				case "CommandBuy":
					// The `as` cast with the null check means a missing body or a body of another
					// type is skipped without any result being sent.
					ConsumeVO buyStuff = notification.Body as ConsumeVO;
					if ( buyStuff != null && buyStuff.param > 0 )
					{
						XDB.Stuff stuff = XDB.DBFacade.Instance.StuffDB.Get( buyStuff.ID );
						if ( stuff != null )
						{
							// Price is the unit cost in the chosen currency times the quantity; 3
							// items at 50 coins cost 150. A zero or negative quantity, or an
							// unknown item, sends no result at all.
							if ( proxy.Consume( buyStuff.Money, ( buyStuff.Money == MoneyType.Coin ? stuff.CoinMoney : stuff.GemMoney ) * buyStuff.param ) )
							{
								// The item count is raised only after Consume has succeeded, and
								// param is both the quantity added and the multiplier in the
								// price.
								proxy.UpdateItem( buyStuff.ID, buyStuff.param );
								XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = CommandResoultCode.SUCCESS } );
							}
							else
							{
								// The failure code depends on which currency was requested, not on
								// which balance was actually checked.
								XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = buyStuff.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM } );
							}
						}
					}
					break;

				case "CommandMakeWeapon":
					// The body has to be a boxed int, because this cast unboxes it directly.
					int makeWeaponItemID = ( int )notification.Body;
					// Making an owned weapon again does nothing and sends no result.
					if ( !proxy.PlayerInfo.Weapons.ContainsKey( makeWeaponItemID ) )
					{
						// A newly made weapon starts at level 1 with a count of 1, and SaveWeapons
						// persists the dictionary right away.
						proxy.PlayerInfo.Weapons.Add( makeWeaponItemID, new ItemVO()
						{
							ID = makeWeaponItemID,
							Level = 1,
							Count = 1
						} );
						proxy.PlayerInfo.SaveWeapons();
						XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = CommandResoultCode.SUCCESS } );
					}
					break;

				case "CommandUpgradWeapon":
					ConsumeVO upgradeWeapon = notification.Body as ConsumeVO;

					// Row 0 of UpgradeConsumeDB is the single cost table shared by weapons,
					// skills, passive skills and runes.
					XDB.UpgradeConsume weaponConsume = XDB.DBFacade.Instance.UpgradeConsumeDB.Get( 0 );
					// The current level indexes the cost tables, so levels 1 to 6 read entries 1
					// to 6; level 7 is the cap.
					if ( proxy.PlayerInfo.Weapons.ContainsKey( upgradeWeapon.ID ) && proxy.PlayerInfo.Weapons[upgradeWeapon.ID].Level < 7 )
					{
						// Example: a level 3 weapon paid in coins costs ConsumeCoins[3]; when that
						// succeeds the level becomes 4.
						if ( proxy.Consume( upgradeWeapon.Money, ( upgradeWeapon.Money == MoneyType.Coin ? weaponConsume.ConsumeCoins[proxy.PlayerInfo.Weapons[upgradeWeapon.ID].Level] : weaponConsume.ConsumeGems[proxy.PlayerInfo.Weapons[upgradeWeapon.ID].Level] ) ) )
						{
							// The battle level rises once for each paid weapon, skill or passive
							// skill upgrade. Rune upgrades do not raise it.
							proxy.AddBattleLevel();
							proxy.PlayerInfo.Weapons[upgradeWeapon.ID].Level += 1;
							proxy.PlayerInfo.SaveWeapons();
							XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = CommandResoultCode.SUCCESS } );
						}
						else
						{
							XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = upgradeWeapon.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM } );
						}
					}
					break;

				case "CommandEquipWeapon":
					int weaponID = ( int )notification.Body;
					// The ID is stored exactly as given, and no result event is sent; it is
					// persisted only through the trailing SaveAll.
					proxy.PlayerInfo.EquipWeapon = weaponID;
					break;

				case "CommandUpgradeSkill":
					ConsumeVO upgradePlayerSkill = notification.Body as ConsumeVO;

					SkillProxy skillProxy = XApplication.GetInstance().RetrieveProxy( XApplication.ProxyPlayerSkills ) as SkillProxy;
					XDB.UpgradeConsume skillLevelConsume = XDB.DBFacade.Instance.UpgradeConsumeDB.Get( 0 );

					// The skill is swapped first to test that the next level exists, then swapped
					// back if payment fails, so a failed purchase leaves skills unchanged.
					if ( skillProxy.ReplaceSkill( upgradePlayerSkill.ID, upgradePlayerSkill.ID + 1 ) )
					{
						// The next level of a skill is the row whose ID is one higher, which is
						// also the ID that ReplaceSkill swapped in.
						XDB.Skill skill = XDB.DBFacade.Instance.SkillDB.Get( upgradePlayerSkill.ID + 1 );
						// Cost is read by the new skill's Rating minus one.
						if ( !proxy.Consume( upgradePlayerSkill.Money, ( upgradePlayerSkill.Money == MoneyType.Coin ? skillLevelConsume.ConsumeCoins[skill.Rating - 1] : skillLevelConsume.ConsumeGems[skill.Rating - 1] ) ) )
						{
							// On a failed payment the branch returns instead of breaking, so the
							// trailing SaveAll is skipped after the swap back.
							skillProxy.ReplaceSkill( upgradePlayerSkill.ID + 1, upgradePlayerSkill.ID );
							XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = upgradePlayerSkill.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM } );
							return;
						}

						proxy.AddBattleLevel();
						// The player's skill record is updated with the new level's AttackArea
						// only after payment has succeeded.
						proxy.PlayerInfo.UpgradeSkill( upgradePlayerSkill.ID, skill.AttackArea );
						XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = CommandResoultCode.SUCCESS } );

					}

					break;

				case "CommandUpgradePassiveSkill":
					ConsumeVO passiveSkill = notification.Body as ConsumeVO;
					// The Gun row keyed by the passive skill ID provides SkillIds, one per level,
					// and this array is what the level is checked against.
					XDB.Gun excelType = XDB.DBFacade.Instance.GunDB.Get( passiveSkill.ID );
					XDB.UpgradeConsume passiveSkillConsume = XDB.DBFacade.Instance.UpgradeConsumeDB.Get( 0 );
					if ( excelType != null )
					{
						// An unowned passive skill is recorded at level 0 before payment, so the
						// entry remains even when the purchase fails.
						if ( !proxy.PlayerInfo.PassiveSills.ContainsKey( passiveSkill.ID ) )
						{
							proxy.PlayerInfo.PassiveSills.Add( passiveSkill.ID, new ItemVO()
							{
								ID = passiveSkill.ID,
								Level = 0,
								Count = 1
							} );
						}

						// A negative skill ID at the current level marks the maximum level;
						// nothing is charged.
						if ( excelType.SkillIds[proxy.PlayerInfo.PassiveSills[passiveSkill.ID].Level] >= 0 )
						{
							// Example: a passive skill just added at level 0 costs ConsumeCoins[0]
							// or ConsumeGems[0]; when that succeeds its level becomes 1 and
							// SavePassiveSkill persists it.
							if ( proxy.Consume( passiveSkill.Money, ( passiveSkill.Money == MoneyType.Coin ? passiveSkillConsume.ConsumeCoins[proxy.PlayerInfo.PassiveSills[passiveSkill.ID].Level] : passiveSkillConsume.ConsumeGems[proxy.PlayerInfo.PassiveSills[passiveSkill.ID].Level] ) ) )
							{
								proxy.AddBattleLevel();
								proxy.PlayerInfo.PassiveSills[passiveSkill.ID].Level += 1;
								proxy.PlayerInfo.SavePassiveSkill();
								XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = CommandResoultCode.SUCCESS } );
							}
							else
							{
								XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = passiveSkill.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM } );
							}
						}
					}

					break;

				case "CommandUpgradeRunes":
					ConsumeVO upgradeRunes = notification.Body as ConsumeVO;
					// The Rune row provides BuffIds, one per level, in the same way that Gun rows
					// provide SkillIds.
					XDB.Rune runeType = XDB.DBFacade.Instance.RuneDB.Get( upgradeRunes.ID );
					XDB.UpgradeConsume runeLevelConsume = XDB.DBFacade.Instance.UpgradeConsumeDB.Get( 0 );
					if ( runeType != null )
					{
						// Runes must already be owned; upgrading never creates one.
						if ( !proxy.PlayerInfo.Runes.ContainsKey( upgradeRunes.ID ) )
						{
							break;
						}

						// A negative buff ID at the current level marks the maximum rune level.
						if ( runeType.BuffIds[proxy.PlayerInfo.Runes[upgradeRunes.ID].Level] >= 0 )
						{
							// Runes follow the same cost indexing by current level as weapons and
							// passive skills.
							if ( proxy.Consume( upgradeRunes.Money, ( upgradeRunes.Money == MoneyType.Coin ? runeLevelConsume.ConsumeCoins[proxy.PlayerInfo.Runes[upgradeRunes.ID].Level] : runeLevelConsume.ConsumeGems[proxy.PlayerInfo.Runes[upgradeRunes.ID].Level] ) ) )
							{
								proxy.PlayerInfo.Runes[upgradeRunes.ID].Level += 1;
								proxy.PlayerInfo.SaveRunes();
								XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = CommandResoultCode.SUCCESS } );
							}
							else
							{
								XApplication.GetInstance().SendNotification( "EventCommandResult", new CommandResultVo() { CommandName = notification.Name, Result = upgradeRunes.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM } );
							}
						}
					}
					break;
				case "CommandBuyPlayer":
					ConsumeVO playerConsumeVo = notification.Body as ConsumeVO;
					// A missing body returns before saving, and no result event is sent.
					if ( playerConsumeVo == null )
						return;
					// BuyPlayer decides both the cost and success. Any false result is reported as
					// a shortage of the chosen currency, even if it failed for another reason.
					XApplication.GetInstance().SendNotification( "EventBuyPlayerResult", new CommandResultVo() { CommandName = notification.Name, Result = proxy.BuyPlayer( playerConsumeVo.ID, playerConsumeVo.Money ) ? CommandResoultCode.SUCCESS : ( playerConsumeVo.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM ) } );
					break;

				case "CommandBuyPet":
					ConsumeVO petConsumeVo = notification.Body as ConsumeVO;
					if ( petConsumeVo == null )
						return;
					// This works like CommandBuyPlayer, but with its own result event and BuyPet.
					XApplication.GetInstance().SendNotification( "EventBuyPetResult", new CommandResultVo() { CommandName = notification.Name, Result = proxy.BuyPet( petConsumeVo.ID, petConsumeVo.Money ) ? CommandResoultCode.SUCCESS : ( petConsumeVo.Money == MoneyType.Coin ? CommandResoultCode.COMMAND_RESULT_NOTENOUGHCOIN : CommandResoultCode.COMMAND_RESULT_NOTENOUGHGEM ) } );
					break;

				case "CommandChangePlayer":
					// A successful switch sends the result first and the mode-change event second;
					// a failure sends only the false result.
					if ( proxy.ChangePlayer( ( int )notification.Body ) )
					{
						XApplication.GetInstance().SendNotification( "EventChangePlayerResult", true );
						XApplication.GetInstance().SendNotification( "EventPlayerChangeMode", null );
					}
					else
					{
						XApplication.GetInstance().SendNotification( "EventChangePlayerResult", false );
					}
					break;

				case "CommandChangePet":
					// ChangePet's boolean is forwarded as the body of the result event without
					// being examined.
					XApplication.GetInstance().SendNotification( "EventChangePetResult", proxy.ChangePet( ( int )notification.Body ) );
					break;

				case "CommandGetRewardBigMap":

					int id = ( int )notification.Body;
					// Only map IDs 0 to 2 are accepted, matching the indexes used for StarNum and
					// RewardRecord.
					if ( id < 0 || id > 2 )
						break;
					var sceneProxy = XApplication.GetInstance().RetrieveProxy( XApplication.ProxyScene ) as SceneProxy;
					if ( sceneProxy == null )
						break;
					XDB.BigPass data = XDB.DBFacade.Instance.BigPassDB.Get( id );
					if ( data == null )
						break;
					// RewardRecord counts rewards already claimed; once every award is claimed
					// further requests do nothing.
					if ( sceneProxy.RewardRecord[id] >= data.AwardIDs.Length )
						break;
					// Example: StarNum[id] 12, RewardRecord[id] 1 and AwardStars[1] 10 allow
					// reward 1 to be claimed; if AwardIDs[1] is 3, AwardNums[1] crystals are
					// granted.
					if ( sceneProxy.StarNum[id] >= data.AwardStars[sceneProxy.RewardRecord[id]] )
					{
						// Only award ID 3 grants crystals; other award types advance the record
						// without giving anything here.
						if ( data.AwardIDs[sceneProxy.RewardRecord[id]] == 3 )
						{
							proxy.GetCrystal( data.AwardNums[sceneProxy.RewardRecord[id]] );
							// Crystals are saved here through proxy.Save, in addition to the
							// XPlayerPrefs.SaveAll that runs later.
							proxy.Save();
						}
						// The reward record is updated only when the star requirement is met, so a
						// request with too few stars leaves it unchanged and sends no result.
						sceneProxy.UpdateRewardRecord( id );
					}
					break;
				default:
					break;
			}
            // Saving happens after every command, including unknown ones, but not on the early
            // returns above.
            XPlayerPrefs.SaveAll();
		}


		#endregion
	}
}
