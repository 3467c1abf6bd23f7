/*
 * Drives the scoring screen. Resolve shows the view, runs the scoring dialogue trigger, polls
 * until the view raises onContinue and then starts hiding it without waiting. ResolvePinOnly shows
 * the pin-only view and hides it the same way.
 */
using System.Threading.Tasks;
using BeastBreaker.Dialogue;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Scoring
{
	public class ScoringScreenController : MonoBehaviour
	{
		[SerializeField] ScoringScreenView view;

		/// <summary>
		/// Set by the view's continue event, and Resolve polls it each update before hiding.
		/// </summary>
		bool readyToContinue;

		public int    gainedRenown => view.gainedRenown;

		void OnEnable()
		{
			view.onContinue += OnContinue;
		}

		void OnDisable()
		{
			view.onContinue -= OnContinue;
		}

		void OnContinue()
		{
			readyToContinue = true;
		}

		public async Task Resolve(SceneData sceneData)
		{
			await view.Show(sceneData);
			await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.EnterScoringScreen);
			await Await.Until(() => readyToContinue);
			// Hiding is not awaited, so Resolve returns while the view may still be closing.
			AsyncUtils.FireAndForget(() => view.Hide());
		}

		public async Task ResolvePinOnly()
		{
			await view.ShowPinOnly();
			AsyncUtils.FireAndForget(() => view.Hide());
		}
	}
}
