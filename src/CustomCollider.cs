/*
 * Builds a MeshCollider's mesh from stored vertex and triangle arrays, first scaling each vertex
 * by the applied scale and then offsetting it by the applied center. With no stored data it uses a
 * unit square. The mesh is rebuilt when the data, the both-sides setting or the inspector center
 * and scale change. Awake and gizmo drawing copy the inspector values into the applied ones. A
 * build without force is skipped once a mesh exists.
 */
using UnityEngine;

[AddComponentMenu("X/Collider/meshCollider")]
[RequireComponent(typeof(MeshCollider))]
public class CustomCollider : MonoBehaviour {

	private MeshCollider mCollider;

	[HideInInspector,SerializeField]
	private Vector3[] mVeritices;
	[SerializeField,HideInInspector]
	private int[] mTriangles;

	[SerializeField, HideInInspector]
	private MeshCollider meshCollide;
	[SerializeField]
	private Vector3 center = Vector3.zero;
	[SerializeField]
	private Vector3 scale = Vector3.one;
	/// <summary>
	/// Applied offset and scale used by BuildMesh; OnDrawGizmosSelected compares them with center
	/// and scale to detect inspector edits.
	/// </summary>
	private Vector3 mCenter = Vector3.zero;
	private Vector3 mScale = Vector3.one;
	[HideInInspector,SerializeField]
	private Mesh colliderMesh;
	private bool bothSide = false;
	public Vector3[] Veritices {
		get {
			return mVeritices;
		}
		set {
			// Skips the rebuild when XUtility.Helper.EqualVector3 reports the new array equal to
			// the stored one.
			if(XUtility.Helper.EqualVector3(mVeritices,value))
				return;
			mVeritices = value;
			BuildMesh(true);
		}
	}
	
	public int[] Triangles {
		get {
			return mTriangles;
		}
		set {
			if(XUtility.Helper.EqualInt(mTriangles,value))
				return;
			mTriangles = value;
			BuildMesh(true);
		}
	}

	public bool BothSide {
		get {
			return bothSide;
		}
		set {

			if(bothSide != value) {
				if(value) {
					// Doubles the index list, leaving the first half as is.
					int[] tris = new int[2 * mTriangles.Length];
					for(int i = 0,imax = mTriangles.Length;i < imax; ++i) {
						tris[i] = mTriangles[i];
					}
					// Fills the second half with the first half in reverse. Each face then appears
					// again with opposite winding, so it collides from both sides. Example:
					// {0,1,2} becomes {0,1,2,2,1,0}.
					for(int i = mTriangles.Length,imax = tris.Length - 1;i <= imax; ++i) {
						tris[i] = tris[imax - i];
					}
					mTriangles = tris;
					colliderMesh.triangles = mTriangles;
				}
				else {
					// Turning it off keeps only the first half, which undoes the doubling above.
					int[] tris = new int[mTriangles.Length / 2];
					for(int i = 0,imax = tris.Length;i < imax; ++i) {
						tris[i] = mTriangles[i];
					}
					mTriangles = tris;
					colliderMesh.triangles = mTriangles;
				}
				bothSide = value;
			}
		}
	}
	public MeshCollider MCollider {
		get {
			
			if(mCollider == null) {
				mCollider = GetComponent<MeshCollider>();
			}
			return mCollider;
		}
	}

	/// <summary>
	/// Marks a rebuild only when either array differs. With no changes, a mesh is still built if
	/// none exists yet.
	/// </summary>
	public void BuildMesh(Vector3[] veritices,int[] triangles) {
		bool build = false;
		if(!XUtility.Helper.EqualVector3(mVeritices,veritices)) {
			build = true;
			mVeritices = veritices;
		}
		if(!XUtility.Helper.EqualInt(mTriangles,triangles)) {
			build = true;
			mTriangles = triangles;
		}

		BuildMesh(build);
	}
	private void BuildMesh(bool force) {
		// With no force, an existing mesh is kept as is.
		if(colliderMesh != null && !force)
			return;

		if(mVeritices == null || mTriangles == null || mVeritices.Length == 0 || mTriangles.Length == 0) {
			// Falls back to a unit square in the XZ plane at y = 0 when either array is missing or
			// empty.
			mVeritices = new Vector3[]{new Vector3(-0.5f,0,-0.5f),new Vector3(-0.5f,0,0.5f),new Vector3(0.5f,0,0.5f),
				new Vector3(0.5f,0,-0.5f)};
			mTriangles = new int[]{0,1,2,0,2,3};
		}
		// The mesh made by the last build is released before a new one replaces it.
		if(colliderMesh != null)
			DestroyImmediate(colliderMesh);
		colliderMesh = new Mesh();
		colliderMesh.hideFlags = HideFlags.DontSave;
		colliderMesh.vertices = mVeritices;
		colliderMesh.triangles = mTriangles;
		// Scaling runs before the offset. Example: vertex (0.5,0,0.5) with scale (2,1,2) and
		// center (0,1,0) becomes (1,0,1), then (1,1,1).
		if(mScale != Vector3.one) {
			Vector3 []veritices = colliderMesh.vertices;
			for(int i = 0,imax = mVeritices.Length;i < imax; ++i) {
				veritices[i].Scale(mScale);
			}
			colliderMesh.vertices = veritices;
		}

		if(mCenter != Vector3.zero) {
			Vector3 []veritices = new Vector3[mVeritices.Length];
			for(int i = 0,imax = mVeritices.Length;i < imax;++i) {
				veritices[i] = colliderMesh.vertices[i] + mCenter;
			}
			colliderMesh.vertices = veritices;
		}
		
		// Bounds must be recomputed after the vertices move, or the collider would keep the
		// unscaled extents.
		colliderMesh.RecalculateBounds();

		meshCollide = collider as MeshCollider;
		meshCollide.sharedMesh = colliderMesh;

	}


	void Awake() { 
		mCenter = center;
		mScale = scale;
		BuildMesh(false);
	}

	void OnDrawGizmosSelected() {

		// center and scale are copied at Awake and here, so inspector changes take effect while the
		// object is selected in the editor.
		if(mCenter != center || mScale != scale) {
			mCenter = center;
			mScale = scale;
			BuildMesh(true);
		}
		else
			BuildMesh(false);
	}
}
