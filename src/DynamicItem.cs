/*
 * An obstacle item that hurts the player on contact. Init sets its type to Max and positions it by
 * direction. Horizontal items spawn 3.5 units ahead of the player and move left at speed. None
 * items sit at Pos.x and use speed as a delay before contact counts. Drive removes the item once
 * the player is more than 3 units past it or gone. On contact it sends UseSymbol_G in infinite
 * mode, otherwise an HP loss of changeValue, then destroys itself.
 */
using UnityEngine;
using XUtility;

[AddComponentMenu( "X/Imtems/DynamicItem" )]
public class DynamicItem : ItemBehaviour
{
	public enum MoveDirection
	{
		None,
		Horizontal,
		Vertical,
		
	}
	
	[SerializeField]
	private MoveDirection direction;
	
	public MoveDirection Direction
	{
		get
		{
			return direction;
		}
	}
	
	[SerializeField]
	private float speed;
	
	private Vector3 speedDirection;
	
	public Vector3 Pos{ get;set; }
	
	protected override void Init ()
	{
		base.Init ();
		
		itemType = ItemType.Max;
		
		// Vertical has no case here, so speedDirection stays zero and the position is not set.
		switch( direction )
		{
			case MoveDirection.Horizontal:
			{
				speedDirection = Vector3.left * speed;
				transform.position = player.position + new Vector3( 3.5f,0.17f,0 );
				
				break;
			} 
			case MoveDirection.None:
			{
				// Turns speed into an absolute time: speed 2 at time 10 gives 12, and contact is
				// ignored before then.
				speed += Time.time;
				
				transform.position = new Vector3( Pos.x,-0.7f,player.position.z );
				break;
			}
		}
		
		GlobalMessageRouter.Instance.Notify( "AddRunNPC_G",true );
	}
	
	protected override void Drive ()
	{
		base.Drive ();
		
		if( player != null )
		{
			// Measured on x only, so an item the player has outrun by 3 units is removed.
			if( player.position.x - transform.position.x > 3 )
			{
				Object.Destroy( gameObject );
				return;
			}
		}
		else
		{
			Destroy( gameObject );
			return;
		}
		
		
		
		transform.position += speedDirection * Time.deltaTime;
	}
	
	protected override void TriggerPlayer ()
	{
		// A None item whose wait has not passed ignores the touch and stays.
		if( direction == MoveDirection.None && Time.time < speed )
		{
			return;
		}
		
		if( SceneManager.Instance.Infinite )
		{
			GlobalMessageRouter.Instance.Notify( "UseSymbol_G","-6,1" );
		}
		else
		{
			GlobalMessageRouter.Instance.Notify( "Player_Hp_Change_G",-1 * changeValue );
		}
		Destroy( gameObject );
	}
}
