/*
 * Wraps a legacy Animation component so callers can use AnimationKey values or raw clip names. Key
 * overloads map a key to a clip name by its index into animationNames and ignore out-of-range keys
 * or empty names. String overloads also set the state's layer. When a positive time is given, the
 * clip's speed is set so it lasts that many seconds. Start finds the Animation in children, sets
 * wrap modes, plays the default clips and records the Bip001 pose that ResetPosition restores.
 */
using UnityEngine;
using XUtility;

[AddComponentMenu( "X/Internal/AnimationController" )]
public class AnimationController : MonoBehaviour
{
	public enum AnimationKey
	{
		Idle = 0,
		Run = 1,
		JumpUp = 2,
		JumpDown = 3,
		Jump2 = 4,
		SpeedUp = 5,
		IdleInAir = 6,
		Jet = 7,
		Die = 8,
		PlayingSmart = 9,
		/// <summary>
		/// Max also serves as the "no clip" sentinel; its table entry is empty.
		/// </summary>
		Max = 10,
		// The hero preview's stance and run use the Idle and Run clips; None means no clip, as Max.
		AttackIdle = Idle,
		AttackRun = Run,
		None = Max
	}
	
	public Animation PlayerAnimation;
	public AnimationKey DefaultAnimation = AnimationKey.Run;
	public AnimationKey DefaultAnimationQueued = AnimationKey.Max;
	/// <summary>
	/// Entries must stay in enum order, because each key's value is its index here.
	/// </summary>
	private string[] animationNames = 
	{
		"daiji",//Idle
		"pao",//Run
		"tiao",//JumpUp
		"tiaoDown",//JumpDown
		"2duantiao",//Jump2
		"jiashu",//AddSpeed
		"IdleInAir",//IdleInAir
		"shengla",//Jetting
		"daodi",//StumbleFall
		"xiuxiandongzuo",//PlayingSmart
		""
	};
	
	private Vector3 bipPosition;
	private Vector3 bipRotation;
	
	private Transform bip;
	
	/// <summary>
	/// Restores the Bip001 local pose recorded in Start and returns its world position from before
	/// the reset; without that bone it returns this object's position.
	/// </summary>
	public Vector3 ResetPosition()
	{
		if( bip == null )
		{
			return transform.position;
		}
	
		Vector3 old = bip.position;
		bip.localPosition = bipPosition;
		bip.localEulerAngles = bipRotation;
		
		return old;
	}
	
	public AnimationState this[AnimationKey key]
	{
		get
		{
			// Out-of-range keys and keys with empty names give null instead of an exception.
			if( key < AnimationKey.Idle || key >= AnimationKey.Max )
			{
				return null;
			}
			
			if( string.IsNullOrEmpty( animationNames[(int)key] ) )
			{
				return null;
			}
			
			return PlayerAnimation[animationNames[(int)key]];
		}
	}
	
	public void Stop()
	{
		if( PlayerAnimation == null )
		{
			return;
		}
		
		PlayerAnimation.Stop();
	}
	
	public void Play()
	{
		Play( DefaultAnimation );
	}
	
	public void Play( AnimationKey name )
	{
		Play( name,-1 );
	}
	
	/// <summary>
	/// A time of 0 or less leaves the clip's speed unchanged; the shorter overloads pass -1.
	/// </summary>
	public void Play( AnimationKey name,float time )
	{
		if( AnimationKeyIsValid( name ) )
		{
			if( PlayerAnimation == null )
			{
				return;
			}
			
			if( time > 0 )
			{
				SetAnimationSpeed( name, time );
			}
			
			PlayerAnimation.Play( animationNames[(int)name] );
		}
	}
	
	public void Play( string name )
	{
		Play( name,0 );
	}
	
	public void Play( string name,int layer,PlayMode playmode = PlayMode.StopSameLayer )
	{
		if( PlayerAnimation == null || string.IsNullOrEmpty( name ) )
		{
			return;
		}
		
		AnimationState state = PlayerAnimation[name];
		
		if( state != null )
		{
			state.layer = layer;
			PlayerAnimation.Play( name,playmode );
		}
	}
	
	public void CrossFade( AnimationKey name )
	{
		CrossFade( name,-1 );
	}
	
	public void CrossFade( AnimationKey name,float time )
	{
		if( AnimationKeyIsValid( name ) )
		{
			if( PlayerAnimation == null )
			{
				return;
			}
			
			if( time > 0 )
			{
				SetAnimationSpeed( name, time );
			}
			
			PlayerAnimation.CrossFade( animationNames[(int)name] );
		}
	}
	
	public void CrossFade( string name )
	{
		CrossFade( name,0 );
	}
	
	/// <summary>
	/// The second argument here is a layer, not a fade time: CrossFade(name,10) puts the clip on
	/// layer 10.
	/// </summary>
	public void CrossFade( string name,int layer )
	{
		if( PlayerAnimation == null || string.IsNullOrEmpty( name ) )
		{
			return;
		}
		
		AnimationState state = PlayerAnimation[name];
		
		if( state != null )
		{
			state.layer = layer;
			PlayerAnimation.CrossFade( name );
		}
	}
	
	public void PlayQueued( AnimationKey name )
	{
		PlayQueued( name,-1 );
	}
	
	public void PlayQueued( AnimationKey name,float time )
	{
		if( AnimationKeyIsValid( name ) )
		{
			if( PlayerAnimation == null )
			{
				return;
			}
			
			if( time > 0 )
			{
				SetAnimationSpeed( name, time );
			}
			
			PlayerAnimation.PlayQueued( animationNames[(int)name] );
		}
	}
	
	public void CrossFadeQueued( AnimationKey name )
	{
		CrossFadeQueued( name,-1 );
	}
	
	public void CrossFadeQueued( AnimationKey name,float time )
	{
		if( AnimationKeyIsValid( name ) )
		{
			if( PlayerAnimation == null )
			{
				return;
			}
			
			if( time > 0 )
			{
				SetAnimationSpeed( name, time );
			}
			
			PlayerAnimation.CrossFadeQueued( animationNames[(int)name] );
		}
	}

	/// <summary>
	/// As with CrossFade, the int is the layer the queued state is moved to.
	/// </summary>
	public void CrossFadeQueued( string name,int layer = 0 )
	{
		if( PlayerAnimation == null || string.IsNullOrEmpty( name ) )
		{
			return;
		}
		
		AnimationState state = PlayerAnimation[name];
		
		if( state != null )
		{
			state.layer = layer;
			PlayerAnimation.CrossFadeQueued( name );
		}
	}
	
	public void SetAnimationSpeed( AnimationKey name,float time )
	{
		if( AnimationKeyIsValid( name ) )
		{
			if( PlayerAnimation == null )
			{
				return;
			}
			
			if( time > 0 )
			{
				AnimationState state = PlayerAnimation[animationNames[(int)name]];
			
				if( state != null )
				{
					// Example: a 2 s clip with time 0.5 gets speed 4.
					state.speed = state.length / time;
				}
			}
		}
	}
	
	public void SetAnimationSpeed( string name,float time )
	{
		if( PlayerAnimation == null )
		{
			return;
		}
		
		if( time > 0 )
		{
			AnimationState state = PlayerAnimation[name];
			
			if( state != null )
			{
				state.speed = state.length / time;
			}
		}
	}
	
	public float AnimationTime( AnimationKey name )
	{
		if( AnimationKeyIsValid( name ) )
		{
			if( PlayerAnimation == null )
			{
				return 0;
			}
			
			AnimationState state = PlayerAnimation[animationNames[(int)name]];
			
			if( state != null )
			{
				return state.length; 
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns 0 when there is no component, the name is empty or the clip is missing, which
	/// callers can test for.
	/// </summary>
	public float AnimationTime( string name )
	{
		if( PlayerAnimation == null || string.IsNullOrEmpty( name ) )
		{
			return 0;
		}
		
		AnimationState state = PlayerAnimation[name];
		
		if( state != null )
		{
			return state.length;
		}
		
		return 0;
	}
	
	public void SetWrapMode( AnimationKey name,WrapMode mode )
	{
		if( name < AnimationKey.Idle || name >= AnimationKey.Max )
		{
			return;
		}
		
		SetWrapMode( animationNames[ (int)name ],mode );
	}
	
	public void SetWrapMode( string name,WrapMode mode )
	{
		if( string.IsNullOrEmpty( name ) )
		{
			return;
		}
		
		AnimationState state = PlayerAnimation[name];
		
		if( state != null )
		{
			state.wrapMode = mode;
		}
	}
	
	/// <summary>
	/// Range check first, so the table index below cannot go out of bounds.
	/// </summary>
	private bool AnimationKeyIsValid( AnimationKey key )
	{
		if( key < AnimationKey.Idle || key >= AnimationKey.Max )
		{
			return false;
		}
		
		return !string.IsNullOrEmpty( animationNames[(int)key] );
	}
	
	private bool InitAnimation()
	{
		if( PlayerAnimation == null )
		{
			PlayerAnimation = GetComponentInChildren<Animation>();
		}
		
		if( PlayerAnimation == null )
		{
			return false;
		}
		// Only these six keys get wrap modes here; all other clips keep what the asset set.
		SetWrapMode( AnimationKey.Idle,WrapMode.Loop );
		SetWrapMode( AnimationKey.SpeedUp,WrapMode.Clamp );
		SetWrapMode( AnimationKey.Run,WrapMode.Clamp );
		SetWrapMode( AnimationKey.Jump2,WrapMode.Clamp );
		SetWrapMode( AnimationKey.IdleInAir,WrapMode.ClampForever );
		SetWrapMode( AnimationKey.Jet,WrapMode.ClampForever );
		
		return true;
	}
	
	private void Start()
	{
		if( InitAnimation() )
		{
			// Max as the default means nothing is played or queued at start.
			if( DefaultAnimation != AnimationKey.Max && this[DefaultAnimation] != null )
			{
				CrossFade( DefaultAnimation );
			}
			
			if( DefaultAnimationQueued != AnimationKey.Max && this[DefaultAnimationQueued] != null )
			{
				CrossFadeQueued( DefaultAnimationQueued );
			}
			
			// The rest pose is captured after the defaults start, so ResetPosition returns to this
			// pose.
			bip = Helper.FindChild( PlayerAnimation.transform,"Bip001",true );
			
			if( bip != null )
			{
				bipPosition = bip.localPosition;
				bipRotation = bip.localEulerAngles;
			}
		}
	}
	
	
	
	
}
