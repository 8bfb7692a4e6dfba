/*
 * Holds a position and a rotation as public serialized vectors for other components to read.
 */
using UnityEngine;

public class GuideParam : MonoBehaviour
{
    public Vector3 Pos;
    public Vector3 Rot;
}
