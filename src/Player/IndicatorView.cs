/*
 * Spins and pulses a sprite indicator every frame and fades it in or out with DOTween. Show can
 * start a countdown that calls Hide when it runs out, and baseScale is captured in Awake so the
 * pulse swings around the authored scale.
 */
using DG.Tweening;
using UnityEngine;


namespace BeastBreaker.Player
{
	public class IndicatorView : MonoBehaviour
	{
		[SerializeField]
		private bool autoHide;
		[SerializeField]
		private float autoHideTime = 2;
		[SerializeField]
		private float fadeInDuration = 0.2f;
		[SerializeField]
		private float fadeOutDuration = 0.5f;
		[SerializeField]
		private float rotateSpeed = 360;
		[SerializeField]
		private float pulseSpeed = 1;
		[SerializeField]
		private float pulseMagnitude = 0.2f;
		
		private SpriteRenderer spriteRenderer;
		private Vector3 baseScale;
		private float autoHideTimer;

		private void Awake()
		{
			baseScale = transform.localScale;
			spriteRenderer = GetComponent<SpriteRenderer>();
		}

		private void Update()
		{
			// The timer counts only while it is positive and calls Hide once it drops below zero;
			// each Show restarts it.
			if (autoHideTimer > 0)
			{
				autoHideTimer -= Time.deltaTime;

				if (autoHideTimer < 0)
				{
					Hide();
				}
			}
			
			transform.Rotate(-Vector3.forward * rotateSpeed * Time.deltaTime);

			transform.localScale = baseScale + Vector3.one * Mathf.Sin(Time.time * pulseSpeed) * pulseMagnitude;
		}

		public void Show()
		{
			// DOKill(true) completes any running fade before the new one starts, so a Show and a
			// Hide never tween at the same time.
			spriteRenderer.DOKill(true);
			spriteRenderer.DOFade(1, fadeInDuration);

			if (autoHide)
			{
				autoHideTimer = autoHideTime;
			}
		}

		public void Hide()
		{
			spriteRenderer.DOKill(true);
			spriteRenderer.DOFade(0, fadeOutDuration);
		}
	}
}
