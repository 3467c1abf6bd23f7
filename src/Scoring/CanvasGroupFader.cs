/*
 * Fades a CanvasGroup's alpha with DOTween for a view that can be shown, skipped or hidden,
 * starting hidden when autoHide is set.
 */
using UnityEngine;
using System.Threading.Tasks;
using UnityAsync;
using System.Threading;
using DG.Tweening;
using BB.Interfaces;

namespace BeastBreaker.Scoring
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupFader : MonoBehaviour, IAnimatedView
	{
		[SerializeField]
		float duration = 1;
		[SerializeField]
		bool  autoHide = true;

		CanvasGroup canvasGroup;

		void Awake()
		{
			canvasGroup = GetComponent<CanvasGroup>();

			if (autoHide)
			{
				Hide();
			}
		}

		public async Task Show(CancellationToken cancellationToken)
		{
			await new WaitForTween(canvasGroup.DOFade(1, duration)).ConfigureAwait(cancellationToken);
		}

		public async Task Show()
		{
			await new WaitForTween(canvasGroup.DOFade(1, duration));
		}

		public void Skip()
		{
			// Completing the running tween first and then forcing alpha to 1 ends any fade in the
			// shown state.
			canvasGroup.DOKill(true);
			canvasGroup.alpha = 1;
		}

		public void Hide(bool transition = false)
		{
			if (transition)
			{
				// A hide kills the running fade without completing it, then fades out without
				// waiting.
				canvasGroup.DOKill();
				canvasGroup.DOFade(0, duration);
				return;
			}

			canvasGroup.alpha = 0;
		}
	}
}
