/*
 * Tracks skills acquired during a run, keyed by skill record ID, each as a SkillVO with its own
 * cooldown. UpdateCD finds its skill by record ID, while ResetCD, SetCD and ReplaceSkill match by
 * SkillDB.SkillId, which a skill's levels share. The loops stop at the first match.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace XMVC
{
	/// <summary>
	/// 副本技能list(用于记录已经获得的技能)
	/// </summary>
	public class SkillProxy: Proxy
	{
		private Dictionary<int, SkillVO> skills;

		public SkillProxy(string name) : base(name)
		{
			skills = new Dictionary<int, SkillVO>();
		}

		/// <summary>
		/// 添加玩家获得的技能
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void AddSKill(int id)
		{
			if (!skills.ContainsKey(id))
			{
				// The entry is added before SetSkill, so an unknown ID still stays in the
				// dictionary with a null SkillDB.
				SkillVO skillVO = new SkillVO();
				skills.Add(id, skillVO);
				skillVO.SetSkill(id);
			}
		}

		/// <summary>
		/// 替换玩家获得的技能
		/// </summary>
		/// <returns>The skill.</returns>
		/// <param name="oldId">Old identifier.</param>
		/// <param name="newId">New identifier.</param>
		public bool ReplaceSkill(int oldId, int newId)
		{
			if (skills.ContainsKey(oldId))
			{
				SkillVO skillVO = skills[oldId];
				XDB.Skill newSkill = XDB.DBFacade.Instance.SkillDB.Get(newId);
				// Only a record with the same SkillId can replace the old one. For example, 1002
				// to 1003 in one family is re-keyed and its cooldown restarts.
				if (newSkill != null && skillVO.SkillDB != null && newSkill.SkillId == skillVO.SkillDB.SkillId)
				{
					skillVO.SetSkill(newId);
					skills.Remove(oldId);
					skills.Add(newId, skillVO);
					return true;
				}
				return false;
			}
			else
			{
				// When oldId is absent, newId is simply added and the result is true.
				AddSKill(newId);
			}
			return true;
		}

		/// <summary>
		/// Get the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public SkillVO Get(int id)
		{
			if (skills.ContainsKey(id))
			{
				return skills[id];
			}
			return null;
		}

		/// <summary>
		/// 重置冷却时间
		/// </summary>
		/// <param name="skillId">Skill identifier.</param>
		public void ResetCD(int skillId)
		{
			foreach(SkillVO skill in skills.Values)
			{
				if(skill.SkillDB.SkillId==skillId)
				{
					// Restores the cooldown length from the table; the running timer is not
					// restarted.
					skill.CD = skill.SkillDB.CdTime;
					return;
				}
			}
		}
		
		/// <summary>
		/// 使用技能后重置冷却时间
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void UpdateCD(int id)
		{
			foreach(SkillVO skill in skills.Values)
			{
				if(skill.SkillDB.ID == id)
				{
					// Starts the timer using the current CD length.
					skill.ResetCD();
					break;
				}
			}
		}
		
		public void SetCD(int skillId,float time)
		{
			foreach(SkillVO skill in skills.Values)
			{
				if(skill.SkillDB.SkillId==skillId)
				{
					// Changes the length used by the next restart, not the timer already running.
					skill.CD = time;
					return;
				}
			}
		}

		/// <summary>
		/// 清空玩家技能冷却时间
		/// </summary>
		public void ClearCD()
		{
			foreach (SkillVO skill in skills.Values)
			{
				skill.ClearCD();
			}
		}

		public void Clear()
		{
			skills.Clear();
		}
	}
}
