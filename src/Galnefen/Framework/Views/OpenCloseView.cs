using System;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// A view that is opened and closed. Open activates the object and fades its CanvasGroup (if
    /// any) in over fadeDuration; Close fades it out over fadeDuration and then deactivates the
    /// object, so a closed view runs no Update and its OnDisable releases what OnEnable took. The
    /// fades use unscaled time, so views also open and close while the game is paused
    /// (Time.timeScale 0). A view counts as closed until it is opened, even while its object is
    /// active; CloseInstantly hides it whatever its state. Opening while closing (or the reverse)
    /// takes over from the running transition.
    /// </summary>
    public class OpenCloseView : MonoBehaviour
    {
        enum State { Closed, Opening, Open, Closing }

        const float fadeDuration = 0.2f;

        /// <summary>Raised each time the view starts opening.</summary>
        public event Action onOpened;
        /// <summary>Raised each time the view has finished closing.</summary>
        public event Action onClosed;

        State state = State.Closed;
        int transition;
        CanvasGroup canvasGroup;

        public bool isOpen => state == State.Open;
        public bool isOpening => state == State.Opening;
        public bool isClosing => state == State.Closing;
        public bool isClosed => state == State.Closed;

        protected virtual void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void OnOpenStart()
        {
        }

        public virtual void OnOpenFinish()
        {
        }

        public virtual void OnCloseFinish()
        {
        }

        /// <summary>Opens with the fade; completes once the view is fully open. Does nothing when open or opening.</summary>
        public async Task Open()
        {
            if (isOpen || isOpening)
            {
                return;
            }
            int id = BeginOpen();
            if (await Fade(1f, fadeDuration, id))
            {
                FinishOpen();
            }
        }

        /// <summary>Closes with the fade; completes once the view is closed. Does nothing when closed or closing.</summary>
        public async Task Close()
        {
            if (isClosed || isClosing)
            {
                return;
            }
            int id = BeginClose();
            if (await Fade(0f, fadeDuration, id))
            {
                FinishClose();
            }
        }

        /// <summary>Shows the view fully open at once, stopping a running transition.</summary>
        public void OpenInstantly()
        {
            if (isOpen)
            {
                transition++;
                gameObject.SetActive(true);
                SetAlpha(1f);
                return;
            }
            BeginOpen();
            SetAlpha(1f);
            FinishOpen();
        }

        /// <summary>Hides the view at once, stopping a running transition; also hides a view that was never opened.</summary>
        public void CloseInstantly()
        {
            if (isClosed)
            {
                transition++;
                SetAlpha(0f);
                gameObject.SetActive(false);
                return;
            }
            BeginClose();
            SetAlpha(0f);
            FinishClose();
        }

        int BeginOpen()
        {
            int id = ++transition;
            bool wasClosed = isClosed;
            state = State.Opening;
            gameObject.SetActive(true);
            if (wasClosed)
            {
                SetAlpha(0f);
            }
            OnOpenStart();
            onOpened?.Invoke();
            return id;
        }

        void FinishOpen()
        {
            state = State.Open;
            OnOpenFinish();
        }

        int BeginClose()
        {
            int id = ++transition;
            state = State.Closing;
            return id;
        }

        void FinishClose()
        {
            state = State.Closed;
            gameObject.SetActive(false);
            OnCloseFinish();
            onClosed?.Invoke();
        }

        /// <summary>Fades the CanvasGroup to alpha; false when another transition took over meanwhile.</summary>
        async Task<bool> Fade(float alpha, float duration, int id)
        {
            float from = canvasGroup != null ? canvasGroup.alpha : 1f - alpha;
            float start = Time.unscaledTime;
            while (Time.unscaledTime - start < duration)
            {
                await Await.NextUpdate();
                if (id != transition || this == null)
                {
                    return false;
                }
                SetAlpha(Mathf.Lerp(from, alpha, (Time.unscaledTime - start) / duration));
            }
            SetAlpha(alpha);
            return id == transition && this != null;
        }

        void SetAlpha(float alpha)
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            if (canvasGroup != null)
            {
                canvasGroup.alpha = alpha;
            }
        }
    }
}
