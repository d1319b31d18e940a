// Stand-in for the Unity engine core (UnityEngine.CoreModule): frame loop, messages, Instantiate/Destroy, invokes, coroutines, time, input, log, screen, resources, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float DeltaTime = 1f / 60f;
        private const double Eps = 1e-5;
        internal static double s_time;
        internal static int s_frame;
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        // One frame at a fixed 1/60 s.
        public static void Tick()
        {
            // Each tick runs FixedUpdate exactly once, before Update, with both delta times fixed
            // at 1/60 s; Unity may run FixedUpdate zero or several times in a frame and measures
            // the real frame time.
            s_frame++;
            s_time += DeltaTime;
            Input.NextFrame();
            Pass("FixedUpdate", true);
            Pass("Update", true);
            RunInvokes();
            RunCoroutines();
            Pass("LateUpdate", false);
            GUI.BeginFrame();
            Pass("OnGUI", false);
            GUI.EndFrame();
            for (int i = 0; i < s_destroys.Count; i++)
            {
                if (s_time >= s_destroys[i].Value - Eps)
                {
                    Object obj = s_destroys[i].Key;
                    s_destroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
        }

        private static void Pass(string message, bool start)
        {
            foreach (GameObject go in s_gameObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!c.m_live)
                    {
                        continue;
                    }
                    if (!c.m_started)
                    {
                        if (!start)
                        {
                            continue;
                        }
                        c.m_started = true;
                        Send(c, "Start");
                        if (!c.m_live)
                        {
                            continue;
                        }
                    }
                    Send(c, message);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!s_methods.TryGetValue(type, out var byName))
            {
                s_methods[type] = byName = new Dictionary<string, MethodInfo>();
            }
            if (!byName.TryGetValue(name, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only parameterless methods match, so a message handler that takes an
                        // argument is never called; Unity also calls handlers that take the
                        // message's parameter.
                        if (m.Name == name && m.GetParameters().Length == 0)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                byName[name] = found;
            }
            return found;
        }

        private static void Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m != null)
            {
                Call(m, c);
            }
        }

        private static void Call(MethodInfo m, object target)
        {
            try
            {
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException);
            }
        }

        internal static void ReportException(Exception e)
        {
            Debug.Logs.Add("Exception: " + e);
            Console.Error.WriteLine("Exception: " + e);
        }

        // Awake when first active in the hierarchy, then OnEnable/OnDisable as the component goes live or not.
        internal static bool ShouldBeLive(Component c) => !c.m_destroyed && c.m_awoken && c.m_gameObject.activeInHierarchy && (!(c is Behaviour b) || b.m_enabled);

        internal static void Refresh(Component c)
        {
            if (c.m_destroyed)
            {
                return;
            }
            if (!c.m_awoken && c.m_gameObject.activeInHierarchy)
            {
                c.m_awoken = true;
                Send(c, "Awake");
            }
            bool live = ShouldBeLive(c);
            if (live != c.m_live)
            {
                c.m_live = live;
                Send(c, live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            change();
            RefreshTree(go);
        }

        private static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_children)
            {
                CollectTree(child.gameObject, all);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.IsNull(obj))
            {
                s_destroys.Add(new KeyValuePair<Object, double>(obj, s_time + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                CollectTree(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        if (c.m_live)
                        {
                            c.m_live = false;
                            Send(c, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        if (c.m_awoken)
                        {
                            Send(c, "OnDestroy");
                        }
                    }
                }
                go.transform.m_parent?.m_children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components)
                    {
                        c.m_destroyed = true;
                    }
                    g.m_destroyed = true;
                    s_gameObjects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it and logs an
                // error.
                if (c is Transform)
                {
                    return;
                }
                if (c.m_live)
                {
                    c.m_live = false;
                    Send(c, "OnDisable");
                }
                if (c.m_awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.m_gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        // Instantiate: clone the hierarchy and the components' fields, re-pointing references inside the clone.
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            root.m_isPrefab = true;
            foreach (var pair in map)
            {
                if (pair.Key is Component sc && !(sc is Transform))
                {
                    CopyFields(sc, (Component)pair.Value, map);
                }
            }
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            else if (!placed)
            {
                t.m_localPosition = src.transform.position;
                t.m_localRotation = src.transform.rotation;
                t.m_localScale = src.transform.lossyScale;
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            ChangeHierarchy(root, () => root.m_isPrefab = false);
            return original is Component ? map[original] : root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, m_activeSelf = src.m_activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.m_localPosition = src.transform.m_localPosition;
            go.transform.m_localRotation = src.transform.m_localRotation;
            go.transform.m_localScale = src.transform.m_localScale;
            for (int i = 1; i < src.m_components.Count; i++)
            {
                Component sc = src.m_components[i];
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.m_gameObject = go;
                go.m_components.Add(c);
                map[sc] = c;
            }
            foreach (Transform child in src.transform.m_children)
            {
                Transform ct = CloneTree(child.gameObject, map).transform;
                ct.m_parent = go.transform;
                go.transform.m_children.Add(ct);
            }
            return go;
        }

        private static bool IsList(object v) => v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>);

        // Fields are copied (arrays and lists as new containers); other collections and delegates keep the new instance's own.
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    if (v is Delegate || (v is IEnumerable && !(v is string) && !(v is Array) && !IsList(v)))
                    {
                        continue;
                    }
                    f.SetValue(dst, Remap(v, map));
                }
            }
        }

        private static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object r) ? r : o;
            }
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < a.Length; i++)
                    {
                        copy.SetValue(Remap(a.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            if (v is IList list && IsList(v))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list)
                {
                    copy.Add(Remap(e, map));
                }
                return copy;
            }
            return v;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = s_time + time, rate = rate });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e))
                {
                    continue;
                }
                if (Object.IsNull(e.owner))
                {
                    s_invokes.Remove(e);
                    continue;
                }
                if (s_time < e.due - Eps)
                {
                    continue;
                }
                if (e.rate > 0f)
                {
                    e.due += e.rate;
                }
                else
                {
                    s_invokes.Remove(e);
                }
                MethodInfo m = FindMethod(e.owner.GetType(), e.method);
                if (m == null)
                {
                    Debug.Log($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
                    continue;
                }
                Call(m, e.owner);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co.m_frame = s_frame;
            try
            {
                if (co.m_routine.MoveNext())
                {
                    co.m_wait = co.m_routine.Current;
                    if (co.m_wait is WaitForSeconds w)
                    {
                        co.m_resumeAt = s_time + w.m_seconds;
                    }
                }
                else
                {
                    co.m_done = true;
                }
            }
            catch (Exception e)
            {
                co.m_done = true;
                ReportException(e);
            }
        }

        private static bool IsReady(Coroutine co)
        {
            switch (co.m_wait)
            {
                case WaitForSeconds _:
                    return s_time >= co.m_resumeAt - Eps;
                case WaitUntil u:
                    try
                    {
                        return u.m_predicate();
                    }
                    catch (Exception e)
                    {
                        co.m_done = true;
                        ReportException(e);
                        return false;
                    }
                case Coroutine inner:
                    return inner.m_done;
                default:
                    return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_done && !Object.IsNull(co.m_owner) && co.m_owner.gameObject.activeInHierarchy && co.m_frame != s_frame && IsReady(co))
                {
                    Step(co);
                }
                if (co.m_done || Object.IsNull(co.m_owner) || !co.m_owner.gameObject.activeInHierarchy)
                {
                    co.m_done = true;
                    s_coroutines.Remove(co);
                }
            }
        }

        internal static GameObject[] Roots() => s_gameObjects.FindAll(g => g.transform.m_parent == null && !g.m_isPrefab).ToArray();
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_wait;
        internal double m_resumeAt;
        internal int m_frame;
        internal bool m_done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
    }

    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
        public static float fixedDeltaTime => Engine.DeltaTime;
        public static float time => (float)Engine.s_time;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_now = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_before = new HashSet<KeyCode>();

        // Host-facing: the key is down from the next frame on (or up).
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_held.Add(key);
            }
            else
            {
                s_held.Remove(key);
            }
        }

        internal static void NextFrame()
        {
            s_before = s_now;
            s_now = new HashSet<KeyCode>(s_held);
        }

        public static bool GetKey(KeyCode key) => s_now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_now.Contains(key) && !s_before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_now.Contains(key) && s_before.Contains(key);
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Debug
    {
        // Host-facing: every logged line.
        public static readonly List<string> Logs = new List<string>();

        public static void Log(object message)
        {
            string line = message?.ToString() ?? "Null";
            Logs.Add(line);
        }

        /// <summary>
        /// Errors go into the same list as plain lines, marked only by the prefix; Unity logs them
        /// with a separate error type.
        /// </summary>
        public static void LogError(object message) => Log("Error: " + message);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 800 and writable; Unity reports the real window size through read-only
        /// properties.
        /// </summary>
        public static int width = 1280;
        public static int height = 800;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Host-facing: the game's stand-in registers its loadable assets here.
        public static void Register(string path, Object obj) => s_assets[path] = obj;
        /// <summary>
        /// Only registered objects load, with the path matched case-insensitively; Unity loads
        /// assets from the project's Resources folders.
        /// </summary>
        public static T Load<T>(string path) where T : Object => s_assets.TryGetValue(path, out Object o) ? o as T : null;
    }

    public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Every scene gives the same roots, those of all live objects outside clones still being
        /// built; Unity returns only that scene's roots.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Engine.Roots();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
