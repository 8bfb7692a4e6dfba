/*
 * On Awake, places a copy of the model as a child with an identity local transform. It then puts
 * each configured texture on its renderer, skipping entries that lack a renderer, material or
 * texture.
 */
using UnityEngine;

[AddComponentMenu("X/NPC/Prefab")]
public class NPCPrefab : MonoBehaviour
{
		public GameObject Model;
		public ReferenceSource[] Reference;
	
		private void Awake ()
		{
				if (Model != null) {
						GameObject go = Instantiate (Model) as GameObject;
						go.transform.parent = transform;
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.transform.localRotation = Quaternion.identity;
				}
				if (Reference != null) {
						for (int i = 0, len = Reference.Length; i < len; i++) {
								// Reading renderer.material gives this renderer its own material
								// instance, so the texture change stays on this object.
								if (Reference [i].renderer != null && Reference [i].renderer.material != null && Reference [i].texture != null) {
										Reference [i].renderer.material.mainTexture = Reference [i].texture;
								}
						}
				}
		}
	
		[System.Serializable]
		public class ReferenceSource
		{
				public Renderer renderer;
				public Texture texture;
		}
}
