// Stand-in for the Unity engine's player loop (UnityEngine): the frame loop that calls the engine
// messages scripts declare, runs coroutines and invokes, and removes destroyed objects; with Time
// and the yield instructions. The host steps it; there is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The frame loop that the host steps (the engine's part of the stand-in).</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float rate; }

        /// <summary>Destroys every object and puts time and the scene back to their start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            AssetBundle.UnloadAllAssetBundles(false);
            Input.Reset();
        }

        /// <summary>Runs one frame of the given unscaled length.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            foreach (KeyValuePair<float, Object> pair in timedDestroy.Where(p => p.Key <= Time.time).ToList())
            {
                timedDestroy.Remove(pair);
                DestroyNow(pair.Value);
            }
            foreach (Behaviour b in LiveBehaviours().Where(b => !b.started).ToList())
                if (b.isActiveAndEnabled && !b.started) { b.started = true; Call(b, "Start"); }
            // Step calls Start, Update and LateUpdate only. Unity also runs FixedUpdate on the
            // fixed timestep, OnGUI and rendering callbacks, and none of these are called here.
            foreach (Behaviour b in LiveBehaviours().ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in LiveBehaviours().ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Steps frames until the given scaled time has passed (at most 100000 frames).</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            float end = Time.time + seconds;
            for (int i = 0; i < 100000 && Time.time < end; i++) Step(deltaTime);
        }

        /// <summary>Sends an application message (OnApplicationFocus, OnApplicationPause, OnApplicationQuit) to every live script.</summary>
        public static void SendToAll(string message, object value = null)
        {
            foreach (Behaviour b in LiveBehaviours().ToList()) if (!b.destroyed) CallWith(b, message, value);
            if (message == "OnApplicationQuit") PlayerPrefs.Save();
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour b && b.awoken && !b.destroyed) yield return b;
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void SetEnabledState(Behaviour b, bool value)
        {
            if (value && !b.enabledCalled) { b.enabledCalled = true; Call(b, "OnEnable"); }
            else if (!value && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.destroyed || go.activeInHierarchy != active) return;
            foreach (Component c in go.components.ToList())
            {
                if (go.activeInHierarchy != active) return;
                if (active) Activate(c);
                else if (c is Behaviour b)
                {
                    if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                    if (b is MonoBehaviour mb) StopAllCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.selfActive) HierarchyActiveChanged(child.gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.owner.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour mb) { StopAllCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); }
            }
            c.destroyed = true;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methodCache[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a parameterless engine message if the object declares it.</summary>
        internal static void Call(object target, string name) { CallWith(target, name, null); }

        /// <summary>Calls a message by name with no argument or with the one given; false if there is none.</summary>
        internal static bool CallWith(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (value != null && !ps[0].ParameterType.IsInstanceOfType(value)) return false;
                args = new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            }
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        // ---- invokes ----

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToList())
            {
                if (entry.owner.destroyed) { invokes.Remove(entry); continue; }
                if (entry.due > Time.time || !entry.owner.gameObject.activeInHierarchy || !invokes.Contains(entry)) continue;
                if (entry.rate < 0f) invokes.Remove(entry);
                else entry.due += Mathf.Max(entry.rate, 0.0001f);
                Call(entry.owner, entry.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines) if (co.owner == owner && co.root == routine) co.stopped = true;
        }
        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines) if (co.owner == owner && co.methodName == methodName) co.stopped = true;
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines) if (co.owner == owner) co.stopped = true;
        }

        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.wait = null;
            while (!co.stopped && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.stack.Clear();
                    break;
                }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y ?? WaitNull;
                if (y is WaitForSeconds ws) co.due = Time.time + ws.seconds;
                if (y is WaitForSecondsRealtime wr) co.due = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static readonly object WaitNull = new object();

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.stopped || co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (co.done || !co.owner.gameObject.activeInHierarchy) continue;
                object w = co.wait;
                bool ready;
                // End-of-frame waits resume right after LateUpdate, as nothing is rendered. Unity
                // resumes them after the frame has rendered.
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.due;
                else if (w is WaitForSecondsRealtime) ready = Time.realtimeSinceStartup >= co.due;
                else if (w is Coroutine other) ready = other.done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else if (w is CustomYieldInstruction cy) ready = !cy.keepWaiting;
                else ready = co.lastFrame < Time.frameCount;
                if (ready) Advance(co);
            }
        }
    }

    /// <summary>Base of the objects a coroutine can yield.</summary>
    public class YieldInstruction { }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float due;
        internal int lastFrame;
        internal bool done, stopped;
    }

    /// <summary>Waits the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Waits until the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A yield that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>Waits the given unscaled seconds.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>Waits while the predicate is true.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>An operation that finishes over frames.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<float> progressSource;
        internal Action onDone;
        bool finished;
        public bool allowSceneActivation = true;
        public int priority;
        public event Action<AsyncOperation> completed;
        public virtual float progress { get { return finished ? 1f : progressSource != null ? Mathf.Min(progressSource(), 0.9f) : 0f; } }
        public virtual bool isDone
        {
            get
            {
                // Completion is only noticed when isDone is read, by a waiting coroutine or by a
                // caller. onDone and the completed event fire inside that read, while Unity
                // finishes the operation and raises completed on its own.
                if (!finished && (progressSource == null || progressSource() >= 1f) && allowSceneActivation)
                {
                    finished = true;
                    onDone?.Invoke();
                    completed?.Invoke(this);
                }
                return finished;
            }
        }
    }

    /// <summary>Frame time, scaled and unscaled, moved by the loop.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Follows the step lengths the host passes, not the wall clock. Ten steps of 1/30 give
        /// about 0.333 seconds however long they really took, while Unity measures real elapsed
        /// time.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Same as time, counted from Reset. Unity counts from the moment the last level finished
        /// loading.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// Unsmoothed, so equal to this frame's deltaTime. Unity averages deltaTime over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// Same as time. Unity advances fixedTime in fixedDeltaTime steps, so it usually lags time
        /// by less than one fixed step.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
            frameCount = 0;
        }
    }
}
