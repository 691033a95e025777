// Plain stand-in for Unity's engine: the player loop and the host API that play/ and the tests drive (scene loading, frames,
// input delivery, application events, the log). Lifecycle messages are found by name on any access level, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();      // creation order, scene and assets
        internal static readonly List<Component> components = new List<Component>();    // creation order, Transforms excluded
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int suspend;              // > 0 while a scene builds or a clone is made: no lifecycle calls
        internal static bool reloadRequested;
        static Action sceneBuild;
        static string dataFolder;
        static Vector2 pointer;

        public static List<string> Log { get; } = new List<string>();
        public static Action<string> LogSink { get; set; }
        public static bool QuitRequested { get; private set; }

        public static string DataFolder
        {
            get => dataFolder ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR") is { Length: > 0 } d ? d : "./data";
            set { dataFolder = value; PlayerPrefs.Unload(); }
        }

        /// <summary>All live scene objects in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => objects.Where(g => !g.m_Destroyed && !g.IsAsset).ToList();

        internal static void Write(string line)
        {
            Log.Add(line);
            LogSink?.Invoke(line);
        }

        internal static int DefaultSeed() =>
            int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out var s) ? s : Environment.TickCount;

        public static void Reset(int? seed = null)
        {
            Unload();
            objects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            suspend = 0; reloadRequested = false; sceneBuild = null; pointer = Vector2.zero;
            Resources.Forget();
            Time.Reset();
            Input.down.Clear();
            Log.Clear();
            QuitRequested = false;
            PlayerPrefs.Unload();
            Random.InitState(seed ?? DefaultSeed());
        }

        /// <summary>Runs build with lifecycle held back, then Awake/OnEnable object by object in creation order.</summary>
        public static void LoadScene(Action build)
        {
            sceneBuild = build;
            suspend++;
            try { build(); }
            finally { suspend--; }
            foreach (var go in objects.ToArray())
            {
                if (go.m_Destroyed || go.IsAsset || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (go.activeInHierarchy) Enable(c);
            }
        }

        /// <summary>A prefab asset: no lifecycle, not found, never updated; Object.Instantiate brings copies into the scene.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { m_PrefabAsset = true };

        /// <summary>First scene object with that name, active or not.</summary>
        public static GameObject Find(string name) => objects.FirstOrDefault(g => !g.m_Destroyed && g.name == name && !g.IsAsset);

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 60 - 1e-3));

        public static void Frame()
        {
            Time.Advance();
            int n = components.Count;
            for (int i = 0; i < n; i++)
                if (components[i] is MonoBehaviour mb && mb.m_Awoken && !mb.m_Started && mb.m_Enabled && Live(mb))
                {
                    mb.m_Started = true;
                    if (Call(mb, Messages.Of(mb).Start) is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
                }
            // FixedUpdate runs exactly once per frame here, before Update; Unity runs it on a
            // fixed timestep, which can mean zero or several calls in one frame.
            Run(m => m.FixedUpdate);
            Run(m => m.Update);
            n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = coroutines[i];
                if (co.done) continue;
                if (co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.Ready) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
            n = components.Count;
            for (int i = 0; i < n; i++)
                if (components[i] is Animator a && a.m_Enabled && Live(a)) a.Tick();
            Run(m => m.LateUpdate);
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            objects.RemoveAll(g => g.m_Destroyed);
            components.RemoveAll(c => c.m_Destroyed);
            if (reloadRequested)
            {
                reloadRequested = false;
                Unload();
                objects.RemoveAll(g => g.m_Destroyed);
                components.RemoveAll(c => c.m_Destroyed);
                if (sceneBuild != null) LoadScene(sceneBuild);
            }
            Input.down.Clear();
        }

        static bool Live(Component c) => !c.m_Destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;

        static void Run(Func<Messages, MethodInfo> message)
        {
            int n = components.Count;
            for (int i = 0; i < n; i++)
                if (components[i] is MonoBehaviour mb && mb.m_Started && mb.m_Enabled && Live(mb))
                    Call(mb, message(Messages.Of(mb)));
        }

        // ---- lifecycle ----

        /// <summary>The objects of go's subtree that are active in hierarchy (go included), parents first.</summary>
        internal static List<GameObject> ActiveTree(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (!g.activeInHierarchy) return;
                list.Add(g);
                foreach (var child in g.transform.children) Walk(child.gameObject);
            }
            Walk(go);
            return list;
        }

        /// <summary>go has just become active in hierarchy: Awake (first time) and OnEnable, component by component, parents first.</summary>
        internal static void Activated(GameObject go)
        {
            if (suspend > 0 || go.m_Destroyed || !go.activeInHierarchy || go.IsAsset) return;
            foreach (var c in go.components.ToArray())
                if (go.activeInHierarchy) Enable(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activated(child.gameObject);
        }

        internal static void Enable(Component c)
        {
            if (c is not MonoBehaviour mb || mb.m_Destroyed || suspend > 0 || mb.gameObject.IsAsset) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, Messages.Of(mb).Awake); }
            if (mb.m_Enabled && !mb.m_EnabledState && mb.gameObject.activeInHierarchy && !mb.m_Destroyed)
            {
                mb.m_EnabledState = true;
                Call(mb, Messages.Of(mb).OnEnable);
            }
        }

        /// <summary>These objects have just become inactive: OnDisable, and their coroutines stop.</summary>
        internal static void Deactivated(List<GameObject> wasActive)
        {
            foreach (var go in wasActive)
                foreach (var c in go.components.ToArray()) Disable(c);
            var set = new HashSet<GameObject>(wasActive);
            foreach (var co in coroutines) if (set.Contains(co.owner.gameObject)) co.done = true;
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                Call(mb, Messages.Of(mb).OnDisable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Enabled) { if (mb.m_Awoken && mb.gameObject.activeInHierarchy) Enable(mb); }
            else Disable(mb);
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var tree = new List<GameObject>();
                void Walk(GameObject g) { tree.Add(g); foreach (var child in g.transform.children) Walk(child.gameObject); }
                Walk(go);
                Kill(tree);
                go.transform.m_Parent?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, Messages.Of(mb).OnDestroy);
                c.m_Destroyed = true;
                c.gameObject.components.Remove(c);
                foreach (var co in coroutines) if (ReferenceEquals(co.owner, c)) co.done = true;
            }
            else o.m_Destroyed = true;
        }

        /// <summary>OnDisable, then OnDestroy for awoken components; the objects are destroyed and their coroutines stop.</summary>
        static void Kill(List<GameObject> doomed)
        {
            foreach (var g in doomed) foreach (var c in g.components.ToArray()) Disable(c);
            foreach (var g in doomed) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, Messages.Of(mb).OnDestroy);
            foreach (var g in doomed) { g.m_Destroyed = true; foreach (var c in g.components) c.m_Destroyed = true; }
            foreach (var co in coroutines) if (co.owner.m_Destroyed) co.done = true;
        }

        /// <summary>A scene unload: every scene object is destroyed.</summary>
        static void Unload() => Kill(objects.Where(g => !g.m_Destroyed && !g.IsAsset).ToList());

        // ---- messages ----

        sealed class Messages
        {
            static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;

            public static Messages Of(MonoBehaviour mb)
            {
                var type = mb.GetType();
                if (cache.TryGetValue(type, out var m)) return m;
                return cache[type] = new Messages
                {
                    Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                    FixedUpdate = Find(type, "FixedUpdate"), Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)), OnApplicationQuit = Find(type, "OnApplicationQuit")
                };
            }
        }

        internal static MethodInfo Find(Type type, string name, params Type[] args)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls game code; an exception is logged and the frame goes on, as Unity does.</summary>
        static object Call(MonoBehaviour mb, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try { return method.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        /// <summary>Calls the method by name on every MonoBehaviour of go; false if none has it.</summary>
        internal static bool SendMessage(GameObject go, string method)
        {
            bool found = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && Find(mb.GetType(), method) is MethodInfo m) { found = true; Call(mb, m); }
            return found;
        }

        // ---- input and application events ----

        static void Handlers<T>(GameObject go, Action<T> call)
        {
            if (go is null || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is not T handler || (c is Behaviour b && !b.enabled)) continue;
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void PointerDown(GameObject go, Vector2 position)
        {
            pointer = position;
            Handlers<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData { position = position }));
        }

        public static void PointerUp(GameObject go, Vector2 position, Vector2 delta)
        {
            pointer = position;
            Handlers<IPointerUpHandler>(go, h => h.OnPointerUp(new PointerEventData { position = position, delta = delta }));
        }

        public static void Drag(GameObject go, Vector2 delta)
        {
            pointer += delta;
            var position = pointer;
            Handlers<IDragHandler>(go, h => h.OnDrag(new PointerEventData { position = position, delta = delta }));
        }

        /// <summary>PointerDown then PointerUp at the object's position, then its click handlers.</summary>
        public static void Click(GameObject go)
        {
            Vector2 at = go is null ? Vector2.zero : (Vector2)go.transform.position;
            PointerDown(go, at);
            PointerUp(go, at, Vector2.zero);
            Handlers<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData { position = at }));
        }

        public static void KeyDown(KeyCode key) => Input.down.Add(key);

        static void Broadcast(Func<Messages, MethodInfo> message, params object[] args)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.m_Destroyed || go.IsAsset || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed) Call(mb, message(Messages.Of(mb)), args);
            }
        }

        public static void ApplicationPause(bool paused) => Broadcast(m => m.OnApplicationPause, paused);

        public static void ApplicationQuit()
        {
            Write("[app] Quit");
            Broadcast(m => m.OnApplicationQuit);
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
