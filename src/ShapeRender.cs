/*
 * Draws a coin path as editor gizmos. The points, set by ConfigInfo for Coin items, become child
 * marker objects on the first gizmo pass. The path is then drawn through the markers' world
 * positions, either as straight segments or as a curve sampled with Helper.Bezier.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;

public class ShapeRender : MonoBehaviour
{


    /// <summary>
    /// Markers made from points; once they exist, their positions rather than points drive the
    /// drawing.
    /// </summary>
    [HideInInspector]
    public List<Transform> PointTransforms;
    [HideInInspector]
    [SerializeField]
    private Vector3[] points;
    public Vector3[] Points
    {
        get { return points; }
        set { points = value; }
    }
    public ShapeType ShpeType;
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }

    void OnDrawGizmos()
    {

        // Marker children are made only once, from Points; later moves of those markers change the
        // drawn path. The editor's serializer gives the list as empty rather than null.
        if (PointTransforms == null || PointTransforms.Count == 0)
        {
            if (points != null)
            {
                PointTransforms = new List<Transform>();
                for (int i = 0; i < points.Length; i++)
                {
                    GameObject go = new GameObject();
                    go.transform.parent = transform;
                    go.transform.localPosition = points[i];
                    go.transform.localScale = Vector3.one;
                    PointTransforms.Add(go.transform);
                }
            }
            else
            {
                return;
            }
        }

        // Shape types other than these two draw nothing.
        switch (ShpeType)
        {
            case ShapeType.StraightLine:
                {
                    // Joins each marker to the next, so n markers give n-1 segments.
                    if (PointTransforms.Count > 1)
                    {
                        for (int i = 1,max = PointTransforms.Count; i < max; i++)
                        {
                            Gizmos.DrawLine(PointTransforms[i - 1].position, PointTransforms[i].position);
                        }
                    }
                }
                break;
            case ShapeType.SecondBezierCurve:
                {
                    if (PointTransforms.Count > 2)
                    {
                        // Draws 20 segments from the first three markers, each from t = (i-1)/20
                        // to i/20: the first spans 0 to 0.05 and the last 0.95 to 1. Markers after
                        // the third are ignored.
                        for (int i = 1; i <= 20; i++)
                        {
                            Gizmos.DrawLine(Helper.Bezier(PointTransforms[0].position, PointTransforms[1].position, PointTransforms[2].position, (i - 1) / 20f)
                                    , Helper.Bezier(PointTransforms[0].position, PointTransforms[1].position, PointTransforms[2].position, i / 20f));


                        }
                    }
                }
                break;
        }
    }
}
