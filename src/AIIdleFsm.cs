using UnityEngine;
using XUtility;
using XDB;

/// <summary>
/// AIIdle fsm状态类，这是个站立或者走路状态.
/// AIIdle fsm class that ai stand or walk ,if failed to find a target for a time ,ai is going idle.
/// </summary>
public class AIIdleFsm : FSMState
{
	
		/// <summary>
		/// The ai.
		/// </summary>
		private AIBase aiBase;
	
		/// <summary>
		/// The tick.
		/// </summary>
		private float tick;
	
		/// <summary>
		/// The idle time.
		/// </summary>
		private float idleTime;
	
		/// <summary>
		/// The wait time.
		/// </summary>
		private float waitTime;
	
		/// <summary>
		/// The dis.
		/// </summary>
		private float dis;
	
		/// <summary>
		/// The look at time.
		/// </summary>
		private float lookAtTime;
	
		public AIIdleFsm (int id, AIBase ai) : base(id)
		{
				this.aiBase = ai;
				this.idleTime = 3f;
				// Enemies in scenes 30, 31 and 32 start frozen, and Run returns early while
				// isFrozen is set.
				aiBase.isFrozen = SceneWraper.CurrentIndex == 30 || SceneWraper.CurrentIndex == 31 || SceneWraper.CurrentIndex == 32;
		}
	
		/// <summary>
		/// 启动AI状态.需实现AIFsm类Start方法.
		/// <see cref="AIFsm"/> 启动状态.
		/// </summary>
		public override void Start ()
		{
				// tick marks when the distance check runs, idleTime after entry; waitTime holds
				// off attacks for 1s.
				tick = Time.time + idleTime;

				if (!aiBase.Motion.Idle) {
						aiBase.Motion.Stop ();
				}
				aiBase.AnimationCtrl.Play (AnimationController.AnimationKey.Idle);
				waitTime = Time.time + 1f;
		}
	
		/// <summary>
		/// 结束AI状态.需实现AIFsm类Quit方法.
		/// <see cref="AIFsm"/> 结束状态.
		/// </summary>
		public override void Quit ()
		{
	
		}
	
		/// <summary>
		/// 运行AI状态.需实现AIFsm类Run方法.
		/// <see cref="AIFsm"/> 运行状态.
		/// </summary>
		public override void Run ()
		{
				aiBase.AnimationCtrl.Play (AnimationController.AnimationKey.Idle);
				if (aiBase.AttackTarget.Motion.IsAttacking || aiBase.isFrozen) {
						return;
				}
				// Looking at the target uses real time, so slow motion does not make it happen
				// more often.
				if (Time.realtimeSinceStartup > lookAtTime) {
						lookAtTime = Time.realtimeSinceStartup + 1f;
						aiBase.LookTarget ();
				}
				
				if (aiBase.AttackRegionIndex != NPCAttckedRegion.Max && Time.time >= waitTime) {
						Machine.Transmit ((int)NPCAIStates.Attack, aiBase.AttackRegionIndex);
						return;
				}
		
		
				if (Time.time >= tick) {
						dis = Mathf.Abs (aiBase.AttackTarget.position.x - aiBase.transform.position.x);
			
						if (dis >= aiBase.AttackDis) {
								// If the target is more than 3 away, the enemy is moved to exactly
								// 3 away on its own side before it switches to Move.
								if (dis > 3) {
										Vector3 pos = aiBase.transform.position;
										Vector3 target = aiBase.AttackTarget.position;
										if(target.x > pos.x){
											pos.x = aiBase.AttackTarget.position.x - 3f;
										}else{
											pos.x = aiBase.AttackTarget.position.x + 3f;
										}
										aiBase.transform.position = pos;
								}
								Machine.Transmit ((int)NPCAIStates.Move);
						} else {
								tick = Time.time + idleTime;
						}
				}
		}
}
