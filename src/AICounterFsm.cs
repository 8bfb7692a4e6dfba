/*
 * Runs a monster's counterattack and the player's dodge window. Start stops motion, plays the
 * region's counter clip and effects, and derives timings from the clip length. StartCounter,
 * scheduled at 0.3 of half the clip, slows time, shows a dodge prompt whose direction depends on
 * the region, and schedules CheckAvoid and RestoreTimeScale. CheckAvoid reads
 * AttackTarget.IsAvoid, sends damage plus a fail message or an ok message, and hides the prompt.
 * Run goes to idle once the clip length has passed, and Quit cancels whatever is still pending.
 */
using XUtility;
using UnityEngine;
using XDB;

public class AICounterFsm : FSMState 
{
	private AIBase ai;
	/// <summary>
	/// Default only; Start overwrites it from the clip length whenever MonsterAIDB exists.
	/// </summary>
	private float delay = 2;
	
	private float timer;
	
	private float animationTime;
	
	private bool hit;
	
	/// <summary>
	/// Used both as the slow-motion scale and as the delay passed for CheckAvoid.
	/// </summary>
	private float timeScale = 0.3f;
	
	private float animationLengthHalf;
	
	private NPCAttckedRegion region;
	
	/// <summary>
	/// One slot per region index, filled lazily; a slot holds one or two effects, or stays null
	/// when the region has none.
	/// </summary>
	private ParticlePlay[][] effects;
	
	// True while the dodge prompt is up and its check is still pending.
	private bool prompting;
	
	public AICounterFsm( int id,AIBase aibase ) : base( id )
	{
		ai = aibase;
		effects = new ParticlePlay[4][];
	}
	
	public override void Start ()
	{
		if( !ai.Motion.Idle )
		{
			ai.Motion.Stop();
		}
		
		// Clearing IsAvoid ensures only a dodge made during this counter is counted.
		ai.AttackTarget.IgnoreClick = true;
		ai.AttackTarget.IsAvoid = false;
		
		animationTime = 0.0f;
		timer = 0;
		
		if( ai.MonsterAIDB != null )
		{
			ai.AnimationCtrl.Stop();
			ai.AnimationCtrl.ResetPosition();
			
			// Stored so the callbacks and Quit use the region from entry even if
			// AttackedRegionIndex changes later.
			region = ai.AttackedRegionIndex;
			ai.AnimationCtrl.CrossFade( ai.MonsterAIDB.CounterActions[ (int)ai.AttackedRegionIndex ],10 );
			
			animationTime = ai.AnimationCtrl.AnimationTime( ai.MonsterAIDB.CounterActions[ (int)ai.AttackedRegionIndex ] );
			// With a zero length the error is logged, every derived time becomes 0, and Run leaves
			// on the first frame whose timer exceeds zero.
			if( animationTime == 0 )
			{
				GlobalLog.LogError( "Missing" + ai.MonsterAIDB.CounterActions[ (int)ai.AttackedRegionIndex ] );
				
			}
			animationLengthHalf = animationTime * 0.5f;
			
			
			// Example: a 2 s clip gives half 1, delay 0.7, and StartCounter is scheduled after
			// 0.3.
			delay = animationLengthHalf * 0.7f;
		}

		
		if( effects[ (int)region ] == null )
		{
			LoadEffect( (int)region );
		}
		
		if( effects[ (int)region ] != null )
		{
			for( int i=0,max=effects[(int)region].Length;i<max;i ++ )
			{
				effects[(int)region][i].Play();
			}
		}
		
		CustomerCoroutine.AddCoroutine( StartCounter,animationLengthHalf * 0.3f );
	}
	
	public override void Quit ()
	{
		ai.AttackTarget.IgnoreClick = false;
		
		// A counter left early drops its pending prompt and check, and closes a prompt that is up.
		CustomerCoroutine.RemoveCoroutine( StartCounter );
		// Leaving before CheckAvoid runs cancels it and sends None so the prompt closes.
		if( prompting )
		{
			prompting = false;
			CustomerCoroutine.RemoveCoroutine( CheckAvoid );
			GlobalMessageRouter.Instance.Notify( "ShowAvoidView_G",DirectionEnum.None );
		}
		
		if( effects[ (int)region ] != null )
		{
			for( int i = 0,max = effects[(int)region].Length;i < max;i ++ )
			{
				effects[(int)region][i].Stop();
			}
		}
	}
	
	public override void Run ()
	{
		timer += Time.deltaTime;
		
		if( timer > animationTime )
		{
			Machine.SetState( (int)AIFSMStates.IdleFSM );
		}
	}

	private void CheckAvoid( object param )
	{
		prompting = false;
		
		// The neck counter skips turning toward the target.
		if( region != NPCAttckedRegion.Neck )
		{
			ai.LookTarget();
		}
		
		if( !ai.AttackTarget.IsAvoid )
		{
			// On a failed dodge the pending restore is dropped and normal speed returns at once;
			// the player loses AttackConsume HP.
			CustomerCoroutine.RemoveCoroutine( RestoreTimeScale );

			Time.timeScale = 1.0f;
			GlobalMessageRouter.Instance.Notify( "Player_Hp_Change_G",-1*ai.MonsterTypeDB.AttackConsume );
			GlobalMessageRouter.Instance.Notify( "AvoidFail_G",animationLengthHalf );
		}
		else
		{
			GlobalMessageRouter.Instance.Notify( "AvoidOk_G",animationLengthHalf );
		}
		
		GlobalMessageRouter.Instance.Notify( "ShowAvoidView_G",DirectionEnum.None );
	}

	private void RestoreTimeScale( object param )
	{
		Time.timeScale = 1.0f;
	}
	
	private void StartCounter( object param )
	{
		Time.timeScale = timeScale;

		if( region == NPCAttckedRegion.Forward )
		{
			GlobalMessageRouter.Instance.Notify( "ShowAvoidView_G",DirectionEnum.Down );
		}
		else if( region == NPCAttckedRegion.Neck )
		{
			GlobalMessageRouter.Instance.Notify( "ShowAvoidView_G",DirectionEnum.Up );
		}
		else
		{
			// The integer Range(0,2) returns 0 or 1, so left and right are equally likely.
			GlobalMessageRouter.Instance.Notify( "ShowAvoidView_G",UnityEngine.Random.Range( 0,2 ) == 1 ? DirectionEnum.Left : DirectionEnum.Right );
		}
		
		// Set before scheduling so Quit knows a check is pending.
		prompting = true;
		CustomerCoroutine.AddCoroutine( CheckAvoid,timeScale );
		// Normal time returns after delay unless a failed dodge already restored it.
		CustomerCoroutine.AddCoroutine( RestoreTimeScale,this.delay );
	}
	
	private void LoadEffect( int index )
	{
		// An id of -1 means the region has no counter effect and its slot stays null.
		if( ai.MonsterAIDB != null && ai.MonsterAIDB.CounterattackEffectIds[index] != -1 )
		{
			ParticlePlay play;
			GameObject effectObject;
			Effect effect = DBFacade.Instance.EffectDB.Get( ai.MonsterAIDB.CounterattackEffectIds[index] );
			
			effectObject = ResourceWraper.LoadEffect( "Effects/" + effect.Path1,ai.transform,effect.Mounting1 );
			
			if( effectObject == null )
			{
				return;
			}
			
			// With no second mount point only one effect is made.
			if( string.IsNullOrEmpty( effect.Mounting2 ) )
			{
				play = effectObject.GetComponent<ParticlePlay>();
				
				if( play == null )
				{
					play = effectObject.AddComponent<ParticlePlay>();
				}
				
				play.PlayOnStart = false;
				effects[index] = new ParticlePlay[1]{ play };
			}
			else
			{
				play = effectObject.GetComponent<ParticlePlay>();
				
				if( play == null )
				{
					play = effectObject.AddComponent<ParticlePlay>();
				}
				
				play.PlayOnStart = false;
				effects[index] = new ParticlePlay[2]{ play,null };
				
				// The second effect uses Path2, or Path1 when Path2 is empty, at the second mount
				// point.
				effectObject = ResourceWraper.LoadEffect( "Effects/" + ( !string.IsNullOrEmpty( effect.Path2 )?effect.Path2:effect.Path1 ),ai.transform,effect.Mounting2 );
				
				if( effectObject == null )
				{
					// If the second load fails, the slot keeps only the first effect, so Start and
					// Quit see no null entry.
					effects[index] = new ParticlePlay[1]{ play };
					return;
				}
				
				
				
				play = effectObject.GetComponent<ParticlePlay>();
				
				if( play == null )
				{
					play = effectObject.AddComponent<ParticlePlay>();
				}
					
				play.PlayOnStart = false;
				effects[index][1] = play;
			}
		}
	}
}
