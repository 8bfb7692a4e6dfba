/*
 * An infinite scene that also places jet effects. On Init it registers itself as the shared
 * InfiniteScene instance and passes RunDis to SceneManager in Turning mode.
 */
using UnityEngine;

[AddComponentMenu("X/Scene/DistanceScene")]
public class DistanceScene : InfiniteScene
{
		/// <summary>
		/// SceneManager multiplies this by ToScreenNum to get the level length, so 4 gives 15.
		/// </summary>
		public int RunDis = -1;
		int jetCount = 0;
		GameObject jet;
		GameObject jetRes;
		string jetName = "Effects/Effect_Scene_ChuFaDian";

		public override void Spawn (Transform fixedTo, ref Vector3 startPos, float length, float offset)
		{		
				base.Spawn (fixedTo, ref startPos, length, offset);
				// Half the time, when offset exceeds 1.5, places four jets spread back from
				// startPos at 1, 3/4, 1/2 and 1/4 of length.
				if (offset > 1.5f) {
						int roll = Random.Range (0, 2);
						if (roll == 0) {
								if (jetRes == null) {
										jetRes = XUtility.ResourceWraper.Load<GameObject> (jetName);
								}
								jetCount = 4;
								while (jetCount > 0) {

										jet = Instantiate (jetRes) as GameObject;
										jet.transform.parent = fixedTo;
										jet.transform.localScale = Vector3.one;
										// jetCount goes 4, 3, 2, 1, so with length 8 the x offsets
										// are -8, -6, -4 and -2.
										jet.transform.position = startPos + new Vector3 (-length * jetCount / 4, Random.Range (-0.25f, 0.5f), 0);
										jetCount--;
								}
						}
				}
		}

		protected override void Init ()
		{
				base.Init ();
				InfiniteScene.Instance = this;
				if (SceneManager.Instance != null) {
						SceneManager.Instance.SetMode (SceneMode.Turning, RunDis);
				}
		}
}
