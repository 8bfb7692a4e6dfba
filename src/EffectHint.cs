/*
 * Exposes a public float array and has no behavior of its own.
 */
using UnityEngine;

[AddComponentMenu("X/Effect/Hint")]
public class EffectHint : MonoBehaviour
{
    public float[] Times;
}
