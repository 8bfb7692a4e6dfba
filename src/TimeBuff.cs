/*
 * A pickup that, on player contact, plays its sound, adds its time to the player and destroys
 * itself.
 */
using UnityEngine;
using XDB;
using XUtility;

[AddComponentMenu("X/Imtems/TimeBuff")]
public class TimeBuff : ItemBehaviour
{
		[SerializeField]
		private float time;

		protected override void Init ()
		{
				base.Init ();
				this.itemType = ItemType.Max;
		}
	
		protected override void TriggerPlayer ()
		{
				PlayAudio ();
				player.AddTime (time);
				GameObject.Destroy (this.gameObject);
		}
	
}
