// Stand-in for the Unity engine's API: the frame driver (the stand-in's own API) and the engine's inner workings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Driver
    {
        // ---------------------------------------------------------------- public API

        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static string s_SceneName = "";
        static string s_DataPath;
        static readonly List<string> s_Exceptions = new List<string>();
        static readonly object s_PostLock = new object();
        static List<Action> s_Posted = new List<Action>();

        public static void RegisterScene(string name, Action build) { s_Builders[name] = build; }
        public static string sceneName { get { return s_SceneName; } }
        public static void LoadScene(string name) { DoLoad(name); }

        public static event Action<string> Reported;
        public static void Report(string text)
        {
            Action<string> h = Reported;
            if (h != null) h(text);
        }

        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    s_DataPath = Path.Combine(Path.GetTempPath(), "engine-standin-data");
                    Directory.CreateDirectory(s_DataPath);
                }
                return s_DataPath;
            }
            set
            {
                s_DataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.Load();
            }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested { get; internal set; }
        public static List<string> exceptions { get { return s_Exceptions; } }

        public static void PressKey(KeyCode key) { Input.QueueKey(key); }
        public static void MouseDown(Vector2 position) { Input.QueueMouse(1, position); }
        public static void MouseHold(Vector2 position) { Input.QueueMouse(0, position); }
        public static void MouseUp(Vector2 position) { Input.QueueMouse(2, position); }

        public static void Post(Action action)
        {
            if (action == null) return;
            lock (s_PostLock) s_Posted.Add(action);
        }

        public static void ApplicationPause(bool paused)
        {
            object[] args = { paused };
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!IsLive(mb) || !mb.m_GameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", 1);
                if (m != null) Call(mb, m, args);
            }
        }

        public static List<GameObject> sceneObjects
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject go in s_Objects) if (!go.m_Destroyed) list.Add(go);
                return list;
            }
        }

        public static void MakePrefab(GameObject go)
        {
            if (Object.IsNull(go)) return;
            Transform t = go.transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                g.m_IsPrefab = true;
                s_Objects.Remove(g);
                s_Pending.Remove(g);
                if (!s_Prefabs.Contains(g)) s_Prefabs.Add(g);
                foreach (Component c in g.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    CancelInvoke(mb, null);
                    StopCoroutines(mb, null, null);
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects) Obliterate(go);
            foreach (GameObject go in s_Prefabs) Obliterate(go);
            s_Objects.Clear(); s_Prefabs.Clear(); s_Components.Clear(); s_Behaviours.Clear();
            s_Cameras.Clear(); s_Renderers.Clear(); s_Colliders.Clear(); s_Rigidbodies.Clear();
            s_Pending.Clear(); s_Hold = 0;
            foreach (Coroutine co in s_Coroutines) co.done = true;
            s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            s_PendingLoad = null;
            lock (s_PostLock) s_Posted.Clear();
            s_Exceptions.Clear();
            Time.s_Time = 0f; Time.s_Delta = 0f; Time.s_FixedDelta = 0.02f; Time.s_UnscaledTime = 0f;
            Time.s_UnscaledDelta = 0f; Time.s_TimeScale = 1f; Time.s_Frame = 0; Time.s_InFixed = false;
            Screen.width = 1280; Screen.height = 720;
            AudioListener.volume = 1f;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            quitRequested = false;
            Application.targetFrameRate = -1;
            Input.Clear();
            Physics.Clear();
            EventSystem.current = null;
            AndroidJavaObject.Clear();
            s_SceneName = "";
            PlayerPrefs.Load();
        }

        static void Obliterate(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
        }

        public static void Step(float deltaTime)
        {
            RunPosted();
            Time.s_Frame++;
            Input.BeginFrame();
            Time.s_UnscaledDelta = deltaTime;
            Time.s_UnscaledTime += deltaTime;
            // Unlike Unity, the scaled delta is not capped at Time.maximumDeltaTime. A large
            // deltaTime passed to Step, say 2 s, goes into the frame delta and game time in full,
            // where Unity would clamp it to about a third of a second by default.
            Time.s_Delta = deltaTime * Time.s_TimeScale;
            Time.s_Time += Time.s_Delta;

            RunStarts();
            if (Time.s_Delta > 0f)
            {
                // FixedUpdate and physics run exactly once per Step, using the frame's scaled
                // delta as the fixed step, and not at all when that delta is zero. Unity instead
                // runs as many steps of the fixed timestep as elapsed time calls for. Step(0.05f)
                // here gives one FixedUpdate with fixedDeltaTime 0.05, where Unity would run two
                // or three steps of 0.02.
                Time.s_FixedDelta = Time.s_Delta;
                Time.s_InFixed = true;
                try
                {
                    RunPass("FixedUpdate");
                    Physics.Simulate(Time.s_FixedDelta);
                }
                finally { Time.s_InFixed = false; }
            }
            RunPass("Update");
            RunInvokes();
            RunCoroutines();
            RunPass("LateUpdate");
            RunVisibility();
            RunEndOfFrame();
            RunDestroys();
            if (s_PendingLoad != null) DoLoad(s_PendingLoad);
            Input.EndFrame();
        }

        // ---------------------------------------------------------------- registry

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<GameObject> s_Prefabs = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> s_Cameras = new List<Camera>();
        internal static readonly List<Renderer> s_Renderers = new List<Renderer>();
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_Rigidbodies = new List<Rigidbody>();

        internal static void RegisterObject(GameObject go)
        {
            s_Objects.Add(go);
            if (s_Hold > 0) s_Pending.Add(go);
        }

        internal static void Attach(Component c)
        {
            s_Components.Add(c);
            if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
            else if (c is Camera) s_Cameras.Add((Camera)c);
            else if (c is Renderer) s_Renderers.Add((Renderer)c);
            else if (c is Collider) s_Colliders.Add((Collider)c);
            else if (c is Rigidbody) s_Rigidbodies.Add((Rigidbody)c);
        }

        static void PurgeDestroyed()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Prefabs.RemoveAll(g => g.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Behaviours.RemoveAll(c => c.m_Destroyed);
            s_Cameras.RemoveAll(c => c.m_Destroyed);
            s_Renderers.RemoveAll(c => c.m_Destroyed);
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Rigidbodies.RemoveAll(c => c.m_Destroyed);
            s_Invokes.RemoveAll(e => e.behaviour.m_Destroyed);
        }

        internal static bool IsLive(Component c)
        {
            return !c.m_Destroyed && c.m_GameObject != null && !c.m_GameObject.m_Destroyed && !c.m_GameObject.m_IsPrefab;
        }

        internal static List<GameObject> LiveObjects() { return s_Objects; }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in s_Objects.ToArray())
                    if (go.activeInHierarchy) yield return go;
                yield break;
            }
            foreach (Component c in s_Components.ToArray())
                if (IsLive(c) && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) yield return c;
        }

        static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) CollectTree(child.gameObject, list);
        }

        // ---------------------------------------------------------------- components and activation

        static int s_Hold;
        static readonly List<GameObject> s_Pending = new List<GameObject>();

        internal static void Hold() { s_Hold++; }

        internal static void Release()
        {
            if (--s_Hold > 0) return;
            s_Hold = 0;
            if (s_Pending.Count == 0) return;
            HashSet<GameObject> set = new HashSet<GameObject>();
            List<GameObject> tree = new List<GameObject>();
            foreach (GameObject go in s_Pending) if (!go.m_Destroyed) CollectTree(go, tree);
            s_Pending.Clear();
            foreach (GameObject go in tree) set.Add(go);
            List<GameObject> ordered = new List<GameObject>(set);
            ordered.Sort((a, b) => a.m_InstanceID.CompareTo(b.m_InstanceID));
            foreach (GameObject go in ordered) RefreshTree(go, false);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNull(go) || type == null) return null;
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) { EnsureRect(go); return go.transform; }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type.Name + " is not a component that can be added");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            if (IsUIType(type)) EnsureRect(go);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Attach(c);
            if (c is MonoBehaviour) RefreshTree(go, false);
            return c;
        }

        static bool IsUIType(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.UI") return true;
            return false;
        }

        static void EnsureRect(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children = old.m_Children;
            foreach (Transform c in rt.m_Children) c.m_Parent = rt;
            old.m_Children = new List<Transform>();
            old.m_Parent = null;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            s_Components[s_Components.IndexOf(old)] = rt;
        }

        /// Brings the behaviours of go (and its children when recurse) to the state that its activity asks for.
        internal static void RefreshTree(GameObject go, bool recurse = true)
        {
            if (go.m_Destroyed || go.m_IsPrefab) return;
            if (s_Hold > 0) { s_Pending.Add(go); return; }
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
            if (recurse)
                foreach (Transform child in go.m_Transform.m_Children.ToArray()) RefreshTree(child.gameObject, true);
        }

        static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Destroyed || go == null || go.m_Destroyed || go.m_IsPrefab || go.m_Dying) return;
            if (go.activeInHierarchy)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Send(mb, "Awake");
                    if (mb.m_Destroyed) return;
                }
                if (mb.m_Enabled && !mb.m_OnEnableSent && go.activeInHierarchy)
                {
                    mb.m_OnEnableSent = true;
                    Send(mb, "OnEnable");
                }
                else if (!mb.m_Enabled && mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Send(mb, "OnDisable");
                }
            }
            else
            {
                if (mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb, null, null);
            }
        }

        // ---------------------------------------------------------------- destroying

        sealed class PendingDestroy { public Object obj; public float due; }
        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new PendingDestroy { obj = obj, due = Time.s_Time + t });
        }

        static void RunDestroys()
        {
            if (s_Destroys.Count == 0) return;
            List<PendingDestroy> due = s_Destroys.FindAll(d => d.due <= Time.s_Time);
            s_Destroys.RemoveAll(d => d.due <= Time.s_Time);
            List<GameObject> roots = new List<GameObject>();
            foreach (PendingDestroy d in due)
            {
                if (d.obj is GameObject) roots.Add((GameObject)d.obj);
                else DestroyNow(d.obj);
            }
            DestroyTrees(roots);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject) DestroyTrees(new List<GameObject> { (GameObject)o });
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component) DestroyComponent((Component)o);
            else o.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_OnEnableSent) { mb.m_OnEnableSent = false; Send(mb, "OnDisable"); }
                if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
                CancelInvoke(mb, null);
                StopCoroutines(mb, null, null);
            }
            if (c.m_Destroyed) return;
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            PurgeDestroyed();
        }

        static void DestroyTrees(List<GameObject> roots)
        {
            List<GameObject> tree = new List<GameObject>();
            foreach (GameObject root in roots)
                if (!Object.IsNull(root) && !root.m_Dying) CollectTree(root, tree);
            if (tree.Count == 0) return;
            List<MonoBehaviour> mbs = new List<MonoBehaviour>();
            foreach (GameObject g in tree)
            {
                if (g.m_Dying) continue;
                g.m_Dying = true;
                foreach (Component c in g.m_Components) if (c is MonoBehaviour && !c.m_Destroyed) mbs.Add((MonoBehaviour)c);
            }
            foreach (MonoBehaviour mb in mbs)
                if (mb.m_OnEnableSent && !mb.m_Destroyed) { mb.m_OnEnableSent = false; Send(mb, "OnDisable"); }
            foreach (MonoBehaviour mb in mbs)
                if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) StopCoroutines(mb, null, null);
                }
                g.m_Destroyed = true;
            }
            foreach (GameObject root in roots)
            {
                Transform t = root.m_Transform;
                if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            }
            PurgeDestroyed();
        }

        // ---------------------------------------------------------------- instantiating

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).gameObject;
            if (src == null)
            {
                Object copy;
                if (original is Material) copy = new Material((Material)original);
                else
                {
                    // An object that is neither a GameObject nor a Material is copied field by
                    // field with MemberwiseClone, so its lists, arrays and other references are
                    // shared with the original. Unity's Instantiate builds the copy from
                    // serialized data instead.
                    copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                    copy.m_InstanceID = Object.NewId();
                }
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Hold();
            try
            {
                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                GameObject root = CloneTree(src, null, map, pairs);
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
                root.name = src.name + "(Clone)";
                root.transform.position = placed ? position : src.transform.position;
                root.transform.rotation = placed ? rotation : src.transform.rotation;
                return original is GameObject ? root : (Object)map[original];
            }
            finally { Release(); }
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, src.m_Transform is RectTransform);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, go.m_Transform));
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
            }
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c.m_Destroyed || c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                Attach(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.m_Transform.m_Children.ToArray())
                CloneTree(child.gameObject, go, map, pairs);
            return go;
        }

        static bool IsEngineType(Type t)
        {
            string ns = t.Namespace;
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, src, dst, map, IsEngineType(t));
        }

        static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<object, object> map, bool engine)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!engine)
                {
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                }
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            // User-defined [Serializable] classes and structs, and arrays or lists of them, never
            // count as serializable here, so such fields keep their constructor values in a clone.
            // Unity copies them.
            return t.IsValueType && IsEngineType(t);
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) nl.Add(CopyValue(x, map));
                return nl;
            }
            // Listeners added at run time are not part of a copy, as in the engine.
            if (v is Delegate) return null;
            // A UnityEvent field becomes a fresh, empty event, so even the persistent listeners
            // that Unity serializes and copies with the component are absent from the copy.
            if (v is UnityEventBase) return Activator.CreateInstance(t);
            return v;
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception ex) { ReportException(ex); return null; }
        }

        internal static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            return m == null ? null : Call(mb, m, null);
        }

        internal static void SendToObject(GameObject go, string name, object arg)
        {
            object[] args = { arg };
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, 1);
                if (m != null) Call(mb, m, args);
                else if (arg == null && (m = FindMethod(mb.GetType(), name, 0)) != null) Call(mb, m, null);
            }
        }

        internal static void SendToObject0(GameObject go, string name)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed) Send(mb, name);
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (Object.IsNull(go) || go.m_IsPrefab || !go.activeInHierarchy) return;
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                Type t = mb.GetType();
                MethodInfo m1 = FindMethod(t, name, 1), m0 = FindMethod(t, name, 0);
                MethodInfo m = null;
                object[] args = null;
                if (m1 != null)
                {
                    Type pt = m1.GetParameters()[0].ParameterType;
                    bool fits = value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null || !hasValue) : pt.IsInstanceOfType(value);
                    if (fits && (hasValue || m0 == null))
                    {
                        m = m1;
                        args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
                    }
                }
                if (m == null) m = m0;
                if (m == null) continue;
                found = true;
                Call(mb, m, m == m0 ? null : args);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void ReportException(Exception ex)
        {
            while ((ex is TargetInvocationException || ex is TypeInitializationException) && ex.InnerException != null)
                ex = ex.InnerException;
            string frame = "";
            if (ex.StackTrace != null)
            {
                foreach (string line in ex.StackTrace.Split('\n'))
                {
                    if (line.Trim().Length == 0) continue;
                    frame = line.Trim();
                    break;
                }
            }
            string text = ex.GetType().Name + ": " + ex.Message + (frame.Length > 0 ? " " + frame : "");
            s_Exceptions.Add(text);
            Report("exception: " + text);
        }

        // ---------------------------------------------------------------- invokes

        sealed class InvokeEntry
        {
            public MonoBehaviour behaviour;
            public string name;
            public float due, rate;
            public bool repeat, cancelled;
        }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate, bool repeat)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || mb.m_GameObject.m_IsPrefab) return;
            s_Invokes.Add(new InvokeEntry { behaviour = mb, name = name, due = Time.s_Time + time, rate = rate, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.behaviour == (object)mb && (name == null || e.name == name)) e.cancelled = true;
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (!e.cancelled && e.behaviour == (object)mb && e.name == name) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.behaviour.m_Destroyed) { e.cancelled = true; continue; }
                if (e.due > Time.s_Time) continue;
                if (!e.repeat) { e.cancelled = true; CallInvoke(e); }
                else if (e.rate > 0f)
                {
                    for (int n = 0; n < 10000 && !e.cancelled && e.due <= Time.s_Time; n++)
                    {
                        e.due += e.rate;
                        CallInvoke(e);
                    }
                }
                else { e.due = Time.s_Time; CallInvoke(e); }
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        static void CallInvoke(InvokeEntry e)
        {
            if (e.behaviour.m_Destroyed) { e.cancelled = true; return; }
            MethodInfo m = FindMethod(e.behaviour.GetType(), e.name, 0);
            if (m == null)
            {
                e.cancelled = true;
                Debug.LogError("Trying to Invoke method: " + e.behaviour.GetType().Name + "." + e.name + " couldn't be called.");
                return;
            }
            Call(e.behaviour, m, null);
        }

        // ---------------------------------------------------------------- coroutines

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (mb.m_Destroyed || mb.m_GameObject == null || mb.m_GameObject.m_IsPrefab || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Coroutine which, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.done || co.owner != (object)mb) continue;
                if (which != null && co != which) continue;
                if (routine != null && co.routine != routine) continue;
                co.done = true;
            }
        }

        static void Advance(Coroutine co)
        {
            if (co.done) return;
            co.waitFor = null;
            co.waitEnd = false;
            co.waitTime = float.NegativeInfinity;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception ex) { ReportException(ex); more = false; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            if (y is WaitForSeconds)
            {
                co.waitFrame = Time.s_Frame + 1;
                co.waitTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
            }
            else if (y is WaitForEndOfFrame) co.waitEnd = true;
            else if (y is Coroutine)
            {
                Coroutine c = (Coroutine)y;
                if (c.done) co.waitFrame = Time.s_Frame + 1;
                else { co.waitFor = c; c.waiters.Add(co); }
            }
            else if (y is IEnumerator)
            {
                Coroutine child = new Coroutine { owner = co.owner, routine = (IEnumerator)y };
                s_Coroutines.Add(child);
                co.waitFor = child;
                child.waiters.Add(co);
                Advance(child);
            }
            else co.waitFrame = Time.s_Frame + 1;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine w in co.waiters.ToArray())
                if (!w.done && w.waitFor == co && OwnerAlive(w)) Advance(w);
            co.waiters.Clear();
        }

        static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour mb = co.owner;
            return !mb.m_Destroyed && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.done) continue;
                if (!OwnerAlive(co)) { co.done = true; continue; }
                if (co.waitEnd) continue;
                if (co.waitFor != null)
                {
                    if (co.waitFor.done) Advance(co);
                    continue;
                }
                if (Time.s_Frame >= co.waitFrame && Time.s_Time >= co.waitTime) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        static void RunEndOfFrame()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.done || !co.waitEnd) continue;
                if (!OwnerAlive(co)) { co.done = true; continue; }
                Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        // ---------------------------------------------------------------- frame passes

        static void RunPosted()
        {
            List<Action> actions;
            lock (s_PostLock)
            {
                actions = s_Posted;
                s_Posted = new List<Action>();
            }
            foreach (Action a in actions)
            {
                try { a(); }
                catch (Exception ex) { ReportException(ex); }
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || !mb.m_Enabled || !IsLive(mb) || !mb.m_GameObject.activeInHierarchy) continue;
                mb.m_Started = true;
                object r = Send(mb, "Start");
                if (r is IEnumerator && !mb.m_Destroyed) StartCoroutine(mb, (IEnumerator)r);
            }
        }

        static void RunPass(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !mb.m_Enabled || !IsLive(mb) || !mb.m_GameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, 0);
                if (m != null) Call(mb, m, null);
            }
        }

        static void RunVisibility()
        {
            Camera cam = Camera.main;
            foreach (Renderer r in s_Renderers.ToArray())
            {
                if (!IsLive(r)) continue;
                bool active = r.m_GameObject.activeInHierarchy;
                // Visibility depends only on Camera.main and on the renderer's position being in
                // front of it. Unity counts any camera, the editor's Scene view included, and
                // tests the renderer's bounds rather than one point.
                bool visible = r.m_Enabled && active && cam != null && cam.InFront(r.transform.position);
                if (visible == r.m_Visible) continue;
                r.m_Visible = visible;
                if (active) SendToObject0(r.m_GameObject, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static string s_PendingLoad;

        static void DoLoad(string name)
        {
            s_PendingLoad = null;
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_Objects)
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_Kept) roots.Add(go);
            DestroyTrees(roots);
            s_SceneName = name ?? "";
            Action build;
            if (name != null && s_Builders.TryGetValue(name, out build) && build != null)
            {
                Hold();
                try { build(); }
                catch (Exception ex) { ReportException(ex); }
                finally { Release(); }
                Report("scene loaded: " + name);
            }
            else Report("scene loaded: " + name + " (empty)");
        }
    }
}
