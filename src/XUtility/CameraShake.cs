using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// Shakes the main camera once, from the frame after it is added: the camera's offset swings
    /// ShakeCount times between +Distance and -Distance, ShakeTime seconds a swing, moving each
    /// frame the fraction Speed (per axis, 0..1) of the way to the swing's end; then it goes back.
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        public Vector2 Speed;
        public Vector2 Distance;
        public float ShakeTime;
        public int ShakeCount;

        private Transform target;
        private Vector3 offset;
        private float timer;

        void Start()
        {
            if (Camera.main != null)
            {
                target = Camera.main.transform;
            }
        }

        void LateUpdate()
        {
            if (target == null)
            {
                enabled = false;
                return;
            }
            target.position = target.position - offset;
            timer += Time.deltaTime;
            int swing = ShakeTime > 0 ? (int)(timer / ShakeTime) : ShakeCount;
            if (swing >= ShakeCount)
            {
                offset = Vector3.zero;
                enabled = false;
                return;
            }
            float side = swing % 2 == 0 ? 1f : -1f;
            offset.x += (side * Distance.x - offset.x) * Mathf.Clamp01(Speed.x);
            offset.y += (side * Distance.y - offset.y) * Mathf.Clamp01(Speed.y);
            target.position = target.position + offset;
        }
    }
}
