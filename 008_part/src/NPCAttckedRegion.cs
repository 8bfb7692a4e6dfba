public enum NPCAttckedRegion
{
		Ankle,		//0	脚踝
		Neck,		//1 脖子
		Waist,		//2 腰部
		Chest,		//3 胸部
		General,	//4 普通普通部位

		/// <summary>
		/// Max counts the regions above; keep it last.
		/// </summary>
		Max,
}
