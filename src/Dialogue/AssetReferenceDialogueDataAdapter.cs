/*
 * Stores an AssetReferenceDialogueData in JSON as a plain string of its runtime key, and rebuilds
 * it from that string when reading.
 */
using BeastBreaker.AssetManagement;
using Unity.Serialization.Json;
using Unity.Serialization.Json.Adapters;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Dialogue
{
	public class AssetReferenceDialogueDataAdapter : IJsonAdapter<AssetReferenceDialogueData>
	{
		public void Serialize(JsonStringBuffer writer, AssetReferenceDialogueData value)
		{
			// Writes the key in quotes so it reads back as a JSON string.
			writer.Write("\"" + value.RuntimeKey + "\"");
		}

		public AssetReferenceDialogueData Deserialize(SerializedValueView view)
		{
			return new AssetReferenceDialogueData(view.AsStringView().ToString());
		}
	}
}
