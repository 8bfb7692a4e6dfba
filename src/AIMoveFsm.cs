/*
 * Chases the attack target along the x axis only. Each frame, a set AttackRegionIndex raises the
 * attacked event. Otherwise, once per runTime, it checks the horizontal distance: within AttackDis
 * it stops and raises the attack event, else it may snap closer and waits again. Between checks it
 * sends a unit Move toward the target every 0.3 s, and it replays the run clip every frame.
 */
using XUtility;
using UnityEngine;
using XDB;

public class AIMoveFsm : FSMState
{
	private AIBase aiBase;
	
	private float distance;
	
	private float runTick;
	
	private float tick;
	
	private float dis;
	
	private float runTime;
	
	public AIMoveFsm ( int id,AIBase ai ) : base( id )
	{
		aiBase = ai;
		runTime = 1;
	}
	
	public override void Start ()
	{
		
		// The first distance check waits runTime (1 s) after entry.
		runTick = Time.time + runTime;
		aiBase.AnimationCtrl.Stop();
		aiBase.AnimationCtrl.Play( AnimationController.AnimationKey.Run );
	}
	
	public override void Quit ()
	{
	}
	
	public override void Run ()
	{
		// Max means no region is set; any other value leaves for the attacked state with that
		// region.
		if( aiBase.AttackRegionIndex != NPCAttckedRegion.Max )
		{
			Machine.Transmit( (int)AIEvents.ToAttackedEvent,aiBase.AttackRegionIndex );
			aiBase.Motion.Stop();
		}
		else if( Time.time >= runTick )
		{
			dis = Mathf.Abs( aiBase.AttackTarget.position.x - aiBase.transform.position.x );
			
			if( dis <= aiBase.AttackDis )
			{
				aiBase.Motion.Stop();
				Machine.Transmit( (int)AIEvents.ToAttackEvent);
			}
			else
			{
				// Example: target at x 10 and monster at x 2 gives dis 8, so the monster jumps to
				// x 7, 3 units short on its own side.
				if( dis > 3 )
				{
					Vector3 pos = aiBase.transform.position;
					
					if( aiBase.AttackTarget.position.x > pos.x )
					{
						pos.x = aiBase.AttackTarget.position.x - 3;
					}
					else
					{
						pos.x = aiBase.AttackTarget.position.x + 3;
					}
					
					aiBase.transform.position = pos;
				}
				
				runTick = Time.time + runTime;
			}
			
		
		}
		else if( Time.time > tick )
		{
			// With zero RunSpeed no move is sent, but tick still advances.
			if( aiBase.Motion.RunSpeed > 0 )
			{
				aiBase.Motion.Move( new Vector3( Mathf.Sign( aiBase.AttackTarget.position.x - aiBase.transform.position.x),0,0 ) );
			}
	
			tick = Time.time + 0.3f;
		}
		
		aiBase.AnimationCtrl.Play( AnimationController.AnimationKey.Run );
	}
}
