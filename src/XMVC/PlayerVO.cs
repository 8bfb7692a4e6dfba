namespace XMVC
{
	///道具类型定义
	/// Bit flags: one EventPlayerMoneyChange may name several currencies (tested with &).
	[System.Flags]
	public enum MoneyType 
	{
		///默认货币钱
		gold = 1,
		///金币
		glod = gold,
		///血钻
		diamond = 2,
		RedSoul = 4,
		BlueSoul = 8,
		Coin = gold,
		COIN = gold,
		GOLD = gold,
		E_Coin = gold,
		MT_Coin = gold,
		// Gems are the crystals of PlayerInfoVO.Crystal.
		Crystal = diamond,
		Gem = diamond,
		GEM = diamond,
		E_Gem = diamond,
		MT_Gem = diamond,
		MT_RedSoul = RedSoul,
		MT_BlueSoul = BlueSoul,
		MT_All = gold | diamond | RedSoul | BlueSoul
	}

	/// 物品VO
	public class ItemVO
	{
		public int ID;
		public int Level;
		public int Count;
	}
	
	/// 消耗VO
	public class ConsumeVO
	{
		public int ID;
		public MoneyType Money;
		public int param;
	}
	/// <summary>
	/// 人物基础属性
	/// </summary>
	public class BasicProperty
	{
		///生命值
		public float Hp { get; set; }
		///当前攻击值
		public float Ap { get; set; }
		///最大攻击值
		public int MaxAp;
		///最大生命值
		public float MaxHp;
	}
}
