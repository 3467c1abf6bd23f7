/*
 * Draws a resource as a fill bar whose width is the anchorMax.x of percentBar, and animates that
 * bar when the resource gains or loses. While enabled, the view subscribes to the resource's
 * onGain and onLose. Each event starts a coroutine that eases the bar from its shown value to
 * resource.percent and tints colorTargets along a gradient. A shared counter lets a newer
 * animation cut off an older one. SetResource swaps the subscriptions, snaps the bar and passes
 * the resource on to an optional label.
 */
using System.Collections;
using Galnefen;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Resources
{
    public class ResourceBarView : ResourceView
    {
        /// <summary>
        /// Settings for one kind of bar animation; both curves are sampled with normalized time
        /// from 0 to 1 over duration seconds.
        /// </summary>
        [System.Serializable]
        public class ChangeAnimation
        {
            public Gradient colorCurve;
            public float duration = 1;
            public AnimationCurve movementCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        /// <summary>
        /// Reading returns the bar's current fill; writing clamps to 0..1 and keeps anchorMax.y, so
        /// 1.4 shows as a full bar.
        /// </summary>
        public float percent
        {
            get => percentBar.anchorMax.x;
            set => percentBar.anchorMax = new Vector2(Mathf.Clamp01(value), percentBar.anchorMax.y);
        }
        [Tooltip("PercentBar is controlled by AnchorMax.x")]
        public RectTransform percentBar;
        public ResourceLabelView label;

        public ChangeAnimation gainAnimation;
        public ChangeAnimation loseAnimation;
        public ChangeAnimation flashAnimation;
        public Image[] colorTargets;

        /// <summary>
        /// Each new animation increments this; a running coroutine whose saved id no longer matches
        /// stops after its current frame.
        /// </summary>
        int animId = 0;

        void OnEnable ()
        {
            StartListening();
            UpdateInstant();
        }

        void OnDisable ()
        {
            StopListening();
        }

        void StartListening ()
        {
            if( resource == null )
                return;

            resource.onGain += OnGainResource;
            resource.onLose += OnLoseResource;
        }

        void StopListening ()
        {
            if( resource == null )
                return;

            resource.onGain -= OnGainResource;
            resource.onLose -= OnLoseResource;
        }

        /// <summary>
        /// StartCoroutine cannot run on an inactive object, so a hidden bar jumps straight to the
        /// new value instead.
        /// </summary>
        void OnGainResource ( ResourceChangeRecord record )
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimateChangeCo(percent, resource.percent, gainAnimation));
            }
            else
            {
                percent = resource.percent;
            }
        }

        void OnLoseResource ( ResourceChangeRecord record )
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimateChangeCo(percent, resource.percent, loseAnimation));
            }
            else
            {
                percent = resource.percent;
            }
        }

        void UpdateInstant ()
        {
            if( resource == null )
                return;

            percent = resource.percent;
        }

        IEnumerator AnimateChangeCo ( float startPercent, float endPercent, ChangeAnimation anim, System.Action onComplete = null )
        {
            // Example: a gain starts with id 1 and a loss arrives two frames later with id 2.
            // After its next yield the first coroutine sees 1 != 2, runs onComplete and exits. The
            // second coroutine then owns the bar and starts from the value already shown.
            animId++;
            int id = animId;

            float t = 0;
            while( t < anim.duration )
            {
                t += Time.deltaTime;
                // With duration 1 and 0.25 seconds per frame, p runs 0.25, 0.5, 0.75, 1, and the
                // loop ends once t reaches duration.
                float p = Mathf.Clamp01(t / anim.duration);

                float percentAlong = anim.movementCurve.Evaluate(p);
                percent = VoHelp.FreeLerp(startPercent, endPercent, percentAlong);

                var color = anim.colorCurve.Evaluate(p);
                foreach( var target in colorTargets )
                {
                    target.color = color;
                }

                yield return null;

                if( id != animId )
                {
                    onComplete?.Invoke();
                    yield break;
                }
            }

            onComplete?.Invoke();
        }

        public override void Flash()
        {
            // Start and end are equal, so only the colors animate.
            StartCoroutine(AnimateChangeCo(percent, percent, flashAnimation));
        }

        public override void SetResource ( Resource resource )
        {
            if( ! resource.hasMax )
                Debug.LogError("ResourceBarView can only display resources with max values!", this);

            if( this.resource != null )
                StopListening();

            this.resource = resource;
            // OnEnable subscribes by itself, so subscribing here only when active keeps the
            // handlers from being added twice.
            if( isActiveAndEnabled )
                StartListening();
            UpdateInstant();

            label?.SetResource(resource);
        }

        public override void ClearResource ()
        {
            label?.ClearResource();
            // Unsubscribe before nulling, because StopListening needs the old resource to remove
            // the handlers.
            StopListening();
            resource = null;
        }
    }
}
