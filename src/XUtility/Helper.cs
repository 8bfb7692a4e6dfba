using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// Small GameObject and Transform helpers.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Activates or deactivates only this object (null is ignored).
        /// </summary>
        public static void SetActiveSelf(GameObject go, bool state)
        {
            if (go != null)
            {
                go.SetActive(state);
            }
        }

        /// <summary>
        /// Like NGUITools.SetActive: deactivating touches only the object; activating it also
        /// activates its children, level by level, where all children of an object are inactive.
        /// </summary>
        public static void SetActive(GameObject go, bool state)
        {
            if (go == null)
            {
                return;
            }
            if (state)
            {
                Activate(go.transform);
            }
            else
            {
                go.SetActive(false);
            }
        }

        private static void Activate(Transform t)
        {
            t.gameObject.SetActive(true);
            int count = t.childCount;
            for (int i = 0; i < count; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                {
                    return;
                }
            }
            for (int i = 0; i < count; i++)
            {
                Activate(t.GetChild(i));
            }
        }

        /// <summary>
        /// Mounts child on parent at the parent's origin, unrotated; resetScale also sets its local
        /// scale to one.
        /// </summary>
        public static void Fixto(Transform child, Transform parent, bool resetScale = false)
        {
            child.parent = parent;
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
            if (resetScale)
            {
                child.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// The child of parent with the given name: among the direct children, or with recursive
        /// at any depth (depth first). Null when there is none.
        /// </summary>
        public static Transform FindChild(Transform parent, string name, bool recursive = false)
        {
            if (parent == null)
            {
                return null;
            }
            int count = parent.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                if (recursive)
                {
                    Transform found = FindChild(child, name, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The component of type T on go; with add, one is added when there is none.
        /// </summary>
        public static T GetComponent<T>(GameObject go, bool add = false) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null && add)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Point of the quadratic Bezier curve p0, p1, p2 at t (0..1).
        /// </summary>
        public static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            float u = 1 - t;
            return p0 * (u * u) + p1 * (2 * u * t) + p2 * (t * t);
        }

        public static void DestroyObject(GameObject go)
        {
            Object.Destroy(go);
        }

        public static bool EqualInt(int[] a, int[] b)
        {
            return EqualArray(a, b);
        }

        public static bool EqualVector3(Vector3[] a, Vector3[] b)
        {
            return EqualArray(a, b);
        }

        static bool EqualArray<T>(T[] a, T[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            return System.Linq.Enumerable.SequenceEqual(a, b);
        }

        /// <summary>
        /// Clones prefab under parent at the point t (0..1) of curve, in parent's local space; the
        /// clone keeps the prefab's scale.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, Transform parent, Curve curve, float t)
        {
            GameObject go = Object.Instantiate(prefab) as GameObject;
            Vector3 scale = go.transform.localScale;
            go.transform.parent = parent;
            go.transform.localPosition = curve.GetPoint(t);
            go.transform.localScale = scale;
            return go;
        }

        /// <summary>
        /// Whether a body of height h standing on the segment pos..next (its feet on the segment)
        /// touches the box center ± size.
        /// </summary>
        public static bool EnterRegion(Vector3 pos, Vector3 next, float h, Vector2 center, Vector2 size)
        {
            float minX = Mathf.Min(pos.x, next.x);
            float maxX = Mathf.Max(pos.x, next.x);
            float minY = Mathf.Min(pos.y, next.y);
            float maxY = Mathf.Max(pos.y, next.y) + h;
            return maxX >= center.x - size.x && minX <= center.x + size.x
                && maxY >= center.y - size.y && minY <= center.y + size.y;
        }

        /// <summary>
        /// Hierarchy path of t from its root, "Root/Child/t", as GameObject.Find takes it; "" for
        /// null.
        /// </summary>
        public static string GetFullName(Transform t)
        {
            if (t == null)
            {
                return string.Empty;
            }
            string name = t.name;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                name = p.name + "/" + name;
            }
            return name;
        }
    }

    /// <summary>
    /// How the points of a Curve are joined.
    /// </summary>
    public enum ShapeType
    {
        StraightLine,
        SecondBezierCurve,
    }

    /// <summary>
    /// A path through points: straight segments, or a quadratic Bezier over the first three.
    /// </summary>
    public class Curve
    {
        private readonly Vector3[] points;
        private readonly ShapeType type;

        public Curve(Vector3[] points, ShapeType type)
        {
            this.points = points;
            this.type = type;
        }

        /// <summary>
        /// The point at t (0..1): along the straight segments by length, along the Bezier by t.
        /// </summary>
        internal Vector3 GetPoint(float t)
        {
            if (points == null || points.Length == 0)
            {
                return Vector3.zero;
            }
            if (type == ShapeType.SecondBezierCurve && points.Length > 2)
            {
                return Helper.Bezier(points[0], points[1], points[2], t);
            }
            float total = 0;
            for (int i = 1; i < points.Length; i++)
            {
                total += Distance(points[i - 1], points[i]);
            }
            float left = Mathf.Clamp01(t) * total;
            for (int i = 1; i < points.Length; i++)
            {
                float length = Distance(points[i - 1], points[i]);
                if (left <= length && length > 0)
                {
                    return Vector3.Lerp(points[i - 1], points[i], left / length);
                }
                left -= length;
            }
            return points[points.Length - 1];
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            float x = b.x - a.x;
            float y = b.y - a.y;
            float z = b.z - a.z;
            return Mathf.Sqrt(x * x + y * y + z * z);
        }
    }
}
