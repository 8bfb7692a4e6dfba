/*
 * Makes a pet follow a target at a fixed offset, cross-fading to a flying animation each frame and
 * sometimes to an idle one; position is set in LateUpdate, after every Update has run.
 */
using UnityEngine;

public class PetBehaviour : MonoBehaviour
{
		public Vector3 FollowDis = new Vector3( -0.3f, 0.5f, 0.0f );
		public Transform Target;
		Vector3 newPos;
		public Animation PetAnimatioin { get; private set; }
		string animationNameFei = "fei";
		string animationNameIdle = "xiuxian";
		float flyTime = 0.0f;

		// Use this for initialization
		void Start( )
		{
				PetAnimatioin = this.transform.GetComponent<Animation>( );
				this.transform.localEulerAngles = new Vector3( 0.0f, 90.0f, 0.0f );
				if ( PetAnimatioin == null )
				{
						this.enabled = false;
						return;
				}
				// Idle sits on a higher layer than flying, so it takes priority while it plays.
				PetAnimatioin[ animationNameFei ].layer = 0;
				PetAnimatioin[ animationNameIdle ].layer = 10;
		}

		// Update is called once per frame
		void Update( )
		{
				PetAnimatioin.CrossFade( animationNameFei );
				if ( Target != null )
				{
						flyTime += Time.deltaTime;
						// Every four seconds with a target, a coin flip decides whether to
						// cross-fade to idle.
						if ( flyTime > 4.0f )
						{
								flyTime = 0.0f;
								if ( Random.Range( 0, 2 ) == 1 )
								{
										PetAnimatioin.CrossFade( animationNameIdle );
								}
						}
				}
		}

		void LateUpdate( )
		{
				if ( Target == null )
				{
						return;
				}
				newPos = Target.position + FollowDis;
				// Height eases toward the target, keeping 95% of the current y each frame: from 0
				// toward a target height of 1, it moves to 0.05.
				newPos.y = this.transform.position.y * 0.95f + newPos.y * 0.05f;
				this.transform.position = newPos;
		}
}
