// Stand-in for the Unity engine: the player loop (Engine is the host-facing hook: scenes, frames, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player does for the scripts: keeps the live objects, sends the messages by name,
    /// runs the frame loop (Start, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy,
    /// scene loads) and loads scenes through builders the host registers.
    /// </summary>
    public static partial class Engine
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float next;
            public float rate;
        }

        private sealed class SceneLoad
        {
            public string name;
            public AsyncOperation op;
            public int frame;
        }

        private const BindingFlags k_Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly object s_Skip = new object();
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<SceneLoad> s_Loads = new List<SceneLoad>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static int s_Suspend;
        private static bool s_QuitRequested;

        public static bool quitRequested { get { return s_QuitRequested; } }

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
        }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        /// <summary>Loads a scene at once: the old scene's objects (not DontDestroyOnLoad) go, the builder runs, then Awake/OnEnable.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject root in RootObjects())
            {
                if (!root.m_DontDestroyOnLoad)
                {
                    DestroyNow(root);
                }
            }
            Action build;
            if (!s_Scenes.TryGetValue(name, out build))
            {
                // Unlike Unity, where an unknown scene name only logs an error and the current
                // scene stays, this stub has already destroyed the old scene's objects (all but
                // DontDestroyOnLoad ones) by this point, so the scene ends up empty.
                Console.Error.WriteLine("Scene '" + name + "' has no builder registered; it loads empty.");
                return;
            }
            s_Suspend++;
            try
            {
                build();
            }
            finally
            {
                s_Suspend--;
            }
            foreach (GameObject go in AllObjects())
            {
                WakeObject(go);
            }
        }

        internal static AsyncOperation QueueSceneLoad(string name)
        {
            AsyncOperation op = new AsyncOperation(false);
            s_Loads.Add(new SceneLoad { name = name, op = op, frame = Time.frameCount });
            return op;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Started && IsLive(mb))
                    {
                        mb.m_Started = true;
                        any = true;
                        SendMessage(mb, "Start");
                    }
                }
            }
            SendToLive("Update");
            RunAnimationEvents(deltaTime);
            foreach (InvokeEntry inv in s_Invokes.ToArray())
            {
                if (inv.owner.m_Destroyed || Time.time < inv.next)
                {
                    continue;
                }
                inv.next += inv.rate;
                CallByName(inv.owner, inv.method, new object[0]);
            }
            s_Invokes.RemoveAll(i => i.owner.m_Destroyed);
            ResumeRoutines(false);
            SendToLive("LateUpdate");
            ResumeRoutines(true);
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            if (s_Loads.Count > 0)
            {
                SceneLoad load = s_Loads[0];
                if (load.op.m_Progress < 0.9f)
                {
                    if (Time.frameCount > load.frame)
                    {
                        load.op.m_Progress = 0.9f;
                    }
                }
                else
                {
                    s_Loads.RemoveAt(0);
                    LoadScene(load.name);
                    load.op.m_Progress = 1f;
                    load.op.m_IsDone = true;
                }
            }
            ClearFrameInput();
        }

        public static void SendApplicationPause(bool paused)
        {
            SendToAwoken("OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            SendToAwoken("OnApplicationQuit");
        }

        /// <summary>Sends an application message to the awoken scripts of active objects, enabled or not.</summary>
        private static void SendToAwoken(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    SendMessage(mb, message, args);
                }
            }
        }

        /// <summary>Destroys every object at once, forgets scenes and resets the clock (for tests and repeated runs).</summary>
        public static void Reset()
        {
            foreach (GameObject root in RootObjects())
            {
                DestroyNow(root);
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Loads.Clear();
            s_Scenes.Clear();
            s_Suspend = 0;
            s_QuitRequested = false;
            Time.ResetClock();
            ResetMisc();
        }

        /// <summary>The live scene roots, in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects()
        {
            return s_Objects.Where(g => !g.m_Destroyed && (object)g.m_Transform.m_Parent == null).ToList();
        }

        /// <summary>The GameObject at a path "root/child/grandchild", active or not.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in RootObjects())
            {
                if (root.name != parts[0])
                {
                    continue;
                }
                Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if ((object)t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        internal static GameObject[] AllObjects()
        {
            return s_Objects.Where(g => !g.m_Destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        private static bool IsLive(MonoBehaviour mb)
        {
            return mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy;
        }

        private static void SendToLive(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && IsLive(mb))
                {
                    SendMessage(mb, message);
                }
            }
        }

        /// <summary>
        /// Advances the base-layer state time of the live animators that have events, and sends the
        /// events passed to the scripts on the animator's object, as Unity's clips do. A new state, a
        /// Play, or re-enabling starts the time again.
        /// </summary>
        private static void RunAnimationEvents(float deltaTime)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Animator a = c as Animator;
                    if ((object)a == null || a.events.Count == 0 || !a.enabled || go.m_Destroyed || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    string state = a.GetCurrentAnimatorStateInfo(0).stateName;
                    if (a.m_TimedFrame != Time.frameCount - 1 || state != a.m_TimedState)
                    {
                        a.m_TimedState = state;
                        a.m_StateTime = 0f;
                    }
                    a.m_TimedFrame = Time.frameCount;
                    float from = a.m_StateTime;
                    a.m_StateTime += deltaTime;
                    foreach (string e in a.events.ToArray())
                    {
                        int at = e.IndexOf('@'), colon = e.IndexOf(':', at + 1);
                        float time = float.Parse(e.Substring(at + 1, colon - at - 1), System.Globalization.CultureInfo.InvariantCulture);
                        if (e.Substring(0, at) != state || time < from || time >= from + deltaTime)
                        {
                            continue;
                        }
                        SendAnimationEvent(go, e.Substring(colon + 1));
                        if (a.m_TimedFrame != Time.frameCount || a.GetCurrentAnimatorStateInfo(0).stateName != state)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>Sends "Function" or "Function(arg)" to the enabled scripts of go that declare it.</summary>
        private static void SendAnimationEvent(GameObject go, string call)
        {
            int paren = call.IndexOf('(');
            string name = paren < 0 ? call : call.Substring(0, paren);
            string arg = paren < 0 ? null : call.Substring(paren + 1, call.Length - paren - 2);
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed || !mb.m_Enabled)
                {
                    continue;
                }
                MethodInfo m = arg == null ? null : FindMethod(mb.GetType(), name, 1);
                if (m == null)
                {
                    SendMessage(mb, name);
                    continue;
                }
                Type t = m.GetParameters()[0].ParameterType;
                SendMessage(mb, name, t.IsEnum ? Enum.Parse(t, arg) : t == typeof(string) ? arg : System.Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, int argc)
        {
            MethodInfo found;
            if (s_Methods.TryGetValue((type, name, argc), out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(k_Flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
            }
            s_Methods[(type, name, argc)] = found;
            return found;
        }

        /// <summary>Calls a message if the object declares it (private too); an exception is logged, as Unity does.</summary>
        internal static object SendMessage(Object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException);
                return null;
            }
        }

        internal static object CallByName(MonoBehaviour target, string name, object[] args)
        {
            if (FindMethod(target.GetType(), name, args.Length) == null)
            {
                Console.Error.WriteLine("Method " + target.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            return SendMessage(target, name, args);
        }

        internal static void SendEnable(MonoBehaviour mb)
        {
            if (!mb.m_EnableSent)
            {
                mb.m_EnableSent = true;
                SendMessage(mb, "OnEnable");
            }
        }

        internal static void SendDisable(MonoBehaviour mb)
        {
            if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                SendMessage(mb, "OnDisable");
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                SendMessage(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                SendEnable(mb);
            }
        }

        private static void WakeObject(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && !mb.m_Destroyed && go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        internal static void Added(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null)
            {
                return;
            }
            s_Behaviours.Add(mb);
            if (s_Suspend == 0 && c.m_GameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        /// <summary>The subtree whose activeInHierarchy follows go's (children with activeSelf set).</summary>
        private static List<GameObject> ActiveSubtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].m_Transform.m_Children)
                {
                    if (child.m_GameObject.m_ActiveSelf)
                    {
                        list.Add(child.m_GameObject);
                    }
                }
            }
            return list;
        }

        internal static void ChangeActive(GameObject go, bool active)
        {
            if (s_Suspend > 0)
            {
                return;
            }
            foreach (GameObject node in ActiveSubtree(go))
            {
                if (active)
                {
                    WakeObject(node);
                    continue;
                }
                foreach (Component c in node.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        SendDisable(mb);
                        StopRoutines(mb, r => true);
                    }
                    // A disabled animator drops its state, as Unity's does.
                    if (c is Animator animator)
                    {
                        animator.m_States.Clear();
                    }
                }
            }
        }

        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children = old.m_Children;
            if ((object)old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in rt.m_Children)
            {
                child.m_Parent = rt;
            }
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj))
            {
                s_PendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if ((object)go != null)
            {
                if (go.activeInHierarchy)
                {
                    ChangeActive(go, false);
                }
                DestroyTree(go);
                if ((object)go.m_Transform.m_Parent != null)
                {
                    go.m_Transform.m_Parent.m_Children.RemoveAll(t => ReferenceEquals(t, go.m_Transform));
                }
            }
            else if (comp is Transform)
            {
                Console.Error.WriteLine("Destroying the transform component is not permitted.");
            }
            else if ((object)comp != null)
            {
                DestroyComponent(comp);
                comp.m_GameObject.m_Components.RemoveAll(c => ReferenceEquals(c, comp));
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    SendMessage(obj, "OnDisable");
                    SendMessage(obj, "OnDestroy");
                }
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                DestroyComponent(c);
            }
            go.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                SendDisable(mb);
                StopRoutines(mb, r => true);
                if (mb.m_Awoken)
                {
                    SendMessage(mb, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Console.Error.WriteLine("Coroutine couldn't be started: routine is null (" + owner.GetType().Name + ").");
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }

        /// <summary>Runs the routine to its next yield: WaitForSeconds waits game time, WaitForEndOfFrame the frame's end, anything else a frame.</summary>
        private static void Resume(Coroutine co)
        {
            try
            {
                if (!co.m_Routine.MoveNext())
                {
                    co.m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in coroutine of " + co.m_Owner.GetType().Name + ": " + e);
                co.m_Done = true;
                return;
            }
            co.m_Wait = co.m_Routine.Current;
            co.m_WaitFrame = Time.frameCount;
            if (co.m_Wait is WaitForSeconds)
            {
                co.m_WaitUntil = Time.time + ((WaitForSeconds)co.m_Wait).m_Seconds;
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.m_WaitUntil;
            }
            // Any other yielded value resumes one frame later here, including null, a Coroutine,
            // an AsyncOperation and an IEnumerator. Unity instead waits for a yielded Coroutine to
            // finish and for an AsyncOperation to be done, and runs a yielded IEnumerator as a
            // nested coroutine.
            return co.m_WaitFrame < Time.frameCount;
        }

        private static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && IsReady(co, endOfFrame))
                {
                    Resume(co);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == (object)owner && match(co))
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, next = Time.time + time, rate = rate });
        }

        // ---- instantiate ----

        internal static Object Clone(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)go == null && (object)comp == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                copy.m_InstanceID = Object.NewId();
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.m_NameRaw = original.m_NameRaw + "(Clone)";
                copy.hideFlags = original.hideFlags;
                if (copy is ScriptableObject)
                {
                    SendMessage(copy, "Awake");
                    SendMessage(copy, "OnEnable");
                }
                return copy;
            }
            GameObject source = go ?? comp.m_GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root;
            s_Suspend++;
            try
            {
                root = CloneNode(source, null, map, sources);
                foreach (Component c in sources)
                {
                    CopyFields(c, map[c], map);
                }
            }
            finally
            {
                s_Suspend--;
            }
            root.m_NameRaw = source.m_NameRaw + "(Clone)";
            if (root.activeInHierarchy)
            {
                ChangeActive(root, true);
            }
            return (object)go != null ? root : map[comp];
        }

        private static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject g = new GameObject(src.m_NameRaw);
            g.tag = src.tag;
            g.layer = src.layer;
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.hideFlags = src.hideFlags;
            Transform st = src.m_Transform, t = g.m_Transform;
            if (st is RectTransform)
            {
                RectTransform rt = MakeRectTransform(g);
                rt.pivot = ((RectTransform)st).pivot;
                rt.sizeDelta = ((RectTransform)st).sizeDelta;
                t = rt;
            }
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if ((object)parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[src] = g;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour)
                {
                    ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
                }
                g.Attach(n);
                Added(n);
                map[c] = n;
                sources.Add(c);
            }
            foreach (Transform child in st.m_Children)
            {
                CloneNode(child.m_GameObject, t, map, sources);
            }
            return g;
        }

        private static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Gives unset serialized fields the values Unity's serializer gives a new component or asset: "" for strings, empty lists and arrays, new [Serializable] objects.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in CopiedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                if (t == typeof(string))
                {
                    f.SetValue(o, "");
                }
                else if (t.IsArray)
                {
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(o, Activator.CreateInstance(t));
                }
                else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(t);
                    InitSerialized(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        /// <summary>The fields Instantiate copies: serialized ones (public or [SerializeField]) of the game's types, all of the engine's own.</summary>
        private static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(k_Flags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            s_Fields[type] = fields = list.ToArray();
            return fields;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, 0);
                if (v != s_Skip)
                {
                    f.SetValue(dst, v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            Object o = v as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            // A UnityEvent field is skipped here, so the clone keeps the event its own
            // construction gave it and none of the original's listeners. Unity's Instantiate
            // copies a UnityEvent's persistent, serialized listeners.
            if (depth > 7 || v is Delegate || v is Events.UnityEventBase)
            {
                return s_Skip;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1);
                    n.SetValue(e == s_Skip ? null : e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, depth + 1);
                    n.Add(e == s_Skip ? null : e);
                }
                return n;
            }
            bool engine = t.Assembly == typeof(Object).Assembly;
            if (t.Assembly == typeof(object).Assembly || (!engine && !t.IsDefined(typeof(SerializableAttribute), false)))
            {
                return s_Skip;
            }
            object copy = NewInstance(t);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
