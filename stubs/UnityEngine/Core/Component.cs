// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (components of a GameObject, with coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        /// <summary>
        /// A destroyed component still reaches its object's transform here, where Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => owner.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => owner.GetComponentInParent(type);

        // OnDisable (if enabled), then OnDestroy (if it was ever awake).
        internal void OnBeingDestroyed()
        {
            if (isDestroyed) return;
            PlayerLoopRunner.Deactivate(this);
            if (awoken) PlayerLoopRunner.SendMessage(this, "OnDestroy");
            isDestroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool enabledState;   // between OnEnable and OnDisable
        internal bool started;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (isDestroyed || !gameObject.isLive || !gameObject.activeInHierarchy) return;
                if (value) PlayerLoopRunner.Activate(this);
                else PlayerLoopRunner.Deactivate(this, false);
            }
        }

        public bool isActiveAndEnabled => enabledState;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || isDestroyed)
            {
                Debug.LogError($"No coroutine starts on '{name}': its game object is inactive.");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            PlayerLoopRunner.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }
    }

    /// <summary>A running coroutine: a stack of nested IEnumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        int waitFrame;
        float resumeTime;

        /// <summary>True once the routine ran to its end or was stopped (read by the awaiters of other stand-ins).</summary>
        public bool isDone { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            isDone = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Whether what it waits for is over, looked at after Update (or at the end of the frame).</summary>
        internal bool CanResume(bool endOfFrame)
        {
            if (isDone) return false;
            switch (waitingFor)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= resumeTime;
                case Coroutine other: return !endOfFrame && other.isDone;
                default: return !endOfFrame && Time.frameCount > waitFrame;
            }
        }

        /// <summary>Runs the routine until it waits for something or ends; nested IEnumerators run in place.</summary>
        internal void Step()
        {
            while (!isDone)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
                if (isDone) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = current;
                waitFrame = Time.frameCount;
                if (current is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
                if (current is Coroutine other && other.isDone) continue;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
