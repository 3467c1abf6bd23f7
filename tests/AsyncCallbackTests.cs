/*
 * Checks AsyncCallback's ordering and removal. Handlers run newest first, and each async handler
 * finishes before the next starts. A handler removed during an Invoke is skipped for the rest of
 * that call, and removing a handler added twice drops only one copy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker;
using Xunit;

namespace Tests
{
    public class AsyncCallbackTests
    {
        [Fact]
        public async Task InvokeRunsLatestFirstAndSkipsHandlerRemovedMeanwhile()
        {
            var order = new List<string>();
            var callback = new AsyncCallback();
            System.Action first = () => order.Add("first");
            callback += first;
            callback += () => order.Add("second");
            // The Yield comes before the add, yet "third" still precedes "second", so Invoke waits
            // for this handler before calling the next.
            callback += async () => { await Task.Yield(); order.Add("third"); callback -= first; };

            await callback.Invoke();
            await callback.Invoke();

            Assert.Equal(new[] { "third", "second", "third", "second" }, order);
        }

        [Fact]
        public async Task ThreeArgumentInvokePassesValuesAndRemovesOnlyLatestCopy()
        {
            var seen = new List<int>();
            var callback = new AsyncCallback<int, int, int>();
            System.Action<int, int, int> handler = (a, b, c) => seen.Add(a + b + c);
            callback += handler;
            callback += handler;
            callback -= handler;

            await callback.Invoke(1, 2, 3);

            Assert.Equal(new[] { 6 }, seen);
        }
    }
}
