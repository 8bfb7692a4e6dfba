using UnityEngine;

/// <summary>
/// Blinks every SkinnedMeshRenderer in children, toggling FPS times per second for Duration
/// seconds, or forever when Loop is set.
/// </summary>
[AddComponentMenu( "X/Animation/TwinkleAnimation" )]
public class TwinkleAnimation : MonoBehaviour {
	
	public void Play()
	{
		// A call while already running does not restart the timer, so the blink is not extended.
		// Before Start the component is still enabled; the call is kept for Start.
		if( !enabled || !played )
		{
			tick = 0;
			
			enabled = true;
			played = true;
		}
	}
	
	/// <summary>
	/// Re-enables every renderer so the model is never left hidden.
	/// </summary>
	public void Stop()
	{
		enabled = false;
		
		index = 0;
		max = skinned.Length;
		while( index < max )
		{
			skinned[index].enabled = true;
			
			index ++;
		}
		
		show = true;
	}
	
	public bool Loop = false;
	
	public float FPS = 20;
	
	public float Duration = 1;
	
	private float nextTime;
	
	private float interval;
	
	private float tick;
	
	private bool show;
	
	private SkinnedMeshRenderer[] skinned;
		
	private int index;
	
	private int max;
	
	private bool played;
	
	private void Start()
	{
		skinned = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		if( FPS <= 0 )
		{
			enabled = false;
		}
		
		// Disabled at start unless Play came first; only Play runs it. FPS 20 toggles every 0.05 s.
		enabled = enabled && played;
		interval = 1.0f/FPS;
	}
	
	private void Update()
	{
		if( skinned == null )
		{
			return;
		}
		
		tick += Time.deltaTime;
		
		if( tick > Duration && !Loop )
		{
			Stop();
			return;
		}
		
		if( Time.time > nextTime )
		{
			nextTime = Time.time + interval;
			
			index = 0;
			max = skinned.Length;
			while( index < max )
			{
				skinned[index].enabled = !show;
				
				index ++;
			}
			
			show = !show;
		}
	}
}
