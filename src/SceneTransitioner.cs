using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Utilities.Extensions;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Galnefen;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
	/// <summary>
	/// Responsible for handling scene loading and unloading, as well as its transitions
	/// </summary>
	public class SceneTransitioner : MonoBehaviour
	{
		[SerializeField] private LoadingOverlayView loadingOverlay;

		/// <summary>
		/// Whether the scene has been set up correctly and some post-processing can happen
		/// 
		/// Whether transitioning to a new scene, and thus unloading the current urls, is safe
		/// </summary>
		public bool           sceneIsSetUp { get; private set; } = true;
		public event Action<SceneID> onPreTransitionToScene;
		public event Action<SceneID> onPostTransitionToScene;

		/// <summary>
		/// Scene instances that are currently loaded. Stores both Additive and Singular scenes. Those storing Singular scenes (single scenes) will have their keys cleared when a new
		/// scene is loaded. Meant primarily for addittive Unloading
		/// </summary>
		private Dictionary<SceneID, SceneInstance> loadedSceneInstances = new Dictionary<SceneID, SceneInstance>();
		private CancellationTokenSource cancelSceneTransitionCTS;
		private Task transitionTask;
		
		private static readonly float SCENE_TRANSITION_TIMEOUT_SECONDS = 120;

		# region Unity Messages
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		private void OnDestroy()
		{
			if (cancelSceneTransitionCTS != null) {
				cancelSceneTransitionCTS.Dispose();
				cancelSceneTransitionCTS = null;
			}
		}

		#endregion

		#region Public Methods

		public void TransitionToScene(SceneID sceneID, params object[] data)
		{
			TransitionToScene(sceneID, new SceneData(data) );
		}

		public async Task ShowLoadingOverlay()
		{
			await loadingOverlay.Open();
			await loadingOverlay.ShowLoadingSprite();
		}

		public async Task HideLoadingOverlay()
		{
			await loadingOverlay.HideLoadingSprite();
			await loadingOverlay.Close();
		}

		/// <summary>
		/// Removes the entry before the unload request, so a second call logs an error instead of
		/// unloading again.
		/// </summary>
		public void UnloadScene(SceneID sceneID)
		{
			if (!loadedSceneInstances.TryGetValue(sceneID, out SceneInstance sceneInstance))
			{
				Debug.LogError($"Cannot unload SceneID {sceneID} because it's not loaded");
				return;
			}
			
			loadedSceneInstances.Remove(sceneID);
			Addressables.UnloadSceneAsync(sceneInstance);
		}

		/// <summary>
		/// Caller-facing entry point. Input is disabled at the start and re-enabled when the
		/// transition finishes, fails or times out.
		/// </summary>
		public async void TransitionToScene(SceneID sceneID, SceneData sceneData, 
			bool immediate = false, LoadSceneMode sceneMode = LoadSceneMode.Single)
		{
			GalnefenInput.I.AddDisableRequest();
			if (sceneData.previousScene == SceneID.None)
			{
				sceneData.previousScene = GetCurrentSceneID();
			}
			
			// Cancel any running transition first so its pending checks and its wait for
			// MarkSceneAsSetUp stop. The field is cleared before Cancel so nothing reads a
			// disposed source through it.
			if (cancelSceneTransitionCTS != null) {
				Logger.LogWarning($"Canceling current scene transition to transition to \"{sceneID}\" scene from \"{sceneData.previousScene}\" scene", LogFilter.SceneTransitioner, this);
				CancellationTokenSource oldCTS = cancelSceneTransitionCTS;
				// clear these in advance to be safe
				cancelSceneTransitionCTS = null;
				oldCTS.Cancel();
				oldCTS.Dispose();
			}
			
			// tasks that are running do get cancelled, but they don't cancel instantly.
			// we need to wait until they cancel, hence this await
			if (transitionTask != null && !immediate)
			{
				try
				{
					await transitionTask;
				}
				catch (SceneTransitionException e)
				{
					Logger.LogWarning(e.Message, LogFilter.SceneTransitioner, this);
				}
			}

			transitionTask = ActuallyTransitionToScene(sceneID, sceneData, immediate, sceneMode);
			Task startedTask = transitionTask;
			// Races the transition against the timeout: 120 seconds becomes a 120000 ms delay. The
			// delay task is not cancelled when the transition wins.
			Task completedTask = await Task.WhenAny(transitionTask, Task.Delay(Mathf.FloorToInt(SCENE_TRANSITION_TIMEOUT_SECONDS * 1000)));
			if (startedTask == completedTask)
			{
				try
				{
					await transitionTask;
				}
				catch
				{
					GalnefenInput.I.RemoveDisableRequest();
					throw;
				}
			}
			else
			{
				// Logs asset state before throwing, and waits 0.25 s so the log can be written
				// first. Since this method is async void, the exception reaches the
				// synchronization context rather than any caller.
				Logger.Log(BBAssetManager.I.GetAssetStatusDebugString(), LogFilter.SceneTransitioner, this);
				await Await.Seconds(0.25f);
				GalnefenInput.I.RemoveDisableRequest();
				throw new SceneTransitionException($"Scene transition exceeded {SCENE_TRANSITION_TIMEOUT_SECONDS:N2} second timeout");
			}
			GalnefenInput.I.RemoveDisableRequest();
		}

		private async Task ActuallyTransitionToScene(SceneID sceneID, SceneData sceneData, 
			bool immediate, LoadSceneMode loadSceneMode)
		{
			SceneID previousSceneID = GetCurrentSceneID();
			Logger.Log($"Transitioning to \"{sceneID}\" scene from \"{previousSceneID}\" scene", LogFilter.SceneTransitioner, this);
			
			// A new source is made for each transition, and the public method reads it to cancel
			// this transition.
			cancelSceneTransitionCTS = new CancellationTokenSource();
			CancellationToken token = cancelSceneTransitionCTS.Token;
			
			onPreTransitionToScene?.Invoke(sceneID);
			
			Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
			float transitionStartTime  = Time.time;
			// An overlay that is already open, for example left open by a cancelled transition, is
			// not shown a second time.
			if (!immediate && !loadingOverlay.isOpen)
			{
				Logger.Log($"Showing loading overlay", LogFilter.SceneTransitioner, this);
				await ShowLoadingOverlay();
			}
			
			if (token.IsCancellationRequested)
			{
				throw new SceneTransitionException($"Transition to \"{sceneID}\" scene cancelled right before the loading overlay could even open fully");
			}
			
			// Assets are grouped by the outgoing scene. Only Battle, MainMenu and Map have groups;
			// other scenes unload nothing here.
			BBAssetGroup assetGroupToUnload = GetAssetGroup(previousSceneID);
			if (assetGroupToUnload != BBAssetGroup.None)
			{
				int unloadedAssets = BBAssetManager.I.Unload(assetGroupToUnload);
				Logger.Log($"Unloaded {unloadedAssets} {(unloadedAssets == 1 ? "asset" : "assets")} from \"{assetGroupToUnload}\" asset group while transitioning to \"{sceneID}\" scene", LogFilter.SceneTransitioner, this);
			}

			// Set to false before the load so the receivers below must call MarkSceneAsSetUp to
			// finish the transition.
			sceneIsSetUp = false;
			string sceneAddress = GetSceneAddress(sceneID);
			Logger.Log($"Loading \"{sceneID}\" scene from address \"{sceneAddress}\"", LogFilter.SceneTransitioner, this);
			// An unmapped SceneID yields a null address here.
			AsyncOperationHandle<SceneInstance> asop = Addressables.LoadSceneAsync(sceneAddress, loadSceneMode);
			await asop.Task;

			// The load is not aborted; the loaded scene stays in place, but it is not recorded in
			// loadedSceneInstances.
			if (token.IsCancellationRequested)
			{
				throw new SceneTransitionException($"Transition to \"{sceneID}\" scene cancelled while the scene was loading");
			}
			
			Logger.Log("Setting the active scene", LogFilter.SceneTransitioner, this);
			
			SceneInstance sceneInstance = asop.Result;
			Scene scene = sceneInstance.Scene;
			if (loadSceneMode == LoadSceneMode.Single)
			{
				SceneManager.SetActiveScene(scene);
			}
			
			// We need to clear the loaded scenes dictionary
			// Because only one scene can be loaded at one time, and we're loading a new one
			if (loadSceneMode == LoadSceneMode.Single)
			{
				// A Single load replaces every scene, so earlier instances cannot be unloaded
				// additively anymore.
				loadedSceneInstances.Clear();
			}
			
			// Add throws if this SceneID is already recorded, for example an additive scene loaded
			// twice.
			loadedSceneInstances.Add(sceneID, asop.Result);
			
			float sceneLoadEndTime = Time.time;

			onPostTransitionToScene?.Invoke(sceneID);
			
			// Scene view receivers handle whether the scene is set up, and they need OnReceivedData beforehand
			// If we wait for a subscene, such as the loading overlay fading in, it can be trouble
			foreach (GameObject go in scene.GetRootGameObjects())
			{
				foreach (ISceneDataReceiver sceneDataReceiver in go.GetComponentsInChildren<ISceneDataReceiver>(includeInactive: true))
				{
					sceneDataReceiver.OnReceivedData(sceneData);
				}
			}

			Logger.Log($"Waiting for MarkSceneAsSetUp()", LogFilter.SceneTransitioner, this);
			// Polled each frame; it resumes on setup or cancellation. Nothing else limits this
			// wait except the outer timeout.
			await Await.Until(() => sceneIsSetUp || token.IsCancellationRequested);
			Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Normal;

			if (sceneIsSetUp)
			{
				float transitionEndTime = Time.time;
				Logger.Log($"Done transitioning to \"{sceneID}\" scene! It took {sceneLoadEndTime - transitionStartTime} seconds to load and an additional {transitionEndTime - sceneLoadEndTime} seconds to bootstrap", LogFilter.SceneTransitioner, this);
			} else if (token.IsCancellationRequested) {
				if (!sceneIsSetUp)
				{
					Logger.LogWarning($"Transition to \"{sceneID}\" scene was cancelled while it was setting up, make sure to call SceneTransitioner.MarkSceneAsSetUp() before transitioning to another scene", LogFilter.SceneTransitioner, this);
				}
				return;
			}

			if (cancelSceneTransitionCTS != null) {
				CancellationTokenSource oldCTS = cancelSceneTransitionCTS;
				// clear these in advance to be safe
				cancelSceneTransitionCTS = null;
				oldCTS.Dispose();
			}
		}
		
		/// <summary>
		/// Must be called by the <see cref="BBBaseSceneView"/> of the new scene
		/// </summary>
		public async Task MarkSceneAsSetUp(bool closeLoadingOverlay = true)
		{
			if (!sceneIsSetUp)
			{
				Logger.Log($"Marking scene as set up", LogFilter.SceneTransitioner, this);
				sceneIsSetUp = true;
				if (closeLoadingOverlay && !loadingOverlay.isClosed && !loadingOverlay.isClosing)
				{
					Logger.Log($"Hiding loading overlay", LogFilter.SceneTransitioner, this);
					await HideLoadingOverlay();
				}
			}
			else
			{
				Logger.LogWarning($"Trying to mark scene as set up, but it was already true", LogFilter.SceneTransitioner, this);
			}
		}
		
		/// <summary>
		/// Maps the active scene's name to its ID. Unknown names give None, which also has no asset
		/// group to unload.
		/// </summary>
		public SceneID GetCurrentSceneID()
		{
			Scene activeScene = SceneManager.GetActiveScene();
			switch (activeScene.name) {
				case "Battle": 
					return SceneID.Battle;
				case "RogueMovement":
					return SceneID.Map;
				case "PreRunMenu":
					return SceneID.PreRunMenu;
				case "Loading":
					return SceneID.Loading;
				case "MainMenu":
					return SceneID.MainMenu;
				case "IntroScene":
					return SceneID.IntroScene;
				case "Run":
					return SceneID.Run;
				default:
					return SceneID.None; 
			}
		}

		private string GetSceneAddress(SceneID sceneID)
		{
			switch (sceneID)
			{
				case SceneID.Battle: return "Scenes/Battle";
				case SceneID.Map: return "Scenes/RogueMovement";
				case SceneID.Loading: return "Scenes/Loading";
				case SceneID.MainMenu: return "Scenes/MainMenu";
				case SceneID.IntroScene: return "Scenes/IntroScene";
				case SceneID.PreRunMenu: return "Scenes/PreRunMenu";
				case SceneID.Run: return "Scenes/Run";
				default:
					return null;
			}
		}
		
		private BBAssetGroup GetAssetGroup(SceneID sceneID)
		{
			switch (sceneID)
			{
				case SceneID.Battle: return BBAssetGroup.Battle;
				case SceneID.MainMenu: return BBAssetGroup.MainMenu;
				case SceneID.Map: return BBAssetGroup.Map;
				default:
					return BBAssetGroup.None;
			}
		}
		#endregion
		
		/// <summary>
		/// Thrown on timeout or when a transition is cancelled before its scene is recorded.
		/// </summary>
		public class SceneTransitionException : Exception
		{
			public SceneTransitionException(string message) : base(message)
			{
				
			}
		}

		public class SceneTransitionMetadata
		{
			public bool justLoadedSave = false;
		}
	}
}
