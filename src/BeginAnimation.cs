/*
 * Shows each texture in turn on the CustomPlane by fading its alpha from 0 up to 1 and back to 0,
 * then calls Over once and turns itself off. For example, with speed 2 each texture takes about
 * one second: half fading in, half fading out.
 */
using UnityEngine;
using XUtility;

[RequireComponent(typeof(CustomPlane))]
public class BeginAnimation : MonoBehaviour {

    public CustomerAction Over = null;
    private CustomPlane customPlane = null;
    private float alpha = 0;
    [SerializeField]
    private float speed = 0;
    [SerializeField]
    private Texture[] texutre = null;
    private int currentIndex = 0;

	// Use this for initialization
	void Start () {
        if (texutre == null || texutre.Length == 0)
        {
            enabled = false;
            return;
        }
        customPlane = transform.GetComponent<CustomPlane>();
        customPlane.MainTexture = texutre[currentIndex];
        customPlane.Alpha = 0;
        alpha = 0;
        // Making speed positive ensures the first phase is a fade-in from the alpha of 0 set
        // above.
        if (speed < 0)
        {
            speed = -speed;
        }
        currentIndex = 0;
	}
	
	// Update is called once per frame
	void Update () {
        alpha += speed*Time.deltaTime;
        // Clamping at 1 and flipping the sign turns the fade-in into a fade-out. The next texture
        // is swapped in only at the bottom, while the plane is invisible.
        if(alpha > 1.0f)
        {
            alpha = 1.0f;
            speed = -speed;
        }
        else if (alpha < 0.0f)
        {
            alpha = 0.0f;
            speed = -speed;
            ++currentIndex;
            // Once the last texture has faded out, Over is invoked. Disabling the component stops
            // Update, so the index never goes past the end of the array.
            if (currentIndex == texutre.Length)
            {
                if (Over != null)
                    Over();
                enabled = false;
                return;
            }
            customPlane.MainTexture = texutre[currentIndex];
        }
            customPlane.Alpha = alpha;
	}
}
