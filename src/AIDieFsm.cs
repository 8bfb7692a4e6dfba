/*
 * Plays an AI's death. Start stops the AI's motion, holds the death animation on its last frame,
 * plays an optional sound and slows game time to 0.3 while this state is active. Run waits until
 * most of that animation has played, then vibrates the device and shakes through a CameraShake
 * component on the AI. It then sends either a victory game-over message in Massacre mode or an
 * NPC-death message otherwise. Quit puts the time scale back to 1.
 */
using UnityEngine;
using XUtility;
using XDB;

/// <summary>
/// AIDie fsm状态类，状态包含实现AI死亡逻辑.
/// AIDie fsm class that containt die logic
/// </summary>
public class AIDieFsm : FSMState
{
	
		/// <summary>
		/// The ai.
		/// </summary>
		private AIBase aiBase;
	
		/// <summary>
		/// The time.
		/// </summary>
		private float time;
	
		/// <summary>
		/// The tick.
		/// </summary>
		private float tick;
	
		private AudioSource audio;
	
		private string audioRes = "NPCDie";
	
		public AIDieFsm (int id, AIBase ai) : base(id)
		{
				this.aiBase = ai;
		}
	
		/// <summary>
		/// 启动AI状态.需实现AIFsm类Start方法.
		/// <see cref="AIFsm"/> 启动状态.
		/// </summary>
		public override void Start ()
		{
				aiBase.Motion.Stop ();
				aiBase.AnimationCtrl.SetWrapMode ("siwang", WrapMode.ClampForever);
				aiBase.AnimationCtrl.CrossFade ("siwang", 20);
				tick = 0f;
		
				// The wait is 85% of the clip length, or 0.85 when the length reads 0; a 2-second
				// clip gives 1.7. Run adds scaled deltaTime, so at time scale 0.3 the wait is
				// longer in real time.
				time = aiBase.AnimationCtrl.AnimationTime ("siwang");
				if(time == 0){
					time = 1;
				}
				time *= 0.85f;	
		
				if (GameSettings.SoundOpen) {
						AudioClip clip = ResourceWraper.Load<AudioClip> ("Audio/" + audioRes);//声效
						if (clip != null) {
								AudioSource audio = Helper.GetComponent<AudioSource> (aiBase.gameObject, true);//新建声效管理对象
								audio.clip = clip;
								audio.Play ();
						}
				}
				Time.timeScale = 0.3f;
		}
	
	
		/// <summary>
		/// 结束AI状态.需实现AIFsm类Quit方法.
		/// <see cref="AIFsm"/> 结束状态.
		/// </summary>
		public override void Quit ()
		{
				Time.timeScale = 1;
		}
	
		/// <summary>
		/// 运行AI状态.需实现AIFsm类Run方法.
		/// <see cref="AIFsm"/> 运行状态.
		/// </summary>
		public override void Run ()
		{
				if (time <= 0) {
						return;
				}
				tick += Time.deltaTime;
				if (tick >= this.time) {
						// Zeroing time makes the early return in Run skip all later frames, so the
						// finish runs once per Start.
						time = 0f;
						
						Handheld.Vibrate ();
						CameraShake shake = aiBase.transform.GetComponent<CameraShake> ();
						if (shake == null) {
								shake = aiBase.transform.gameObject.AddComponent<CameraShake> ();
						}
						shake.Speed = new Vector2 (1f, 0.01f);
						
						shake.Distance = new Vector2 (1f, 0.15f);
						
						shake.ShakeTime = 0.1f;
						shake.ShakeCount = 3;
						
						if(SceneWraper.Mode == SceneMode.Massacre){
							MassacreScene.Instance.enabled = false;
							GlobalMessageRouter.Instance.Notify (MessageRouterKey.Game_Over_G, GameOverResult.Victory);
						}else{
							GlobalMessageRouter.Instance.Notify (MessageRouterKey.NPCDie_G, null);
						}
				}
		}
	
}
