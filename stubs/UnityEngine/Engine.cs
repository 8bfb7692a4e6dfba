// Stand-in for the Unity engine: the player's host side (frame loop, life-cycle messages, scene and prefab loading, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private enum BuildMode
        {
            None,
            Scene,
            Prefab
        }

        private sealed class Scene
        {
            public int Index;
            public string Name;
            public Action Build;
        }

        private sealed class PendingLoad
        {
            public int Index;
            public bool Additive;
            public AsyncOperation Operation;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        private const int PlaceholderDepth = 3;

        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        private static readonly Dictionary<int, Scene> scenes = new Dictionary<int, Scene>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> blankAssets = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly List<KeyValuePair<string, int>> payAnswers = new List<KeyValuePair<string, int>>();

        private static BuildMode building = BuildMode.None;
        private static List<Component> buildComponents;
        private static int suspend;
        private static string payTarget;
        private static string payMethod;

        public static string ResourcesPath { get; set; } = "Resources";

        public static string PlayerPrefsPath
        {
            get { return PlayerPrefs.FilePath; }
            set { PlayerPrefs.FilePath = value; }
        }

        public static bool Quitting { get; internal set; }

        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                foreach (GameObject go in sceneObjects.ToArray())
                {
                    if (!go.destroyed)
                    {
                        yield return go;
                    }
                }
            }
        }

        internal static bool BuildingPrefab
        {
            get { return building == BuildMode.Prefab; }
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes[index] = new Scene { Index = index, Name = name, Build = build };
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        // Loads at once (the host calls it between frames).
        public static void LoadScene(int index)
        {
            DoLoad(index, false);
        }

        public static void PressKey(KeyCode key)
        {
            Input.pendingKeys.Add(key);
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.frameKeys.Clear();
            Input.frameKeys.UnionWith(Input.pendingKeys);
            Input.pendingKeys.Clear();

            RunPendingLoads();
            AnswerPayments();
            RunStarts();
            if (Input.frameKeys.Contains(KeyCode.Mouse0))
            {
                MouseDown();
            }
            // Only Update and LateUpdate passes run each step. No FixedUpdate is ever sent,
            // whereas Unity calls it on its fixed timestep, possibly several times per frame.
            RunPass("Update");
            RunCoroutines();
            RunInvokes();
            RunPass("LateUpdate");
            RunGUI();
            RunDestroyQueue();
            sceneObjects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
            Input.frameKeys.Clear();
        }

        // As Unity does: a behaviour enabled during the pass gets its first call on the next frame.
        private static void RunPass(string method)
        {
            foreach (MonoBehaviour mb in behaviours.FindAll(b => b.started && IsRunning(b)))
            {
                if (IsRunning(mb))
                {
                    Call(mb, method);
                }
            }
        }

        // Presses the immediate-mode GUI button with this label on the next frame; false if the
        // last frame drew no such button.
        public static bool PressButton(string label)
        {
            if (!GUILayout.drawn.Contains("(" + label + ")"))
            {
                return false;
            }
            GUILayout.pressed = label;
            return true;
        }

        // The controls the last frame's OnGUI calls drew: "(label)" for a button, "\"text\"" for a text area.
        public static IReadOnlyList<string> GUIControls
        {
            get { return GUILayout.drawn; }
        }

        private static void RunGUI()
        {
            GUILayout.drawn.Clear();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && IsRunning(mb))
                {
                    // OnGUI is called once per script per step here. Unity calls it several times
                    // per frame, at least once for layout and once for repaint, plus once for each
                    // input event, so code that counts OnGUI calls sees different numbers.
                    Call(mb, "OnGUI");
                }
            }
            GUILayout.pressed = null;
        }

        // ---- registration and life cycle ----

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                sceneObjects.Add(go);
            }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (building != BuildMode.None && buildComponents != null)
            {
                buildComponents.Add(c);
            }
            if (c is MonoBehaviour mb && !go.isAsset)
            {
                behaviours.Add(mb);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && t != typeof(Transform) && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (suspend == 0 && !go.isAsset && go.activeInHierarchy)
            {
                Activate(c);
            }
            return c;
        }

        // As Unity does before Update: a mouse press sends OnMouseDown to a script whose object's
        // collider lies under the mouse, seen through the main camera (a box in x and y).
        private static void MouseDown()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && IsRunning(mb) && FindMethod(mb.GetType(), "OnMouseDown", false) != null && UnderPoint(mb.gameObject, point))
                {
                    Call(mb, "OnMouseDown");
                    // Stops at the first script in behaviour list order whose object's box
                    // contains the point, and calls only that one script. Unity casts a ray from
                    // the camera, takes the nearest collider it hits, and sends OnMouseDown to
                    // every script on that collider's object. Depth (z) is also ignored here.
                    return;
                }
            }
        }

        private static bool UnderPoint(GameObject go, Vector3 point)
        {
            Bounds box;
            BoxCollider2D box2D = go.GetComponent<BoxCollider2D>();
            Collider collider = go.GetComponent<Collider>();
            if (box2D != null && box2D.enabled)
            {
                box = new Bounds(go.transform.TransformPoint(box2D.center), Vector3.Scale(box2D.size, go.transform.lossyScale));
            }
            else if (collider != null && collider.enabled)
            {
                box = collider.bounds;
            }
            else
            {
                return false;
            }
            return Math.Abs(point.x - box.center.x) <= box.extents.x && Math.Abs(point.y - box.center.y) <= box.extents.y;
        }

        private static bool IsRunning(Behaviour b)
        {
            return !b.destroyed && b.enabledFlag && b.owner.activeInHierarchy;
        }

        private static void Activate(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed)
            {
                return;
            }
            if (b is MonoBehaviour mb && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed || !mb.owner.activeInHierarchy)
                {
                    return;
                }
            }
            if (b.enabledFlag && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        private static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Deactivate(c);
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    DeactivateTree(child.gameObject);
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (suspend > 0 || go.isAsset || go.destroyed)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            if (now)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (suspend > 0 || b.owner == null || b.owner.isAsset || b.destroyed || !b.owner.activeInHierarchy)
            {
                return;
            }
            if (b.enabledFlag)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && mb.awoken && IsRunning(mb))
                    {
                        mb.started = true;
                        any = true;
                        if (Call(mb, "Start") is IEnumerator routine)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        // ---- messages by name ----

        private static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methodCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo none = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null)
                    {
                        none = m;
                    }
                    else if (n == 1 && one == null)
                    {
                        one = m;
                    }
                }
            }
            MethodInfo found = withArg ? (one ?? none) : (none ?? one);
            methodCache[key] = found;
            return found;
        }

        private static object Invoke(Component target, MethodInfo m, object value, out bool ok)
        {
            ok = true;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            ok = false;
            return null;
        }

        // Life-cycle message: a parameterless method found by name.
        private static object Call(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, false);
            if (m == null || m.GetParameters().Length != 0)
            {
                return null;
            }
            return Invoke(b, m, null, out bool ok);
        }

        internal static object CallByName(MonoBehaviour mb, string name, object value, bool logMissing)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value != null);
            if (m == null)
            {
                if (logMissing)
                {
                    Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + ", which does not exist.");
                }
                return null;
            }
            return Invoke(mb, m, value, out bool ok);
        }

        // SendMessage to every script of one object; true if any has the method.
        internal static bool Deliver(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                {
                    continue;
                }
                MethodInfo m = FindMethod(mb.GetType(), name, value != null);
                if (m != null)
                {
                    received = true;
                    Invoke(mb, m, value, out bool ok);
                }
            }
            return received;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!mb.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, routine = routine };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done)
            {
                coroutines.Add(co);
            }
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    co.resumeTime = Time.time + w.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.yieldFrame)
            {
                return false;
            }
            switch (co.waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= co.resumeTime;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    // Any other yielded value, null included, resumes on the next step's coroutine
                    // pass. Unity resumes a WaitForEndOfFrame later in the same frame, and no such
                    // same-frame case exists here.
                    return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.owner.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co))
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == mb)
                {
                    co.done = true;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = mb, Method = method, Due = Time.time + delay, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (e.Owner == mb && e.Method == method)
                {
                    e.Cancelled = true;
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.Cancelled || e.Owner.destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.time < e.Due)
                {
                    continue;
                }
                if (e.Repeat > 0f)
                {
                    e.Due += e.Repeat;
                }
                else
                {
                    e.Cancelled = true;
                }
                CallByName(e.Owner, e.Method, null, true);
            }
            invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- destroying ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if ((object)obj != null && !obj.destroyed)
            {
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void RunDestroyQueue()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<Object> due = new List<Object>();
                destroyQueue.RemoveAll(p =>
                {
                    if (p.Key.destroyed)
                    {
                        return true;
                    }
                    if (p.Value <= Time.time)
                    {
                        due.Add(p.Key);
                        return true;
                    }
                    return false;
                });
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Finish(c);
                    }
                }
                Transform parent = go.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                Finish(c);
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        private static void Finish(Component c)
        {
            Deactivate(c);
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
            {
                Call(mb, "OnDestroy");
            }
        }

        // ---- scenes ----

        internal static int SceneIndex(string name)
        {
            foreach (Scene s in scenes.Values)
            {
                if (s.Name == name)
                {
                    return s.Index;
                }
            }
            Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
            return -1;
        }

        // Frames an asynchronous scene load takes, its progress rising meanwhile.
        internal const int AsyncLoadFrames = 6;

        internal static AsyncOperation QueueLoad(int index, bool additive, int frames = 1)
        {
            AsyncOperation op = new AsyncOperation { length = frames };
            pendingLoads.Add(new PendingLoad { Index = index, Additive = additive, Operation = op });
            return op;
        }

        private static void RunPendingLoads()
        {
            while (pendingLoads.Count > 0 && ++pendingLoads[0].Operation.frames >= pendingLoads[0].Operation.length)
            {
                PendingLoad load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                DoLoad(load.Index, load.Additive);
                load.Operation.done = true;
            }
        }

        private static void DoLoad(int index, bool additive)
        {
            if (!scenes.TryGetValue(index, out Scene scene))
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it is not registered.");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in AllObjects)
                {
                    if (go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            List<Component> placed = Build(BuildMode.Scene, () => scene.Build());
            if (suspend == 0)
            {
                foreach (Component c in placed)
                {
                    if (!c.destroyed && c.owner.activeInHierarchy)
                    {
                        Activate(c);
                    }
                }
            }
        }

        // Runs a builder with life-cycle messages held back, then fills the placeholders.
        private static List<Component> Build(BuildMode mode, Action build)
        {
            BuildMode savedMode = building;
            List<Component> saved = buildComponents;
            List<Component> placed = new List<Component>();
            building = mode;
            buildComponents = placed;
            suspend++;
            try
            {
                build();
                FillPlaceholders(placed);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                suspend--;
                building = savedMode;
                buildComponents = saved;
            }
            if (saved != null && savedMode != BuildMode.None)
            {
                saved.AddRange(placed);
            }
            return placed;
        }

        private static void FillPlaceholders(List<Component> placed)
        {
            Dictionary<Component, int> depth = new Dictionary<Component, int>();
            for (int i = 0; i < placed.Count; i++)
            {
                Component c = placed[i];
                if (c is Transform || c.destroyed || c.GetType().Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                depth.TryGetValue(c, out int d);
                if (d >= PlaceholderDepth)
                {
                    continue;
                }
                int before = placed.Count;
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || (object)f.GetValue(c) != null)
                    {
                        continue;
                    }
                    // Unity leaves an unassigned serialized reference null after loading a scene
                    // or prefab. Here a missing Object-typed field is filled instead: a component
                    // or GameObject field gets a new child object named after the field, and an
                    // asset field gets a blank asset. Filling continues into the new components
                    // for up to PlaceholderDepth levels.
                    Object blank = Placeholder(f.FieldType, f.Name, c.transform);
                    if ((object)blank != null)
                    {
                        f.SetValue(c, blank);
                    }
                }
                for (int j = before; j < placed.Count; j++)
                {
                    depth[placed[j]] = d + 1;
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static Object Placeholder(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                GameObject child = new GameObject(name);
                child.transform.SetParent(parent, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                if (type == typeof(Transform))
                {
                    return child.transform;
                }
                return child.AddComponent(type);
            }
            return BlankAsset(type, name);
        }

        internal static Object BlankAsset(Type type, string name)
        {
            Object o;
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                o = new Texture2D(1, 1);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                o = ScriptableObject.CreateInstance(type);
            }
            else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                return null;
            }
            o.name = name;
            return o;
        }

        // ---- resources ----

        internal static Object LoadResource(string path, Type type)
        {
            if (prefabBuilders.ContainsKey(path) && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject prefab = Prefab(path);
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string ext in new[] { ".txt", ".bytes", ".json" })
                {
                    string file = Path.Combine(ResourcesPath, path + ext);
                    if (File.Exists(file))
                    {
                        return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            // Unity's Resources.Load returns null when nothing exists at the path. Here only a
            // TextAsset request returns null. Any other type with no registered prefab or matching
            // file gets a blank object or asset, cached per path and type, so repeated loads
            // return the same instance until it is destroyed or unloaded.
            string key = path + "|" + type.FullName;
            if (blankAssets.TryGetValue(key, out Object cached) && !cached.destroyed)
            {
                return cached;
            }
            string name = Path.GetFileName(path);
            Object blank = null;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Build(BuildMode.Prefab, () =>
                {
                    GameObject go = new GameObject(name);
                    blank = type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type) ?? go.AddComponent(type);
                });
            }
            else
            {
                blank = BlankAsset(type, name);
            }
            if ((object)blank != null)
            {
                blankAssets[key] = blank;
            }
            return blank;
        }

        internal static void UnloadResource(Object asset)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(blankAssets))
            {
                if (ReferenceEquals(pair.Value, asset))
                {
                    blankAssets.Remove(pair.Key);
                }
            }
        }

        private static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab) && !prefab.destroyed)
            {
                return prefab;
            }
            Build(BuildMode.Prefab, () => prefab = prefabBuilders[path]());
            prefabs[path] = prefab;
            return prefab;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.owner;
            if (source == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            suspend++;
            try
            {
                root = CloneTree(source, null, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                    if (pair.Key is Behaviour b)
                    {
                        ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
                    }
                }
            }
            finally
            {
                suspend--;
            }
            root.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            if (suspend == 0 && !root.isAsset && root.activeInHierarchy)
            {
                ActivateTree(root);
            }
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = BlankAsset(original.GetType(), original.name + "(Clone)");
            if ((object)copy == null)
            {
                throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            }
            CopyFields(original, copy, original.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies what Unity's serialization would carry; references into the copied tree point at the copies.
        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    // Auto-property backing fields count as serialized here. Unity serializes them
                    // only when they are marked with [field: SerializeField].
                    bool serialized = engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.Name.Contains("k__BackingField");
                    object value = f.GetValue(source);
                    Type ft = f.FieldType;
                    // Null values, value types, strings and Object references are copied even for
                    // private fields without SerializeField, because this branch does not check
                    // serialized. Unity's Instantiate gives such non-serialized fields their
                    // initializer values instead of the source's current ones.
                    if (value == null || ft.IsValueType || ft == typeof(string) || value is Object)
                    {
                        f.SetValue(target, CopyValue(value, map, 0));
                    }
                    else if (serialized && (value is Array || value is IList || value.GetType().IsDefined(typeof(SerializableAttribute), false) || engineType))
                    {
                        f.SetValue(target, CopyValue(value, map, 0));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (depth > 5)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            // Dictionaries are copied entry by entry, keys shared. Unity does not serialize
            // Dictionary fields, so a clone made by Unity would not carry their contents.
            if (value is IDictionary dict && value.GetType().IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                }
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) || value.GetType().Assembly == typeof(Object).Assembly)
            {
                // Recording the copy in map keeps shared and cyclic references shared inside the
                // clone. Unity's default serializer duplicates a plain serializable object at each
                // reference, and it turns a null field of such a class into a new instance, where
                // here null stays null.
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
                map[value] = copy;
                for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }

        // ---- the Android payment side ----

        internal static void SetPayCallback(string target, string method)
        {
            payTarget = target;
            payMethod = method;
        }

        internal static void Pay(string sku)
        {
            payAnswers.Add(new KeyValuePair<string, int>(sku + "," + (AndroidPayment.AnswerPaid ? "1" : "2"), Time.frameCount));
        }

        private static void AnswerPayments()
        {
            foreach (KeyValuePair<string, int> answer in payAnswers.ToArray())
            {
                if (answer.Value >= Time.frameCount)
                {
                    continue;
                }
                payAnswers.Remove(answer);
                GameObject target = payTarget == null ? null : GameObject.Find(payTarget);
                if (target == null)
                {
                    Debug.LogError("Payment answer: no object '" + payTarget + "'");
                    continue;
                }
                target.SendMessage(payMethod, answer.Key);
            }
        }
    }
}
