/*
 * Keeps a list of three-argument callbacks, each either synchronous or task-returning, and runs
 * them in one of two ways. Invoke runs them one at a time from the newest to the oldest, awaiting
 * each before starting the next. InvokeParallel starts them all at once and waits for every task
 * to finish. Remove does not shrink the list; it overwrites the entry with an empty placeholder,
 * which the next sequential Invoke deletes as it passes. The + and - operators accept a null left
 * side, so `field += handler` works on a field that was never assigned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System;

namespace BeastBreaker
{
public class AsyncCallback<T1, T2, T3>
{
    public async Task Invoke(T1 val1, T2 val2, T3 val3)
    {
        // Must iterate in reverse in case a callback is removed during the Invoke
        for (int i = callbacks.Count - 1; i >= 0; --i)
        {
            // The list can shrink while a callback is being awaited, for example when that
            // callback runs a nested Invoke that deletes placeholders, so indexes past the new end
            // are skipped.
            if(i >= callbacks.Count) continue;

            if(callbacks[i].isRemoved)
            {
                // Placeholders are deleted here; because the walk goes from the end, this RemoveAt
                // does not shift the indexes still to be visited.
                callbacks.RemoveAt(i);
            }
            else
            {
                await callbacks[i].Invoke(val1, val2, val3);
            }
        }
    }

    public async Task InvokeParallel(T1 val1, T2 val2, T3 val3)
    {
        // Placeholders are filtered out but stay in the list, and the callbacks start in the order
        // they were added.
        await Task.WhenAll(callbacks.Where(callback => !callback.isRemoved).Select(callback => callback.Invoke(val1, val2, val3)));
    }

    public void Add(Func<T1, T2, T3, Task> callback)
    {
        callbacks.Add(new Callback<T1, T2, T3>(callback));
    }
    public void Add(Action<T1, T2, T3> callback)
    {
        callbacks.Add(new Callback<T1, T2, T3>(callback));
    }

    public bool Remove(Func<T1, T2, T3, Task> callback)
    {
        // Remove in reverse, in case this is being ran from an update or something
        for(int i = callbacks.Count - 1; i >= 0; --i)
        {
            // Delegate equality is used, and the walk goes from the end, so if the same handler
            // was added twice only the newest copy is cleared on each call.
            if(callbacks[i].asyncCallback == callback)
            {
                // Overwriting the slot instead of calling RemoveAt keeps the indexes valid for any
                // Invoke in progress; the null cast selects the Func constructor, leaving both
                // delegates null so isRemoved is true.
                callbacks[i] = new Callback<T1, T2, T3>((Func<T1, T2, T3, Task>)null);
                return true;
            }
        }
        return false;
    }

    public bool Remove(Action<T1, T2, T3> callback)
    {
        // Remove in reverse, in case this is being ran from an update or something
        for(int i = callbacks.Count - 1; i >= 0; --i)
        {
            if(callbacks[i].syncCallback == callback)
            {
                callbacks[i] = new Callback<T1, T2, T3>((Func<T1, T2, T3, Task>)null);
                return true;
            }
        }
        return false;
    }

    public static AsyncCallback<T1, T2, T3> operator +(AsyncCallback<T1, T2, T3> a, Func<T1, T2, T3, Task> b)
    {
        // A null left side creates the instance, so the result must be assigned back, as `+=`
        // does.
        if(a == null) a = new AsyncCallback<T1, T2, T3>();
        a.Add(b);
        return a;
    }
    public static AsyncCallback<T1, T2, T3> operator +(AsyncCallback<T1, T2, T3> a, Action<T1, T2, T3> b)
    {
        if(a == null) a = new AsyncCallback<T1, T2, T3>();
        a.Add(b);
        return a;
    }
    public static AsyncCallback<T1, T2, T3> operator -(AsyncCallback<T1, T2, T3> a, Func<T1, T2, T3, Task> b)
    {
        // A null instance is returned unchanged and nothing is removed.
        a?.Remove(b);
        return a;
    }
    public static AsyncCallback<T1, T2, T3> operator -(AsyncCallback<T1, T2, T3> a, Action<T1, T2, T3> b)
    {
        a?.Remove(b);
        return a;
    }

    /// <summary>
    /// Each entry holds exactly one of the two delegate kinds; when both are null the entry is a
    /// removed slot.
    /// </summary>
    private readonly struct Callback<U1, U2, U3>
    {
        public Func<U1, U2, U3, Task> asyncCallback {get;}
        public Action<U1, U2, U3> syncCallback {get;}
        public bool isRemoved => asyncCallback == null && syncCallback == null;

        public Callback(Func<U1, U2, U3, Task> callback)
        {
            asyncCallback = callback;
            syncCallback = null;
        }
        public Callback(Action<U1, U2, U3> callback)
        {
            asyncCallback = null;
            syncCallback = callback;
        }

        public Task Invoke(U1 val1, U2 val2, U3 val3)
        {
            if(asyncCallback != null)
            {
                return asyncCallback(val1, val2, val3);
            }
            else
            {
                // Synchronous callbacks finish before this returns, so the caller receives a task
                // that has already completed.
                syncCallback(val1, val2, val3);
                return Task.CompletedTask;
            }
        }
    }

    private List<Callback<T1, T2, T3>> callbacks;

    public AsyncCallback()
    {
        callbacks = new List<Callback<T1, T2, T3>>();
    }
}
}
