/*
 * Draws a one-unit quad with a tinted texture, keeps every plane of the same object name on a
 * single shared material, and hides its renderer when a global view test says it is out of view.
 * The quad is built once. Tint and alpha go into its vertex colors. A material is looked up in or
 * added to the static cache only when the renderer has none, or when a reset forces it.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;

[RequireComponent(typeof(MeshFilter),typeof(MeshRenderer))]
public class CustomPlane : MonoBehaviour {
    [SerializeField]
	private Texture mTexture;
    [SerializeField]
	private Shader mShader;
    [SerializeField]
    private int DrawLayer;
    [SerializeField]
    private Color mColor = Color.white;
    /// <summary>
    /// Answers whether a rectangle, given by its center and half width and half height, is visible.
    /// </summary>
    public delegate bool InPlayerViewDelegate(Vector3 center, float halfWidth, float halfHeight);

	private Material mMaterial;

	private MeshRenderer mRenderer;
	private Mesh mesh;
	/// <summary>
	/// Materials keyed by "CustomPlaneShared" plus the object name, shared by all instances and
	/// kept for the life of the process.
	/// </summary>
	private static Dictionary<string,Material> sharedMaterial = new Dictionary<string, Material>();
	/// <summary>
	/// Last applied alpha, so the Alpha setter does nothing when given the same value again.
	/// </summary>
	private float mAlpha;

	private float mHalfWidth;
	private float mHalfHeight;
	/// <summary>
	/// One test for all planes. While it is null, Update leaves each renderer's enabled state
	/// unchanged.
	/// </summary>
	public static InPlayerViewDelegate InPlayerView;

	public Texture MainTexture {
		get {
			return mTexture;
		}
		set {
			if(mTexture != value) {
				mTexture = value;

				if(mMaterial != null) {
					mMaterial.mainTexture = mTexture;
				}
			}
		}
	}

	private Color[] meshColors = null;

	public Color TextureColor {
		get {
			return mColor;
		}
		set {

			// Vertex colors are written only if the quad exists. Before that, the value is just
			// stored and BuildMesh applies it.
			if(mColor != value && mesh != null && mesh.vertices != null) {
				if(meshColors == null) {
					meshColors = new Color[mesh.vertexCount];
				}
				for(int i = 0, imax = mesh.vertexCount; i < imax; ++i ) {
					meshColors[i] = value;
				}
				mesh.colors = meshColors;
			}

			mColor = value;
			mAlpha = value.a;
		}
	}

	public float Alpha {
		set {
			// Changes only the alpha channel of the stored color and writes the result to every
			// vertex.
			if(mAlpha != value) {
				mColor.a = value;
				if(mesh != null && mesh.vertices != null) {
					if(meshColors == null) {
						meshColors = new Color[mesh.vertexCount];
					}
					for(int i = 0, imax = mesh.vertexCount; i < imax; ++i ) {
						meshColors[i] = mColor;
					}
					mesh.colors = meshColors;
				}
			}
			mAlpha = value;
		}
	}

	void BuildMesh() {
		if(mesh == null) {
			mesh = new Mesh();
			// Quad in the XY plane facing -Z, with UVs mapping the whole texture and the same
			// color at all four corners.
			mesh.vertices = new Vector3[]{new Vector3(-0.5f,0.5f,0),new Vector3(0.5f,0.5f,0),new Vector3(0.5f,-0.5f,0),
				new Vector3(-0.5f,-0.5f,0)};
			mesh.triangles = new int[]{0,1,2,2,3,0};
			mesh.uv = new Vector2[]{new Vector2(0,1),new Vector2(1,1),new Vector2(1,0),new Vector2(0,0)};
			mesh.normals = new Vector3[]{Vector3.back,Vector3.back,Vector3.back,Vector3.back};
			mesh.colors = meshColors = new Color[]{mColor,mColor,mColor,mColor};
			mAlpha = mColor.a;
			MeshFilter filter = GetComponent<MeshFilter>();
			filter.mesh = mesh;
		}

		// A material already on the renderer is used directly. SetMaterial(false) then leaves it
		// in place instead of going to the cache.
		if(mMaterial == null) {
			mRenderer = GetComponent<MeshRenderer>();
			mMaterial = mRenderer.sharedMaterial;
		}

		SetMaterial(false);

		if(mMaterial.mainTexture == null) {
			mMaterial.mainTexture = mTexture;
		}
        // Example: a shader queue of 3000 with DrawLayer 5 gives 3005. Because the material is
        // shared by name, every plane of that name gets the value from the latest call.
        mMaterial.renderQueue = mMaterial.shader.renderQueue + DrawLayer;
	}

	void SetMaterial(bool force) {
		if(force)
			mMaterial = null;

		if(mMaterial == null || force) {
			string materialName = "CustomPlaneShared" + transform.name;
			if(sharedMaterial.ContainsKey(materialName)) {
				Material cached = sharedMaterial[materialName];
				mMaterial = sharedMaterial[materialName];
				mRenderer.sharedMaterial = cached;
				// A cached material that has since been destroyed compares equal to null, so its
				// entry is dropped and a new one is created below.
				if(mMaterial == null)
					sharedMaterial.Remove(materialName);
			}
			if(mMaterial == null) {
				Material created;
				// Falls back to a shader found by name when none is assigned.
				mRenderer.sharedMaterial = created = new Material(mShader == null ? Shader.Find("Custom/Mobile/transparent") : mShader);
				mMaterial = created;
				mMaterial.name = materialName;
				sharedMaterial.Add(materialName,mMaterial);
				mMaterial.mainTexture = mTexture;
                mMaterial.hideFlags = HideFlags.HideInInspector;
			}
		}

		if(mMaterial.mainTexture == null) {
			mMaterial.mainTexture = mTexture;
		}
		// Shaders are compared by name, so an assigned shader replaces the one on a reused
		// material.
		if(mShader != null && mShader.name != mMaterial.shader.name) {
			mMaterial.shader = mShader;
		}
	}
	void Awake() {
		BuildMesh();
		// Overrides a texture the material already had, which BuildMesh alone leaves unchanged.
		if(mTexture != null) {
			mMaterial.mainTexture = mTexture;
		}
	}

	void Start() {
		// The quad spans one unit, so half the world scale is its half size. Example: scale
		// (4,2,1) gives 2 by 1. It is read only here, so later scale changes are not seen.
		mHalfWidth = transform.lossyScale.x / 2;
		mHalfHeight = transform.lossyScale.y / 2;
	}

	void Update() {
		if(InPlayerView != null && mesh != null) {
			if(InPlayerView(transform.position,mHalfWidth,mHalfHeight)) {
				
				if(!renderer.enabled)
					renderer.enabled = true;
			}
			else if(renderer.enabled) {
				renderer.enabled = false;
			}
		}
	}

	void OnDrawGizmosSelected() {
		BuildMesh();
		if(mMaterial != null && mTexture != null) {
			mMaterial.mainTexture = mTexture;
		}
	}

	[ContextMenu("reset texture")]
	void ResetText() {
		mMaterial.mainTexture = mTexture;
	}

	[ContextMenu("reset material")]
	void ResetMaterial() {
		SetMaterial(true);
	}
}
