using UnityEngine;

public class AudoSizeSprite : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Vector3 scale = transform.localScale;
		// Width follows screen aspect at height 640, e.g. 1280x720 gives about 1137.8.
		scale.x = Screen.width * 640f / Screen.height;
		transform.localScale = scale;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
