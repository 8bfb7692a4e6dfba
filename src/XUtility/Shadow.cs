using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// The player's blob shadow: Size (0..1) scales it from its own size down to nothing, Alpha
    /// (0..1) is the opacity of its material.
    /// </summary>
    public class Shadow : MonoBehaviour
    {
        private Vector3 fullScale;
        private float size = 1;
        private float alpha = 1;

        public float Size
        {
            get { return size; }
            set
            {
                size = Mathf.Clamp01(value);
                transform.localScale = fullScale * size;
            }
        }

        public float Alpha
        {
            get { return alpha; }
            set
            {
                alpha = Mathf.Clamp01(value);
                if (renderer != null)
                {
                    Color color = renderer.material.color;
                    color.a = alpha;
                    renderer.material.color = color;
                }
            }
        }

        void Awake()
        {
            fullScale = transform.localScale;
        }
    }
}
