/*
 * Plays a flipbook by moving the main texture's offset across a Row by Col grid of frames. Start
 * derives the frame count and cell size, then SetMaterial scales the texture to one cell and shows
 * the first frame via Next. Update adds elapsed time to tick and calls Next each time it reaches
 * Speed.
 */
using UnityEngine;
 
// Sprite Animation
// 基於tk2d Animation.js改寫, 一次只做一種動畫
[AddComponentMenu("X/UV/SpriteAnimation")]
public class SpriteAnimation : MonoBehaviour
{
	public int Row;
	public int Col;
	public float Speed;
	public bool Loop;
	public float Delay;

	public bool IgnoreTimeScale = false;  //在timescale為0時, 是否繼續播放動畫
	
	// Internal usage
	private float tick;
	private int index;
	private int indexRow;
	private int indexCol;
	private int total;
	private float rowStep;
	private float colStep;
	private Vector2 uvOffset;
	private bool isPlaying;

	[SerializeField]
	private Material mMaterial;

	public Material material { 
		get { return mMaterial; }
		set {
			mMaterial = value;
			SetMaterial();
		}
	}

	private void Next()
	{
		index++;
		
		if (index >= total) {
			if (Loop) {
				// Update zeroes tick just before calling Next, so this leaves tick at -Delay and
				// frame 0 of each new pass is held Delay longer; with Speed 0.1 and Delay 0.5 it
				// shows for 0.6 seconds.
				tick -= Delay;
				index = 0;
			} else {
				isPlaying = false;
				return;
			}
		}

		indexRow = index / Col;
		indexCol = index % Col;
		uvOffset.x = indexCol * colStep;
		uvOffset.y = indexRow * rowStep;

		if(uvOffset.x > 1) uvOffset.x = 0;
        if (uvOffset.y > 1) uvOffset.y = 0;
 
        mMaterial.SetTextureOffset("_MainTex", uvOffset);
	}

	private void SetMaterial()
	{
		if (mMaterial == null && transform.renderer != null) {
			mMaterial = transform.renderer.material;
		}
		
		enabled = (mMaterial != null);
		
		if (!enabled) return;

		mMaterial.SetTextureScale("_MainTex", new Vector2(colStep, rowStep));
		Next();
	}

	private void Start()
	{
		if ((Row < 1) || (Col < 1)) {
			isPlaying = false;
			return;
		}
		
		isPlaying = true;
		// Starts at -1 so the Next call made from SetMaterial shows frame 0.
		index = -1;
		total = Row * Col;
		rowStep = 1f / Row;
		colStep = 1f / Col;
		uvOffset = new Vector2(0f, 0f);

		SetMaterial();

		lastRealTime = Time.realtimeSinceStartup;
	}
	
	float lastRealTime = 0.0f;
	void Update()
	{
		if (!isPlaying) return;

		// Tick the clock
		if (IgnoreTimeScale)
		{
			if (Time.timeScale != 0)
			{
				tick += Time.deltaTime / Time.timeScale;
				lastRealTime = Time.realtimeSinceStartup;
			}
			else
			{
				tick += Time.realtimeSinceStartup - lastRealTime;
				lastRealTime = Time.realtimeSinceStartup;
			}
		}
		else
		{
			tick += Time.deltaTime;
		}


		// Has enough time elapsed?
		if (tick >= Speed) {
			tick = 0f;
			Next();
		}

	}
}
