// Stand-in for the Unity engine: Resources and the asset types (text, textures, materials, shaders, meshes, clips).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // Text assets come from files under Engine.ResourcesPath, prefabs from the host's builders,
    // anything else is a blank asset of the asked type.
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.LoadResource(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Engine.LoadResource(path, typeof(T)) as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // As in Unity: only single assets, never a GameObject (a prefab) or a component.
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset: " + assetToUnload.name + " is a GameObject or Component, not a single asset");
                return;
            }
            Engine.UnloadResource(assetToUnload);
        }

        // Nothing here holds memory worth freeing: the unload is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { done = true };
        }
    }

    public class TextAsset : Object
    {
        private byte[] data;

        public TextAsset()
        {
            data = new byte[0];
        }

        internal TextAsset(byte[] data)
        {
            bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
            this.data = bom ? data[3..] : data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }
    }

    public class Texture : Object
    {
        public virtual int width
        {
            get { return 0; }
        }

        public virtual int height
        {
            get { return 0; }
        }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        private int w;
        private int h;

        public Texture2D(int width, int height)
        {
            w = Math.Max(1, width);
            h = Math.Max(1, height);
            pixels = new Color[w * h];
        }

        public override int width
        {
            get { return w; }
        }

        public override int height
        {
            get { return h; }
        }

        private int Index(int x, int y)
        {
            x %= w;
            y %= h;
            return (y < 0 ? y + h : y) * w + (x < 0 ? x + w : x);
        }

        // Coordinates outside the texture repeat, as with Unity's default wrap mode.
        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public int renderQueue { get; set; } = 2000;

        public static Shader Find(string name)
        {
            // Any name gives a shader here, made and cached on first use, while Unity's
            // Shader.Find returns null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                // The queue is guessed from the name here, while Unity takes a shader's render
                // queue from the Queue tag in the shader itself.
                if (name.ToLowerInvariant().Contains("transparent"))
                {
                    shader.renderQueue = 3000;
                }
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        private int queue = -1;

        public Material() : this(Shader.Find("Diffuse"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            color = source.color;
            queue = source.queue;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;

        public int renderQueue
        {
            get { return queue >= 0 || shader == null ? queue : shader.renderQueue; }
            set { queue = value; }
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            offsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            return offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            scales[propertyName] = scale;
        }

        public Vector2 GetTextureScale(string propertyName)
        {
            return scales.TryGetValue(propertyName, out Vector2 v) ? v : new Vector2(1f, 1f);
        }
    }

    public class Mesh : Object
    {
        private Vector3[] verts = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int vertexCount
        {
            get { return verts.Length; }
        }

        /// <summary>
        /// These hand out and keep the caller's own array, while Unity's Mesh copies triangles, uv,
        /// colors and normals on both get and set.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = verts[0], max = verts[0];
            foreach (Vector3 v in verts)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }
    }

    public class AudioClip : Object
    {
        // No sound data here: one second unless the host sets it.
        public float length { get; set; } = 1f;
    }

    public enum WrapMode
    {
        Default = 0,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        // No key frames here: one second unless the host sets it.
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }
}
