// The host's part of the Unity engine stand-in: the one running scene kept in static state, the
// life cycle (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate), fixed 0.02 s steps,
// coroutines, Invoke, messages by name, Instantiate and Destroy, level loading through builders
// that the host registers, and what tests and the example do in the engine's place: touches,
// contacts between colliders and what is on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Contact { Enter, Stay, Exit }

    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static string s_PendingLevel;
        internal static int s_Frame;

        /// <summary>What the game did that a player would see or hear: "play name", "load level", "url address".</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions that scripts threw; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

        /// <summary>Clears the scene, the assets, the settings and the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_Objects.ToList())
            {
                g.m_Destroyed = true;
                g.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            s_Scenes.Clear(); s_Resources.Clear(); Log.Clear(); Errors.Clear();
            s_PendingLevel = null; s_Frame = 0;
            Application.Reset();
            PlayerPrefs.DeleteAll();
            Physics2D.gravity = new Vector2(0, -9.81f);
            Input.mousePosition = Vector3.zero;
            FingerGestures.Touches.Clear();
            UICamera.currentObject = null;
            Store.Reset();
        }

        public static void RegisterScene(string name, Action builder) { s_Scenes[name] = builder; }

        /// <summary>An asset that Resources.Load finds under path; a GameObject leaves the scene.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Sleep(go);
                go.transform.parent = null;
                go.m_Asset = true;
            }
            s_Resources[path] = asset;
        }

        // ---- time ----

        public static void Step(int steps = 1)
        {
            for (int i = 0; i < steps; i++) OneStep();
        }

        public static void Run(float seconds) { Step(Mathf.RoundToInt(seconds / Time.fixedDeltaTime)); }

        /// <summary>Steps until the condition holds, waiting real time for downloads; false after the limit.</summary>
        public static bool StepUntil(Func<bool> condition, float realSeconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(realSeconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                OneStep();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        static void OneStep()
        {
            s_Frame++;
            List<MonoBehaviour> started = new List<MonoBehaviour>();
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour b in Behaviours().Where(b => !b.m_Started && b.m_Awake && b.m_Enabled))
                {
                    b.m_Started = true;
                    any = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
                }
            }
            // Each step is one physics step and one frame together: FixedUpdate, each body's
            // Simulate and Update run once apiece, and Time.time moves by 0.02 s. Unity runs
            // FixedUpdate zero, one or several times per frame, depending on how long the frame
            // took.
            foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Call(b, "FixedUpdate");
            foreach (Rigidbody2D body in Find<Rigidbody2D>()) body.Simulate(Time.fixedDeltaTime);
            foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Call(b, "Update");
            foreach (Invocation inv in s_Invokes.ToList())
            {
                if (inv.owner == null) { s_Invokes.Remove(inv); continue; }
                if (Time.time + 1e-4f < inv.due || !inv.owner.gameObject.activeInHierarchy) continue;
                if (inv.rate < 0) s_Invokes.Remove(inv); else inv.due += inv.rate;
                Call(inv.owner, inv.method);
            }
            foreach (Coroutine c in s_Coroutines.ToList()) Resume(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Call(b, "LateUpdate");
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToList())
            {
                if (d.Value > Time.time + 1e-4f) continue;
                s_Destroys.Remove(d);
                DestroyNow(d.Key);
            }
            if (s_PendingLevel != null) LoadNow();
        }

        static bool Live(MonoBehaviour b) { return b.m_Started && b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy; }

        internal static IEnumerable<GameObject> ActiveObjects() { return s_Objects.Where(g => g.activeInHierarchy).ToList(); }

        static List<MonoBehaviour> Behaviours()
        {
            return ActiveObjects().SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>The objects and the components of the running scene.</summary>
        internal static IEnumerable<T> Find<T>() where T : Object
        {
            foreach (GameObject g in ActiveObjects())
            {
                if (g is T) yield return (T)(Object)g;
                foreach (Component c in g.m_Components.ToList())
                    if (c is T && !c.m_Destroyed) yield return (T)(Object)c;
            }
        }

        // ---- life cycle ----

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToList())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.m_Destroyed) continue;
                if (!b.m_Awake) { b.m_Awake = true; Call(b, "Awake"); }
                if (b.m_Enabled && go.activeInHierarchy) Call(b, "OnEnable");
            }
            foreach (Transform child in go.transform.m_Children.ToList()) Wake(child.gameObject);
        }

        internal static void Sleep(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.m_Awake && b.m_Enabled) Call(b, "OnDisable");
            }
            foreach (Coroutine co in s_Coroutines.Where(co => co.m_Owner.gameObject == go)) co.m_Done = true;
            foreach (Transform child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) Sleep(child.gameObject);
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name, Type arg)
        {
            string key = type.FullName + "." + name + "/" + arg;
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 0 || ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(arg)))
                    {
                        if (m == null || ps.Length == 1) m = mi;
                    }
                }
            }
            return s_Methods[key] = m;
        }

        /// <summary>Calls a method by name on one component, with or without its parameter.</summary>
        internal static object Call(Component c, string name, object arg = null)
        {
            MethodInfo m = Method(c.GetType(), name, arg == null ? null : arg.GetType());
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls a method by name on every script of the object.</summary>
        static void Send(GameObject go, string name, object arg = null)
        {
            foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToList())
                if (!b.m_Destroyed) Call(b, name, arg);
        }

        /// <summary>Sends a message to every script of the running scene.</summary>
        static void Broadcast(string name, object arg = null)
        {
            foreach (GameObject g in ActiveObjects()) Send(g, name, arg);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            if (c.m_Done) return;
            if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; return; }
            object w = c.m_Wait;
            if (w is float && Time.time + 1e-4f < (float)w) return;
            if (w is Coroutine && !((Coroutine)w).m_Done) return;
            if (w is WWW && !((WWW)w).isDone) return;
            Advance(c);
        }

        static void Advance(Coroutine c)
        {
            while (c.m_Stack.Count > 0)
            {
                bool more;
                try { more = c.m_Stack.Peek().MoveNext(); }
                catch (Exception e) { Errors.Add(e); Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!more) { c.m_Stack.Pop(); continue; }
                object y = c.m_Stack.Peek().Current;
                if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
                // Any other yielded value, null included, waits exactly one step and resumes after
                // the next Update. Unity resumes WaitForEndOfFrame after rendering and
                // WaitForFixedUpdate after the next physics step, but this stub treats those like
                // null.
                c.m_Wait = y is WaitForSeconds ? (object)(Time.time + ((WaitForSeconds)y).m_Seconds) : y;
                return;
            }
            c.m_Done = true;
        }

        // ---- destroy and instantiate ----

        internal static void DestroyLater(Object obj, float t) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Sleep(go);
                foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList()) DestroyComponent(c, false);
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (comp != null)
            {
                Behaviour b = comp as Behaviour;
                if (b != null && b.m_Awake && b.m_Enabled && comp.gameObject.activeInHierarchy) Call(b, "OnDisable");
                DestroyComponent(comp, true);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool remove)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Awake) Call(b, "OnDestroy");
            c.m_Destroyed = true;
            if (remove) c.gameObject.m_Components.Remove(c);
            s_Coroutines.ForEach(co => { if (co.m_Owner == c) co.m_Done = true; });
            s_Invokes.RemoveAll(i => i.owner == c);
        }

        /// <summary>Copies an object with its children and components; fields that point inside the
        /// copied object point to the copies.</summary>
        internal static Object Clone(Object original, Transform parent, bool place = false, Vector3 pos = default(Vector3), Quaternion rot = default(Quaternion))
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            copy.transform.localScale = src.transform.localScale;
            if (place) { copy.transform.position = pos; copy.transform.rotation = rot; }
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            Wake(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name) { tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localRotation = src.transform.localRotation;
            copy.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.Adopt(copy.transform);
            }
            return copy;
        }

        static readonly Type[] s_Bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); !s_Bookkeeping.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute), false) || !engineType && !serialized) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
                if (typeof(Behaviour).IsAssignableFrom(t)) ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Array a = value as Array;
            if (a != null)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a serializable class or a dictionary, is
            // shared by the original and the copy. Unity's Instantiate gives the copy its own
            // instance of a serializable class.
            return value;
        }

        class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        // ---- levels ----

        internal static void LoadLevel(string name)
        {
            Log.Add("load " + name);
            s_PendingLevel = name;
        }

        static void LoadNow()
        {
            string name = s_PendingLevel;
            s_PendingLevel = null;
            foreach (GameObject g in s_Objects.Where(g => g.transform.parent == null && !g.m_Persistent && !g.m_Asset).ToList())
                DestroyNow(g);
            Action build;
            if (s_Scenes.TryGetValue(name, out build)) build();
            else Debug.LogWarning("Level '" + name + "' is not registered: an empty scene.");
            Application.s_LoadedLevelName = name;
            // The number passed is the position of the level's name in s_Scenes.Keys, and -1 when
            // the level was never registered. Unity passes the level's index in the build
            // settings.
            Broadcast("OnLevelWasLoaded", s_Scenes.Keys.ToList().IndexOf(name));
        }

        // ---- the host's input ----

        /// <summary>A finger goes down at a screen point over an object (null: over nothing).</summary>
        public static void Press(GameObject over, Vector2 screenPoint)
        {
            Input.mousePosition = screenPoint;
            UICamera.currentObject = over;
            if (over != null) Send(over, "OnPress", true);
            FingerGestures fg = Object.FindObjectOfType<FingerGestures>();
            if (fg == null || !fg.enabled) return;
            FingerGestures.Touches.Add(new FingerGestures.Finger());
            Broadcast("OnFingerDown", new FingerDownEvent { Position = screenPoint });
        }

        /// <summary>The finger comes up again; over the object it went down on, that is a click.</summary>
        public static void Release(GameObject over, Vector2 screenPoint, bool click = true)
        {
            Input.mousePosition = screenPoint;
            UICamera.currentObject = over;
            if (over != null) Send(over, "OnPress", false);
            if (over != null && click) Send(over, "OnClick");
            if (FingerGestures.Touches.Count > 0) FingerGestures.Touches.RemoveAt(0);
            FingerGestures fg = Object.FindObjectOfType<FingerGestures>();
            if (fg != null && fg.enabled)
                Broadcast("OnFingerUp", new FingerUpEvent { Position = screenPoint });
        }

        public static void Tap(GameObject over, Vector2 screenPoint) { Press(over, screenPoint); Release(over, screenPoint); }
        public static void Tap(GameObject over) { Tap(over, Vector2.zero); }

        /// <summary>A contact between two colliders: triggers if either is a trigger, else collisions.
        /// It reaches the objects only while both colliders are enabled and active.</summary>
        public static void Touch(Collider2D a, Collider2D b, Contact phase, Vector2 relativeVelocity = default(Vector2))
        {
            // No shapes, positions or bodies are tested. A contact reaches the scripts only when
            // the host calls Touch, and Stay goes out once for each call. Unity sends the Stay
            // messages every physics step for as long as the colliders touch.
            if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) return;
            if (a.isTrigger || b.isTrigger)
            {
                Send(a.gameObject, "OnTrigger" + phase + "2D", b);
                Send(b.gameObject, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                Send(a.gameObject, "OnCollision" + phase + "2D", new Collision2D(b, relativeVelocity));
                Send(b.gameObject, "OnCollision" + phase + "2D", new Collision2D(a, -relativeVelocity));
            }
        }

        public static void Touch(GameObject a, GameObject b, Contact phase, Vector2 relativeVelocity = default(Vector2))
        {
            Touch(a.GetComponent<Collider2D>(), b.GetComponent<Collider2D>(), phase, relativeVelocity);
        }

        /// <summary>What is on screen: the object's renderer becomes visible or not.</summary>
        public static void SetVisible(GameObject go, bool visible)
        {
            Renderer r = go.GetComponent<Renderer>();
            if (r.m_Visible == visible) return;
            r.m_Visible = visible;
            Send(go, visible ? "OnBecameVisible" : "OnBecameInvisible");
        }
    }
}
