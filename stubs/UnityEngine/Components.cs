// Stand-in for the Unity engine: the built-in components (renderers, camera, colliders, physics, audio, animation, particles).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---- rendering: data only, nothing is drawn ----

    public class Renderer : Component
    {
        private Material shared;
        private bool instanced;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                instanced = false;
            }
        }

        // The renderer's own copy of its material, made on first use as in Unity.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Material() : new Material(shared);
                    instanced = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                instanced = true;
            }
        }

        public Bounds bounds
        {
            // A zero-size box at the transform's position here, unlike Unity, which gives the
            // world-space box around what the renderer draws.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];
        private float startWidth = 1f;
        private float endWidth = 1f;

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            // Returns the shared mesh itself, so edits reach every filter that uses it, while
            // Unity's mesh getter first gives this filter its own copy.
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0
    }

    public class ParticleSystem : Component
    {
        private bool playing;

        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;

        /// <summary>
        /// Stays true until Stop here, while in Unity a non-looping system stops playing on its own
        /// once its duration ends and its particles die.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        public Camera()
        {
            cameras.Add(this);
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }

        private static float aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                Camera first = null;
                foreach (Camera c in cameras)
                {
                    if (c.gameObject == null || c.gameObject.isAsset || !c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.tag == "MainCamera")
                    {
                        return c;
                    }
                    // Unity returns null when no enabled camera is tagged "MainCamera", so this
                    // untagged fallback is the stub's own.
                    if (first == null)
                    {
                        first = c;
                    }
                }
                return first;
            }
        }

        // Half extents of the view at a depth in front of the camera.
        private Vector2 HalfView(float z)
        {
            float hh = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector2(hh * aspect, hh);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(local.z);
            float x = half.x == 0f ? 0.5f : (local.x / half.x + 1f) * 0.5f;
            float y = half.y == 0f ? 0.5f : (local.y / half.y + 1f) * 0.5f;
            return new Vector3(x, y, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

    }

    // ---- physics: there is no collision geometry ----

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds
        {
            // A zero-size box at the transform's position, while in Unity it is the world-space
            // box enclosing the collider's shape.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        public override Bounds bounds
        {
            // Scaled but not rotated, while Unity gives the axis-aligned box around the rotated
            // collider, which grows as the collider turns.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 center { get; set; }
        public bool isTrigger { get; set; }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Below = 4
    }

    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }

        // Nothing to collide with: the transform moves by the whole motion.
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            // Below never comes back, so a test of the result for landing is always false, while
            // Unity sets Below when the move touches something beneath.
            return CollisionFlags.None;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // Never hits anything, and hitInfo stays default, while Unity reports the closest
            // collider along the ray.
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    // ---- audio: no sound, but playback lasts as long as the clip (in real time) ----

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null)
                {
                    return false;
                }
                // Ends after clip.length real seconds whatever the pitch, while in Unity a pitch
                // of 2 plays the clip in half that time.
                if (!loop && Time.realtimeSinceStartup - startTime >= clip.length)
                {
                    playing = false;
                }
                return playing;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            startTime = Time.realtimeSinceStartup + delay;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Pause()
        {
            // Same as Stop here, so the position is lost, while Unity's Pause keeps the playback
            // position.
            playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    // ---- legacy animation: clips have lengths and play out in scaled time ----

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public sealed class AnimationState
    {
        internal Animation owner;
        internal bool playing;
        private float stateTime;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return clip.length; }
        }

        public bool enabled
        {
            get
            {
                owner.Sync();
                return playing;
            }
            set
            {
                owner.Sync();
                playing = value;
            }
        }

        public float time
        {
            get
            {
                owner.Sync();
                return stateTime;
            }
            set
            {
                owner.Sync();
                stateTime = value;
            }
        }

        public float normalizedTime
        {
            get { return length == 0f ? 1f : time / length; }
            set { time = value * length; }
        }

        internal float RawTime
        {
            get { return stateTime; }
            set { stateTime = value; }
        }
    }

    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private List<AnimationState> queue = new List<AnimationState>();
        private AnimationClip defaultClip;
        private float syncTime;

        public WrapMode wrapMode { get; set; }

        // The default clip; one named "Take 001" exists on demand.
        public AnimationClip clip
        {
            get
            {
                if (defaultClip == null)
                {
                    // Unity returns null here when no default clip is set.
                    defaultClip = this["Take 001"].clip;
                }
                return defaultClip;
            }
            set { defaultClip = value; }
        }

        // A clip asked by name exists on demand with the default length unless one was added.
        public AnimationState this[string name]
        {
            get
            {
                // Unity returns null for a name that has no added clip.
                if (!states.TryGetValue(name, out AnimationState state))
                {
                    Sync();
                    state = new AnimationState { owner = this, name = name, clip = new AnimationClip { name = name } };
                    states[name] = state;
                }
                return state;
            }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                foreach (AnimationState s in states.Values)
                {
                    if (s.playing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool Play()
        {
            return Play(clip.name, PlayMode.StopSameLayer);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        public bool Play(string animation, PlayMode mode)
        {
            Sync();
            AnimationState state = this[animation];
            foreach (AnimationState s in states.Values)
            {
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
                {
                    s.playing = false;
                    s.RawTime = 0f;
                }
            }
            if (!state.playing)
            {
                state.playing = true;
                state.RawTime = 0f;
            }
            // Always true, even for a name never added, while Unity returns false when the
            // animation cannot be played.
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>
        /// fadeLength is ignored and the switch is immediate, while Unity blends the weights over
        /// fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation, PlayMode.StopSameLayer);
        }

        public AnimationState PlayQueued(string animation)
        {
            return PlayQueued(animation, QueueMode.CompleteOthers);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            // Queues and returns the named state itself, while Unity's PlayQueued plays a new copy
            // of the state, so the same clip can be queued twice independently.
            AnimationState state = this[animation];
            if (queue == QueueMode.PlayNow || !isPlaying)
            {
                Play(animation, PlayMode.StopSameLayer);
            }
            else
            {
                this.queue.Add(state);
            }
            return state;
        }

        public AnimationState CrossFadeQueued(string animation)
        {
            // Queues with no blend, while Unity cross-fades into the queued clip.
            return PlayQueued(animation, QueueMode.CompleteOthers);
        }

        public void Stop()
        {
            Sync();
            queue.Clear();
            foreach (AnimationState s in states.Values)
            {
                s.playing = false;
                s.RawTime = 0f;
            }
        }

        // Advances the playing states to the current time; a queued clip starts when the others end.
        internal void Sync()
        {
            float dt = Time.time - syncTime;
            syncTime = Time.time;
            Advance(dt);
        }

        private void Advance(float dt)
        {
            bool any = false;
            float left = dt;
            foreach (AnimationState s in states.Values)
            {
                if (!s.playing)
                {
                    continue;
                }
                float t = s.RawTime + dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                {
                    s.RawTime = t;
                    any = true;
                }
                else if (mode == WrapMode.ClampForever)
                {
                    s.RawTime = Math.Min(t, s.length);
                    any = true;
                }
                else if (s.speed > 0f && t >= s.length)
                {
                    left = Math.Min(left, (t - s.length) / s.speed);
                    s.playing = false;
                    s.RawTime = 0f;
                }
                else
                {
                    s.RawTime = t;
                    any = true;
                }
            }
            if (!any && queue.Count > 0)
            {
                AnimationState next = queue[0];
                queue.RemoveAt(0);
                next.playing = true;
                next.RawTime = 0f;
                Advance(left);
            }
        }
    }
}
