/*
 * Runs a player character on top of BasicMove through a state machine built in InitFsm, whose
 * states (idle, run, jump, second jump, speed-up, jet, attacked) are the classes that follow
 * PlayerMoveCtrl. Each frame Drive adds gravity, caps the fall speed, runs the base movement and
 * then updates the current state. ClampPostion pins the character between floor and ceiling, and
 * the OnGround setter turns a landing into a Land event or a forced Idle. Jump, Jet and SpeedUp
 * first ask the machine to accept an event and change speed only when it does. Several states
 * write the shared GameSettings.GravityF, so whichever state last started or quit sets gravity for
 * everything that reads it.
 */
using UnityEngine;
using XUtility;

/// <summary>
/// 玩家人物控制 角色
/// </summary>
[AddComponentMenu("X/Internal/PlayerController")]
public class PlayerMoveCtrl : BasicMove
{
	/// <summary>
	/// 玩家可控制的跳跃的速度
	/// </summary>
	public float JumpSpeed;
	/// <summary>
	/// 玩家可控制跳跃的时间
	/// </summary>
	[SerializeField]
	private float jumpUpTime;
	/// <summary>
	/// Seconds the descent takes, set by Jump or forced to 0.75 when running off an edge in an
	/// infinite scene; exposed through JumpDownTime.
	/// </summary>
	private float jumpDownTime;
	/// <summary>
	/// World-space height of the descent computed by Jump; on a first jump it also sets
	/// landingRegionHeight.
	/// </summary>
	private float jumpDownHeight;
	/// <summary>
	/// 跳跃高度 单位：像素
	/// </summary>
	[SerializeField]
	private float jumpHeight;
	/// <summary>
	/// 跳跃长度 单位：像素
	/// </summary>
	[SerializeField]
	private float jumpLength;
	/// <summary>
	/// 与地面的距离 单位：像素
	/// </summary>
	[SerializeField]
	private float playerPos;
	/// <summary>
	/// 能够自动奔跑
	/// </summary>
	public bool AutoRun = true;

	/// <summary>
	/// In battle, the fall speed is not capped, Jet re-aims from the click every time, SetEnable
	/// forces Idle, and the jet state uses simple movement.
	/// </summary>
	public bool IsBattle = false;

	#region 状态逻辑机
	/// <summary>
	/// Event keys are cast to int for FSMMachine; InitFsm lists which state each event leads from
	/// and to.
	/// </summary>
	public enum FSMEvnetKey
	{
		Jump,
		Land,
		SpeedUp,
		Jet,
		Attacked,
	}

	/// <summary>
	/// Each state ID is registered with one state class in InitFsm.
	/// </summary>
	public enum FSMStateKey
	{
		Idle,
		Run,
		Jump,
		JumpAgain,
		SpeedUp,
		Jet,
		Attacked,
	}
	private FSMMachine fsm;
	public FSMMachine Fsm
	{
		get
		{
			return fsm;
		}
	}

	/// <summary>
	/// Read by the jet state to decide whether to open skill selection and whether the state may be
	/// left; cleared when the jet ends or quits.
	/// </summary>
	private bool isAttacking;
	public bool IsAttacking
	{
		get
		{
			return isAttacking;
		}
		set
		{
			if (isAttacking != value)
			{
				isAttacking = value;
			}
		}
	}

	/// <summary>
	/// 角色当前状态
	/// </summary>
	/// <value>当前状态.</value>
	public MoveState State
	{
		get;
		set;
	}

	/// <summary>
	/// Written every falling frame by the move states; true only on the frame the landing latch
	/// first turns on.
	/// </summary>
	public bool StartLanding
	{
		get;
		set;
	}

	public float JumpDownTime
	{
		get
		{
			return jumpDownTime;
		}
	}
	/// <summary>
	/// Floor height plus the descent height of the last first jump; while falling, the landing
	/// region lies at or below it.
	/// </summary>
	private float landingRegionHeight;

	/// <summary>
	/// 自动落地区域
	/// </summary>
	public bool InLandingRegion
	{
		get
		{
			// For example, with the floor at 0 and a first-jump descent height of 1.2, this is
			// true once the player is falling and y is 1.2 or lower.
			return speed.y < 0f && currentPosition.y <= landingRegionHeight;
		}
	}

	public override bool OnGround
	{
		get
		{
			return onGround;
		}
		protected set
		{
			// Only the airborne-to-grounded edge acts: speed is reset, then auto-run sends Land,
			// and otherwise Idle is forced unless the attacked state is playing out its
			// knock-down.
			if (!onGround && value)
			{
				if (fsm != null)
				{
					ResetSpeed();
					if (AutoRun)
					{
						fsm.Transmit((int)FSMEvnetKey.Land);
					}
					else
					{
						if (State != MoveState.Attacked)
							fsm.SetState((int)FSMStateKey.Idle);
					}
				}
			}
			onGround = value;
		}
	}
	#endregion

	/// <summary>
	/// In speed-up the horizontal speed is doubled and capped at 1000 pixels per second converted
	/// to world units, so 300 becomes 600 and 600 becomes the 1000 cap.
	/// </summary>
	public override void SetSpeed(int val)
	{
		base.SetSpeed(val);
		if (State == MoveState.SpeedUp)
		{
			speed.x *= 2f;
			if (speed.x > ScreenSetting.Instance.PixelToWorld.x * 1000f)
			{
				speed.x = ScreenSetting.Instance.PixelToWorld.x * 1000f;
			}
		}
	}

	/// <summary>
	/// When disabling in mid-air, the character is first snapped to the floor and OnGround is set
	/// through its setter, so landing runs before the component stops updating.
	/// </summary>
	public void SetEnable(bool enable)
	{
		if (!enable)
		{
			if (!OnGround)
			{
				Vector3 pos = transform.position;
				pos.y = moveBounds.BottomPositionY;
				transform.position = pos;
				OnGround = true;
			}
			if (IsBattle)
			{
				Idle = true;
			}
		}
		this.enabled = enable;
	}

	#region 移动 喷气
	/// <summary>
	/// 喷气的伸缩部件
	/// </summary>
	public DrawLine jetEngine;

	/// <summary>
	/// 喷气  
	/// 移动方向根据点击方向自动调整
	/// </summary>
	/// <returns>成功 失败</returns>
	/// <param name="point">点击屏幕点在世界坐标的位置</param>
	public bool Jet(Vector3 point)
	{
		// Idle or battle re-aims toward the side of the click relative to the jet anchor;
		// otherwise a click behind the facing is refused, for example facing right (x = 1) with
		// the click 2 units to the left gives -2 and returns false.
		if (Idle || IsBattle)
		{
			currentDirection = new Vector3(Mathf.Sign(point.x - jetEngine.Anchor.position.x), 0f, 0f);
		}
		else if (currentDirection.x * (point.x - transform.position.x) < 0f)
		{
			return false;
		}
		return Jet(point, currentDirection);
	}

	/// <summary>
	/// 喷气 
	/// 自动追踪目标
	/// </summary>
	/// <returns>成功 失败</returns>
	/// <param name="point">目标世界坐标位置</param>
	/// <param name="forward">向地面方向 确定移动方向</param>
	public bool Jet(Vector3 point, Vector3 forward)
	{
		return Jet(point, forward, null, null);
	}

	/// <summary>
	/// The returned float is the delay MoveJetFsm waits before resuming movement after calling it.
	/// </summary>
	public delegate float JetCallbacfFunction(object param);

	/// <summary>
	/// 喷气结束后的回调方法
	/// </summary>
	public JetCallbacfFunction JetCallback;

	/// <summary>
	/// 回调方法的参数
	/// </summary>
	public object jetCallbackParam;

	/// <summary>
	/// 喷气 
	/// 自动追踪目标
	/// </summary>
	/// <returns>成功 失败</returns>
	/// <param name="point">目标世界坐标位置</param>
	/// <param name="method">移动结束后的回调方法</param>
	/// <param name="param">回调方法的参数</param>
	public bool Jet(Vector3 point, JetCallbacfFunction method, object param)
	{
		if (Idle || IsBattle)
		{
			currentDirection = new Vector3(Mathf.Sign(point.x - jetEngine.Anchor.position.x), 0f, 0f);
		}
		else if (currentDirection.x * (point.x - transform.position.x) < 0f)
		{
			return false;
		}
		return Jet(point, currentDirection, method, param);
	}

	/// <summary>
	/// A non-null method also sends ReleaseSKill, which the jet state listens for while waiting on
	/// a skill choice, so the wait ends at once.
	/// </summary>
	public void SetJetOverBehaviour(JetCallbacfFunction method, object param)
	{
		JetCallback = method;
		jetCallbackParam = param;
		if (method != null)
		{
			GlobalMessageRouter.Instance.Notify("ReleaseSKill", null);
		}
	}

	/// <summary>
	/// Core jet: sets a fixed-magnitude velocity aimed at the target and extends the jet line
	/// there; the jet state ends the move once the line retracts.
	/// </summary>
	public bool Jet(Vector3 point, Vector3 forward, JetCallbacfFunction method, object param)
	{
		// The table in InitFsm accepts Jet from Jump, JumpAgain, SpeedUp, Run, Idle and Jet
		// itself; otherwise nothing changes.
		if (fsm.Transmit((int)FSMEvnetKey.Jet))
		{
			Vector3 start = jetEngine.Anchor.position;
			point.z = start.z;
			// Targets below half the body height above the floor are lifted 0.03 above that line,
			// so the jet never aims into the floor.
			if (point.y < moveBounds.BottomPositionY + realHeight / 2f)
			{
				point.y = moveBounds.BottomPositionY + realHeight / 2f + 0.03f;
			}
			// Angle in degrees between the facing and the anchor-to-target direction, from 0 to
			// 180.
			float angle = Vector3.Angle(forward, point - jetEngine.Anchor.position);
			Idle = false;
			useGravity = false;
			// Base speed is 1.7 times RunSpeed, converted from pixels to world units, along the
			// current facing.
			speed = currentDirection * ScreenSetting.Instance.PixelToWorld.x * RunSpeed * 1.7f;
			if (angle == 90)
			{
				speed.y = speed.x * 1.7f;
				speed.x = 0f;
			}
			else
			{
				// Near vertical the tangent grows fast, so horizontal speed is scaled by 10/angle:
				// at 88 degrees it becomes 0.114 of itself, and with tan 88 about 28.6 the
				// vertical speed is about 3.25 times the original horizontal one.
				if (angle > 85f)
				{
					speed.x *= 10 / angle;
				}
				// Vertical speed is |horizontal| times tan(angle); at 30 degrees that is about
				// 0.577 times the horizontal speed.
				speed.y = Mathf.Abs(speed.x) * Mathf.Tan((angle) / 180f * Mathf.PI);
			}

			// The tangent gives an upward value, so it is flipped when the target is below the
			// anchor.
			if (point.y < jetEngine.Anchor.position.y)
			{
				speed.y = -speed.y;
			}
			// The passed forward becomes the facing; right faces rotation 0, any other direction
			// is turned 180 degrees around Y.
			currentDirection = forward;
			if (currentDirection == Vector3.right)
			{
				transform.localEulerAngles = Vector3.zero;
			}
			else
			{
				transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			}

			jetEngine.ToPoint(point);
			// Overwritten even when method is null, so the two-argument Jet clears any callback
			// set earlier by SetJetOverBehaviour.
			JetCallback = method;
			jetCallbackParam = param;
			return true;
		}
		return false;
	}
	#endregion

	#region 跳跃
	/// <summary>
	/// Turned off by Jet and SpeedUp; turned back on by init and ResetSpeed; Drive adds gravity
	/// only while it is on.
	/// </summary>
	private bool useGravity;

	/// <summary>
	/// 改变垂直方向移动速度
	/// </summary>
	/// <returns><c>true</c>, if vertical dir was changed, <c>false</c> otherwise.</returns>
	public bool ChangeVerticalDir()
	{
		return ChangeVerticalDir(1, false);
	}

	/// <summary>
	/// 改变垂直方向移动速度
	/// </summary>
	/// <returns><c>true</c>, if vertical dir was changed, <c>false</c> otherwise.</returns>
	/// <param name="dir">方向</param>
	/// <param name="smooth">速度渐进</param>
	public bool ChangeVerticalDir(float dir, bool smooth)
	{
		// Only works while boosting with MP left; dir is clamped to ±3, and smoothing blends 75%
		// old and 25% new, so speed.y 2 with dir -2 gives 1.0.
		if (State == MoveState.SpeedUp && GameCoreFacade.Instance.PlayerInfo.Mp > 0f)
		{
			if (dir > 3f)
				dir = 3f;
			else if (dir < -3f)
				dir = -3f;
			if (smooth)
			{
				speed.y = speed.y * 0.75f + dir * 0.25f;
			}
			else
			{
				speed.y = dir;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// 跳跃
	/// </summary>
	public float Jump()
	{
		return Jump(JumpSpeed);
	}

	/// <summary>
	/// 跳跃
	/// </summary>
	/// <param name="v">跳跃速度. 单位：像素/s</param>
	public float Jump(float v)
	{
		// Returns -2 while speeding up, -1 when the machine refuses the jump (the table has Jump
		// only from Run and from Jump), else seconds to the apex.
		if (fsm.currentState.ID == (int)FSMStateKey.SpeedUp)
		{
			return -2f;
		}
		if (fsm.Transmit((int)FSMEvnetKey.Jump))
		{
			onGround = false;
			// Pixel speed becomes world speed; a second jump gets 80% of it.
			speed.y = ScreenSetting.Instance.PixelToWorld.y * v;
			if (State == MoveState.JumpAgain)
				speed.y = speed.y * 0.8f;
			// Rise time is v/|g|, with GravityF read after the transition; for example v 6 and g
			// -9.8 give about 0.612 s.
			jumpUpTime = speed.y / GameSettings.GravityF;
			if (jumpUpTime < 0)
				jumpUpTime = -jumpUpTime;

			// A first jump falls as far as it rises (v/2·t, about 1.84 for v 6) in the same time;
			// a second jump falls from the current height to the floor in sqrt(2h/|g|), for
			// example h 2 and g -8 give 0.707 s.
			if (State == MoveState.JumpUp)
			{
				jumpDownHeight = speed.y / 2 * jumpUpTime;
				jumpDownTime = jumpUpTime;
			}
			else
			{
				jumpDownHeight = transform.position.y - moveBounds.BottomPositionY;
				jumpDownTime = Mathf.Sqrt(jumpDownHeight * 2f / Mathf.Abs(GameSettings.GravityF));
			}

			if (State == MoveState.JumpUp)
			{
				landingRegionHeight = moveBounds.BottomPositionY + jumpDownHeight;
			}
			// jumpHeight is the rise converted back to pixels; jumpLength assumes equal rise and
			// fall times at RunSpeed.
			jumpHeight = (speed.y / 2 * jumpUpTime) / ScreenSetting.Instance.PixelToWorld.y;
			jumpLength = RunSpeed * jumpUpTime * 2;
			return jumpUpTime;
		}
		return -1f;
	}

	/// <summary>
	/// 加速 动作消耗mp.
	/// </summary>
	/// <returns><c>true</c>, if up was speeded, <c>false</c> otherwise.</returns>
	/// <param name="factor">Factor.</param>
	public bool SpeedUp(float factor)
	{
		// Needs MP and being airborne; Jump and JumpAgain accept the SpeedUp event, and any other
		// airborne state is forced in with SetState.
		if (GameCoreFacade.Instance.PlayerInfo.Mp <= 0f || OnGround)
		{
			return false;
		}
		fsm.Transmit((int)FSMEvnetKey.SpeedUp);
		if (fsm.currentState.ID != (int)FSMStateKey.SpeedUp && !OnGround)
		{
			fsm.SetState((int)FSMStateKey.SpeedUp);
		}
		// Rechecked because neither the event nor SetState is certain to reach SpeedUp; boosting
		// means rightward-only speed, capped like SetSpeed, with gravity off and the previous
		// state saved by Speedup.
		if (fsm.currentState.ID == (int)FSMStateKey.SpeedUp)
		{
			speed = Vector3.right * ScreenSetting.Instance.PixelToWorld.x * RunSpeed * factor;
			if (speed.x > ScreenSetting.Instance.PixelToWorld.x * 1000f)
			{
				speed.x = ScreenSetting.Instance.PixelToWorld.x * 1000f;
			}
			useGravity = false;
			(fsm.currentState as MoveSpeedUpFsm).Speedup();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Replaces the whole velocity with a rightward one, so vertical speed becomes zero; state and
	/// gravity are untouched.
	/// </summary>
	public bool SpeedDown(float factor)
	{
		speed = Vector3.right * ScreenSetting.Instance.PixelToWorld.x * RunSpeed * factor;
		return false;
	}

	/// <summary>
	/// Turns gravity back on and, in speed-up, restores the saved state, which lets
	/// MoveSpeedUpFsm.Run see the boost ended and send Land once grounded.
	/// </summary>
	public override void ResetSpeed()
	{
		base.ResetSpeed();
		useGravity = true;
		if (fsm.currentState.ID == (int)FSMStateKey.SpeedUp)
		{
			(fsm.currentState as MoveSpeedUpFsm).ResetSpeed();
		}
	}
	#endregion

	private Bounds playerBounds = new Bounds();

	/// <summary>
	/// Recomputed only when the position differs from oldPosition; the box is 2×radius wide and
	/// realHeight tall, placed by the pivot, with no depth.
	/// </summary>
	public Bounds PlayerBounds()
	{
		if (oldPosition != transform.position)
		{
			oldPosition = transform.position;
			switch (pivot)
			{
				case Pivot.Bottom:
					playerBounds.min = new Vector3(oldPosition.x - Controller.radius, oldPosition.y, oldPosition.z);
					playerBounds.max = new Vector3(oldPosition.x + Controller.radius, oldPosition.y + realHeight, oldPosition.z);
					break;
				case Pivot.Center:
					playerBounds.min = new Vector3(oldPosition.x - Controller.radius, oldPosition.y - realHeight / 2, oldPosition.z);
					playerBounds.max = new Vector3(oldPosition.x + Controller.radius, oldPosition.y + realHeight / 2, oldPosition.z);
					break;
				case Pivot.Top:
					playerBounds.min = new Vector3(oldPosition.x - Controller.radius, oldPosition.y - realHeight, oldPosition.z);
					playerBounds.max = new Vector3(oldPosition.x + Controller.radius, oldPosition.y, oldPosition.z);
					break;
			}
		}
		return playerBounds;
	}

	/// <summary>
	/// Flags are set before base.init; RunSpeed comes from the player's Sp before the initial
	/// rightward Move; the machine is built after the base setup.
	/// </summary>
	protected override void init()
	{
		IgnoreWalkLayer = false;
		useGravity = true;
		IsAttacking = false;
		base.init();
		if (AutoRun)
		{
			if (GameCoreFacade.Instance.PlayerInfo != null)
			{
				RunSpeed = GameCoreFacade.Instance.PlayerInfo.Sp;
			}
			Move(Vector3.right);
		}
		InitFsm();
		playerPos = moveBounds.BottomPositionY / ScreenSetting.Instance.PixelToWorld.y;

		if (shadow != null)
		{
			shadowCtrl = Helper.GetComponent<Shadow>(shadow.gameObject, true);
		}

		if (jetEngine == null)
		{
			jetEngine = Helper.GetComponent<DrawLine>(gameObject, true);
		}

		// For player ID 3 the jet part is fixed onto the child transform named zuoshou.
		if (GameCoreFacade.Instance.PlayerInfo.ID == 3)
		{
			Helper.Fixto(jetEngine.transform, Helper.FindChild(transform, "zuoshou", true), true);
		}

	}

	/// <summary>
	/// Guide returned by the last NewbieGuideMgr.Enter call in LateDrive.
	/// </summary>
	private NewbieGuide newbie = null;

	/// <summary>
	/// Gravity is integrated as v += g·dt only while airborne and enabled, using the raw onGround
	/// field; the state update runs after base movement so states see this frame's speed.
	/// </summary>
	protected override bool Drive()
	{
		if (useGravity && !onGround)
		{
			speed.y += GameSettings.GravityF * Time.deltaTime;
		}
		//如果是战斗 就不用太小了 
		if (!IsBattle && speed.y < -4.5f)
		{
			speed.y = -4.5f;
		}
		base.Drive();
		if (fsm != null)
		{
			fsm.Update();
		}
		return true;
	}

	protected override void LateDrive()
	{
		base.LateDrive();

		// Items are tested along the segment travelled this frame; a triggered guide pauses the
		// game with timeScale 0 and is handed to the UI.
		ItemManager.Instance.Hit(lastFramePos, transform.position);
		newbie = NewbieGuideMgr.Enter(lastFramePos, transform.position, realHeight);
		if (newbie != null)
		{
			Time.timeScale = 0f;
			newbie.ToWorldSize = ScreenSetting.Instance.PixelToWorld * 0.75f;
			GlobalMessageRouter.Instance.Notify("ShowGuideView_G", newbie);
		}

		if (shadow != null)
		{
			shadowPosition = transform.position;
			// The shadow sits on the floor when the player is at or below it, otherwise on
			// whatever a downward raycast hits, falling back to the floor.
			if (currentPosition.y <= moveBounds.BottomPositionY)
			{
				shadowPosition.y = moveBounds.BottomPositionY;
			}
			else
			{
				Ray ray = new Ray(shadowPosition, Vector3.down);
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo))
				{
					shadowPosition.y = hitInfo.point.y;
				}
				else
				{
					shadowPosition.y = moveBounds.BottomPositionY;
				}
			}

			shadow.position = shadowPosition;
			if (transform.position.y != shadowPosition.y)
			{
				// Size and alpha drop linearly over 1.3 units of height: 0.65 above the ground
				// gives 0.5, and 1.3 or more gives 0 or below.
				shadowCtrl.Size = 1 - (transform.position.y - shadowPosition.y) / 1.3f;
				shadowCtrl.Alpha = 1 - (transform.position.y - shadowPosition.y) / 1.3f;
			}
		}
	}

	[SerializeField]
	private Transform shadow;
	private Shadow shadowCtrl;
	private Vector3 shadowPosition;
	/// <summary>
	/// After the base clamp, sets vertical speed and grounded status from where the character ended
	/// up relative to the floor, the ceiling and collisions.
	/// </summary>
	protected override void ClampPostion()
	{
		base.ClampPostion();

		if (currentPosition.y < moveBounds.BottomPositionY)
		{
			// In an infinite scene the floor is a pit: running turns into a falling jump with a
			// 0.75 s descent, fall speed is capped at -1.5, and dropping a VerticalPadding.x plus
			// one body height below the floor ends the game.
			if (SceneManager.Instance.Infinite)
			{
				if (fsm.currentState.ID == (int)FSMStateKey.Run)
				{
					fsm.SetState((int)FSMStateKey.Jump);
					State = MoveState.JumpDown;
					jumpDownTime = 0.75f;
				}
				OnGround = false;
				if (speed.y < -1.5f)
					speed.y = -1.5f;

				if (currentPosition.y <= moveBounds.BottomPositionY - GameSettings.VerticalPadding.x - realHeight)
				{
					GameCoreFacade.Instance.PlayerBeh.StopGame();
					GlobalMessageRouter.Instance.Notify("Game_Over_G", GameOverResult.Normal);
				}
			}
			else
			{
				// Otherwise the character is snapped to the floor, and landing is reported only
				// when it was moving down.
				currentPosition.y = moveBounds.BottomPositionY;
				transform.position = currentPosition;
				if (speed.y < 0)
				{
					speed.y = 0f;
					OnGround = true;
				}
			}
		}
		else if (currentPosition.y > moveBounds.TopPositionY)
		{
			//碰到屋顶 有所变化
			currentPosition.y = moveBounds.TopPositionY;
			transform.position = currentPosition;
			if (speed.y > 0f)
			{
				speed.y = 0f;
			}
			OnGround = false;
		}
		else if (currentPosition.y == moveBounds.BottomPositionY)
		{
			if (speed.y < 0)
			{
				speed.y = 0;
			}
			onGround = true;

		}
		else if (((int)collision & (int)CollisionFlags.Below) == (int)CollisionFlags.Below)
		{
			if (speed.y < 0)
			{
				speed.y = 0f;
				OnGround = true;
			}
		}
		else
		{
			OnGround = false;
		}
	}

	#region fsm 状态控制
	/// <summary>
	/// Builds the machine; events are accepted only along the pairs listed here, and the start
	/// state is Run or Idle depending on AutoRun.
	/// </summary>
	protected void InitFsm()
	{
		fsm = new FSMMachine();
		fsm.AddState(new MoveIdleFsm((int)FSMStateKey.Idle, this));
		fsm.AddState(new MoveRunFsm((int)FSMStateKey.Run, this));
		fsm.AddState(new MoveJumpFsm((int)FSMStateKey.Jump, this));
		fsm.AddState(new MoveJumAgainFsm((int)FSMStateKey.JumpAgain, this));
		fsm.AddState(new MoveSpeedUpFsm((int)FSMStateKey.SpeedUp, this));
		fsm.AddState(new MoveJetFsm((int)FSMStateKey.Jet, this));
		fsm.AddState(new MoveAttackedFsm((int)FSMStateKey.Attacked, this));


		fsm.AddTransmission((int)FSMEvnetKey.Jump, (int)FSMStateKey.Run, (int)FSMStateKey.Jump);
		fsm.AddTransmission((int)FSMEvnetKey.Jump, (int)FSMStateKey.Jump, (int)FSMStateKey.JumpAgain);

		fsm.AddTransmission((int)FSMEvnetKey.Land, (int)FSMStateKey.JumpAgain, (int)FSMStateKey.Run);
		fsm.AddTransmission((int)FSMEvnetKey.Land, (int)FSMStateKey.Jump, (int)FSMStateKey.Run);

		fsm.AddTransmission((int)FSMEvnetKey.SpeedUp, (int)FSMStateKey.Jump, (int)FSMStateKey.SpeedUp);
		fsm.AddTransmission((int)FSMEvnetKey.SpeedUp, (int)FSMStateKey.JumpAgain, (int)FSMStateKey.SpeedUp);

		fsm.AddTransmission((int)FSMEvnetKey.Land, (int)FSMStateKey.SpeedUp, (int)FSMStateKey.Run);

		fsm.AddTransmission((int)FSMEvnetKey.Jet, (int)FSMStateKey.Jump, (int)FSMStateKey.Jet);
		fsm.AddTransmission((int)FSMEvnetKey.Jet, (int)FSMStateKey.JumpAgain, (int)FSMStateKey.Jet);
		fsm.AddTransmission((int)FSMEvnetKey.Jet, (int)FSMStateKey.SpeedUp, (int)FSMStateKey.Jet);
		fsm.AddTransmission((int)FSMEvnetKey.Jet, (int)FSMStateKey.Run, (int)FSMStateKey.Jet);
		fsm.AddTransmission((int)FSMEvnetKey.Jet, (int)FSMStateKey.Idle, (int)FSMStateKey.Jet);
		fsm.AddTransmission((int)FSMEvnetKey.Jet, (int)FSMStateKey.Jet, (int)FSMStateKey.Jet);
		fsm.AddTransmission((int)FSMEvnetKey.Land, (int)FSMStateKey.Jet, (int)FSMStateKey.Run);

		fsm.AddTransmission((int)FSMEvnetKey.Attacked, (int)FSMStateKey.Idle, (int)FSMStateKey.Attacked);
		fsm.AddTransmission((int)FSMEvnetKey.Attacked, (int)FSMStateKey.Jet, (int)FSMStateKey.Attacked);

		if (AutoRun)
		{
			fsm.SetState((int)FSMStateKey.Run);
		}
		else
		{
			fsm.SetState((int)FSMStateKey.Idle);
		}
		// Sets the shared gravity vector; the states write the separate GravityF scalar.
		GameSettings.Gravity = new Vector3(0, -9.8f);

	}
	#endregion
}

/// <summary>
/// Attacked state: pushes the character back, plays a hit effect and knock-down animations, then
/// returns to Idle once on the ground.
/// </summary>
public class MoveAttackedFsm : MoveFsmBase
{
	private float timer;
	private AnimationController animation;
	private Vector3 backDir;
	private bool inAir;
	private ParticlePlay particle;
	private string effectName = "Effects/Effect_Body_BeiJi";
	public MoveAttackedFsm(int id, PlayerMoveCtrl player)
		: base(id, player)
	{
		GameObject goEffect = ResourceWraper.LoadEffect(effectName, controller.transform, "xiongbu");
		particle = goEffect.GetComponent<ParticlePlay>();
		if (particle == null)
		{
			particle = goEffect.AddComponent<ParticlePlay>();
		}
		particle.PlayOnStart = false;
	}
	public override void Start()
	{
		controller.ResetSpeed();
		controller.UseSpimpleMove = true;
		// Real time is used so the timer does not depend on timeScale.
		timer = Time.realtimeSinceStartup;
		controller.State = MoveState.Attacked;
		if (animation == null)
		{
			animation = controller.GetComponent<AnimationController>();
		}

		if (animation != null)
		{
			// On the ground: fall animation, roll queued behind it, timer extended by the fall
			// length, push back away from the facing; in the air the push depends on the NPC's
			// attacked region and also goes down.
			if (controller.RealOnGround)
			{
				animation.Play("daodi");
				animation.CrossFadeQueued("daodifangun", 0);
				timer += animation.AnimationTime("daodi");
				backDir = -controller.Forward * 1.3f;
				inAir = false;
			}
			else
			{
				if (GameCoreFacade.Instance.CurrentNPC.AttackedRegionIndex == NPCAttckedRegion.Neck)
				{
					backDir = controller.Forward * 1.5f + Vector3.down * 2;
				}
				else
				{
					backDir = -controller.Forward * 1.5f + Vector3.down * 2;
				}
				inAir = true;
			}
		}
		particle.RePlay();
	}
	public override void Run()
	{
		// Pushes every frame; once grounded with the timer passed, an air hit first plays the
		// ground knock-down with a new timer, and only a ground finish stops and goes Idle.
		controller.Move(backDir);
		GameCoreFacade.Instance.PlayerInfo.AddMP(Time.deltaTime);
		if (controller.RealOnGround && Time.realtimeSinceStartup >= timer)
		{
			if(inAir)
			{
				timer = Time.realtimeSinceStartup+animation.AnimationTime("daodi");
				animation.Play("daodi");
				animation.CrossFadeQueued("daodifangun",0);
				inAir=false;
			}
			else
			{
			controller.Stop();
			Machine.SetState((int)PlayerMoveCtrl.FSMStateKey.Idle);
			}
		}
	}
	
	public override void Quit()
	{
		base.Quit();
		controller.UseSpimpleMove = false;
	}
}

/// <summary>
/// Shared descent logic for states that inherit it: marks falling and latches the landing start.
/// </summary>
public class MoveFsmBase : FSMState
{
	protected PlayerMoveCtrl controller;
	protected bool startLanding;
	public MoveFsmBase(int id, PlayerMoveCtrl controllerValue)
		: base(id)
	{
		controller = controllerValue;
	}
	public override void Start()
	{
		startLanding = false;
	}
	public override void Quit()
	{
	}
	/// <summary>
	/// StartLanding is cleared every falling frame and set only on the frame the latch first turns
	/// on, when InLandingRegion becomes true.
	/// </summary>
	public override void Run()
	{
		if (controller.CurrentSpeed.y <= 0)
		{
			controller.State = MoveState.JumpDown;
			controller.StartLanding = false;
			if (!startLanding)
			{
				startLanding = controller.StartLanding = controller.InLandingRegion;
			}
		}
	}
}

/// <summary>
/// Stops the character and regenerates MP while standing.
/// </summary>
public class MoveIdleFsm : MoveFsmBase
{

	public MoveIdleFsm(int id, PlayerMoveCtrl controllerValue)
		: base(id, controllerValue)
	{

	}

	public override void Start()
	{
		base.Start();
		controller.State = MoveState.Idle;
		controller.Stop();
	}
	public override void Run()
	{
		GameCoreFacade.Instance.PlayerInfo.AddMP(Time.deltaTime);
	}
}

/// <summary>
/// Jet state: lowers gravity, plays a trail effect, and when the jet line retracts either opens
/// skill selection (attacking) or resumes movement.
/// </summary>
public class MoveJetFsm : MoveFsmBase
{
	private bool jetOver;
	private ParticlePlay effect;
	private string effectRes = "Effect_LianJi_JiaoHuai_02_TuoWei";

	public MoveJetFsm(int id, PlayerMoveCtrl controller)
		: base(id, controller)
	{
		GameObject goEffect = ResourceWraper.LoadEffect("Effects/"+effectRes, controller.transform, "xiongbu");
		if(goEffect != null)
		{
			effect = Helper.GetComponent<ParticlePlay>(goEffect, true);
		}
		effect.PlayOnStart = false;
	}

	/// <summary>
	/// While attacking, the state cannot be left until the jet has finished.
	/// </summary>
	public override bool CanQuitState()
	{
		return !controller.IsAttacking || jetOver;
	}

	float delay = 1.5f;
	/// <summary>
	/// Gravity drops to -2.8 and Hinder items are ignored until Quit; a speed-up failure message is
	/// handled only after the jet ends.
	/// </summary>
	public override void Start()
	{
		base.Start();
		controller.State = MoveState.Jet;
		jetOver = false;
		controller.UseSpimpleMove = controller.IsBattle;
		GameSettings.GravityF = -2.8f;
		GlobalMessageRouter.Instance.Subscribe(@"GameCor_SpeedUpFaild", SpeedUp);

		if (effect != null)
		{
			effect.Play();
		}
		GameSettings.ItemIgnoreHit[(int)ItemBehaviour.ItemType.Hinder] = true;

	}

	/// <summary>
	/// Descent logic runs only after the jet is over; a retracting, still-drawing line means the
	/// jet reached its end.
	/// </summary>
	public override void Run()
	{
		if (jetOver)
		{
			base.Run();
		}
		if (controller.jetEngine.Reverse && controller.jetEngine.Drawing)
		{
			controller.jetEngine.Stop();
			controller.Stop();
			if (effect != null)
			{
				effect.Stop();
			}
			if (controller.IsAttacking)
			{
				// Time is slowed to 0.1 while the skill choice shows, and WaitChoose is scheduled
				// after 1.5 × 0.1 = 0.15 unless ReleaseSKill ends the wait first.
				Time.timeScale = 0.1f;
				if (GameCoreFacade.Instance.PlayerInfo != null)
				{
					GlobalMessageRouter.Instance.Notify("Show_ChooseSill_Viem_G", GameCoreFacade.Instance.GetSkill());
				}
				GlobalMessageRouter.Instance.Subscribe(@"ReleaseSKill", ReleaseSKill);

				if (Time.timeScale == 0f)
				{
					CustomerCoroutine.AddCoroutine(WaitChoose, delay * 0.1f);
				}
				else
				{
					CustomerCoroutine.AddCoroutine(WaitChoose, delay * Time.timeScale);
				}
			}
			else
			{
				WaitChoose(null);
			}
		}
	}

	/// <summary>
	/// Undoes every global change from Start and clears the attack flag.
	/// </summary>
	public override void Quit()
	{
		base.Quit();
		GameCoreFacade.UseAnimation = 0;

		GameSettings.GravityF = -9.8f;
		controller.jetEngine.Stop();
		controller.IsAttacking = false;
		GameSettings.ItemIgnoreHit[(int)ItemBehaviour.ItemType.Hinder] = false;
		GlobalMessageRouter.Instance.Unsubscribe(@"GameCor_SpeedUpFaild", SpeedUp);

	}

	/// <summary>
	/// Restores time; a callback's returned float delays ContinueMove while the state is
	/// Discontinue, and the callback is used only once.
	/// </summary>
	private void WaitChoose(object param)
	{
		GlobalMessageRouter.Instance.Unsubscribe(@"ReleaseSKill", ReleaseSKill);
		Time.timeScale = 1f;

		if (controller.JetCallback != null)
		{
			controller.State = MoveState.Discontinue;
			float resumeDelay = controller.JetCallback(controller.jetCallbackParam);
			CustomerCoroutine.AddCoroutine(ContinueMove, resumeDelay);
			controller.JetCallback = null;
		}
		else
		{
			ContinueMove(null);
		}
	}

	/// <summary>
	/// Resetting speed restores gravity; jetOver lets the state be left and enables descent logic;
	/// in battle, landing on the ground goes to Idle.
	/// </summary>
	private void ContinueMove(object param)
	{
		if (controller.UseSpimpleMove)
			controller.UseSpimpleMove = false;
		controller.ResetSpeed();
		jetOver = true;
		controller.IsAttacking = false;
		if (controller.OnGround && controller.IsBattle)
			Machine.SetState((int)PlayerMoveCtrl.FSMStateKey.Idle);
	}

	/// <summary>
	/// Only after the jet ends: switches to speed-up and boosts at twice RunSpeed.
	/// </summary>
	private void SpeedUp(string key, object param)
	{
		if (jetOver)
		{
			GlobalMessageRouter.Instance.Unsubscribe(@"GameCor_SpeedUpFaild", SpeedUp);
			Machine.SetState((int)PlayerMoveCtrl.FSMStateKey.SpeedUp);
			controller.SpeedUp(2f);
		}
	}

	/// <summary>
	/// Cancels the scheduled wait and finishes it now.
	/// </summary>
	void ReleaseSKill(string key, object param)
	{
		CustomerCoroutine.RemoveCoroutine(WaitChoose);
		WaitChoose(null);
	}
}


/// <summary>
/// Sets the Run state and regenerates MP while running.
/// </summary>
public class MoveRunFsm : FSMState
{
	private PlayerMoveCtrl controller;
	public MoveRunFsm(int id, PlayerMoveCtrl controllerValue)
		: base(id)
	{
		controller = controllerValue;
	}

	public override void Start()
	{
		controller.State = MoveState.Run;
	}
	public override void Quit()
	{
	}
	public override void Run()
	{
		GameCoreFacade.Instance.PlayerInfo.AddMP(Time.deltaTime);
	}
}


/// <summary>
/// Boost state: drains MP while boosting and lands through Land once the boost has ended and the
/// player is grounded.
/// </summary>
public class MoveSpeedUpFsm : MoveFsmBase
{
	private MoveState oldState;
	public MoveSpeedUpFsm(int id, PlayerMoveCtrl controllerValue)
		: base(id, controllerValue)
	{
	}

	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Entry needs MP and being airborne.
	/// </summary>
	public override bool CanInState()
	{
		return GameCoreFacade.Instance.PlayerInfo.Mp > 0f && !controller.OnGround;
	}

	/// <summary>
	/// Saves the state the boost started from so ResetSpeed can restore it.
	/// </summary>
	public void Speedup()
	{
		oldState = controller.State;
		controller.State = MoveState.SpeedUp;
	}

	public void ResetSpeed()
	{
		controller.State = oldState;
	}

	/// <summary>
	/// MP drains only while boosting in a visible scene; hitting zero ends the boost through
	/// ResetSpeed, and while boosting the landing latch stays off.
	/// </summary>
	public override void Run()
	{
		if (GameCoreFacade.Instance.PlayerInfo.Mp > 0f)
		{
			if (controller.State == MoveState.SpeedUp && !SceneManager.Instance.IsHidden)
				GameCoreFacade.Instance.PlayerInfo.ConsumeMp(0, Time.deltaTime);
			if (GameCoreFacade.Instance.PlayerInfo.Mp <= 0f)
			{
				controller.ResetSpeed();
			}
		}
		if (controller.State == MoveState.SpeedUp)
		{
			startLanding = false;
			return;
		}
		else
		{
			if (controller.OnGround)
			{
				Machine.Transmit((int)PlayerMoveCtrl.FSMEvnetKey.Land);
			}
		}
		base.Run();
	}
	/// <summary>
	/// Restores normal gravity on exit.
	/// </summary>
	public override void Quit()
	{
		base.Quit();
		GameSettings.GravityF = -9.8f;

	}

}


/// <summary>
/// Second-jump state: gravity -8 makes it floatier, restored to -9.8 on quit; descent latch as in
/// MoveFsmBase.
/// </summary>
public class MoveJumAgainFsm : FSMState
{
	private PlayerMoveCtrl controller;
	private bool startLanding;
	public MoveJumAgainFsm(int id, PlayerMoveCtrl controllerValue)
		: base(id)
	{
		controller = controllerValue;
	}
	public override void Start()
	{
		controller.State = MoveState.JumpAgain;
		startLanding = false;
		GameSettings.GravityF = -8.0f;
	}
	public override void Quit()
	{
		GameSettings.GravityF = -9.8f;
	}
	public override void Run()
	{
		GameCoreFacade.Instance.PlayerInfo.AddMP(Time.deltaTime);
		if (controller.CurrentSpeed.y <= 0)
		{
			controller.State = MoveState.JumpDown;
			controller.StartLanding = false;
			if (!startLanding)
			{
				startLanding = controller.StartLanding = controller.InLandingRegion;
			}
		}
	}
}
/// <summary>
/// First-jump state: normal gravity; unlike the others it latches the landing on the first falling
/// frame without checking the landing region.
/// </summary>
public class MoveJumpFsm : FSMState
{
	private PlayerMoveCtrl controller;
	private bool startLanding;
	public MoveJumpFsm(int id, PlayerMoveCtrl controllerValue)
		: base(id)
	{
		controller = controllerValue;
	}
	public override void Start()
	{
		controller.State = MoveState.JumpUp;
		startLanding = false;
		GameSettings.GravityF = -9.8f;
	}
	public override void Quit()
	{
		GameSettings.GravityF = -9.8f;
	}
	public override void Run()
	{
		GameCoreFacade.Instance.PlayerInfo.AddMP(Time.deltaTime);
		if (controller.CurrentSpeed.y <= 0)
		{
			controller.State = MoveState.JumpDown;
			controller.StartLanding = false;
			if (!startLanding)
			{
				startLanding = controller.StartLanding = true;
			}
		}
	}
}
