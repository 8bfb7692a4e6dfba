namespace XMVC
{
	///道具类型定义
	public enum MoneyType 
	{
		///默认货币钱
		gold,
		///金币
		glod,
		///血钻
		diamond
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
