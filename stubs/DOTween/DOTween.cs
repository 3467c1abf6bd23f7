// Stand-in for the DOTween package (DG.Tweening): tweens and sequences that move their values over the frame loop's scaled time with their ease.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The eases src names (numbered as DOTween's, so serialized values match); any other value eases as OutQuad, DOTween's default.</summary>
    public enum Ease { Linear = 1, InSine = 2, OutSine = 3, OutQuad = 6, InOutQuad = 7, OutQuart = 12, OutExpo = 18, OutElastic = 24 }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Add(new ValueTweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        /// <summary>
        /// This overload is internal in this stub, while DOTween's Color overload of To is public.
        /// </summary>
        internal static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(new ValueTweener<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Sequence Sequence() => Add(new Sequence());

        static T Add<T>(T tween) where T : Tween
        {
            if (!driver)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills the running tweens of that target, first sending them to their end if complete; returns how many.</summary>
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && Equals(t.target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            return count;
        }

        /// <summary>The hidden object whose Update advances every playing tween once a frame.</summary>
        sealed class DOTweenComponent : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween t in tweens.ToArray())
                    if (t.active) t.Tick(Time.deltaTime);
            }

            void OnDestroy()
            {
                if (driver != this) return;
                tweens.Clear();
                driver = null;
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float halfPi = MathF.PI / 2f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * halfPi);
                case Ease.OutSine: return MathF.Sin(t * halfPi);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutQuart: return 1f - MathF.Pow(1f - t, 4f);
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.OutElastic:
                    const float period = 0.3f;
                    return MathF.Pow(2f, -10f * t) * MathF.Sin((t - period / 4f) * (2f * MathF.PI) / period) + 1f;
                default: return t * (2f - t); // OutQuad
            }
        }
    }

    /// <summary>A tween: plays by itself from the frame after its creation, after its delay, and is killed once complete unless auto-kill is off.</summary>
    public abstract class Tween
    {
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal float delay, duration;
        internal int loops = 1;
        internal bool autoKill = true, playing = true, started;
        internal GameObject link;
        internal TweenCallback onComplete;
        readonly int createdFrame = Time.frameCount;
        double elapsed;
        bool completed;
        TaskCompletionSource<bool> finished;

        public bool active { get; private set; } = true;
        public bool IsComplete() => completed;
        public void Play() => playing = true;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            active = false;
            DOTween.tweens.Remove(this);
            finished?.TrySetResult(true);
        }

        /// <summary>Sends the tween to its end (no effect with infinite loops), calling OnComplete.</summary>
        public void Complete()
        {
            if (active && !completed && loops >= 0) Goto(duration * Math.Max(loops, 1));
        }

        /// <summary>Completes when the tween completes or is killed.</summary>
        public Task AsyncWaitForCompletion()
        {
            if (!active || completed) return Task.CompletedTask;
            return (finished ??= new TaskCompletionSource<bool>()).Task;
        }

        /// <summary>
        /// In DOTween this returns a YieldInstruction to yield on in a coroutine, and only
        /// AsyncWaitForCompletion gives a Task; here both give the same Task.
        /// </summary>
        public Task WaitForCompletion() => AsyncWaitForCompletion();

        internal void Tick(float deltaTime)
        {
            if (link is object && !link || target is Object o && !o)
            {
                Kill();
                return;
            }
            if (!playing || completed || Time.frameCount == createdFrame) return;
            elapsed += deltaTime;
            if (elapsed >= delay) Goto(elapsed - delay);
        }

        internal void Goto(double position)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            if (loops >= 0 && position >= duration * Math.Max(loops, 1))
            {
                Render(duration);
                completed = true;
                onComplete?.Invoke();
                finished?.TrySetResult(true);
                if (autoKill) Kill();
                return;
            }
            Render(duration > 0f ? position % duration : 0d);
        }

        internal virtual void Startup() { }

        /// <summary>Shows the tween at that time into one loop.</summary>
        internal abstract void Render(double time);
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Plays backwards: jumps at once to the given end value and tweens to the current one.</summary>
        public abstract Tweener From();
    }

    sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        T startValue, endValue;
        bool isFrom;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        public override Tweener From()
        {
            startValue = endValue;
            endValue = getter();
            isFrom = true;
            setter(startValue);
            return this;
        }

        internal override void Startup()
        {
            if (!isFrom) startValue = getter();
        }

        internal override void Render(double time) =>
            setter(lerp(startValue, endValue, DOTween.Evaluate(ease, duration > 0f ? (float)(time / duration) : 1f)));
    }

    /// <summary>Tweens played one after another on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> children = new List<(float, Tween)>();

        internal Sequence() { }

        /// <summary>
        /// Here only the appended tween's duration moves the timeline: its loops are ignored and
        /// its OnComplete never runs. DOTween counts a nested tween's loops and fires its
        /// callbacks.
        /// </summary>
        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            children.Add((duration, tween));
            duration += tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Render(double time)
        {
            foreach (var (start, tween) in children)
            {
                if (time < start && !tween.started) continue;
                double local = Math.Min(Math.Max(time - start, 0d), tween.duration);
                if (!tween.started)
                {
                    tween.started = true;
                    tween.Startup();
                }
                tween.Render(local);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        /// <summary>Kills the tween when that object is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.link = gameObject; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>
        /// SetTarget is internal here; DOTween's SetTarget is public.
        /// </summary>
        internal static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration).SetTarget(target);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration).SetTarget(target);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);

        /// <summary>Kills the tweens of this component, sending them first to their end if complete; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

// Imported by src but nothing is named from them; a namespace of another assembly is seen only through a type in it.
namespace DG.Tweening.Core { sealed class NamespacePlaceholder { } }
namespace DG.Tweening.Plugins.Options { sealed class NamespacePlaceholder { } }
