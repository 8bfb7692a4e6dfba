/*
 * Plays a monster's hit reaction as a timed sequence and then picks its next state. Start takes a
 * float array of times in seconds from entry and picks the struck region's beating clip base name.
 * It moves the shared hit effect to that region and sets wrap modes on the clips with the "S", "M"
 * and "E" suffixes. Run adds frame time to a timer and, each time it passes the next entry,
 * replays the effect and crossfades a clip. On the last hit it goes to death, dizziness or idle,
 * or waits for the counter state.
 */
using UnityEngine;
using XUtility;
using XDB;

public class AIAttackedFsm : FSMState
{
	/// <summary>
	/// Hit thresholds are indices 0 to Length-2; the last entry is never a hit threshold and only
	/// sets when a counter begins.
	/// </summary>
	private float[] times;
	
	private float timer;
	
	private int currentIndex;
	
	private int lastHitIndex;
	
	private AIBase aiBase;
	
	private MonsterAI aiDB;
	
	private string animationName;
	
	private string effectName = "Effects/Effect_JR_BeiJi";
	
	private ParticlePlay particle;
	
	private bool attackedOver;
	
	private float timeAnimation;
	
	private AudioSource audioSource;
	
	private string audioRes = "NPCAttacked";
	
	public AIAttackedFsm( int id,AIBase ai ) : base( id )
	{
		aiBase = ai;
		
		// Loaded once per state instance; PlayOnStart is cleared so the effect shows only through
		// RePlay in Run.
		GameObject effect = ResourceWraper.LoadEffect( effectName,null,"" );
		particle = effect.GetComponent<ParticlePlay>();
		
		if( particle == null )
		{
			particle = effect.AddComponent<ParticlePlay>(); 
		}
		
		particle.PlayOnStart = false;
	}
	
	public override bool CanInState ()
	{
		// Caches MonsterAIDB lazily; the state can only be entered once that data exists.
		if( aiDB == null )
		{
			aiDB = aiBase.MonsterAIDB;
		}
		
		return aiDB != null;
	}
	
	public override void Start()
	{
	}
	
	public override void Start (object param)
	{
		base.Start (param);
		
		if( !aiBase.Motion.Idle )
		{
			aiBase.Motion.Stop();
		}
		
		attackedOver = false;
		timer = 0.0f;
		times = (float[])param;
		currentIndex = 0;
		
		
		if( aiDB == null )
		{
			aiDB = aiBase.MonsterAIDB;
		}
		
		// Region index picks the base clip name, and the S, M and E suffixes are appended to it
		// below.
		animationName = aiDB.BeatingActions[ (int)aiBase.AttackedRegionIndex ];
		
		particle.transform.position = aiBase.getRegion( aiBase.AttackedRegionIndex ).GetPosition();
		// Parenting to the region's parent keeps the effect on the body as it moves.
		particle.transform.parent = aiBase.getRegion( aiBase.AttackedRegionIndex ).transform.parent;
		
		
		
		// Example: times {0.1,0.4,0.8,1.2} gives 3; hits land at 0.1 (S), 0.4 (M) and 0.8 (E), and
		// a counter starts at 1.2.
		lastHitIndex = times.Length - 1;
		
		// The source is created only once and only while sound is on. Later attacks replay it on
		// entry too.
		if( audioSource == null && GameSettings.SoundOpen )
		{
			 AudioClip clip = ResourceWraper.Load<AudioClip>( "Audio/" + audioRes );
			 
			 if( clip != null )
			 {
			 	audioSource = Helper.GetComponent<AudioSource>( aiBase.gameObject,true );
			 	audioSource.clip = clip;
			 	audioSource.Play();
			 }
		}
		else if( audioSource != null && GameSettings.SoundOpen )
		{
			audioSource.Play();
		}
		
		aiBase.AnimationCtrl.SetWrapMode( animationName + "S",WrapMode.Clamp );
		aiBase.AnimationCtrl.SetWrapMode( animationName + "M",WrapMode.Clamp );
		// The end clip is ClampForever so its last pose holds until another state takes over.
		aiBase.AnimationCtrl.SetWrapMode( animationName + "E",WrapMode.ClampForever );
		
		aiBase.isFrozen = false;
	}
	
	public override void Quit ()
	{
	}
	
	public override void Run ()
	{
		timer += Time.deltaTime;
		
		// After the last hit only the counter case stays here; timer keeps counting from entry.
		if( attackedOver )
		{
			if( timer >= timeAnimation )
			{
				Machine.SetState( (int)AIFSMStates.AICounterFSMState );
			}
			
			return;
		}
		
		if( timer >= times[currentIndex] )
		{
			currentIndex ++;
			particle.RePlay();
			
			if( currentIndex == 1 )
			{
					aiBase.AnimationCtrl.CrossFade( animationName + "S",10 );
				// With a two-entry array there is a single hit, so M is queued after S and E never
				// plays.
				if( lastHitIndex == 1 )
				{
	
					if( audioSource != null && GameSettings.SoundOpen )
					{
						audioSource.Play();
					}
					
					aiBase.AnimationCtrl.CrossFadeQueued( animationName + "M",10 );
				}
			}
			else if( currentIndex == lastHitIndex )
			{
					aiBase.AnimationCtrl.CrossFade( animationName + "E",10 );
			}
			else
			{
				if( audioSource != null && GameSettings.SoundOpen )
				{
					audioSource.Play();
				}
				
				aiBase.AnimationCtrl.CrossFade( animationName + "M",10 );
			}
			
			// Reached once currentIndex hits Length-1, which for a two-entry array is the first
			// hit.
			if( currentIndex >= lastHitIndex )
			{
				attackedOver = true;
				
					if( aiDB == null )
					{
						aiDB = aiBase.MonsterAIDB;
					}
				
					if( aiBase.IsDie )
					{
						Machine.SetState( (int)AIFSMStates.AIDieFSMState );
					}
					else if( aiBase.IsDizziness )
					{
						Machine.SetState( (int)AIFSMStates.AIDizzinessFSMState );
					}
					else if(  aiBase.CounterChances == null ||
						aiBase.CounterChances[ (int)aiBase.AttackedRegionIndex ] <= 0 ||
						Random.Range( 0.0f,1.0f ) > aiBase.CounterChances[(int)aiBase.AttackedRegionIndex]/10000.0f )
					{
						Machine.SetState( (int)AIFSMStates.IdleFSM );
					}
					else
					{
						// Waits in this state until timer reaches the last entry, then Run
						// switches to the counter state.
						timeAnimation = times[ lastHitIndex ];
						aiBase.AttackTarget.IgnoreClick = true;	
				}
				
				
				
			}
		}
	}
}
