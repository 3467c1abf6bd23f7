/*
 * Multicast callback lists that mix awaitable (Task-returning) and plain delegates, in zero-, one-
 * and two-argument forms. Handlers are added with Add or +=, and removed with Remove or -=.
 * Removal only blanks the entry in place, and the blank slot is dropped the next time Invoke walks
 * past it. Invoke runs handlers one at a time, newest first, awaiting each before moving on, while
 * InvokeParallel starts all live handlers and waits for every one. The three classes share the
 * same logic and differ only in the arguments they pass through.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BeastBreaker
{
    public class AsyncCallback
    {
        /// <summary>
        /// One registered handler. A live entry has exactly one of its two delegates set, and a
        /// default-constructed value (both null) marks a removed slot.
        /// </summary>
        private struct Callback
        {
            public System.Func<Task> asyncCallback { get; }
            public System.Action syncCallback { get; }
            public bool isRemoved => asyncCallback == null && syncCallback == null;

            public Callback(System.Func<Task> callback)
            {
                asyncCallback = callback;
                syncCallback = null;
            }

            public Callback(System.Action callback)
            {
                asyncCallback = null;
                syncCallback = callback;
            }

            /// <summary>
            /// A sync handler finishes before this returns an already completed task. Callers must
            /// skip removed entries first, because then syncCallback is null.
            /// </summary>
            public Task Invoke()
            {
                if (asyncCallback != null)
                {
                    return asyncCallback.Invoke();
                }
                else
                {
                    syncCallback.Invoke();
                    return Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// List order is registration order. Removed handlers stay as blank entries until Invoke
        /// compacts them, so indices don't shift when a removal happens mid-invocation.
        /// </summary>
        private List<Callback> callbacks;
        
        public AsyncCallback()
        {
            callbacks = new List<Callback>();
        }

        /// <summary>
        /// Walks from the end, so handlers run newest first: after adding A, B, C the order is C,
        /// B, A. Handlers appended during the walk land above the current index and don't run until
        /// the next Invoke. If a handler throws, the exception surfaces from the await and the
        /// entries not yet reached are skipped.
        /// </summary>
        public async Task Invoke()
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                // Another Invoke running while a handler was awaited may have removed blank
                // entries and shortened the list; this skips indices that no longer exist.
                if (i >= callbacks.Count) continue;
                if (callbacks[i].isRemoved)
                {
                    // Compacting here is safe because iteration goes downward: removing index i
                    // only shifts entries that have already been visited.
                    callbacks.RemoveAt(i);
                    continue;
                }
                else
                {
                    await callbacks[i].Invoke();
                }
            }
        }
        
        /// <summary>
        /// WhenAll enumerates the query in list order (oldest first). Sync handlers run right then,
        /// and async ones are started the same way. The task finishes when all of them have, and a
        /// failure from any of them surfaces here. Blank entries are skipped but not removed.
        /// </summary>
        public async Task InvokeParallel()
        {
            await Task.WhenAll(callbacks.Where(callback => !callback.isRemoved).Select(callback => callback.Invoke()));
        }

        /// <summary>
        /// Each Add appends a new entry, so adding the same delegate twice registers it twice and
        /// it runs twice per Invoke.
        /// </summary>
        public void Add(System.Func<Task> callback)
        {
            callbacks.Add(new Callback(callback));
        }
        
        public void Add(System.Action callback)
        {
            callbacks.Add(new Callback(callback));
        }
        
        /// <summary>
        /// Delegates compare by target and method, so a handler made from the same method on the
        /// same object matches. Scanning from the end blanks only the most recently added match and
        /// leaves older duplicates in place; returns false when none is found.
        /// </summary>
        public bool Remove(System.Func<Task> callback)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (callbacks[i].asyncCallback == callback)
                {
                    // Blanks the slot instead of removing it, so an Invoke currently iterating
                    // over this list keeps valid indices.
                    callbacks[i] = new Callback();
                    return true;
                }
            }
            return false;
        }
        
        public bool Remove(System.Action callback)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (callbacks[i].syncCallback == callback)
                {
                    callbacks[i] = new Callback();
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Lets += work on a field that is still null by creating a new instance. The same instance
        /// is returned, now with the handler added.
        /// </summary>
        public static AsyncCallback operator +(AsyncCallback a, System.Func<Task> b)
        {
            if (a == null) a = new AsyncCallback();
            a.Add(b);
            return a;
        }
        
        public static AsyncCallback operator +(AsyncCallback a, System.Action b)
        {
            if (a == null) a = new AsyncCallback();
            a.Add(b);
            return a;
        }
        
        /// <summary>
        /// Removing from a null list does nothing and yields null.
        /// </summary>
        public static AsyncCallback operator -(AsyncCallback a, System.Func<Task> b)
        {
            a?.Remove(b);
            return a;
        }
        
        public static AsyncCallback operator -(AsyncCallback a, System.Action b)
        {
            a?.Remove(b);
            return a;
        }
    }

    /// <summary>
    /// Same scheme as the parameterless class, passing one value to every handler.
    /// </summary>
    public class AsyncCallback<T>
    {
        private readonly struct Callback<U>
        {
            public System.Func<U, Task> asyncCallback { get; }
            public System.Action<U> syncCallback { get; }
            public bool isRemoved => asyncCallback == null && syncCallback == null;

            public Callback(System.Func<U, Task> callback)
            {
                asyncCallback = callback;
                syncCallback = null;
            }

            public Callback(System.Action<U> callback)
            {
                asyncCallback = null;
                syncCallback = callback;
            }

            public Task Invoke(U val)
            {
                if (asyncCallback != null)
                {
                    return asyncCallback.Invoke(val);
                }
                else
                {
                    syncCallback.Invoke(val);
                    return Task.CompletedTask;
                }
            }
        }

        private List<Callback<T>> callbacks;
        
        public AsyncCallback()
        {
            callbacks = new List<Callback<T>>();
        }

        /// <summary>
        /// As in the parameterless Invoke: newest first, blank entries compacted on the way, each
        /// handler awaited before the next.
        /// </summary>
        public async Task Invoke(T val)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (i >= callbacks.Count) continue;
                if (callbacks[i].isRemoved)
                {
                    callbacks.RemoveAt(i);
                    continue;
                }
                else
                {
                    await callbacks[i].Invoke(val);
                }
            }
        }
        
        public async Task InvokeParallel(T val)
        {
            await Task.WhenAll(callbacks.Where(callback => !callback.isRemoved).Select(callback => callback.Invoke(val)));
        }

        public void Add(System.Func<T, Task> callback)
        {
            callbacks.Add(new Callback<T>(callback));
        }
        
        public void Add(System.Action<T> callback)
        {
            callbacks.Add(new Callback<T>(callback));
        }
        
        public bool Remove(System.Func<T, Task> callback)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (callbacks[i].asyncCallback == callback)
                {
                    callbacks[i] = new Callback<T>();
                    return true;
                }
            }
            return false;
        }
        
        public bool Remove(System.Action<T> callback)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (callbacks[i].syncCallback == callback)
                {
                    callbacks[i] = new Callback<T>();
                    return true;
                }
            }
            return false;
        }
        
        public static AsyncCallback<T> operator +(AsyncCallback<T> a, System.Func<T, Task> b)
        {
            if (a == null) a = new AsyncCallback<T>();
            a.Add(b);
            return a;
        }
        
        public static AsyncCallback<T> operator +(AsyncCallback<T> a, System.Action<T> b)
        {
            if (a == null) a = new AsyncCallback<T>();
            a.Add(b);
            return a;
        }
        
        public static AsyncCallback<T> operator -(AsyncCallback<T> a, System.Func<T, Task> b)
        {
            a?.Remove(b);
            return a;
        }
        
        public static AsyncCallback<T> operator -(AsyncCallback<T> a, System.Action<T> b)
        {
            a?.Remove(b);
            return a;
        }
    }

    /// <summary>
    /// Same scheme again, with two values passed to every handler.
    /// </summary>
    public class AsyncCallback<T1, T2>
    {
        private readonly struct Callback<U1, U2>
        {
            public System.Func<U1, U2, Task> asyncCallback { get; }
            public System.Action<U1, U2> syncCallback { get; }
            public bool isRemoved => asyncCallback == null && syncCallback == null;

            public Callback(System.Func<U1, U2, Task> callback)
            {
                asyncCallback = callback;
                syncCallback = null;
            }

            public Callback(System.Action<U1, U2> callback)
            {
                asyncCallback = null;
                syncCallback = callback;
            }

            public Task Invoke(U1 val1, U2 val2)
            {
                if (asyncCallback != null)
                {
                    return asyncCallback.Invoke(val1, val2);
                }
                else
                {
                    syncCallback.Invoke(val1, val2);
                    return Task.CompletedTask;
                }
            }
        }

        private List<Callback<T1, T2>> callbacks;
        
        public AsyncCallback()
        {
            callbacks = new List<Callback<T1, T2>>();
        }

        public async Task Invoke(T1 val1, T2 val2)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (i >= callbacks.Count) continue;
                if (callbacks[i].isRemoved)
                {
                    callbacks.RemoveAt(i);
                    continue;
                }
                else
                {
                    await callbacks[i].Invoke(val1, val2);
                }
            }
        }
        
        public async Task InvokeParallel(T1 val1, T2 val2)
        {
            await Task.WhenAll(callbacks.Where(callback => !callback.isRemoved).Select(callback => callback.Invoke(val1, val2)));
        }

        public void Add(System.Func<T1, T2, Task> callback)
        {
            callbacks.Add(new Callback<T1, T2>(callback));
        }
        
        public void Add(System.Action<T1, T2> callback)
        {
            callbacks.Add(new Callback<T1, T2>(callback));
        }
        
        public bool Remove(System.Func<T1, T2, Task> callback)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (callbacks[i].asyncCallback == callback)
                {
                    callbacks[i] = new Callback<T1, T2>();
                    return true;
                }
            }
            return false;
        }
        
        public bool Remove(System.Action<T1, T2> callback)
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
            {
                if (callbacks[i].syncCallback == callback)
                {
                    callbacks[i] = new Callback<T1, T2>();
                    return true;
                }
            }
            return false;
        }
        
        public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> a, System.Func<T1, T2, Task> b)
        {
            if (a == null) a = new AsyncCallback<T1, T2>();
            a.Add(b);
            return a;
        }
        
        public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> a, System.Action<T1, T2> b)
        {
            if (a == null) a = new AsyncCallback<T1, T2>();
            a.Add(b);
            return a;
        }
        
        public static AsyncCallback<T1, T2> operator -(AsyncCallback<T1, T2> a, System.Func<T1, T2, Task> b)
        {
            a?.Remove(b);
            return a;
        }
        
        public static AsyncCallback<T1, T2> operator -(AsyncCallback<T1, T2> a, System.Action<T1, T2> b)
        {
            a?.Remove(b);
            return a;
        }
    }
}
