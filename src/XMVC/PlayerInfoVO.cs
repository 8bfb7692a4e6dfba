/*
 * Holds the player's stats and owned items, and persists weapons, passive skills, rune levels,
 * skill order and the equipped weapon through XPlayerPrefs as comma-separated strings. The
 * constructor sets defaults first and then loads saved data over them, so saved values win.
 * GetSkill groups Skills by AttackArea into at most three IDs per region and caches each group.
 * UpgradeSkill edits both Skills and the cached group, then saves. Get and Set map numeric codes
 * to stat fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XMVC
{
	/// <summary>
	/// 玩家属性
	/// </summary>
	public class PlayerInfoVO : BasicProperty
	{
		///最大魔法值
		public float MaxMp;
		///精神上限
		public float MaxSp;
		///玩家金币
		public int Coin;
		///玩家红色灵魂数
		public int RedSoul;
		///玩家蓝色灵魂数
		public int BlueSoul;
		///生命提升等级
		public int HpLevel;
		///魔法值提升等级
		public int MpLevel;
		///水晶数
		public int Crystal;
		///玩家背包物品列表,物品ID-物品数目
		public Dictionary<int, ItemVO> Bags;
		///玩家拥有的武器，武器ID-武器等级
		public Dictionary<int, ItemVO> Weapons;


		public XDB.RoleInit BasicInfo;

		///玩家被动技能 技能ID-技能等级
		public Dictionary<int, ItemVO> PassiveSills;
		
		///玩家拥有的符文集合
		public Dictionary<int, ItemVO> Runes;
		
		///当前装备武器
		private int equipWeapon;
		
		public PlayerInfoVO()
		{
			Coin = 100000;
			Bags = new Dictionary<int, ItemVO>();
			Weapons = new Dictionary<int, ItemVO>()
			{
				{0, new ItemVO(){ID = 0, Count = 1, Level = 1}}
			};
			PassiveSills = new Dictionary<int, ItemVO>();
			Runes = new Dictionary<int, ItemVO>()
			{
				{0, new ItemVO(){ID = 0, Level = 1, Count = 1}},
				{1, new ItemVO(){ID = 1, Level = 1, Count = 1}},
				{2, new ItemVO(){ID = 2, Level = 1, Count = 1}},
				{3, new ItemVO(){ID = 3, Level = 1, Count = 1}},
				{4, new ItemVO(){ID = 4, Level = 1, Count = 1}},
				{5, new ItemVO(){ID = 5, Level = 1, Count = 1}}
			};
			// Four groups, one per region 0 to 3; each stays null until GetSkill first builds it.
			skillGroups = new int[4][];
			
			// Writing to the field rather than the property avoids the setter, which would save
			// the value straight back.
			equipWeapon = XUtility.XPlayerPrefs.GetInt("equipWeapon", 0);
			
			// ReadRunes depends on rune keys 0 to 5 created above. ReadWeapon replaces the default
			// weapon when saved data exists. ReadSkill leaves Skills null when nothing has been
			// saved.
			ReadRunes();
			ReadPassiveSkill();
			ReadSkill();
			ReadWeapon();
		}

		/// <summary>
		/// 当前玩家角色名称
		/// </summary>
		public string Name
		{
			get
			{
				// BasicInfo is not set by the constructor, so it must be assigned before Name or
				// CurrentRoleId is read.
				return BasicInfo.Name;
			}
		}

		/// <summary>
		/// 当前玩家角色ID
		/// </summary>
		public int CurrentRoleId
		{
			get
			{
				return BasicInfo.ID;
			}
		}

		/// <summary>
		/// 当前魔法值
		/// </summary>
		public float Mp { get; set; }

		/// <summary>
		/// 耗蓝Buff
		/// </summary>
		public float MpConsume { get; set; }

		public float MpConsume2 { get; set; }

		/// <summary>
		/// 回蓝
		/// </summary>
		public float MpResume { get; set; }

		/// <summary>
		/// 当前精神值
		/// </summary>
		public float Sp { get; set; }

		/// <summary>
		/// 技能集合
		/// </summary>
		public int[] Skills { get; set; }

		/// <summary>
		/// 当前装备武器
		/// </summary>
		public int EquipWeapon
		{
			get
			{
				return equipWeapon;
			}
			set
			{
				equipWeapon = value;
				// Every assignment is persisted immediately.
				XUtility.XPlayerPrefs.SetInt("equipWeapon", equipWeapon);
			}
		}
		
		/// <summary>
		/// Cached per region and never rebuilt; only UpgradeSkill edits it in place.
		/// </summary>
		private int[][] skillGroups;

		/// <summary>
		/// 保存玩家拥有的武器到本地
		/// </summary>
		public void SaveWeapons()
		{
			// Writes two parallel lists; for weapons {0: level 1, 2: level 3} that gives "1,3" and
			// "0,2". An empty dictionary writes nothing, so the earlier saved strings remain.
			// Count is not saved.
			Dictionary<int, ItemVO>.Enumerator iter = Weapons.GetEnumerator();
			if (iter.MoveNext())
			{
				string levels =  "" + iter.Current.Value.Level;
				string ids =  "" + iter.Current.Value.ID;
				while (iter.MoveNext())
				{
					levels += "," + iter.Current.Value.Level;
					ids += "," + iter.Current.Value.ID;
				}
				XUtility.XPlayerPrefs.SetString("WeaponsLevel", levels);
				XUtility.XPlayerPrefs.SetString("WeaponsID", ids);
			}
		}
		
		/// <summary>
		/// 读取本地保存的玩家拥有的武器
		/// </summary>
		public void ReadWeapon()
		{
			string levelStr = XUtility.XPlayerPrefs.GetString("WeaponsLevel", "");
			if (string.IsNullOrEmpty(levelStr))
			{
				return;
			}
			string idStr = XUtility.XPlayerPrefs.GetString("WeaponsID", "");
			if (string.IsNullOrEmpty(idStr))
			{
				return;
			}
			string[] levels = levelStr.Split(',');
			string[] ids = idStr.Split(',');
			// Lists of different lengths are rejected so that each ID stays paired with its own
			// level.
			if (levels.Length != ids.Length)
			{
				return;
			}
			// Clears the default weapon. Loaded items get Count 0, and a duplicate ID in the saved
			// string makes Add throw.
			Weapons.Clear();
			ItemVO item;
			for (int i = 0; i < ids.Length; i++)
			{
				item = new ItemVO { ID = Convert.ToInt32(ids[i]), Level = Convert.ToInt32(levels[i])};
				Weapons.Add(item.ID, item);
			}
		}
		
		/// <summary>
		/// 保存玩家拥有的被动技能到本地
		/// </summary>
		public void SavePassiveSkill()
		{
			Dictionary<int, ItemVO>.Enumerator iter = PassiveSills.GetEnumerator();
			if (iter.MoveNext())
			{
				string levels =  "" + iter.Current.Value.Level;
				string ids =  "" + iter.Current.Value.ID;
				while (iter.MoveNext())
				{
					levels += "," + iter.Current.Value.Level;
					ids += "," + iter.Current.Value.ID;
				}
				XUtility.XPlayerPrefs.SetString("PassiveSkillLevel", levels);
				XUtility.XPlayerPrefs.SetString("PassiveSkillID", ids);
			}
		}
		
		/// <summary>
		/// 读取本地保存的玩家拥有的被动技能
		/// </summary>
		public void ReadPassiveSkill()
		{
			string levelStr = XUtility.XPlayerPrefs.GetString("PassiveSkillLevel", "");
			if (string.IsNullOrEmpty(levelStr))
			{
				return;
			}
			string idStr = XUtility.XPlayerPrefs.GetString("PassiveSkillID", "");
			if (string.IsNullOrEmpty(idStr))
			{
				return;
			}
			string[] levels = levelStr.Split(',');
			string[] ids = idStr.Split(',');
			if (levels.Length != ids.Length)
			{
				return;
			}
			// PassiveSills is not cleared first, so loaded skills are added to whatever it holds;
			// the constructor starts it empty.
			ItemVO item;
			for (int i = 0; i < ids.Length; i++)
			{
				item = new ItemVO { ID = Convert.ToInt32(ids[i]), Level = Convert.ToInt32(levels[i])};
				PassiveSills.Add(item.ID, item);
			}
		}
		
		/// <summary>
		/// 保存符文到本地
		/// </summary>
		public void SaveRunes()
		{
			// Always writes exactly six levels, in key order 0 to 5.
			string str = "" + Runes[0].Level;
			for (int i = 1; i < 6; i++)
			{
				str += "," + Runes[i].Level;
			}
			XUtility.XPlayerPrefs.SetString("Runes", str);
		}
		
		/// <summary>
		/// 读取本地保存的符文
		/// </summary>
		public void ReadRunes()
		{
			string str = XUtility.XPlayerPrefs.GetString("Runes", "");
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			string[] levels = str.Split(',');
			for (int i = 0; i < levels.Length; i++)
			{
				// Entry i sets the level of the rune with key i; more entries than rune keys
				// throws KeyNotFoundException.
				Runes[i].Level = Convert.ToInt32(levels[i]);
			}
		}
		
		/// <summary>
		/// 保存技能顺序到本地
		/// </summary>
		public void SaveSkill()
		{
			if (Skills != null)
			{
				// Requires at least one element when Skills is non-null.
				string str = "" + Skills[0];
				for (int i = 1; i < Skills.Length; i++)
				{
					str += "," + Skills[i];
				}
				XUtility.XPlayerPrefs.SetString("Skills", str);
			}
		}
		
		/// <summary>
		/// 读取本地保存的技能
		/// </summary>
		public void ReadSkill()
		{
			string str = XUtility.XPlayerPrefs.GetString("Skills", "");
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			string[] skillIds = str.Split(',');
			Skills = new int[skillIds.Length];
			for (int i = 0; i < skillIds.Length; i++)
			{
				Skills[i] = Convert.ToInt32(skillIds[i]);
			}
		}

		public void UpgradeSkill(int skillId, int region)
		{
			// Upgrading replaces the first matching ID with ID + 1, so 1002 becomes 1003.
			for (int i = 0, iMax = Skills.Length; i < iMax; i++)
			{
				if (Skills[i] == skillId)
				{
					Skills[i]++;
					break;
				}
			}

			// If this region's group was not cached yet, it is built from the already-updated
			// Skills, holds 1003 and finds no 1002 to change.
			int[] regionSkills = GetSkill(region);
			if (regionSkills != null)
			{ 
				for (int i = 0, iMax = regionSkills.Length; i < iMax; i++)
				{
					if (regionSkills[i] == skillId)
					{
						regionSkills[i]++;
						break;
					}
				}
			}
		
			// Persists the new IDs.
			SaveSkill();
		}

		/// <summary>
		/// 获取区域技能
		/// </summary>
		/// <returns>The skill.</returns>
		/// <param name="region">Region.</param>
		public int[] GetSkill(int region)
		{
			// Valid regions are 0 to 3, matching the length of skillGroups. Anything else returns
			// null.
			if (region < 0 || region >= skillGroups.Length)
			{
				return null;
			}
			
			if (skillGroups[region] == null)
			{
				XDB.Skill skill = null;
				int count = 0;
				// Slots left unfilled stay 0. For example, Skills {11, 12, 13, 14}, all in region
				// 1, gives group 1 = {11, 12, 13}.
				skillGroups[region] = new int[3];
				for (int i = 0, iMax = Skills.Length; i < iMax; i++)
				{
					skill = XDB.DBFacade.Instance.SkillDB.Get(Skills[i]);
					if (skill == null)
					{
						continue;	
					}
					if (skill.AttackArea == region)
					{
						skillGroups[region][count] = skill.ID;
						count ++;
						if (count == 3)
						{
							break;	
						}
					}
				}
			}
			
			return skillGroups[region];
		}
		/// <summary>
		/// Get the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public float Get(int id)
		{
			// Codes 0, 1 and 5 match those used by NPCVO.Get.
			switch (id)
			{
			case 0:
				return Ap;	
			case 1:
				return Hp;
			case 2:
				return Mp;
			case 3:
				return Sp;
			case 4:
				return MaxMp;
			case 5:
				return MaxHp;
			case 6:
				return MpConsume;
			case 7:
				return MpResume;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Set the specified id and val.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="val">Value.</param>
		public void Set(int id, float val)
		{
			switch (id)
			{
			case 0:
				Ap = val;
				break;
			case 1:
				Hp = val;
				break;
			case 2:
				Mp = val;
				break;
			case 3:
				Sp = val;
				break;
			case 4:
				MaxMp = val;
				break;
			case 5:
				// Setting max HP also refills current HP to the same value.
				MaxHp = val;
				Hp = val;
				break;
			case 6:
				MpConsume = val;
				break;
			case 7:
				MpResume = val;
				break;
			default :
				break;
			}
		}
	}
}
