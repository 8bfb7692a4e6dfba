/*
 * Plays an AudioSource once, after an optional delay, or loops it for a set duration. Play returns
 * when there is no clip, or when a sound-flagged source has sound switched off in GameSettings. If
 * Duration is longer than the clip, or 0 or less, the source loops. Update stops a loop once
 * Duration plus Delay has passed. Start finds the source and plays, and OnEnable plays again when
 * PlayOnAwak is set.
 */
using UnityEngine;
using XUtility;

[AddComponentMenu( "X/Audio/Play")]
public class AudioPlay : MonoBehaviour
{	
	public float Delay;
	
	[SerializeField]
	private AudioSource audio;
	
	[SerializeField]
	private bool isSound = true;
	
	[SerializeField]
	private bool PlayOnAwak = false;
	
	public float Duration;
	
	private float audioLength;
	
	private float tick;
	
	private bool isPlay = false;
	
	public void Play()
	{
		if( audio == null || audio.clip == null )
		{
			return;
		}
		
		if( isSound && !GameSettings.SoundOpen )
		{
			return;
		}
		
		if( !audio.isPlaying )
		{
			if( Delay <= 0 )
			{
				audio.Play();
				
				// Disabled only when Update has no Duration cutoff to run.
				if( !PlayOnAwak && Duration <= audio.clip.length )
				{
					enabled = false;
				}
			}
			else
			{
					audio.PlayDelayed( Delay );
			}
			
			audioLength = audio.clip.length;
			
			//循环播放模式
			if( audioLength < Duration || Duration <= 0 )
			{
				audio.loop = true;
				tick = Time.time + Duration + Delay;
			}
		}
		
		isPlay = true;
	}
	
	public void Stop()
	{
		if( audio == null )
		{
			return;
		}
		
		audio.Stop();
		isPlay = false;
	}

	private void Start()
	{
		if( audio == null )
		{
			audio = transform.GetComponent<AudioSource>();
		}
		
		// With nothing to play the component turns itself off.
		if( audio == null || audio.clip == null )
		{
			enabled = false;
			return;
		}
		
		if( isSound && !GameSettings.SoundOpen )
		{
			audio.Stop();
			return;
		}
		
		Play();
	}
	
	private void Update()
	{
		if( !isPlay )
		{
			return;
		}
		
		if( Duration > audioLength )
		{
			if( Time.time >= tick )
			{
				audio.Stop();
				
				isPlay = false;
			}
		}
	}
	
	private void OnEnable()
	{
		if( PlayOnAwak )
		{
			Play();
		}
	}
}
