/*
 * Runs behind the target along x, widening the gap from Dis toward MaxDis. It kills the player
 * when two hp-change messages come within dieTime seconds. The first message records the time and
 * resets the gap. The second plays a slowed attack animation and an effect, calls the player's Die
 * after 0.45 seconds and disables this component.
 */
using UnityEngine;
using XUtility;

[RequireComponent (typeof(AnimationController))]
[AddComponentMenu("X/AI/PursueAI")]
public class PursueAI : MonoBehaviour
{
		[SerializeField]
		Transform Target;
	
		[SerializeField]
		float Dis = -0.5f;
	
		[SerializeField]
		float MaxDis = -1.4f;
	
		[SerializeField]
		float speed = -0.1f;

		AnimationController animationCtr;

		Vector3 pos;

		float currentDis;

		bool pursue;

		[SerializeField]
		float dieTime = 5;
		float lastTime = 0;

		string effect = "Effect_MaxJR_GongJi";

		void Start ()
		{
				animationCtr = transform.GetComponent<AnimationController> ();
				pos = transform.position;
				currentDis = Dis;
				GlobalMessageRouter.Instance.Subscribe (MessageRouterKey.Player_Hp_Change_G, PlayerHpChange);
				pursue = false;
				// float.MinValue fails the lastTime > 0 test, so the first hp change only opens
				// the window.
				lastTime = float.MinValue;
		}

		void OnDestroy ()
		{
				GlobalMessageRouter.Instance.Unsubscribe (MessageRouterKey.Player_Hp_Change_G, PlayerHpChange);
				
		}

		void Update ()
		{
				animationCtr.CrossFade (AnimationController.AnimationKey.Run);
				
		}

		void LateUpdate ()
		{
				if (Target == null) {
						return;
				}
				if (currentDis > MaxDis) {
						// speed is negative, so the gap grows more negative until it reaches or
						// passes MaxDis.
						currentDis += speed * Time.deltaTime;
				}
				// Each frame x moves 30% of the way toward target x plus the gap; from 0, with the
				// target at 10 and a gap of -0.5, x becomes 2.85.
				pos.x = transform.position.x * 0.7f + (Target.position.x + currentDis) * 0.3f;
				transform.position = pos;
		}

		void PlayerHpChange (string key, object param)
		{
				if (pursue) {
						return;
				}
				if (lastTime > 0 && Time.time - lastTime <= dieTime) {
			
						lastTime = -1f;
						animationCtr.CrossFade ("gongji", 10);
						animationCtr.SetAnimationSpeed ("gongji", 0.5f);
						Invoke ("PursueOk", 0.45f);
						pursue = true;

						ResourceWraper.LoadEffect ("Effects/" + effect, transform, "Bip001");

				} else {
						lastTime = Time.time;
						currentDis = Dis;
				}
				
				
		}
		void PursueOk ()
		{
				GameCoreFacade.Instance.PlayerBeh.Die ();
				this.enabled = false;
		}
}
