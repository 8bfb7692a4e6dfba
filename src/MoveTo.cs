///////////////////////////////////////////////////////////
/// 相对移动


using UnityEngine;

using XUtility;

/// <summary>
/// A component added at run time that pulls its object toward a target each frame, then calls
/// MoveOver and removes itself.
/// </summary>
public class MoveTo : MonoBehaviour
{
	public XUtility.CustomerAction MoveOver;

    Transform target;
    Vector3 mOffset;
    Vector3 dir;
    float mSpeed;

    public static MoveTo Move(Transform from, Transform dest, Vector3 offset, float speed,CustomerAction over)
    {
        // Returns null without adding anything when either transform is null.
        if (from == null || dest == null)
            return null;

        MoveTo comp = from.gameObject.AddComponent<MoveTo>();

        comp.target = dest;
        comp.mSpeed = speed;
        comp.mOffset = offset;

		comp.MoveOver = over;

        return comp;
    }

	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (target != null)
        {
            // Movement continues only while the object is right of the target. Each frame it
            // covers speed times delta time of the remaining gap to target plus offset, so it
            // slows as it closes in.
            if (transform.position.x > target.position.x)
            {

                dir = (target.position + mOffset) - transform.position;

                transform.position += dir * mSpeed * Time.deltaTime;
                return;
            }

        }

		// Also reached at once if the target is gone.
		if (MoveOver != null)
			MoveOver();

        Destroy(this);
	}
}
