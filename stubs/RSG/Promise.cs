// Stand-in for RSG C# Promises: a promise resolved or rejected once; Then callbacks run when it settles (at once if it already has), rejections pass down the chain.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise<PromisedT>
    {
        IPromise<PromisedT> Then(Action<PromisedT> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);
    }

    public class Promise<PromisedT> : IPromise<PromisedT>
    {
        enum State { Pending, Resolved, Rejected }

        State state;
        PromisedT value;
        Exception rejection;
        readonly List<Action> settleHandlers = new List<Action>();

        public void Resolve(PromisedT value)
        {
            Settle(State.Resolved);
            this.value = value;
            RunHandlers();
        }

        public void Reject(Exception ex)
        {
            Settle(State.Rejected);
            rejection = ex;
            RunHandlers();
        }

        void Settle(State newState)
        {
            if (state != State.Pending)
                throw new InvalidOperationException($"The promise is already {state}; only a pending one settles.");
            state = newState;
        }

        void RunHandlers()
        {
            Action[] handlers = settleHandlers.ToArray();
            settleHandlers.Clear();
            foreach (Action handler in handlers) handler();
        }

        void OnSettled(Action handler)
        {
            if (state == State.Pending) settleHandlers.Add(handler);
            else handler();
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
        {
            var next = new Promise<ConvertedT>();
            OnSettled(() =>
            {
                if (state == State.Rejected)
                {
                    next.Reject(rejection);
                    return;
                }
                ConvertedT result;
                try { result = transform(value); }
                catch (Exception ex)
                {
                    next.Reject(ex);
                    return;
                }
                next.Resolve(result);
            });
            return next;
        }

        public IPromise<PromisedT> Then(Action<PromisedT> onResolved) => Then(v =>
        {
            onResolved(v);
            return v;
        });
    }
}

namespace Promises
{
    // src/ imports this namespace and uses nothing from it; a namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker { }
}
