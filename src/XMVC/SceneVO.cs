using System;

namespace XMVC
{
	/// <summary>
	/// 存储关卡信息的数据记录
	/// </summary>
	public class SceneVO
	{
		/// <summary>
		/// 对应关卡配置ID
		/// </summary>
		public Int32 Id;
		/// <summary>
		/// 仅一星获取情况，非总体关卡数据 true表示本次已获取
		/// </summary>
		public Boolean[] Stars = new Boolean[3];
	}
}
