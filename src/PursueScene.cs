/*
 * Speeds the player up by a factor of 1.2 every 10 seconds, at most two steps ahead. Each hp
 * change removes one step and restarts the wait.
 */
using UnityEngine;

[AddComponentMenu("X/Scene/PursueScene")]
public class PursueScene : MonoBehaviour
{

		private float tick;

		private PlayerBehaviour player;
		private int count;

		void Start ()
		{
				// Starting at 10 makes the first boost land on the first Update.
				tick = 10;
				XUtility.GlobalMessageRouter.Instance.Subscribe (XUtility.MessageRouterKey.Player_Hp_Change_G, PlayerHpChange);
		}
	
		void OnDestroy ()
		{
				XUtility.GlobalMessageRouter.Instance.Unsubscribe (XUtility.MessageRouterKey.Player_Hp_Change_G, PlayerHpChange);
		}
	
		void Update ()
		{
				if (count < 2) {
						tick += Time.deltaTime;
						if (tick > 10) {
								tick = 0;
								if (player == null) {
										player = GameCoreFacade.Instance.PlayerBeh;
								}
								player.Motion.SetSpeed ((int)(player.Motion.RunSpeed * 1.2));
								count++;
						}
				}
		}

		void PlayerHpChange (string key, object para)
		{		
				// With no boost in place, an hp change leaves the speed and timer alone.
				if (count != 0) {
						player.Motion.SetSpeed ((int)(player.Motion.RunSpeed / 1.2f));
						count--;
						tick = 0;
				}
				
		}
}
