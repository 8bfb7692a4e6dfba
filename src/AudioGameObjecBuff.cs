using UnityEngine;
using System.Collections.Generic;

public class AudioGameObjecBuff : MonoBehaviour
{
		private static AudioGameObjecBuff instance;

		private List<GameObject> audioGameObjectBuff = new List<GameObject> ();

	

		/// <summary>
		/// Creating the GameObject runs Awake, which sets instance before the getter returns.
		/// </summary>
		public static AudioGameObjecBuff Instance {
				get {
						if (instance == null) {
								new GameObject ("_AudioGameObjecBuff", typeof(AudioGameObjecBuff));
						}
						return instance;
				}
		}
	
		public void AddAudioBuff (object go)
		{
				audioGameObjectBuff.Add (go as GameObject);
		}

		/// <summary>
		/// Takes from the end of the list; on an empty list a new object is made. An object comes
		/// back to the list through AddAudioBuff once its user is done with it.
		/// </summary>
		public GameObject Get ()
		{
				GameObject go;
				if (audioGameObjectBuff.Count > 0) {
						go = audioGameObjectBuff [audioGameObjectBuff.Count - 1];
						audioGameObjectBuff.RemoveAt (audioGameObjectBuff.Count - 1);
				} else {
						go = new GameObject ();
				}
				return go;
		}
	
		void Awake ()
		{
				instance = this;
		}

		void Start ()
		{
	
		}
	
		void OnDestroy ()
		{
				audioGameObjectBuff.Clear ();
		}

		void Update ()
		{
	
		}
}
