/*
 * Awaitable condition for UnityAsync that counts as done once the tween is null, no longer active,
 * or complete.
 */
using DG.Tweening;
using UnityAsync;

namespace BeastBreaker
{
    public readonly struct WaitForTween : IAwaitInstruction
    {
        private readonly Tween tween;

        public bool IsCompleted()
        {
            return tween == null || !tween.active || tween.IsComplete();
        }

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }
    }
}
