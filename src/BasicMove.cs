/*
 * Moves a CharacterController-backed object in the 2D plane and keeps it inside bounds built from
 * the screen world size, the scene size and the pivot. Each frame, Update calls Drive, which
 * applies the current speed either through the controller or by adding it straight to the
 * position. LateUpdate then calls LateDrive, which snaps the object onto any walk surface crossed
 * since the previous frame, clamps it horizontally, and records the position for the next frame's
 * crossing test. Move and ResetSpeed set speed to direction times the horizontal pixel-to-world
 * factor times RunSpeed, and SetSpeed recomputes only its x part. init runs from Start and must
 * finish before the bounds or the controller are used.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("X/Internal/BasicMove")]
public class BasicMove : MonoBehaviour
{
	public float RunSpeed;
    public float Height;
    /// <summary>
    /// Built by CalculateMoveBounds during init and null until Start has run, so RealOnGround and
    /// SimpleMove depend on Start.
    /// </summary>
    protected MoveBounds moveBounds;

	protected bool onGround;
	protected Vector3 speed;
    [SerializeField]
    protected Pivot pivot;
	protected float realHeight;
    [HideInInspector]
    public bool IgnoreWalkLayer;

	public Vector3 CurrentSpeed { get{return speed;} }

    public float RealHeight { get { return realHeight; } }

	public bool OnBounds { get; protected set; }

    /// <summary>
    /// Facing is read from the y rotation. Move and LookAt set it to 0 or 180, so a value below 90
    /// means facing right.
    /// </summary>
    public Vector3 Forward { get { return transform.eulerAngles.y < 90 ? Vector3.right : Vector3.left; } }

    public float Radius { get; private set; }

    public MoveBounds Bound { get { return moveBounds; } }

    public bool FreezeRotation = true;

	public virtual bool OnGround
	{
		get
		{
			return onGround;
		}

        protected set
        {
            // Only a landing after being airborne (false to true) recomputes speed from the stored
            // direction, so any vertical velocity from the air is replaced by horizontal run
            // speed.
            if (!onGround)
            {
                if (value)
                {
                    ResetSpeed();
                }
            }

            onGround = value;
        }
	}

    public virtual bool RealOnGround
    {
        get
        {
            return transform.position.y <= moveBounds.BottomPositionY;
        }
    }

	bool idle;

	public bool Idle
	{
		get
		{
			return idle;
		}

        protected set
        {
            // Only a change counts. Entering idle zeroes speed, and leaving idle keeps whatever
            // speed the caller has set.
            if (idle != value)
            {
                idle = value;
                if (idle)
                {
                    speed = Vector3.zero;
                    
                }
            }
        }
	}


	public void SetDir(Vector3 dir)
	{
		currentDirection = dir;
	}

	public virtual void SetSpeed(int val)
	{
		// Negative values are clamped to 0. Only speed.x is updated, and only while moving, so a
		// vertical part of speed is kept; for example direction (1,0,0), pixel factor 0.01 and val
		// 300 give speed.x 3.
		if (val < 0)
			val = 0;

		RunSpeed = val;

        if (!idle)
        {
            speed.x = currentDirection.x * ScreenSetting.Instance.PixelToWorld.x * RunSpeed;
        }
            
            
		
	}

	public virtual void ResetSpeed()
	{

		// A zero currentDirection gives zero speed, which sets Idle, so the object stays stopped.
		speed = currentDirection * ScreenSetting.Instance.PixelToWorld.x * RunSpeed;
		Idle = (speed == Vector3.zero);
	}

	protected bool useSpimpleMove = false;

	public bool UseSpimpleMove
	{
		get
		{
			return useSpimpleMove;
		}
		set
		{
			// Simple moves bypass the controller, so walk surfaces are ignored as well and the
			// last collision flags are cleared.
			useSpimpleMove = value;
            IgnoreWalkLayer = value;
			if(value)
				collision = 0;
		}
	}



	public void Move(Vector3 direction)
	{
		speed = direction * ScreenSetting.Instance.PixelToWorld.x * RunSpeed;
        // Rotation only changes when turning is allowed and the direction actually differs; a
        // direction with x of 0 keeps the current facing.
        if (!FreezeRotation && currentDirection != direction)
        {
            if (direction.x > 0)
            {
                transform.localEulerAngles = Vector3.zero;
            }
            else if (direction.x < 0)
            {
                transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }


		// Idle is cleared after speed is set, so the idle setter cannot zero this new speed.
		Idle = false;
		currentDirection = direction;
	}

    public void LookAt(Vector3 dir)
    {
        // Unlike Move, an x of 0 or less faces left (180).
        if (dir.x > 0)
        {
            transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }

	public void SimpleMove()
	{
        // No collision is checked. Only the bottom bound sets OnGround, and the position is not
        // clamped to it here.
        transform.position += speed * Time.deltaTime;

        
		
		if (transform.position.y <= moveBounds.BottomPositionY)
		{
			OnGround = true;
		}
	}

	public void Stop()
	{
		Idle = true;
	}

	void CalculateMoveBounds()
	{
		moveBounds = new MoveBounds();

		// The screen is centred on the origin, so the world starts half a screen below it, and
		// scene Size counts screens; Size.y 3 on a 10-unit tall screen gives bottom -5 and top 25.
		float bottom = -ScreenSetting.Instance.ScreenWorldSize.y / 2;
		float top = bottom + SceneManager.Instance.Size.y * ScreenSetting.Instance.ScreenWorldSize.y;


		moveBounds.LeftPositionX = -ScreenSetting.Instance.ScreenWorldSize.x / 2 + Radius;
		// A scene width of -1 means no right limit. The radius keeps the controller's edge inside
		// both sides.
		moveBounds.RightPositionX = SceneManager.Instance.Size.x != -1 ? -ScreenSetting.Instance.ScreenWorldSize.x / 2 + SceneManager.Instance.Size.x * ScreenSetting.Instance.ScreenWorldSize.x - Radius : float.MaxValue;
		
		// The vertical bounds depend on where the pivot sits on the character; for example, with a
		// Center pivot and a height of 2 the bottom bound is bottom + 1.
		if (pivot == Pivot.Center)
		{
			moveBounds.BottomPositionY = bottom + realHeight / 2;
			moveBounds.TopPositionY = top - realHeight / 2;
		}
		else if (pivot == Pivot.Bottom)
		{
			moveBounds.BottomPositionY = bottom;
			moveBounds.TopPositionY = top - realHeight;
		}
		else if (pivot == Pivot.Top)
		{
			moveBounds.BottomPositionY = bottom + realHeight;
			moveBounds.TopPositionY = top;
		}

        // GameSettings padding narrows the vertical range: x raises the floor and y lowers the
        // ceiling.
        moveBounds.BottomPositionY += GameSettings.VerticalPadding.x;
        moveBounds.TopPositionY -= GameSettings.VerticalPadding.y ;
		
	}

	protected CharacterController Controller;
	protected CollisionFlags collision;
	protected Vector3 currentPosition;
	protected Vector3 oldPosition;
	protected Vector3 currentDirection;


    protected virtual void init()
    {
        Controller = transform.GetComponent<CharacterController>();
        // Height is in pixels. It is converted to world units and given to the controller before
        // the bounds are computed, because the bounds depend on realHeight and Radius.
        realHeight = Height * ScreenSetting.Instance.PixelToWorld.y;
        Controller.height = realHeight;
        Radius = Controller.radius;

        CalculateMoveBounds();
        // Seeds the previous-frame position so the first LateDrive tests a zero-length step.
        lastFramePos = transform.position;
    }

    protected virtual bool Drive()
    {
        // Returns whether a move was attempted. With zero speed, the previous collision flags stay
        // as they were.
        if (speed != Vector3.zero)
        {
            if (useSpimpleMove)
            {
                collision = 0;
                SimpleMove();
            }
            else
                collision = Controller.Move(speed * Time.deltaTime);

            return true;
        }
        return false;
    }

    protected Vector3 lastFramePos;
    Vector3 nextframePos;
    protected virtual void LateDrive()
    {
        currentPosition = transform.position;

        // Tests the segment from last frame's position to the current one against every registered
        // walk surface. On a hit, the object is placed at the surface height and treated as
        // standing on it.
        if (!IgnoreWalkLayer && WalkCollider.Colliders(lastFramePos, transform.position,RealHeight, out nextframePos))
        {
            transform.position = nextframePos;
            // The clamps below start from the snapped position.
            currentPosition = nextframePos;
            collision = CollisionFlags.Below;
        }

        ClampPostion();
    }

    protected virtual void ClampPostion()
    {
        // When the scene has no right limit, neither side is clamped and OnBounds keeps its last
        // value.
        if (moveBounds.RightPositionX != float.MaxValue)
        {
            if (currentPosition.x < moveBounds.LeftPositionX)
            {
                currentPosition.x = moveBounds.LeftPositionX;
                transform.position = currentPosition;
                OnBounds = true;
            }
            else if (currentPosition.x > moveBounds.RightPositionX && !SceneManager.Instance.IsHidden)
            {
                // Passing the right edge is only clamped while the scene is not hidden.
                currentPosition.x = moveBounds.RightPositionX;
                transform.position = currentPosition;
                OnBounds = true;
                // For the player in a scene wider than 5 screens, reaching the right edge ends the
                // run. An infinite scene reports success and stops the game; otherwise the game
                // stops, a battle scene loads and the main camera stops drawing.
                if (tag == "Player")
                {
                    if (SceneManager.Instance.Size.x > 5)
                    {
                        if (SceneManager.Instance.Infinite)
                        {
                            XUtility.GlobalMessageRouter.Instance.Notify("Game_Over_G", GameOverResult.Success);
                            GameCoreFacade.Instance.PlayerBeh.StopGame();

                        }
                        else
                        {
                            GameCoreFacade.Instance.PlayerBeh.StopGame();
                            XUtility.SceneWraper.LoadBattle();

                            if (Camera.main != null)
                                Camera.main.cullingMask = 0;
                        }
                    }
                }
            }
            else
                OnBounds = false;
        }
    }

	// Use this for initialization
	void Start ()
	{
		{
			// Sets the field directly, bypassing the setter, so no speed reset happens before
			// init.
			onGround = true;
            init();

		}	
	}
	
	// Update is called once per frame
	void Update ()
	{
        Drive();
	}

	void LateUpdate()
	{
        LateDrive();
		// Recorded after the snap and clamp so the next frame's walk test starts from the
		// corrected position.
		lastFramePos = transform.position;
	}

    /// <summary>
    /// World-space limits for the object's pivot, not for its edges.
    /// </summary>
    public class MoveBounds
    {
        public float TopPositionY;
        public float BottomPositionY;
        public float RightPositionX;
        public float LeftPositionX;
    }
}
