/*
 * Holds state that lasts for the whole game on a single component, which is created when first
 * needed and kept across scene loads. The state is the avatar data, a list of strings, the
 * dialogue, quest and tooltip managers, and the selected expedition. NewGame and Reset both
 * replace the avatar data, the list and all three managers with new objects. They start the async
 * Init of the quest and tooltip managers without waiting for it, so code that runs right
 * afterwards may use those managers before Init has finished.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.Shared;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
	public class GlobalGameData : MonoBehaviour
	{
		public AvatarData avatarData { get; private set; }
		public List<string> fixes { get; set; } = new List<string>();

		public DialogueManager dialogueManager { get; private set; }
		public QuestManager questManager { get; private set; }
		public TooltipManager tooltipManager { get; private set; }

		private static GlobalGameData instance;

		public static GlobalGameData I
		{
			get
			{
				// The component is created only in play mode; outside play mode this returns null
				// until an instance exists.
				if (instance == null && Application.isPlaying)
				{
					GameObject sceneData = new GameObject("GlobalGameData");
					instance = sceneData.AddComponent<GlobalGameData>();
					DontDestroyOnLoad(sceneData);
				}

				return instance;
			}
		}

		/// <summary>
		/// Tells whether an instance exists without creating one, unlike I.
		/// </summary>
		public static bool isValid
		{
			get { return instance != null; }
		}

		public ExpeditionData selectedExpedition { get; set; }

		private void OnDestroy()
		{
			instance = null;
		}

		public void NewGame()
		{
			// A new game starts with renown level 6, while Reset uses the default AvatarData.
			avatarData = new AvatarData()
			{
				renownLevel = 6,
			};
			fixes = new List<string>();
			dialogueManager = new DialogueManager();
			questManager = new QuestManager();
			AsyncUtils.FireAndForget(() => questManager.Init());
			tooltipManager = new TooltipManager();
			AsyncUtils.FireAndForget(() => tooltipManager.Init());
		}

		public void Reset()
		{
			avatarData = new AvatarData();
			fixes = new List<string>();
			dialogueManager = new DialogueManager();
			tooltipManager = new TooltipManager();
			AsyncUtils.FireAndForget(() => tooltipManager.Init());
			questManager = new QuestManager();
			AsyncUtils.FireAndForget(() => questManager.Init());
		}
	}
}
