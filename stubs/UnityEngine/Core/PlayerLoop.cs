// Stand-in for the engine's player loop and UnityEngine.Time (engine not available). PlayerLoopDriver is driven frame by
// frame by a host: each Frame runs pending scene loads, Start, FixedUpdate (once per whole fixed step of the frame's
// scaled time, the rest carried on), Update, Invoke, coroutines, LateUpdate, end-of-frame yields and then the destroy
// queue. It also sends the lifecycle messages (Awake, OnEnable, OnDisable, OnDestroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Time
    {
        /// <summary>
        /// Imitates Unity's Time values and frame loop in plain C#, with all state kept in static
        /// lists and clocks shared by every caller. Behaviours enter through Added, leave through
        /// Removing, and Refresh keeps their Awake, OnEnable and OnDisable calls in step with a
        /// GameObject's active state. Each loop pass walks a ToArray snapshot of its list, so
        /// scripts can add or remove entries while it runs. Script messages are looked up by
        /// reflection and cached by type, name and arity, including lookups that find nothing.
        /// </summary>
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_TimeScale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedTime { get { return time; } }
        public static float timeSinceLevelLoad { get { return time - PlayerLoopDriver.s_LevelLoadTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Frame never reads maximumDeltaTime or captureFramerate in this stub. Unity caps
        /// deltaTime at maximumDeltaTime, and when captureFramerate is above zero it uses a fixed
        /// deltaTime of 1/captureFramerate.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int captureFramerate { get; set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
    }

    public static partial class PlayerLoopDriver
    {
        private enum Phase { Update, EndOfFrame }
        private sealed class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyLater = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly List<Tuple<Func<bool>, Action, int>> s_Waits = new List<Tuple<Func<bool>, Action, int>>();
        internal static float s_LevelLoadTime;
        private static float s_FixedLeft; // the frames' scaled time not yet run as fixed steps

        /// <summary>Set by Application.Quit; the host stops driving frames.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Application.Quit: scripts get OnApplicationQuit once, then the host sees QuitRequested.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Awoken && !b.m_Destroyed) Call(b, "OnApplicationQuit", null, false);
        }
        /// <summary>For a host that runs the game more than once in a process: destroys every object (DontDestroyOnLoad ones
        /// too) and clears the loop's queues, pending loads and clocks.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear(); s_DestroyLater.Clear(); s_Waits.Clear();
            SceneLoader.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            s_FixedLeft = 0f;
            QuitRequested = false;
        }
        /// <summary>Runs once a frame after the scripts' Update (stand-ins of plugins that tick over the loop hook in here).</summary>
        public static event Action Updated;

        /// <summary>Runs every static method marked [RuntimeInitializeOnLoadMethod] in the assemblies (BeforeSceneLoad ones first).</summary>
        public static void RunInitializeOnLoadMethods(params Assembly[] assemblies)
        {
            List<MethodInfo> before = new List<MethodInfo>(), after = new List<MethodInfo>();
            foreach (Assembly a in assemblies)
                foreach (Type t in LoadableTypes(a))
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute at = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (at == null) continue;
                        (at.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? before : after).Add(m);
                    }
            foreach (MethodInfo m in before) Invoke(m, null, null);
            foreach (MethodInfo m in after) Invoke(m, null, null);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Frame(float deltaTime)
        {
            float dt = Mathf.Max(0f, deltaTime);
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Mathf.Lerp(Time.smoothDeltaTime, Time.deltaTime, 0.2f);
            Time.time += Time.deltaTime;

            SceneLoader.ApplyPending();
            RunStarts();
            float frame = Time.deltaTime;
            for (s_FixedLeft += frame; s_FixedLeft >= Time.fixedDeltaTime; s_FixedLeft -= Time.fixedDeltaTime)
            {
                // Time.time stays at the frame's time during these fixed steps, and fixedTime just
                // returns time. In Unity, Time.time inside FixedUpdate returns fixedTime, which is
                // the time of the current fixed step.
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = frame;
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            foreach (Tuple<Func<bool>, Action, int> w in s_Waits.ToArray())
                if (w.Item3 < Time.frameCount && w.Item1())
                {
                    s_Waits.Remove(w);
                    try { w.Item2(); } catch (Exception e) { Debug.LogException(e); }
                }
            StepCoroutines(Phase.Update);
            if (Updated != null)
                try { Updated(); } catch (Exception e) { Debug.LogException(e); }
            Broadcast("LateUpdate");
            StepCoroutines(Phase.EndOfFrame);
            for (int i = s_DestroyLater.Count - 1; i >= 0; i--)
                if (s_DestroyLater[i].Value <= Time.time) { Object o = s_DestroyLater[i].Key; s_DestroyLater.RemoveAt(i); Object.Destroy(o); }
            RunDestroyQueue();
        }

        /// <summary>Runs done once ready() says true, checked in a frame's update phase (never sooner than the next frame).</summary>
        internal static void WhenDone(Func<bool> ready, Action done) { s_Waits.Add(Tuple.Create(ready, done, Time.frameCount)); }

        // ---- lifecycle ----
        internal static void Added(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || c.gameObject.m_IsAsset) return;
            s_Behaviours.Add(b);
            if (GameObject.s_Suspended == 0) RefreshBehaviour(b);
        }
        internal static void Removing(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            if (b.m_Live) { b.m_Live = false; Call(b, "OnDisable", null, false); }
            if (b.m_Awoken) Call(b, "OnDestroy", null, false);
            b.StopAllCoroutines();
            CancelInvoke(b, null);
            s_Behaviours.Remove(b);
        }
        /// <summary>Brings the scripts of a GameObject (and its children) in line with its active state.</summary>
        internal static void Refresh(GameObject go, bool children = true)
        {
            if (GameObject.s_Suspended > 0 || go.m_IsAsset) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour) RefreshBehaviour((MonoBehaviour)c);
            if (children)
                foreach (Transform child in go.transform.m_Children.ToArray()) Refresh(child.gameObject, true);
        }
        private static void RefreshBehaviour(MonoBehaviour b)
        {
            if (b.m_Destroyed || b.gameObject == null) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake", null, false);
                active = !b.m_Destroyed && b.gameObject.activeInHierarchy;
            }
            bool live = active && b.m_Enabled && !b.m_Destroyed;
            if (live != b.m_Live)
            {
                b.m_Live = live;
                if (live)
                {
                    Call(b, "OnEnable", null, false);
                    if (!b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; s_StartQueue.Add(b); }
                }
                else Call(b, "OnDisable", null, false);
            }
            if (!active && b.m_Coroutines.Count > 0) b.StopAllCoroutines();
        }
        private static void RunStarts()
        {
            for (int guard = 0; s_StartQueue.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.m_Live) continue;
                    b.m_Started = true;
                    IEnumerator e = Call(b, "Start", null, true) as IEnumerator;
                    if (e != null) b.StartCoroutine(e);
                }
            }
        }
        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Live && b.m_Started && !b.m_Destroyed) Call(b, message, null, false);
        }

        // ---- messages ----
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            (Type, string, bool) key = (type, name, withArg);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length == (withArg ? 1 : 0) && !c.IsGenericMethodDefinition) { m = c; break; }
            s_Methods[key] = m;
            return m;
        }
        /// <summary>Calls a script's message method by name; an exception inside is logged, as the engine does.</summary>
        internal static object Call(object target, string name, object arg, bool wantResult)
        {
            MethodInfo m = Find(target.GetType(), name, false);
            object[] args = null;
            if (arg != null || m == null)
            {
                MethodInfo m1 = Find(target.GetType(), name, true);
                if (m1 != null) { m = m1; args = new[] { arg }; }
            }
            return m == null ? null : Invoke(m, target, args);
        }
        internal static bool Send(MonoBehaviour b, string name, object arg)
        {
            if (Find(b.GetType(), name, false) == null && Find(b.GetType(), name, true) == null) return false;
            Call(b, name, arg, false);
            return true;
        }
        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // ---- coroutines ----
        internal static void Run(Coroutine c)
        {
            s_Coroutines.Add(c);
            Advance(c);
        }
        private static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil;
            return Time.frameCount > c.m_WaitFrame;
        }
        private static void StepCoroutines(Phase phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed) { c.Stop(); s_Coroutines.Remove(c); continue; }
                if (Ready(c, phase)) Advance(c);
                if (c.m_Done) { s_Coroutines.Remove(c); ResumeWaiters(c); }
            }
        }
        /// <summary>A coroutine waiting on one that just finished goes on in the same frame.</summary>
        private static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine w in s_Coroutines.ToArray())
                if (w.m_Wait == done && !w.m_Done)
                {
                    Advance(w);
                    if (w.m_Done) { s_Coroutines.Remove(w); ResumeWaiters(w); }
                }
        }
        /// <summary>Runs a coroutine on until its next yield (nested enumerators run inside it).</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.Stop(); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds) c.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { target = b, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            s_Invokes.RemoveAll(e => e.target == (object)b && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return s_Invokes.Exists(e => e.target == (object)b && (method == null || e.method == method));
        }
        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.at > Time.time || !s_Invokes.Contains(e)) continue;
                if (e.repeat > 0f) e.at += e.repeat; else s_Invokes.Remove(e);
                if (e.target.gameObject.activeInHierarchy) Call(e.target, e.method, null, false);
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object o) { s_DestroyQueue.Add(o); }
        internal static void DestroyLater(Object o, float t) { s_DestroyLater.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        private static void RunDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) if (!o.m_Destroyed) o.DestroyNow();
            }
        }
    }
}
