public enum NPCAttckedRegion
{
		Ankle,		//0	脚踝
		Forward = Ankle,	//0 the counter-attack's low strike, dodged downward as at the ankle
		Neck,		//1 脖子
		Waist,		//2 腰部
		Chest,		//3 胸部
		General,	//4 普通普通部位

		/// <summary>
		/// Max counts the regions above; keep it last.
		/// </summary>
		Max,
}
