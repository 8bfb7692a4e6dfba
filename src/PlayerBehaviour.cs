/*
 * Drives the player character: Start gathers the sibling PlayerMoveCtrl and AnimationController,
 * loads the basic effects and named audio clips, and sets an optional run deadline. Update then
 * turns input into jumps, speed-ups, taps and vertical steering each frame and pulls nearby coins.
 * LateUpdate maps the controller's MoveState to animations and one looping effect. Skills run
 * through ReleaseSkill, which is handed to the controller as a callback and plays the action,
 * spawns effects and tells the current NPC it is hit. Die and StopGame disable the controller and
 * this component; controller and audios are only set in Start, so the public methods need Start to
 * have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XDB;
using XEditorDB;
using XUtility;

/// <summary>
/// 玩家
/// </summary>
[AddComponentMenu("X/Player/PlayerBehaviour")]
[RequireComponent(typeof(PlayerMoveCtrl), typeof(AnimationController))]
public class PlayerBehaviour : MonoBehaviour
{
	#region 子类

	/// <summary>
	/// 运动时的特效
	/// </summary>
	[Serializable]
	public class BasicParticles
	{
		/// <summary>
		/// Each public effect field holds a live clone made by Load from the serialized prefab
		/// field beside it.
		/// </summary>
		[HideInInspector]
		public ParticlePlay RunEffect;
		[SerializeField]
		private ParticlePlay runEffectResource;

		[HideInInspector]
		public ParticlePlay JumpEffect;
		[SerializeField]
		private ParticlePlay jumpEffectResource;

		[HideInInspector]
		public ParticlePlay Jump2Effect;
		[SerializeField]
		private ParticlePlay jump2EffectResource;

		[HideInInspector]
		public ParticlePlay SpeedUpEffect;
		[SerializeField]
		private ParticlePlay speedUpEffectResource;

		/// <summary>
		/// Clones each assigned prefab and mounts it on the child of parent named by the prefab's
		/// Mounting; an unassigned prefab leaves its field null, which SwitchEffect treats as
		/// playing nothing.
		/// </summary>
		public void Load(Transform parent)
		{
			if (runEffectResource != null)
			{
				RunEffect = GameObject.Instantiate(runEffectResource) as ParticlePlay;
				Helper.Fixto(RunEffect.transform, Helper.FindChild(parent, runEffectResource.Mounting), true);
			}
			if (jumpEffectResource != null)
			{
				JumpEffect = GameObject.Instantiate(jumpEffectResource) as ParticlePlay;
				Helper.Fixto(JumpEffect.transform, Helper.FindChild(parent, jumpEffectResource.Mounting), true);
			}
			if (jump2EffectResource != null)
			{
				Jump2Effect = GameObject.Instantiate(jump2EffectResource) as ParticlePlay;
				Helper.Fixto(Jump2Effect.transform, Helper.FindChild(parent, jump2EffectResource.Mounting), true);
			}
			if (speedUpEffectResource != null)
			{
				// For player ID 3 the clone gets no linked effect; the shared resource keeps its own.
				bool noRelate = GameCoreFacade.Instance.PlayerInfo != null && GameCoreFacade.Instance.PlayerInfo.ID == 3;

				SpeedUpEffect = GameObject.Instantiate(speedUpEffectResource) as ParticlePlay;
				Helper.Fixto(SpeedUpEffect.transform, Helper.FindChild(parent, speedUpEffectResource.Mounting), true);
				if (noRelate)
					SpeedUpEffect.Relate = null;

				// Otherwise the linked effect gets an instance of its own, mounted by its own
				// Mounting point rather than the parent effect's.
				if (!noRelate && speedUpEffectResource.Relate != null)
				{
					SpeedUpEffect.Relate = GameObject.Instantiate(speedUpEffectResource.Relate) as ParticlePlay;
					Helper.Fixto(SpeedUpEffect.Relate.transform, Helper.FindChild(parent, speedUpEffectResource.Relate.Mounting), true);
				}
			}
		}
	}

	#endregion

	#region 参数属性

	public BasicParticles Effects;
	/// <summary>
	/// The one basic looping effect now playing; SwitchEffect keeps at most one running.
	/// </summary>
	private ParticlePlay currentBasicEffect;

	public BuffManager Buffs;

	private PlayerMoveCtrl controller;
	private AnimationController animationControler;

	/// <summary>
	/// 当前位置
	/// </summary>
	public Vector3 position
	{
		get
		{
			if (transform == null)
				return Vector3.zero;

			return transform.position;
		}
	}

	/// <summary>
	/// 跑出的距离
	/// </summary>
	public float RunDis
	{
		// 减去初始位置
		get { return transform.position.x - initPos.x; }
	}

	/// <summary>
	/// 移动的控制
	/// </summary>
	public PlayerMoveCtrl Motion { get { return controller; } }

	#endregion

	#region 玩家运动

	/// <summary>
	/// 扣血
	/// </summary>
	public void SubHp()
	{
		// twinkle is serialized; when not assigned, it is added on the first hit and reused
		// afterwards.
		if (twinkle == null)
			twinkle = gameObject.AddComponent<TwinkleAnimation>();

		twinkle.Play();

		Handheld.Vibrate();

		if (!string.IsNullOrEmpty(attackedAudio))
			audios.Play(attackedAudio, 1f, true);

		// In battle mode a hit also forces the controller's state machine into the attacked state.
		if (Motion.IsBattle)
			Attacked();
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public void Die()
	{
		Handheld.Vibrate();
		Motion.ResetSpeed();
		StopEffect();

		if (audios != null)
			audios.Stop();

		animationControler.Play(AnimationController.AnimationKey.Die);
		controller.SetEnable(false);
		this.enabled = false;

		// The game-over message is delayed by the length of the Die animation so the animation
		// plays out first.
		CustomerCoroutine.AddCoroutine(SendGameOver, animationControler.AnimationTime(AnimationController.AnimationKey.Die));
	}

	private void SendGameOver(object param)
	{
		GlobalMessageRouter.Instance.Notify("Game_Over_G", GameOverResult.UnluckyDie);
	}

	/// <summary>
	/// 暂停游戏
	/// </summary>
	/// <param name="pause">是否暂停</param>
	public void Pause(bool pause)
	{
		// Awake and OnDestroy both set timeScale back to 1, so a pause does not outlast this
		// player.
		Time.timeScale = pause ? 0 : 1;
	}

	/// <summary>
	/// 停止游戏
	/// </summary>
	public void StopGame()
	{
		// Same shutdown as Die but without animation, vibration or message; Update sends the
		// game-over message itself after calling this.
		Motion.ResetSpeed();
		StopEffect();

		if (audios != null)
			audios.Stop();

		controller.SetEnable(false);
		this.enabled = false;
	}

	/// <summary>
	/// 复活
	/// </summary>
	public void Relive()
	{
		controller.SetEnable(true);
		animationControler.Play(AnimationController.AnimationKey.Idle);
		this.enabled = true;
	}

	/// <summary>
	/// 攻击=>游戏设计，不论什么时候动作状态都会切换到被攻击状态
	/// </summary>
	public void Attacked()
	{
		controller.Fsm.Transmit((int)PlayerMoveCtrl.FSMEvnetKey.Attacked);
	}

	/// <summary>
	/// 跳底
	/// </summary>
	/// <param name="point">点击的点</param>
	public void Jet(Vector3 point, bool isBattle)
	{
		// controller.Jet reports whether the jet started; only then are the attack flag and sound
		// set.
		if (controller.Jet(point))
		{
			controller.IsAttacking = isBattle;
			audios.Play("Jet", 0.9f, true);
		}
	}

	/// <summary>
	/// 吸入金币触发点大小
	/// </summary>
	/// <param name="size">大小</param>
	public void TakeInCoin(int size)
	{
		// size is in pixels and becomes world units through PixelToWorld.x; e.g. size 100 at 0.01
		// world units per pixel gives a pull range of 1. Update pulls coins only while this is
		// above 0.
		takeInCoinSize = ScreenSetting.Instance.PixelToWorld.x*size;
	}

	[SerializeField]
	private TwinkleAnimation twinkle;

	[SerializeField]
	private GameObject modelParent;

	private ParticlePlay getCoinEffect;
	/// <summary>
	/// 获得金币
	/// </summary>
	public void GetCoin()
	{
		if (getCoinEffect == null)
		{
			// Loaded once on first use, mounted on the named child, then replayed on each later
			// coin.
			getCoinEffect = Helper.GetComponent<ParticlePlay>(ResourceWraper.LoadEffect("Effects/Effect_Buff_XiJinXing", transform, "xiongbu"));
		}

		getCoinEffect.RePlay();
	}

	private ParticlePlay smallJumpEffect;
	/// <summary>
	/// 小跳动作
	/// </summary>
	private void playSmallEffect()
	{
		if (smallJumpEffect == null)
		{
			smallJumpEffect = Helper.GetComponent<ParticlePlay>(ResourceWraper.LoadEffect("Effects/Effect_PenQi", transform, "youwuqi"));
		}

		smallJumpEffect.RePlay();
	}

	#region 使用技能

	/// <summary>
	/// 使用技能 => 跳跃跑动状态下的
	/// </summary>
	/// <param name="point">鼠标放开的点</param>
	/// <param name="skillId">技能Id</param>
	public void UseSkill(Vector3 point, int skillId)
	{
		// ReleaseSkill is passed to the controller together with the id instead of being called
		// here.
		if (controller.Jet(point, ReleaseSkill, skillId))
			audios.Play("Jet", 0.9f, true);
	}

	/// <summary>
	/// 技能回避
	/// </summary>
	/// <param name="direction">方向</param>
	public void Avoid(DirectionEnum direction)
	{
		if (!string.IsNullOrEmpty(avoidAudio))
			audios.Play(avoidAudio, 1f, true);

		IsAvoid = true;

		// Targets are offsets from the current position: up is 1 unit up and 0.3 ahead, down 0.5
		// down, right and left 1 unit sideways and 0.4 up. Any other direction still sets IsAvoid
		// and plays the sound.
		switch (direction)
		{
			case DirectionEnum.Up:
				controller.Jet(transform.position + new Vector3(0.3f, 1f, 0));
				break;
			case DirectionEnum.Down:
				controller.Jet(transform.position + new Vector3(0.3f, -0.5f, 0));
				break;
			case DirectionEnum.Right:
				controller.Jet(transform.position + new Vector3(1f, 0.4f, 0));
				break;
			case DirectionEnum.Left:
				controller.Jet(transform.position + new Vector3(-1, 0.4f, 0));
				break;
		}
	}

	/// <summary>
	/// 混乱状态下，使用技能
	/// </summary>
	/// <param name="skillId"></param>
	public void UseSkill(int skillId)
	{
		// No jet target is given here; the skill is attached to the jet behaviour the controller
		// runs next.
		controller.SetJetOverBehaviour(ReleaseSkill, skillId);
	}

	#region 技能跑道触发事件

	/// <summary>
	/// 释放技能
	/// </summary>
	/// <param name="skillId">技能Id</param>
	private float ReleaseSkill(object skillId)
	{
		// Returns the action length in seconds to the controller, or 0 when the id is null,
		// unknown, or the skill has no action.
		if (skillId == null)
			return 0;

		int id = Convert.ToInt32(skillId);
		XDB.Skill skill = DBFacade.Instance.SkillDB.Get(id);

		if (skill == null || string.IsNullOrEmpty(skill.ActionRes))
			return 0;

		// 播放指定动作时，停止移动
		if (controller.IsBattle)
			controller.Stop();
		else
			controller.Move(Vector3.right);

		animationControler.CrossFade(skill.ActionRes);
		float time = animationControler.AnimationTime(skill.ActionRes);

		// 动作播放完，复位位置
		CustomerCoroutine.AddCoroutine(resetPositionByAnimation, time);
		
		// Player ID 4 uses the skill's second effect id; every other player uses the first.
		Effect effect = DBFacade.Instance.EffectDB.Get(GameCoreFacade.Instance.PlayerInfo.ID == 4 ? skill.EffectId2 : skill.EffectId1);
		if (effect != null)
		{
			GameObject effectObject = ResourceWraper.LoadEffect("Effects/" + effect.Path1, transform, effect.Mounting1);
			if (effectObject.audio != null)
				effectObject.audio.enabled = GameSettings.SoundOpen;

			// Removed after 10 seconds whatever the effect's own length.
			GameObject.Destroy(effectObject, 10);

			// 释放技能时，通知怪物被攻击
			EffectHint hint = effectObject.GetComponent<EffectHint>();
			if (GameCoreFacade.Instance.CurrentNPC != null)
			{
				if (Motion.IsBattle)
				{
					float[] times = null;
					if (hint != null)
					{
						// The hint's hit times get the action length appended; e.g. Times {0.2,
						// 0.5} and time 1.4 give {0.2, 0.5, 1.4}. Without a hint a fixed list
						// ending in time is used.
						times = new float[hint.Times.Length + 1];
						hint.Times.CopyTo(times, 0);
						times[times.Length - 1] = time;
					}
					else
					{
						times = new float[] { 0.3f, 0.7f, 0.9f, 1.2f, time };
					}

					GameCoreFacade.Instance.CurrentNPC.Attacked(times);
				}
				else
				{
					// Outside battle the NPC is notified with no hit times.
					GameCoreFacade.Instance.CurrentNPC.Attacked(null);
				}
			}

			// The second effect is optional and mounts at Mounting2.
			if (!string.IsNullOrEmpty(effect.Path2))
			{
				effectObject = ResourceWraper.LoadEffect("Effects/" + (!string.IsNullOrEmpty(effect.Path2) ? effect.Path2 : effect.Path1), transform, effect.Mounting2);
				if (effectObject != null)
				{
					if (effectObject.audio != null)
						effectObject.audio.enabled = GameSettings.SoundOpen;

					GameObject.Destroy(effectObject, 10);
				}
			}
		}

		return time;
	}

	/// <summary>
	/// 根据动作重置位置
	/// </summary>
	private void resetPositionByAnimation(object param)
	{
		// Runs when the skill action ends, putting the player where
		// AnimationController.ResetPosition says.
		transform.position = animationControler.ResetPosition();
	}

	#endregion

	#endregion

	///<summary>
	///增加总时间
	///</summary>
	///<param name="time">游戏时间</param>
	public void AddTime(float time)
	{
		// runTime is an absolute Time.time deadline, so only a running limit is extended; e.g.
		// deadline 60 at time 50 plus 5 gives 65 and the UI shows 15. Values of 0 or -1 mean no
		// limit and stay.
		if (runTime > 0)
		{
			runTime += time;
			GlobalMessageRouter.Instance.Notify("ShowPassTime_G", runTime - Time.time);
		}
	}

	#endregion

	/// <summary>
	/// 播放玩家的动作
	/// </summary>
	private void PlayAnimation()
	{
		// Runs from LateUpdate, after this component's Update has applied input.
		if (controller == null || animationControler == null)
			return;

		switch (controller.State)
		{
			case MoveState.Run:
				animationControler.Play(AnimationController.AnimationKey.Run);

				if (Effects != null)
					SwitchEffect(Effects.RunEffect);

				// Random.Range with ints excludes the upper bound, so 0–3 picks one of the four
				// step sounds.
				audios.Play(runAudio[UnityEngine.Random.Range(0, 4)], 0.3f, false);
				break;
			case MoveState.Idle:
				// lastState holds the state from the previous LateUpdate; when it is not Idle the
				// landing buffer is played before Idle.
				if (lastState != MoveState.Idle)
				{
					animationControler.CrossFade("luoxiahuanchong");
					animationControler.CrossFadeQueued(AnimationController.AnimationKey.Idle);
				}
				break;
			case MoveState.JumpDown:
				// Landing plays JumpDown stretched to JumpDownTime then queues Run; still in the
				// air outside the landing region plays IdleInAir; otherwise the current animation
				// continues.
				if (controller.StartLanding)
				{
					animationControler.CrossFade(AnimationController.AnimationKey.JumpDown, controller.JumpDownTime);
					animationControler.CrossFadeQueued(AnimationController.AnimationKey.Run);
				}
				else if (!controller.InLandingRegion)
				{
					animationControler.CrossFade(AnimationController.AnimationKey.IdleInAir);
				}

				if (currentBasicEffect != null)
				{
					currentBasicEffect.Stop();
					currentBasicEffect = null;
				}
				break;
			case MoveState.SpeedUp:
				animationControler.Play(AnimationController.AnimationKey.SpeedUp);
				if (Effects != null)
					SwitchEffect(Effects.SpeedUpEffect);
				break;
			case MoveState.Jet:
				// UseAnimation is set in Update by battle taps made from the bottom bound.
				if (GameCoreFacade.UseAnimation == 0)
				{
					animationControler.Play(AnimationController.AnimationKey.Jet);
				}
				else
				{
					animationControler.Play("huaxing");
				}
				break;
		}

		// Kept for the Idle check next frame; since it starts as Max, the first Idle frame also
		// plays the landing buffer.
		lastState = controller.State;
	}

	/// <summary>
	/// 停掉当前播放特效
	/// </summary>
	private void StopEffect()
	{
		// The reference stays set, so a later SwitchEffect to the same effect returns at its first
		// check without playing it again.
		if (currentBasicEffect != null)
			currentBasicEffect.Stop();
	}

	/// <summary>
	/// 切换基础特效
	/// </summary>
	/// <param name="effect">需要播放的基础特效</param>
	private void SwitchEffect(ParticlePlay effect)
	{
		// Called every frame in Run and SpeedUp, so this check keeps the effect from restarting;
		// passing null just stops the current one.
		if (currentBasicEffect == effect)
			return;

		if (currentBasicEffect != null)
			currentBasicEffect.Stop();

		currentBasicEffect = effect;
		if (currentBasicEffect != null)
			currentBasicEffect.Play();
	}

	#region 跑动事件

	/// <summary>
	/// Swaps the role's model under modelParent and reads its sounds; the sounds are registered in
	/// Start once audios exists.
	/// </summary>
	private void Awake()
	{
		Time.timeScale = 1;

		if (GameCoreFacade.Instance.PlayerInfo != null && modelParent != null)
		{
			RoleInit role = DBFacade.Instance.RoleInitDB.Get(GameCoreFacade.Instance.PlayerInfo.ID);
			if (role != null)
			{
				GameObject model = ResourceWraper.LoadModel(role.ModelId);
				if (model != null)
				{
					model = GameObject.Instantiate(model) as GameObject;

					// DestroyImmediate removes the old model in this frame, before the new one is
					// attached; only the first child is removed.
					if (modelParent.transform.childCount > 0)
						GameObject.DestroyImmediate(modelParent.transform.GetChild(0).gameObject);

					Helper.Fixto(model.transform, modelParent.transform);
				}

				attackedAudio = role.SoundId;
				avoidAudio = role.AvoidSound;
			}
		}

		GlobalMessageRouter.Instance.Subscribe("UseSkillAtRun_G", UseSkillAtRun);
		IgnoreClick = false;
	}

	/// <summary>
	/// Deadline in Time.time seconds: above 0 a limit is active, -1 means none, and the default 0
	/// in battle without MassacreScene also means none.
	/// </summary>
	private float runTime;
	private Vector3 initPos;
	/// <summary>
	/// When true, battle taps in Update are ignored.
	/// </summary>
	public bool IgnoreClick = false;
	public bool IsAvoid = false;

	// 上一次移动状态，在播放动画时判断使用
	private MoveState lastState = MoveState.Max;

	private void Start()
	{
		// Used by RunDis as the origin of the distance run.
		initPos = transform.position;
		controller = GetComponent<PlayerMoveCtrl>();
		animationControler = GetComponent<AnimationController>();

		if (Effects != null)
			Effects.Load(transform);

		// 标题、动画、发送通知（玩家出现在背景图中）
		GlobalMessageRouter.Instance.Notify("EnterBattleScene_G", controller.IsBattle);

		// 如果不是战斗模式，获取决斗图片是否有时间限制
		if (!controller.IsBattle)
		{
			Scene scene = DBFacade.Instance.SceneDB.Get(SceneWraper.CurrentIndex);
			if (scene != null)
			{
				// 场景上配置跑动时间时，使用之
				if (scene.PassTime > 0)
				{
					// e.g. PassTime 90 at Time.time 3 gives deadline 93, and the UI receives 90
					// seconds left; with no limit it receives -1.
					runTime = scene.PassTime + Time.time;
				}
				else if (InfiniteScene.Instance.RunTime > 0)
				{
					// 无尽的模式下，时间配置时，使用之
					runTime = InfiniteScene.Instance.RunTime + Time.time;
				}
				else
				{
					runTime = -1;
				}

				if (runTime > 0)
				{
					GlobalMessageRouter.Instance.Notify("ShowPassTime_G", runTime - Time.time);
				}
				else
				{
					GlobalMessageRouter.Instance.Notify("ShowPassTime_G", runTime);
				}
			}
		}
		else if (MassacreScene.Instance != null)
		{
			// Battle in a massacre scene has no deadline here; the UI only shows TotalTime.
			runTime = -1;
			GlobalMessageRouter.Instance.Notify("ShowPassTime_G", MassacreScene.Instance.TotalTime);
		}

		Buffs = new BuffManager(this.transform);

		// Clips are registered by name here; Play and LoopQueue elsewhere use these same names.
		audios = Helper.GetComponent<AudioManager>(gameObject);
		audios.AddAudio("Step");
		audios.AddAudio("Step2");
		audios.AddAudio("Step3");
		audios.AddAudio("Step4");
		audios.AddAudio("Jump");
		audios.AddAudio("Jump2");
		audios.AddAudio("Land");
		audios.AddAudio("Speedup1");
		audios.AddAudio("Speedup");
		audios.AddAudio("Jet");

		if (!string.IsNullOrEmpty(attackedAudio))
			audios.AddAudio(attackedAudio);

		if (!string.IsNullOrEmpty(avoidAudio))
			audios.AddAudio(avoidAudio);

		// 玩家背上带有宠物
		if (!controller.IsBattle && GameCoreFacade.Instance.PlayerInfo != null && GameCoreFacade.Instance.PlayerInfo.Pet > 0)
		{
			GameObject model = ResourceWraper.LoadModel(GameCoreFacade.Instance.PlayerInfo.Pet);
			if (model != null)
			{
				model = GameObject.Instantiate(model) as GameObject;

				PetBehaviour pet = model.AddComponent<PetBehaviour>();
				pet.Target = transform;
			}
		}
	}

	/// <summary>
	/// 音效分组
	/// </summary>
	string[] runAudio = new string[] { "Step", "Step2", "Step3", "Step4" };
	private string attackedAudio = "";
	private string avoidAudio = "";

	/// <summary>
	/// 跑动中使用技能
	/// </summary>
	private void UseRunSkill()
	{
		// Aims half a unit ahead and above; Random.Range(96, 98) picks skill 96 or 97.
		Vector3 pos = transform.position + new Vector3(0.5f, 0.5f, 0);
		UseSkill(pos, UnityEngine.Random.Range(96, 98));

		// An NPC within 2.5 units becomes CurrentNPC, which ReleaseSkill reads when it notifies an
		// NPC.
		AIBase npc = AIMgr.Hit(pos, 2.50f);
		if (npc != null)
		{
			GameCoreFacade.Instance.CurrentNPC = npc;
			if (npc != null)
			{
				npc.ClickRegion(NPCAttckedRegion.Waist);
			}
		}
	}

	/// <summary>
	/// Handler for the UseSkillAtRun_G message; key and argument are not used.
	/// </summary>
	private void UseSkillAtRun(string key, object para)
	{
		UseRunSkill();
	}

	private void Update()
	{
		// 主界面计数
		// The hidden area stops the clock by moving the deadline; minus one (no limit) stays.
		if (runTime > 0 && SceneManager.Instance.IsHidden)
			runTime += Time.deltaTime;

		// 无尽和非无尽模式的游戏结束
		if (runTime > 0 && Time.time > runTime)
		{
			// When the deadline passes, infinite mode other than a DistanceScene ends with
			// TimeOver, everything else with GoalTimeOver; the return skips input for that frame.
			StopGame();

			if (SceneManager.Instance.Infinite && !(InfiniteScene.Instance is DistanceScene))
			{
				GlobalMessageRouter.Instance.Notify("Game_Over_G", GameOverResult.TimeOver);
			}
			else
			{
				GlobalMessageRouter.Instance.Notify("Game_Over_G", GameOverResult.GoalTimeOver);
			}

			return;
		}

		// 跳跃
		if (XInput.Jump())
		{
			// Jump returns the rise time, or 0 or less when the jump is refused; the second jump's
			// animation is stretched over twice that time.
			float riseTime = controller.Jump();
			if (riseTime > 0)
			{
				animationControler.Stop();

				// 第一次跳跃
				if (controller.State == MoveState.JumpUp)
				{
					animationControler.Play(AnimationController.AnimationKey.JumpUp, riseTime);

					if (Effects != null)
						SwitchEffect(Effects.JumpEffect);

					audios.Play("Jump", -1, true);
				}
				// 二次跳跃
				else if (controller.State == MoveState.JumpAgain)
				{
					animationControler.Play(AnimationController.AnimationKey.Jump2, riseTime*2);

					if (Effects != null)
						SwitchEffect(Effects.Jump2Effect);

					audios.Play("Jump2", -1, true);
				}
			}
		}

		// 加速
		if (XInput.SpeedupStart() && controller.SpeedUp(2.0f))
		{
			audios.Play("Speedup1", 0.2f, true);
			audios.LoopQueue("Speedup", 0.9f);
		}

		// 加速结束
		if (XInput.SpeedupEnd())
		{
			// Stopping audio also ends the looping Speedup queue started above.
			controller.ResetSpeed();
			audios.Stop();
		}

		// 小跳
		if (XInput.SmallJump() && controller.ChangeVerticalDir())
		{
			animationControler.Play("smallTiao", 20, PlayMode.StopSameLayer);
		}

		// 鼠标 放下
		if (controller.IsBattle && XInput.PressDown() && !IgnoreClick)
		{
			Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			// 有技能存在时，且点击的区域在玩家下方
			if (GameCoreFacade.Instance.PlayerInfo.Mp >= 3)
			{
				// 反弹
				if (controller.Jet(point))
				{
					GameCoreFacade.Instance.PlayerInfo.ConsumeMp(1);

					// UseAnimation changes only for jets started exactly on the bottom bound: taps
					// at or below y -0.3 pick 1, higher ones 0; elsewhere the last value is kept.
					if (this.transform.position.y == Motion.Bound.BottomPositionY)
						GameCoreFacade.UseAnimation = point.y <= -0.3f ? 1 : 0;

					audios.Play("Jet", 0.9f, true);
				}
			}
		}

		// float.MaxValue means no touch drag this frame.
		if (XInput.TouchDeltaPosition != float.MaxValue)
		{
			controller.ChangeVerticalDir(XInput.TouchDeltaPosition, true);
		}

		// 计算可以吃到的金币
		if (takeInCoinSize > 0)
		{
			coins = ItemManager.Instance.Get(ItemBehaviour.ItemType.Coin);
			foreach (ItemBehaviour item in coins.Values)
			{
				coinDis = item.transform.position.x - transform.position.x;
				if (coinDis > 0 && coinDis <= takeInCoinSize)
				{
					// 首先保证金币在屏幕内
					if (CameraFollow.InViewY(item.transform.position.y))
					{
						// 直接获得金币
						if (item.MoveToPlayer())
						{
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 吸入金币大小
	/// </summary>
	private float takeInCoinSize;
	private Hashtable coins;
	private float coinDis;

	private void LateUpdate()
	{
		// 播放玩家角色动画
		PlayAnimation();
	}

	#endregion

	private void OnDestroy()
	{
		// Drops the pending position reset and the message subscription so neither calls into a
		// destroyed player.
		CustomerCoroutine.RemoveCoroutine(resetPositionByAnimation);
		GlobalMessageRouter.Instance.Unsubscribe("UseSkillAtRun_G", UseSkillAtRun);

		Time.timeScale = 1;
	}

	#region 音频

	/// <summary>
	/// Set in Start; every sound played by this class goes through it.
	/// </summary>
	private AudioManager audios;

	#endregion

}
