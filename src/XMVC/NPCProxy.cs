/*
 * Holds the current monster's runtime state in an NPCVO and applies damage and timed buffs to it.
 * AttachBuff reads a buff record and refreshes the timers of stored buffs with the same ID. If the
 * stack limit allows, it builds a BuffBehaviour from up to three effect slots and passes it to
 * AddBuff, which applies each effect and keeps timed buffs in a list. UpdateBuff is ticked through
 * CustomerUpdate: it advances timers, fires periodic damage, drops expired buffs after the scan
 * and unregisters itself once the list is empty. Injure lowers HP and counts physical hits toward
 * a 10-second stun; on death it settles the battle and reverts the remaining buffs. AddNPC must
 * run first, because buffs and damage read npcVo.
 */
using System.Collections.Generic;
using UnityEngine;
using XDB;
using XUtility;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using PureMVC.Core;

namespace XMVC
{
	/// <summary>
	/// NPC属性类。尽量别修改该类，会影响数据获取
	/// </summary>
	public class NPCProxy : Proxy, IHandleBuff
	{
		/// <summary>
		/// 用于遍历的索引
		/// </summary>
		private int indexFor;
		/// <summary>
		/// 用于遍历的最大值
		/// </summary>
		private int maxFor;

		/// <summary>
		/// Buffs with a positive Duration that are still ticking; buffs without a duration are
		/// applied once in AddBuff and never stored.
		/// </summary>
		private List<BuffBehaviour> buffs = new List<BuffBehaviour>();

		/// <summary>
		/// True while stunned; physical damage taken during the stun is raised by 20 percent.
		/// </summary>
		private bool isDizziness = false;

		/// <summary>
		/// Physical hits counted toward the stun; the fifth one triggers it.
		/// </summary>
		private int attacketCount = 0;

		/// <summary>
		/// Whether UpdateBuff is registered with CustomerUpdate, so it is added only once and
		/// removed when no buffs remain.
		/// </summary>
		private bool updatebuff = false;

		/// <summary>
		/// Indices of buffs that expired during an UpdateBuff scan, collected in ascending order
		/// and removed only after the scan so positions stay valid; Injure also reads it.
		/// </summary>
		private List<int> expiredBuffIndices = new List<int>();

		private NPCVO npcVo = null;

		public NPCVO NpcVO
		{
			get
			{
				return npcVo;
			}
		}

		public NPCProxy( string name )
			: base( name )
		{

		}

		/// <summary>
		/// 移除buff
		/// </summary>
		/// <param name="vo"></param>
		public void RemoveBuff( BuffBehaviour vo )
		{
			if ( vo == null )
			{
				return;
			}

			// Reports removal of one stack of this buff ID, then reverts each of its effect
			// entries.
			XApplication.GetInstance().CoreFacade.RemoveBuff( vo.ID, 1 );
			for ( int i = 0; i < vo.Buffs.Count; i++ )
			{
				HandleBuff( vo.Buffs[i], false );
			}
		}

		/// <summary>
		/// 加buff
		/// </summary>
		/// <param name="vo"></param>
		public void AddBuff( BuffBehaviour vo )
		{
			if ( vo == null )
			{
				return;
			}

			XApplication.GetInstance().CoreFacade.AddBuff( vo.ID, 1 );
			for ( int i = 0; i < vo.Buffs.Count; i++ )
			{
				HandleBuff( vo.Buffs[i], true );
			}
			if ( vo.Duration > 0 )
			{
				buffs.Add( vo );
				// Registers the per-frame tick only for the first timed buff.
				if ( !updatebuff )
				{
					CustomerUpdate.Instance.AddUpdate( UpdateBuff );
					updatebuff = true;
				}
			}
		}


		/// <summary>
		/// 处理buff
		/// </summary>
		/// <param name="vo"></param>
		/// <param name="add">true为添加,false为撤销</param>
		public void HandleBuff( BuffBehaviourParam vo, bool add )
		{
			// Only effect IDs 2 (damage), 3 (speed) and 6 (chance weights) change state here.
			switch ( vo.EffectID )
			{
				case 2:
					if ( add )
					{
						// Damage is the NPCVO stat indexed by Param2, scaled by Param3 in
						// ten-thousandths, plus Param1 if positive; stat 500, Param3 2000, Param1
						// 10 gives 110. It is non-physical, so it does not count toward the stun.
						Injure( npcVo.Get( ( int )vo.Param2 ) * vo.Param3 / 10000f + ( vo.Param1 <= 0 ? 0 : vo.Param1 ), false );
					}
					break;
				case 3:
					if ( add )
					{
						// Param1 is a slow in ten-thousandths of base speed: Param1 3000 on InitSp
						// 10 gives 7, and removal sets InitSp back outright.
						npcVo.Sp = npcVo.MonsterDB.InitSp * ( 1 - vo.Param1 / 10000f );
					}
					else
					{
						npcVo.Sp = npcVo.MonsterDB.InitSp;
					}
					// The speed is sent to the core truncated to an int.
					XApplication.GetInstance().CoreFacade.ChangeSpeed( 1, ( int )npcVo.Sp );

					break;
				case 4:
					if ( add )
					{
					}
					break;
				case 6:
					if ( add )
					{
						// Adds Param1 to every attack weight and Param2 to every counter weight,
						// only when an AI record was loaded; removal subtracts the same amounts.
						if ( npcVo.AttactChance != null && npcVo.AI != null )
						{
							for ( int i = 0, length = npcVo.AttactChance.Length; i < length; i++ )
							{
								npcVo.AttactChance[i] += vo.Param1;
							}
						}
						if ( npcVo.CounterChance != null && npcVo.AI != null )
						{
							for ( int i = 0, length = npcVo.CounterChance.Length; i < length; i++ )
							{
								npcVo.CounterChance[i] += ( int )vo.Param2;
							}
						}
					}
					else
					{
						if ( npcVo.AttactChance != null && npcVo.AI != null )
						{
							for ( int i = 0, length = npcVo.AttactChance.Length; i < length; i++ )
							{
								npcVo.AttactChance[i] -= vo.Param1;
							}
						}
						if ( npcVo.CounterChance != null && npcVo.AI != null )
						{
							for ( int i = 0, length = npcVo.CounterChance.Length; i < length; i++ )
							{
								npcVo.CounterChance[i] -= ( int )vo.Param2;
							}
						}
					}
					// The core is sent only the arrays whose parameter is positive.
					if ( vo.Param1 > 0 )
					{
						XApplication.GetInstance().CoreFacade.SetNPCChance( 0, npcVo.AttactChance );
					}
					if ( vo.Param2 > 0 )
					{
						XApplication.GetInstance().CoreFacade.SetNPCChance( 1, npcVo.CounterChance );
					}
					break;
			}
		}

		/// <summary>
		/// 帧更新
		/// </summary>
		public void UpdateBuff()
		{
			indexFor = 0;
			// The loop bound is the count at the start of the scan.
			maxFor = buffs.Count;
			while ( indexFor < maxFor )
			{
				buffs[indexFor].Timer += Time.deltaTime;
				// An expired buff is reverted now but stays in the list until the scan ends.
				if ( buffs[indexFor].Timer >= buffs[indexFor].Duration )
				{
					expiredBuffIndices.Add( indexFor );
					RemoveBuff( buffs[indexFor] );
					indexFor++;
					continue;
				}
				else
				{
					for ( int i = 0, length = buffs[indexFor].Buffs.Count; i < length; i++ )
					{
						// Only the first damage entry of each buff ticks; the break ends the inner
						// loop after it.
						if ( buffs[indexFor].Buffs[i].EffectID == 2 )
						{
							// A Temp of 0 means no tick is scheduled yet; with Timer 0.5 and
							// Param4 1, ticks fire at Timer 1.5, 2.5 and so on.
							if ( buffs[indexFor].Buffs[i].Temp == 0 )
							{
								buffs[indexFor].Buffs[i].Temp = buffs[indexFor].Timer + buffs[indexFor].Buffs[i].Param4;
							}
							if ( buffs[indexFor].Timer >= buffs[indexFor].Buffs[i].Temp )
							{
								HandleBuff( buffs[indexFor].Buffs[i], true );
								// A lethal tick makes Injure clear the list: the scan ends here.
								if ( buffs.Count == 0 )
								{
									expiredBuffIndices.Clear();
									return;
								}
								buffs[indexFor].Buffs[i].Temp = buffs[indexFor].Timer + buffs[indexFor].Buffs[i].Param4;
							}
							break;
						}
					}
				}

				indexFor++;
			}
			if ( expiredBuffIndices.Count > 0 )
			{
				// Removing from the highest index down keeps lower indices valid: for [1,3], index
				// 3 goes first, then 1.
				indexFor = expiredBuffIndices.Count - 1;
				maxFor = 0;

				while ( indexFor >= maxFor )
				{
					buffs.RemoveAt( expiredBuffIndices[indexFor] );
					indexFor--;
				}
				expiredBuffIndices.Clear();
			}
			if ( buffs.Count < 1 && updatebuff )
			{
				CustomerUpdate.Instance.RemoveUpdate( UpdateBuff );
				updatebuff = false;
			}
		}

		//添加怪数据
		public void AddNPC( int id )
		{
			// Clears the stun counters for the new monster and builds a fresh NPCVO; if the ID has
			// no Monster record, the NPCVO keeps its default values.
			isDizziness = false;
			attacketCount = 0;
            if (id == -1)
            {
                npcVo = null;
            }
			npcVo = new NPCVO();
			XDB.Monster monster = XDB.DBFacade.Instance.MonsterDB.Get( id );
			if ( monster == null )
			{
				return;
			}
			npcVo.Hp = monster.Hp;
			npcVo.MaxHp = monster.Hp;
			// The AI record is keyed by the type's MonsterAi, not by the type ID.
			npcVo.AI = XDB.DBFacade.Instance.MonsterAIDB.Get( XDB.DBFacade.Instance.MonsterTypeDB.Get( monster.MonsterTypeId ).MonsterAi );
			npcVo.Sp = monster.InitSp;
			npcVo.MonsterDB = monster;
			//读取权值数据
			XDB.MonsterType type = XDB.DBFacade.Instance.MonsterTypeDB.Get( monster.MonsterTypeId );
			// Buff effect 6 adds to and subtracts from these arrays in place.
			XDB.MonsterAI ai = XDB.DBFacade.Instance.MonsterAIDB.Get( type.MonsterAi );
			npcVo.AttactChance = ai.AttackChances;//攻击
			npcVo.CounterChance = ai.CounterChances;//移动
		}

		/// <summary>
		/// 更新BuffID对应buff的持续时间
		/// </summary>
		/// <param name="id">buffID</param>
		/// <returns>该ID的buff数量(方便测试)</returns>
		private int UpdateBuff( int id )
		{
			// Resets the timer of every stored buff with this ID, so reapplying refreshes its
			// duration, and returns how many stacks exist.
			if ( buffs == null )
				return 0;
			int count = 0;

			for ( int i = 0, length = buffs.Count; i < length; i++ )
			{
				if ( buffs[i] != null && buffs[i].ID == id )
				{
					buffs[i].Timer = 0;
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// 眩晕
		/// </summary>
		float dizzinessTime = 0;
		/// <summary>
		/// 眩晕
		/// </summary>
		private void Dizziness()
		{
			// Polled every frame once a stun starts; when the end time passes, it clears the stun
			// and the hit count, unregisters itself and notifies.
			if ( Time.time >= dizzinessTime )
			{
				attacketCount = 0;
				isDizziness = false;
				CustomerUpdate.Instance.RemoveUpdate( Dizziness );
				XApplication.GetInstance().CoreFacade.NPCDizzy( false );
				XApplication.GetInstance().SendNotification( "EventNPCDizzinessStateChg", false );
			}
		}

		/// <summary>
		/// 给NPC附加上Buff
		/// </summary>
		/// <param name="id">BuffID</param>
		public void AttachBuff( int id )
		{
            if (id == -1)
                return;

			XDB.Buff buffData = XDB.DBFacade.Instance.BuffDB.Get( id );
			if ( buffData != null )
			{
				// At the stack limit only the refresh happens: with LevelMax 1 and one stored
				// stack, the timer resets and no new stack is added.
				if ( buffData.LevelMax <= UpdateBuff( id ) )
					return;
				BuffBehaviour behaviour = new BuffBehaviour()
				{
					ID = id,
					Duration = buffData.ContinuousTime,
				};
				// Each configured effect slot becomes one parameter entry.
				if ( buffData.EffectId1 > 1 )
				{
					behaviour.Buffs.Add( new BuffBehaviourParam()
					{
						EffectID = buffData.EffectId1,
						Param1 = buffData.EffectPar,
						Param2 = buffData.EffectPar2,
						Param3 = buffData.EffectPar3,
						Param4 = buffData.EffectPar4
					} );
				}
				if ( buffData.EffectId2 > -1 )
				{
					behaviour.Buffs.Add( new BuffBehaviourParam()
					{
						EffectID = buffData.EffectId2,
						Param1 = buffData.Effect2Par,
						Param2 = buffData.Effect2Par2,
						Param3 = buffData.Effect2Par3,
						Param4 = buffData.Effect2Par4
					} );
				}
				if ( buffData.EffectId3 > -1 )
				{
					behaviour.Buffs.Add( new BuffBehaviourParam()
					{
						EffectID = buffData.EffectId3,
						Param1 = buffData.Effect3Par,
						Param2 = buffData.Effect3Par2,
						Param3 = buffData.Effect3Par3,
						Param4 = buffData.Effect3Par4
					} );
				}
				AddBuff( behaviour );
			}
		}

		/// <summary>
		/// 受伤
		/// </summary>
		/// <param name="value"></param>
		/// <param name="isPhysical"></param>
		public void Injure( float value, bool isPhysical )
		{
			// Before the stun, each physical hit is counted and the fifth starts a 10-second stun;
			// during the stun, damage is scaled by 1.2, so 50 becomes 60.
			if ( isPhysical )
			{
				if ( !isDizziness )
				{
					attacketCount++;
					isDizziness = ( attacketCount == 5 );
					if ( isDizziness )
					{
						dizzinessTime = Time.time + 10f;
						CustomerUpdate.Instance.AddUpdate( Dizziness );//开启刷新眩晕
						XApplication.GetInstance().CoreFacade.NPCDizzy( true );
					}
				}
				else
				{
					value *= 1.2f;
				}
			}
			npcVo.Hp -= value;

			// The low-HP notice is sent on every hit that leaves HP at 20 or below.
			if ( npcVo.Hp <= 20 )
			{
				GlobalMessageRouter.Instance.Notify( "NPCLowHP", null );
			}

			// HP below 1 counts as death: HP is clamped to 0, death is reported and the battle is
			// settled with the current time.
			if ( npcVo.Hp < 1f )
			{
				npcVo.Hp = 0f;
				XApplication.GetInstance().CoreFacade.Die( 1 );
				SceneProxy sceneProxy;
				sceneProxy = ( XApplication.GetInstance().RetrieveProxy( XApplication.ProxyScene ) as SceneProxy );
				sceneProxy.BattleOk( Time.time );//结算

				// Buffs are reverted before the list is cleared so speed and chance changes are
				// undone (those a running UpdateBuff scan expired were reverted there), and the
				// per-frame update is dropped.
				for ( int i = 0; i < buffs.Count; i++ )
				{
					if ( !expiredBuffIndices.Contains( i ) )
					{
						RemoveBuff( buffs[i] );
					}
				}
				buffs.Clear();
				CustomerUpdate.Instance.RemoveUpdate( UpdateBuff );
				updatebuff = false;
			}
			// The HP change is sent on every call, including the fatal one.
			XApplication.GetInstance().SendNotification( "EventNPCHPChange", npcVo );
		}
	}
}
