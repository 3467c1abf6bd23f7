/*
 * Shows this GameObject only in the listed scenes. Each time the pause menu view opens, it reads
 * the current scene ID and activates itself only if that ID is in the scenes array.
 */
using System;
using BeastBreaker;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;
using Galnefen.Dialogue;

namespace Shared
{
	public class PauseMenuOnlyActiveInScene : MonoBehaviour
	{
		[SerializeField] private SceneID[] scenes;
		[SerializeField] private PauseMenuController pauseMenuController;
		
		private void Awake()
		{
			pauseMenuController.view.onOpened += Refresh;
		}
		
		private void OnDestroy()
		{
			pauseMenuController.view.onOpened -= Refresh;
		}
		
		private void Refresh()
		{
			SceneID scene = BBToolbox.I.sceneTransitioner.GetCurrentSceneID();
			gameObject.SetActive(Array.IndexOf(scenes, scene) != -1);
		}
		
	}
}
