using UnityEngine;
using System.Collections.Generic;
using XUtility;

/// <summary>
/// AIMGR 管理所有AI的类.
/// </summary>
public class AIMgr
{
	
		private static AIMgr instance;
	
		/// <summary>
		/// The ais.
		/// </summary>
		private Dictionary<uint, AIBase> ais = new Dictionary<uint, AIBase> ();
	
		private uint mGuid = 0;
	
		static AIMgr ()
		{
				instance = new AIMgr ();
		}
	
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static AIMgr Instance {
				get {
						return instance;
				}
		}
	
		/// <summary>
		/// Hit the specified pos and dis.
		/// 命中检查
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="dis">Dis.</param>
		public static AIBase Hit (Vector3 pos, float dis)
		{
				Vector3 offset;
				foreach (AIBase ai in instance.ais.Values) {
						if (ai.Motion == null) {
								continue;
						}
						offset = ai.transform.position - pos;
						// Hits only enemies from 0 to dis ahead on x and at most RealHeight above
						// pos; the first match in dictionary order is returned.
						if (offset.x <= dis && offset.x >= 0 
			    && offset.y <= ai.Motion.RealHeight) {
								return ai;
						}
				}
				return null;
		}
	
		/// <summary>
		/// Add this instance.
		/// 添加ai到管理器
		/// </summary>
		public static uint Add (AIBase ai)
		{
				if (ai == null) {
						return 0;
				}
				// Ids start at 1 and 0 means no AI; after reaching uint.MaxValue the counter goes
				// back to 0, and Dictionary.Add throws if that id is still in use.
				instance.mGuid++;
				if (instance.mGuid == uint.MaxValue) {
						instance.mGuid = 0;
				}
				instance.ais.Add (instance.mGuid, ai);
				return instance.mGuid;
		}
	
		/// <summary>
		/// Remove the specified guid.
		/// 从管理器移除ai
		/// </summary>
		/// <param name="guid">GUID.</param>
		public static void Remove (uint guid)
		{
				if (instance.ais.ContainsKey (guid)) {
						instance.ais.Remove (guid);
				}
		}
}
