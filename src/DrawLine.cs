/*
 * Draws a two-vertex line between a pinned point and this object's moving position. ToPoint pins
 * the second vertex to the given point and lets the first follow the transform. FromPoint does the
 * reverse. Update rewrites the moving vertex each frame, chosen by DynamicIndex. Direction and
 * Reverse compare the current line vector with the one captured when drawing began. Start must run
 * before either call, since it fetches the LineRenderer they use.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class DrawLine : MonoBehaviour
{
    delegate Vector3 GetCurrentDirDelegate();

    private LineRenderer lineRender;

    private int vertexCount = 2;
    private Vector3[] points = new Vector3[2];

    private int DynamicIndex;
    private Vector3 startDirection;

    [SerializeField]
    private Shader mShader;

    [SerializeField]
    private Texture mTexture;

    // anchor
    [SerializeField]
    private Transform mAnchor;
    /// <summary>
    /// Falls back to this object's own transform when no anchor is assigned, and caches that in
    /// mAnchor.
    /// </summary>
    public Transform Anchor
    {
        get
        {
            if (mAnchor == null)
                mAnchor = transform;
            return mAnchor;
        }

        set
        {
            mAnchor = value;
        }
    }

    GetCurrentDirDelegate getCurrentDir;


    public bool Drawing
    {
        get
        {
            return (lineRender.enabled);
        }
    }

    public Vector3 Direction
    {
        get
        {
            // Either way the vector runs from start to end: from the anchor to the pinned end when
            // vertex 0 moves, and from the pinned start to the anchor when vertex 1 moves. The -1
            // state before any draw takes the second form.
            if (DynamicIndex == 0)
            {
                return points[1] - Anchor.position;
            }
            else
            {
                return Anchor.position - points[0];
            }
        }
    }

    public bool Reverse
    {
        get
        {
            // X is compared only when its starting value is more than 0.1 away from zero, and
            // Mathf.Sign returns 1 for zero. Example: a start of (0.05, 2) and a current direction
            // of (-1, 3) give false, because x is skipped and both y signs are 1.
            if (((startDirection.x > 0.1f || startDirection.x < -0.1f) && Mathf.Sign(startDirection.x) != Mathf.Sign(Direction.x)) ||
                Mathf.Sign(startDirection.y) != Mathf.Sign(Direction.y))
                return true;
            else
                return false;
        }
    }

    public void ToPoint(Vector3 point)
    {
        SetStartPoint(transform.position);
        SetEndPoint(point);
        DynamicIndex = 0;

        getCurrentDir = currentDirRepleaceZero;
        startDirection = point - Anchor.position;

        lineRender.enabled = true;
    }

    public void FromPoint(Vector3 point)
    {
        SetStartPoint(point);
        SetEndPoint(transform.position);
        DynamicIndex = 1;

        getCurrentDir = currentDirRepleaceOne;
        startDirection = Anchor.position - point;

        lineRender.enabled = true;
    }

    /// <summary>
    /// Only hides the line; DynamicIndex is kept, so Update still moves the vertex.
    /// </summary>
    public void Stop()
    {
        if (Drawing)
        {
            lineRender.enabled = false;
        }
    }

    void SetStartPoint(Vector3 point)
    {
        points[0] = point;
        lineRender.SetPosition(0, point);
    }

    void SetEndPoint(Vector3 point)
    {
        points[1] = point;
        lineRender.SetPosition(1, point);
    }

    void Start()
    {
        // -1 keeps Update from moving any vertex until ToPoint or FromPoint picks one.
        DynamicIndex = -1;
        lineRender = transform.GetComponent<LineRenderer>();
        lineRender.receiveShadows = false;
        lineRender.castShadows = false;
        lineRender.SetWidth(0.05f, 0.1f);
        lineRender.material = new Material(mShader == null ? Shader.Find("Custom/Mobile/SelfIllu") : mShader);
        lineRender.material.mainTexture = mTexture;
        lineRender.SetVertexCount(vertexCount);

        SetStartPoint(Vector3.one);
        SetEndPoint(Vector3.one);
    }

    void Update()
    {
        if (DynamicIndex != -1)
        {
            points[DynamicIndex] = transform.position;
            lineRender.SetPosition(DynamicIndex, points[DynamicIndex]);
        }
    }

    Vector3 currentDirRepleaceZero()
    {
        return points[1] - Anchor.position;
    }

    Vector3 currentDirRepleaceOne()
    {
        return Anchor.position - points[0];
    }
}
