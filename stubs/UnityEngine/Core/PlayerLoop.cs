// Stand-in for the Unity engine: the player loop (messages, Start/Update/LateUpdate, coroutines, await continuations, end-of-frame destruction) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frames of the game, as Unity's player loop does: the start program and the tests drive it.
    /// Each frame: Time advances, queued await continuations run, Start for newly enabled behaviours, the physics step
    /// (the colliders synced to their transforms, while Physics2D.simulationMode is FixedUpdate and a fixed step is due),
    /// Update, coroutines, LateUpdate, OnGUI (drawing nothing), WaitForEndOfFrame coroutines, then the objects given to
    /// Destroy are destroyed.
    /// </summary>
    public static class PlayerLoopRunner
    {
        /// <summary>The step used by RunFrame(), RunFrames and RunUntil, in seconds (unscaled).</summary>
        public static float frameStep = 1f / 60f;

        /// <summary>Raised for each component right before its Awake message, as an editor-filled field would already be set.</summary>
        public static event Action<Component> beforeAwake;

        /// <summary>Raised for each copy that Instantiate makes of a GameObject, once its fields are copied and before it wakes.</summary>
        public static event Action<GameObject> instantiated;

        internal static void OnInstantiated(GameObject clone) => instantiated?.Invoke(clone);

        /// <summary>While true, new GameObjects are prefab assets: in no scene, never sent messages, only copied by Instantiate.</summary>
        public static bool buildingPrefabs;

        static readonly FrameSynchronizationContext context = new FrameSynchronizationContext();
        static readonly List<Behaviour> enabledBehaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Makes the calling thread the frame-loop thread: await continuations made on it run in the frames.</summary>
        public static void InstallSynchronizationContext()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void RunFrame() => RunFrame(frameStep);

        public static void RunFrame(float deltaTime)
        {
            InstallSynchronizationContext();
            Time.BeginFrame(deltaTime);
            context.Pump();
            RunStarts();
            if (Time.StepFixedTime() && Physics2D.simulationMode == SimulationMode2D.FixedUpdate) Physics2D.SyncTransforms();
            foreach (Behaviour b in enabledBehaviours.ToArray())
                if (b.enabledState && b.started) SendMessage(b, "Update");
            ResumeCoroutines(false);
            RunStarts();
            foreach (Behaviour b in enabledBehaviours.ToArray())
                if (b.enabledState && b.started) SendMessage(b, "LateUpdate");
            foreach (Behaviour b in enabledBehaviours.ToArray())
                if (b.enabledState && b.started) SendMessage(b, "OnGUI");
            ResumeCoroutines(true);
            DestroyPending();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the condition holds (looked at before each frame); false if maxFrames ran first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        /// <summary>Calls the [RuntimeInitializeOnLoadMethod] static methods of the assembly, in Unity's order (BeforeSceneLoad first).</summary>
        public static void RunInitializeOnLoadMethods(Assembly assembly)
        {
            InstallSynchronizationContext();
            var methods = assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (method: m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.attribute != null)
                .OrderBy(x => x.attribute.loadType == RuntimeInitializeLoadType.AfterSceneLoad);
            foreach (var (method, _) in methods)
            {
                try { method.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>Destroys every scene and object, starts time again from zero, physics again at its default FixedUpdate simulation and the mouse again untouched.</summary>
        public static void Reset()
        {
            foreach (GameObject root in SceneManager.AllRootObjects().ToList()) Object.DestroyNow(root);
            SceneManager.Reset();
            enabledBehaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            context.Clear();
            Time.Reset();
            InputSystem.Mouse.current = new InputSystem.Mouse();
            Physics2D.simulationMode = SimulationMode2D.FixedUpdate;
        }

        // ---- Messages ----
        internal static MethodInfo FindMessage(Type type, string message)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue((type, message), out MethodInfo method)) return method;
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return messageCache[(type, message)] = method;
            }
        }

        /// <summary>Calls the Unity message method of that name if the object's class has one; exceptions are logged, as Unity does.</summary>
        internal static void SendMessage(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return;
            InstallSynchronizationContext();
            try
            {
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
        }

        /// <summary>The component's object became active in a loaded scene (or it was added to one): Awake once, then OnEnable if enabled.</summary>
        internal static void Activate(Component c)
        {
            if (c.isDestroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                beforeAwake?.Invoke(c);
                SendMessage(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enabledState && !b.isDestroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledState = true;
                enabledBehaviours.Add(b);
                SendMessage(b, "OnEnable");
            }
        }

        internal static void ActivateHierarchy(GameObject root)
        {
            foreach (GameObject go in root.Hierarchy(false).ToList())
                foreach (Component c in go.components.ToArray())
                    if (go.activeInHierarchy && go.isLive) Activate(c);
        }

        /// <summary>The component's object became inactive, or it is disabled or destroyed: OnDisable if it was enabled.</summary>
        internal static void Deactivate(Component c, bool stopCoroutines = true)
        {
            if (stopCoroutines && c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!(c is Behaviour b) || !b.enabledState) return;
            b.enabledState = false;
            enabledBehaviours.Remove(b);
            SendMessage(b, "OnDisable");
        }

        static void RunStarts()
        {
            foreach (Behaviour b in enabledBehaviours.ToArray())
                if (!b.started && b.enabledState)
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.CanResume(endOfFrame)) c.Step();
            coroutines.RemoveAll(c => c.isDone);
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        static void DestroyPending()
        {
            while (pendingDestroys.Any(d => d.time <= Time.time))
            {
                var due = pendingDestroys.Where(d => d.time <= Time.time).ToList();
                pendingDestroys.RemoveAll(d => d.time <= Time.time);
                foreach (var (target, _) in due) Object.DestroyNow(target);
            }
        }

        /// <summary>Runs posted continuations on the frame-loop thread, a batch per frame, as Unity's synchronization context does.</summary>
        sealed class FrameSynchronizationContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
            public override SynchronizationContext CreateCopy() => this;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            internal void Clear() { lock (queue) queue.Clear(); }

            internal void Pump()
            {
                int count;
                lock (queue) count = queue.Count;
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback callback, object state) item;
                    lock (queue) item = queue.Dequeue();
                    try { item.callback(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public static class Time
    {
        // Kept in double, as Unity does, so that many small steps add up without drift.
        static double timeTotal, unscaledTimeTotal, fixedTimeTotal;
        const double fixedDeltaTime = 0.02;   // Unity's default fixed step
        public static float time => (float)timeTotal;
        public static float deltaTime { get; private set; }
        public static float unscaledTime => (float)unscaledTimeTotal;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTimeTotal += step;
            deltaTime = step * timeScale;
            timeTotal += (double)step * timeScale;
        }

        /// <summary>Moves the fixed time on, a fixed step at a time, as far as the frame's time; true if a fixed step was due.</summary>
        internal static bool StepFixedTime()
        {
            bool due = false;
            for (; fixedTimeTotal + fixedDeltaTime <= timeTotal; due = true) fixedTimeTotal += fixedDeltaTime;
            return due;
        }

        internal static void Reset()
        {
            timeTotal = unscaledTimeTotal = fixedTimeTotal = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
