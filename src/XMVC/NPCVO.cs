using XUtility;

namespace XMVC
{
	/// <summary>
	/// NPC属性类
	/// </summary>
	public class NPCVO: BasicProperty
	{
		public int[] AttactChance { get; set; }
					
		public int[] CounterChance { get; set; }

		public XDB.MonsterAI AI { get; set; }

		public XDB.Monster MonsterDB { get; set; }
		
		public float Sp { get; set; }

		public NPCVO()
		{
			
		}

		/// <summary>
		/// Get the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public float Get(int id)
		{
			// Uses the same index codes as PlayerInfoVO.Get and Set. Codes other than 0, 1 and 5
			// read as 0 and are ignored on write.
			switch (id)
			{
			case 0:
				return Ap;	
			case 1:
				return Hp;
			case 5:
				return MaxHp;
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
			// Unlike the player version, setting MaxHp here does not refill Hp.
			case 5:
				MaxHp = val;
				break;
			default :
				break;
			}
		}
	}
}
