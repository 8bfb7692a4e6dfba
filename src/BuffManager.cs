/*
 * Attaches buff effects to one transform, looked up through BuffDB and EffectDB. Each buff can
 * spawn up to two effect objects. A buff with no positive ContinuousTime has its objects destroyed
 * after 5 s and is not tracked. Other buffs stay in the list until RemoveBuff destroys the first
 * entry with a matching ID.
 */
using UnityEngine;
using System.Collections;
using XUtility;
using XDB;

public class BuffManager
{
	/// <summary>
	/// Pairs a buff ID with the effect objects it spawned, so RemoveBuff can destroy both.
	/// </summary>
	private class BuffRes
	{
		public int ID;
		
		public GameObject Res1;
		
		public GameObject Res2;
		
		public void Destroy()
		{
			if( Res1 != null )
			{
				GameObject.Destroy( Res1 );
			}
			
			if( Res2 != null )
			{
				GameObject.Destroy( Res2 );
			}
		}
		
		public void Destroy( float time )
		{
			if( Res1 != null )
			{
				GameObject.Destroy( Res1,time );
			}
			
			if( Res2 != null )
			{
				GameObject.Destroy( Res2,time );
			}
		}
	}
	
	private ArrayList buffs;
	
	private Transform transform;
	
	public BuffManager( Transform target )
	{
		buffs = new ArrayList();
		
		transform = target;
	}
	
	public void AddBuff( int id )
	{
		Buff buff = DBFacade.Instance.BuffDB.Get( id );
		Effect effect = DBFacade.Instance.EffectDB.Get( buff.EffectId );
		BuffRes buffRes = new BuffRes(){ ID = id };
		
		// With no effect nothing is tracked, so a later RemoveBuff for this ID finds nothing.
		if( effect != null )
		{
			buffRes.Res1 = ResourceWraper.LoadEffect( "Effects/" + effect.Path1,transform,effect.Mounting1 );
			
			
			// A second object is made only when Mounting2 is set; Path2 falls back to Path1.
			if( !string.IsNullOrEmpty( effect.Mounting2 ) )
			{
				buffRes.Res2 = ResourceWraper.LoadEffect( "Effects/" +
					( !string.IsNullOrEmpty( effect.Path2 )?effect.Path2:effect.Path1 )
				,transform,effect.Mounting2 );
			}
			
			if( buff.ContinuousTime <= 0 )
			{
				buffRes.Destroy( 5 );
			}
			else
			{
				buffs.Add( buffRes );
			}
		}
	}
	
	public void RemoveBuff( int id )
	{
		// Only the first entry with this ID is removed; repeated adds of one ID need one call
		// each.
		for( int i=0,max = buffs.Count;i < max;i ++ )
		{
			if( ( buffs[i] as BuffRes ).ID == id )
			{
				( buffs[i] as BuffRes ).Destroy();
				buffs.RemoveAt( i );
				
				break;
			}
		}
	}
}
