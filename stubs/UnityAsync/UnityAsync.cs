// Stand-in for the UnityAsync package: awaitable instructions (Await.Seconds/NextUpdate/Frames/Until) completed on the frame loop by game time and frames.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityAsync;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityAsync
{
    /// <summary>Something awaitable: looked at once when awaited, then once per frame until it is completed.</summary>
    public interface IAwaitInstruction
    {
        bool IsCompleted();
    }

    /// <summary>Which part of the frame resumes the continuation; every continuation here resumes in the Update of the frame loop.</summary>
    public enum FrameScheduler { VariableUpdate }

    public static class Await
    {
        public static AwaitFrames NextUpdate() => new AwaitFrames(1);
        public static AwaitFrames Frames(int count) => new AwaitFrames(count);
        /// <summary>Waits for scaled game time (Time.time), as UnityAsync does.</summary>
        public static AwaitSeconds Seconds(float duration) => new AwaitSeconds(duration);
        public static AwaitUntil Until(Func<bool> condition) => new AwaitUntil(condition);
    }

    public readonly struct AwaitFrames : IAwaitInstruction
    {
        readonly int finishFrame;
        public AwaitFrames(int count) { finishFrame = Time.frameCount + count; }
        public bool IsCompleted() => Time.frameCount >= finishFrame;
    }

    public readonly struct AwaitSeconds : IAwaitInstruction
    {
        readonly float finishTime;
        public AwaitSeconds(float duration) { finishTime = Time.time + duration; }
        public bool IsCompleted() => Time.time >= finishTime;
    }

    public readonly struct AwaitCoroutine : IAwaitInstruction
    {
        readonly Coroutine coroutine;
        public AwaitCoroutine(Coroutine coroutine) { this.coroutine = coroutine; }
        public bool IsCompleted() => coroutine == null || coroutine.isDone;
    }

    public readonly struct AwaitUntil : IAwaitInstruction
    {
        readonly Func<bool> condition;
        public AwaitUntil(Func<bool> condition) { this.condition = condition; }
        public bool IsCompleted() => condition();
    }

    /// <summary>An instruction with a cancellation token (cancelling resumes the awaiter with OperationCanceledException) or a parent object (destroying it drops the continuation).</summary>
    public readonly struct ConfiguredAwaitInstruction<T> where T : IAwaitInstruction
    {
        readonly T instruction;
        readonly CancellationToken cancellationToken;
        readonly Object parent;
        readonly bool hasParent;

        public ConfiguredAwaitInstruction(T instruction, CancellationToken cancellationToken, Object parent, bool hasParent)
        {
            this.instruction = instruction;
            this.cancellationToken = cancellationToken;
            this.parent = parent;
            this.hasParent = hasParent;
        }

        public AwaitInstructionAwaiter<T> GetAwaiter() => new AwaitInstructionAwaiter<T>(instruction, cancellationToken, parent, hasParent);
    }

    public readonly struct AwaitInstructionAwaiter<T> : INotifyCompletion where T : IAwaitInstruction
    {
        readonly T instruction;
        readonly CancellationToken cancellationToken;
        readonly Object parent;
        readonly bool hasParent;

        public AwaitInstructionAwaiter(T instruction, CancellationToken cancellationToken, Object parent, bool hasParent)
        {
            this.instruction = instruction;
            this.cancellationToken = cancellationToken;
            this.parent = parent;
            this.hasParent = hasParent;
        }

        public bool IsCompleted => cancellationToken.IsCancellationRequested || instruction.IsCompleted();

        public void OnCompleted(Action continuation)
        {
            AwaitInstructionAwaiter<T> self = this;
            AsyncManager.Add(() => self.hasParent && !self.parent, () => self.IsCompleted, continuation);
        }

        public void GetResult() => cancellationToken.ThrowIfCancellationRequested();
    }

    /// <summary>The hidden object whose Update looks at every waiting instruction once a frame and resumes the completed ones.</summary>
    sealed class AsyncManager : MonoBehaviour
    {
        static AsyncManager instance;
        static readonly List<(Func<bool> dropped, Func<bool> completed, Action continuation)> waiting =
            new List<(Func<bool>, Func<bool>, Action)>();

        internal static void Add(Func<bool> dropped, Func<bool> completed, Action continuation)
        {
            if (!instance)
            {
                var go = new GameObject("UnityAsync Manager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AsyncManager>();
            }
            waiting.Add((dropped, completed, continuation));
        }

        void Update()
        {
            foreach (var wait in waiting.ToArray())
            {
                bool dropped = wait.dropped();
                if (!dropped && !wait.completed()) continue;
                waiting.Remove(wait);
                if (dropped) continue;
                try { wait.continuation(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void OnDestroy()
        {
            if (instance != this) return;
            waiting.Clear();
            instance = null;
        }
    }
}

/// <summary>
/// Makes every IAwaitInstruction awaitable. In the global namespace, so that instructions of the project (BeastBreaker.WaitForTween)
/// are awaitable in files that do not import UnityAsync.
/// </summary>
public static class AwaitInstructionExtensions
{
    public static AwaitInstructionAwaiter<T> GetAwaiter<T>(this T instruction) where T : IAwaitInstruction =>
        new AwaitInstructionAwaiter<T>(instruction, CancellationToken.None, null, false);

    /// <summary>Awaits a coroutine until it ran to its end or was stopped.</summary>
    public static AwaitInstructionAwaiter<AwaitCoroutine> GetAwaiter(this Coroutine coroutine) => new AwaitCoroutine(coroutine).GetAwaiter();

    public static ConfiguredAwaitInstruction<T> ConfigureAwait<T>(this T instruction, CancellationToken cancellationToken) where T : IAwaitInstruction =>
        new ConfiguredAwaitInstruction<T>(instruction, cancellationToken, null, false);

    public static ConfiguredAwaitInstruction<T> ConfigureAwait<T>(this T instruction, Object parent, FrameScheduler scheduler) where T : IAwaitInstruction =>
        new ConfiguredAwaitInstruction<T>(instruction, CancellationToken.None, parent, true);
}
