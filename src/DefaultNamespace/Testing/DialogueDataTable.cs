/*
 * Groups a flat JSON array of dialogue lines into one dialogue row per id, ordered by each id's
 * first appearance, and replaces the table's rows with them.
 */
using System.Collections.Generic;
using DefaultNamespace;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BeastBreaker.Data;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DefaultNamespace.Testing
{
	[CreateAssetMenu(menuName = "Galnefen/Dialogue Data Table")]
	public class DialogueDataTable : DataTable<DialogueData>
	{
		public override bool enableImportOverride => true;

		public override void ImportRows(JArray array)
		{
			List<DataTableRow> newRows = new List<DataTableRow>();
			Dictionary<string, DialogueData> dialogueLookup = new Dictionary<string, DialogueData>();

			foreach (var item in array)
			{
				string dialogueId = item["id"]?.ToString();

				// Items without an id are dropped.
				if (!string.IsNullOrEmpty(dialogueId))
				{
					// The lookup keeps a single row per id across the whole array.
					if (!dialogueLookup.TryGetValue(dialogueId, out var dialogueData))
					{
						dialogueData = new DialogueData()
						{
							id = dialogueId,
							lines = new List<DialogueLineData>(),
						};
						
						dialogueLookup.Add(dialogueId, dialogueData);
						newRows.Add(dialogueData);
					}
					
					// Lines are appended in array order, so lines sharing an id need not be
					// adjacent.
					dialogueData.lines.Add(item.ToObject<DialogueLineData>());
				}
			}
			
			SetRows(newRows);
		}
	}
}
