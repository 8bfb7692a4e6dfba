/*
 * Hides all child renderers while a visibility test supplied from outside reports the object out
 * of view, and shows them again when it is back in view; renderers are toggled only when that
 * state changes.
 */
using UnityEngine;

[AddComponentMenu("X/Utility/RenderInFrustum")]
public class RenderInFrustum : MonoBehaviour
{
		/// <summary>
		/// Receives the object's position and RectInfo's two values as half-width and half-height.
		/// </summary>
		public delegate bool InPlayerViewDelegate( Vector3 center, float halfWidth, float halfHeight );
		public static InPlayerViewDelegate InPlayerView = null;

		public Vector2 RectInfo = new Vector2( 0.1f, 0.1f );
		Renderer[] renderers;
		int indexFor;
		int maxFor;

		/// <summary>
		/// Starts true, so the first out-of-view frame disables the renderers.
		/// </summary>
		private bool rendering = true;

		// Use this for initialization
		void Start( )
		{
				renderers = this.transform.GetComponentsInChildren<Renderer>( );
				// With no test assigned at start, the component turns itself off and stops
				// updating.
				if ( renderers == null || InPlayerView == null )
				{
						this.enabled = false;
				}
		}

		void Update( )
		{
				if ( InPlayerView != null )
				{
						if ( InPlayerView( transform.position, RectInfo.x, RectInfo.y ) )
						{
								if ( !rendering )
								{
										indexFor = 0;
										maxFor = renderers.Length;
										while ( indexFor < maxFor )
										{
												renderers[ indexFor ].enabled = true;
												indexFor++;
										}
										rendering = true;
								}
						}
						else
						{
								if ( rendering )
								{
										indexFor = 0;
										maxFor = renderers.Length;
										while ( indexFor < maxFor )
										{
												renderers[ indexFor ].enabled = false;
												indexFor++;
										}
										rendering = false;
								}
						}
				}
		}
}
