/*
 * Horizontal walk surfaces that moving objects can land on, kept in a static table from Awake
 * until destroy. Each surface is a line at TriggerCenter with half-width TriggerSize, fixed in
 * Start. Colliders tests a movement step against each surface until one reports a landing, and
 * returns the snapped position.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("X/Imtems/WalkTrigger")]
public class WalkCollider : MonoBehaviour
{
	static uint guid = 0;
	public Vector2 TriggerCenter;
	public float TriggerSize;
	public bool ForceUp = false;

	float left;
	float right;

	uint mGuid;

	static Hashtable walks = new Hashtable();

	public static bool Colliders(Vector3 pos,Vector3 nextPos,float height, out Vector3 newPos)
	{
		// When nothing is hit, newPos is the unchanged next position.
		newPos = nextPos;
		foreach (WalkCollider w in walks.Values)
		{
			if (w.Collider(pos,nextPos,height,out newPos))
				return true;
		}
		return false;
	}


	public bool Collider(Vector3 pos, Vector3 nextPos,float height,out Vector3 newPos)
	{
		newPos = nextPos;
		// Hits when the step passes downward through the line, or, with ForceUp, when the end
		// point is below the line by no more than height. Either end must lie within the line's x
		// range. For a line at y 2 and height 1.5, an end at y 1 is lifted to 2.
		if ( ((pos.y >= side.y && nextPos.y <= side.y) || (ForceUp && nextPos.y < side.y && side.y - nextPos.y <= height)) && (pos.x >= left && pos.x <= right || nextPos.x >= left && nextPos.x <= right ) )
		{
			newPos.y = side.y;
			return true;
		}
		return false;
	}

	void Awake()
	{
		guid++;

		if (guid == uint.MaxValue)
			guid = 0;

		mGuid = guid;
		walks.Add(mGuid, this);
	}

	Vector3 side;
	void Start()
	{
		// The surface is fixed where the object stands in Start, and later motion of the object is
		// not followed.
		side = transform.position;
		side.x += TriggerCenter.x;
		side.y += TriggerCenter.y;

		left = side.x - TriggerSize;
		right = side.x + TriggerSize;
	}

	void OnDestroy()
	{
		if (walks.Contains(mGuid))
			walks.Remove(mGuid);
	}

	Vector3 lineStart;
	Vector3 lineEnd;

	void OnDrawGizmosSelected()
	{
		lineStart = transform.position;
		lineStart.x += TriggerCenter.x;
		lineStart.y += TriggerCenter.y;

		lineEnd = lineStart;
		lineStart.x -= TriggerSize;
		lineEnd.x += TriggerSize;

		Gizmos.DrawLine(lineStart, lineEnd);
	}
}
