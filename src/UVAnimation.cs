/*
 * Scrolls one or more texture properties of the renderer's material every frame, each entry moving
 * its own offset by speedX and speedY UV units per second and resetting an axis to 0 once it
 * passes 1.
 */
using UnityEngine;

[AddComponentMenu("X/UV/UVAnimation")]
public class UVAnimation : MonoBehaviour
{
	[System.Serializable]
	private class param
	{
		public string textureName = "_MainTex";
		public float speedX = 0f;
		public float speedY = 0f;
		Vector2 offset ;

		public Vector2 Offset
		{
			set
			{
				offset = value;
			}
			get
			{
				return offset;
			}
		}

		public void UpdateOffset(float deltaTime)
		{
			offset.x += speedX * deltaTime;
			offset.y += speedY * deltaTime;
		
			// Resets rather than subtracting 1, so any overshoot past 1 is dropped.
			if(offset.x > 1)offset.x = 0;
			if(offset.y > 1)offset.y = 0;
		}
	}

	//------------------------------------

	[SerializeField]
	private param[] mParam;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(mParam == null)return;

		for(int i = 0; i < mParam.Length; i++)
		{
			mParam[i].UpdateOffset(Time.deltaTime);
			transform.renderer.material.SetTextureOffset(mParam[i].textureName, mParam[i].Offset);
		}
	}
}
