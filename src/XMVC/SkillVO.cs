/*
 * Holds one skill's table record and cooldown. nextCD is the end time on
 * Time.realtimeSinceStartup, which does not scale with Time.timeScale.
 */
using UnityEngine;

namespace XMVC
{
	/// <summary>
	/// 单个技能VO类
	/// </summary>
	public class SkillVO
	{
		public XDB.Skill SkillDB { get; private set;}
		/// <summary>
		/// 技能冷却结束时间
		/// </summary>
		private float nextCD;
		private float remainCD;
		public float RemainCD
		{
			get
			{
				// If nextCD is 12.5 and the current time is 10, the result is 2.5; past 12.5 it is
				// clamped to 0.
				remainCD = nextCD - Time.realtimeSinceStartup;
				if (remainCD < 0)
				{
					remainCD = 0;
				}
				return remainCD;
			}
		}

		public float CD { get; set; }

		public SkillVO()
		{}

		public bool SetSkill(int id)
		{
			if (SkillDB == null || SkillDB.ID != id)
			{
				SkillDB = XDB.DBFacade.Instance.SkillDB.Get(id);
				if (SkillDB != null)
				{
					CD = SkillDB.CdTime;
					ResetCD();
				}
				return SkillDB != null;
			}

			return false;
		}

		/// <summary>
		/// 重置技能冷却时间
		/// </summary>
		public void ResetCD()
		{
			if (SkillDB != null)
			{
				nextCD = Time.realtimeSinceStartup + CD;
			}
		}

		public void ClearCD()
		{
			nextCD = Time.realtimeSinceStartup;
		}
	}
}
