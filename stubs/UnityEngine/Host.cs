// Stand-in for the Unity player loop (see README): not Unity API; the host's part steps frames on a virtual clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Runs the lifecycle, coroutines and deferred destroys, one frame per Step, and keeps the assets.</summary>
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(double time, Action action)> timers = new List<(double, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static double clock;
        static double unscaledClock;
        static bool inFrame;
        internal static int building;

        public static bool quitRequested { get; internal set; }

        /// <summary>Stand-in only: true while a frame step runs.</summary>
        public static bool isInFrame => inFrame;

        public static void Step()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("Host.Step called from inside a frame");
            }
            inFrame = true;
            try
            {
                Time.frameCount++;
                unscaledClock += Time.frameLength;
                clock += Time.deltaTime;
                Time.unscaledTime = (float)unscaledClock;
                Time.time = (float)clock;
                Input.NextFrame();
                RunStarts();
                // Only Update and LateUpdate are sent each step; Unity's loop also sends
                // FixedUpdate and runs physics and rendering, which this host does not.
                CallAll("Update");
                RunCoroutines();
                CallAll("LateUpdate");
                RunTimers();
                while (pendingDestroy.Count > 0)
                {
                    Object[] batch = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (Object o in batch)
                    {
                        DestroyNow(o);
                    }
                }
                SceneManagement.SceneManager.FinishLoad();
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.frameLength - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60)
        {
            double end = unscaledClock + maxSeconds - 1e-6;
            while (true)
            {
                if (condition())
                {
                    return true;
                }
                if (unscaledClock >= end)
                {
                    return false;
                }
                Step();
            }
        }

        public static void ResetScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.InScene && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            pendingStart.Clear();
            foreach (Coroutine co in coroutines)
            {
                co.done = true;
            }
            coroutines.Clear();
            pendingDestroy.Clear();
            timers.Clear();
            SceneManagement.SceneManager.CancelLoad();
            Input.ResetState();
            Time.timeScale = 1f;
            quitRequested = false;
        }

        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            building++;
            try
            {
                var go = new GameObject(name);
                go.prefabRoot = true;
                if (parent != null)
                {
                    go.transform.SetParent(parent, false);
                }
                return go;
            }
            finally
            {
                building--;
            }
        }

        public static void RegisterAsset(string path, Func<Object> factory)
        {
            factories[path] = factory;
            assets.Remove(path);
        }

        public static IEnumerable<Object> Assets
        {
            get
            {
                foreach (string path in new List<string>(factories.Keys))
                {
                    yield return LoadAsset(path);
                }
            }
        }

        internal static Object LoadAsset(string path)
        {
            if (assets.TryGetValue(path, out Object o))
            {
                return o;
            }
            if (!factories.TryGetValue(path, out Func<Object> factory))
            {
                return null;
            }
            o = factory();
            assets[path] = o;
            return o;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive = false)
        {
            bool wantObject = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.InScene || !(includeInactive || go.activeInHierarchy))
                {
                    continue;
                }
                if (wantObject)
                {
                    yield return go;
                }
                else
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m))
            {
                return m;
            }
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            methods[(type, name)] = m;
            return m;
        }

        internal static object Call(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (building > 0 || b.destroyed || !b.gameObject.activeInHierarchy || !b.gameObject.InScene)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (b.enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                if (!b.started)
                {
                    pendingStart.Add(b);
                }
                Call(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (building > 0)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Wake(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (building > 0)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null)
            {
                return;
            }
            if (b.enabled)
            {
                Wake(b);
            }
            else if (building == 0)
            {
                Disable(b);
            }
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in batch)
                {
                    if (b.started || !b.enabledCalled || b.destroyed)
                    {
                        continue;
                    }
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        static void CallAll(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.InScene || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.started && b.enabledCalled && !b.destroyed && FindMethod(b.GetType(), name) != null)
                    {
                        Call(b, name);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(IEnumerator routine, MonoBehaviour owner, bool keepError = false)
        {
            var co = new Coroutine { owner = owner, keepError = keepError };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.wait = null;
            try
            {
                while (!co.done)
                {
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext())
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
                    if (y is Coroutine other && other.done)
                    {
                        continue;
                    }
                    co.wait = y;
                    co.resumeFrame = Time.frameCount + 1;
                    if (y is WaitForSeconds w)
                    {
                        co.wait = clock + w.seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Finish(co);
                if (co.keepError)
                {
                    co.error = e;
                }
                else
                {
                    Debug.LogException(e, co.owner);
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine waiter in coroutines.ToArray())
            {
                if (ReferenceEquals(waiter.wait, co) && !waiter.done)
                {
                    Advance(waiter);
                }
            }
        }

        static bool Due(Coroutine co)
        {
            if (!co.owner || !co.owner.gameObject.activeInHierarchy)
            {
                StopCoroutine(co);
                return false;
            }
            switch (co.wait)
            {
                case Coroutine other:
                    return other.done;
                case double until:
                    return Time.frameCount >= co.resumeFrame && clock >= until - 1e-5;
                default:
                    return Time.frameCount >= co.resumeFrame;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Due(co))
                {
                    Advance(co);
                }
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null && !co.done)
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    StopCoroutine(co);
                }
            }
        }

        internal static void Later(float seconds, Action action) => timers.Add((clock + seconds, action));

        static void RunTimers()
        {
            foreach (var timer in timers.ToArray())
            {
                if (clock >= timer.time - 1e-5)
                {
                    timers.Remove(timer);
                    timer.action();
                }
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj)
            {
                return;
            }
            // Outside a frame step a plain Destroy takes effect at once here, whereas Unity defers
            // Destroy until after the current update loop.
            if (immediate || !inFrame)
            {
                DestroyNow(obj);
            }
            else if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, list);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Collect(go, all);
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is Behaviour b)
                            {
                                Disable(b);
                            }
                        }
                    }
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour mb)
                            {
                                StopAllCoroutines(mb);
                            }
                            if (c is Behaviour b && b.awoken)
                            {
                                Call(b, "OnDestroy");
                            }
                        }
                    }
                    go.transform.parent?.children.Remove(go.transform);
                    foreach (GameObject g in all)
                    {
                        g.destroyed = true;
                        foreach (Component c in g.components)
                        {
                            c.destroyed = true;
                        }
                        objects.Remove(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is Behaviour cb)
                    {
                        Disable(cb);
                        if (cb is MonoBehaviour cmb)
                        {
                            StopAllCoroutines(cmb);
                        }
                        if (cb.awoken)
                        {
                            Call(cb, "OnDestroy");
                        }
                    }
                    comp.destroyed = true;
                    comp.gameObject.components.Remove(comp);
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Call(obj, "OnDisable");
                        Call(obj, "OnDestroy");
                    }
                    obj.destroyed = true;
                    break;
            }
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.InScene && go.transform.parent == null && !go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
        }
    }
}
