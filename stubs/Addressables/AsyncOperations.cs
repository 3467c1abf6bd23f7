// Stand-in for Addressables (UnityEngine.ResourceManagement): operation handles that complete on the frame loop, the ResourceManager's chain/completed operations, and SceneInstance.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>The state behind a handle: it completes once, with a result or with an exception.</summary>
    internal sealed class AsyncOperation<TObject>
    {
        internal TObject result;
        internal AsyncOperationStatus status;
        internal Exception exception;
        internal event Action<AsyncOperationHandle<TObject>> completed;
        // As Addressables: a failed operation's Task does not fault, it completes with the default result.
        internal readonly TaskCompletionSource<TObject> task = new TaskCompletionSource<TObject>();

        internal void Succeed(TObject value) => Complete(value, null);

        internal void Fail(Exception failure) => Complete(default, failure);

        void Complete(TObject value, Exception failure)
        {
            result = value;
            exception = failure;
            status = failure == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            task.TrySetResult(value);
            Action<AsyncOperationHandle<TObject>> handlers = completed;
            completed = null;
            handlers?.Invoke(new AsyncOperationHandle<TObject>(this));
        }

        /// <summary>Runs the work at the start of the next frame, as the loads of Addressables never finish inside the call.</summary>
        internal static AsyncOperationHandle<TObject> NextFrame(Action<AsyncOperation<TObject>> work)
        {
            var operation = new AsyncOperation<TObject>();
            SynchronizationContext frame = SynchronizationContext.Current;
            if (frame == null)
            {
                PlayerLoopRunner.InstallSynchronizationContext();
                frame = SynchronizationContext.Current;
            }
            frame.Post(_ =>
            {
                try { work(operation); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    if (operation.status == AsyncOperationStatus.None) operation.Fail(e);
                }
            }, null);
            return new AsyncOperationHandle<TObject>(operation);
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly AsyncOperation<TObject> operation;
        internal AsyncOperationHandle(AsyncOperation<TObject> operation) { this.operation = operation; }

        public AsyncOperationStatus Status => operation?.status ?? AsyncOperationStatus.None;
        public TObject Result => operation != null ? operation.result : default;
        public Exception OperationException => operation?.exception;
        public Task<TObject> Task => operation?.task.Task ?? System.Threading.Tasks.Task.FromResult<TObject>(default);

        /// <summary>Called when the operation completes; at once if it already has.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (Status != AsyncOperationStatus.None) value(this);
                else operation.completed += value;
            }
            remove => operation.completed -= value;
        }
    }
}

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        /// <summary>An operation that completes as the one returned by callback once dependentOp has completed (failing if dependentOp fails).</summary>
        public AsyncOperationHandle<TObject> CreateChainOperation<TObject, TObjectDependency>(AsyncOperationHandle<TObjectDependency> dependentOp,
            Func<AsyncOperationHandle<TObjectDependency>, AsyncOperationHandle<TObject>> callback)
        {
            var chain = new AsyncOperation<TObject>();
            dependentOp.Completed += dependency =>
            {
                if (dependency.Status == AsyncOperationStatus.Failed)
                {
                    chain.Fail(new OperationException("The operation this one waits on failed", dependency.OperationException));
                    return;
                }
                callback(dependency).Completed += next =>
                {
                    if (next.Status == AsyncOperationStatus.Failed) chain.Fail(next.OperationException);
                    else chain.Succeed(next.Result);
                };
            };
            return new AsyncOperationHandle<TObject>(chain);
        }

        /// <summary>An operation already complete: succeeded with result, or failed with errorMsg if that is not empty.</summary>
        public AsyncOperationHandle<TObject> CreateCompletedOperation<TObject>(TObject result, string errorMsg)
        {
            var operation = new AsyncOperation<TObject>();
            if (string.IsNullOrEmpty(errorMsg)) operation.Succeed(result);
            else operation.Fail(new OperationException(errorMsg));
            return new AsyncOperationHandle<TObject>(operation);
        }
    }

    public class OperationException : Exception
    {
        public OperationException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}
