/*
 * Puts each entry's background and sky textures on their renderers. At Start it uses per-renderer
 * material copies; from the context menu it uses the shared materials.
 */
using UnityEngine;

[AddComponentMenu("X/SceneBackgroundInfo")]
public class SceneBackgroundInfo : MonoBehaviour
{
		[SerializeField]
		private Data[] datas;

		private void Start ()
		{
				for (int i = 0, len = datas.Length; i < len; i++) {
						datas [i].Background.material.mainTexture = datas [i].BackgroundTexture;
						datas [i].Sky.material.mainTexture = datas [i].SKyTexture;
				}
		}

		[ContextMenu("setBackground")]
		void setBackground ()
		{
				for (int i = 0, len = datas.Length; i < len; i++) {
						// sharedMaterial changes the material asset itself, and no instances are
						// made.
						datas [i].Background.sharedMaterial.mainTexture = datas [i].BackgroundTexture;
						datas [i].Sky.sharedMaterial.mainTexture = datas [i].SKyTexture;
				}
		}
	
		[System.Serializable]
		public class Data
		{
				public Renderer Background;
				public Renderer Sky;
				public Texture BackgroundTexture;
				public Texture SKyTexture;
		}
}
