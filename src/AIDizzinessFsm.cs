/*
 * Drives a stunned state for an AI: entering loops and cross-fades a stun animation and shows an
 * effect on the AI's transform, and quitting hides the effect and stops the animation.
 */
using UnityEngine;

public class AIDizzinessFsm : XUtility.FSMState
{
		private AIBase aiBase;
		private GameObject go;
		private string animationName = "tongyongxuanyun";
		private string effectRes = "Effects/Effect_JiYun";
		public AIDizzinessFsm( int id, AIBase ai )
				: base( id )
		{
				this.aiBase = ai;
		}

		public override void Start( )
		{
				aiBase.AnimationCtrl.SetWrapMode( animationName, WrapMode.Loop );
				aiBase.AnimationCtrl.CrossFade( animationName, 20 );
				// The effect is loaded only on first entry; later entries reuse the cached object.
				if ( go == null )
				{
						go = XUtility.ResourceWraper.LoadEffect( effectRes, aiBase.transform, "touding" );
				}
				if ( go != null )
				{
						go.SetActive( true );
				}
		}

		public override void Quit( )
		{
				if ( go != null )
				{
						go.SetActive( false );
				}
				aiBase.AnimationCtrl.Stop( );
		}

		public override void Run( )
		{

		}
}
