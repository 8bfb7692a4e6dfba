using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XUtility;

/// <summary>
/// AudioManager. 音效管理器.包括背景音乐和游戏声效
/// AudioManager for background music,game borad music or effects.
/// </summary>
[AddComponentMenu("X/Audio/AudioManager")]
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{

		public AudioClip DefaultClip;
		
		private AudioSource audioSource;

		private Dictionary<string,AudioClip> clips;
		private float mDuration = 0;
		private float tick = 0f;
		private bool isPlaying = false;

		private string loopQueue;
		private float loopTime;

		private float loopTick = 0;

		/// <summary>
		/// 播放背景音乐
		/// Play this background music
		/// </summary>
		public void Play ()
		{
			if (GameSettings.SoundOpen == false) {
				return;
			}
				if (audioSource.clip == null && DefaultClip != null) {
						audioSource.clip = DefaultClip;
				}
				audioSource.Play ();
					
		}

		/// <summary>
		/// 播放背景音乐
		/// 如果参数duration大于0则根据循时间参数进行轮询播放
		/// Play the music clip according to param name.
		/// duration for existing time.
		/// stopOther for shutdown other element
		/// </summary>

		public void Play (string name, float duration = -1, bool stopOther = false)
		{
				if(GameSettings.SoundOpen == false){
					return;
				}
				// While a timed clip is running, new requests are ignored unless stopOther is set.
				if (string.IsNullOrEmpty (name) || (isPlaying && !stopOther) || audioSource == null) {
						return;
				}
				// An unknown name keeps the current clip, and that clip is restarted if nothing is
				// playing.
				if (audioSource.clip == null || audioSource.clip.name != name) {
						if (clips.ContainsKey (name)) {
								audioSource.clip = clips [name];
								this.isPlaying = false;
						}
				}
				if (!isPlaying) {
						// Only a positive duration marks the clip as busy; calling Play also
						// clears any queued loop.
						isPlaying = duration > 0;
						mDuration = duration;
						tick = 0f;
						audioSource.Play ();
				}
				this.loopQueue = "";
		}

		/// <summary>
		/// Queue the clip to loop after the current one, played again every time seconds.
		/// </summary>
		public void LoopQueue (string name, float time)
		{
				loopQueue = name;
				loopTime = time;
		}

		/// <summary>
		/// 停止所有
		/// Stop Audio
		/// </summary>
		public void Stop ()
		{
				audioSource.Stop ();
				// The stopped clip no longer holds off other requests.
				this.isPlaying = false;
				this.loopQueue = "";
		}

		/// <summary>
		/// 加入声音资源到管理器
		/// add audio resource to audio manager
		/// </summary>
		/// <param name="name">Clip name.</param>
		public void AddAudio (string name)
		{
				if(string.IsNullOrEmpty(name)){
					return;
				}
				if(clips.ContainsKey(name))
				{
					return;
				}
				AudioClip clip = XUtility.ResourceWraper.Load<AudioClip> ("Audio/" + name);
				if (clip != null) {
						clips.Add (name, clip);
				}
		}

		void Awake ()
		{
				clips = new Dictionary<string, AudioClip> ();
		}

		void Start ()
		{
				this.audioSource = transform.GetComponent<AudioSource> ();			
				if (DefaultClip != null) {
						clips.Add (DefaultClip.name, DefaultClip);
				}	
		}

		void Update ()
		{
				// A value of -1 means no timer is running.
				if (mDuration != -1f) {
						tick += Time.deltaTime;
						if (tick >= mDuration) {
								this.isPlaying = false;
								if (!string.IsNullOrEmpty (loopQueue)) {
										// The first expiry switches to the queued clip and sets
										// loopTick to loopTime, so Loop plays it at once; after
										// that, mDuration stays 0 and Loop runs every frame.
										if (this.audioSource.clip.name != loopQueue && loopTime > 0) {
												if (clips.ContainsKey (loopQueue)) {
														audioSource.clip = clips [loopQueue];
														mDuration = 0f;
														this.loopTick = loopTime;
												} else {
														// A queued name that was never added stops the
														// timer.
														mDuration = -1f;
														return;
												}
										}
										
										Loop ();
								} else {
										mDuration = -1f;	
								}
						}
				}
		}
	
		void Loop ()
		{
				if (loopTime > 0) {
						loopTick += Time.deltaTime;
						if (loopTick >= loopTime) {
								loopTick = 0;								
								audioSource.Play ();
						}
				}
		}

		

}
