/*
 * Implements the scene data receiver with an empty handler and declares three load modes that are
 * private to the class.
 */
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker
{
    public class LoadingSceneManager : MonoBehaviour, ISceneDataReceiver
	{
		private enum LoadMode
		{
			GoToSceneWithoutLoading,
			LoadFromMostRecentSaveFile,
			LoadFromUnitySaveAsset
		};
		
		public void OnReceivedData(SceneData data)
		{
			
		}
	}
}
