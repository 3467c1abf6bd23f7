/*
 * Newtonsoft converter that reads a DialogueEffect[] from one JSON string with one effect per
 * line, parsing each line into an enum type and one text parameter. A null or non-string value
 * yields an empty array. Writing is not supported and throws.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
	public class DialogueEffectConvertor : JsonConverter
	{
		private static char[] TRIM_CHARS = new[] { ' ', ')', '\r' };
		
		public override bool CanWrite => false;

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(DialogueEffect[]);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			List<DialogueEffect> effects = new List<DialogueEffect>();
			string json = reader.Value as string;
			if (json != null && !string.IsNullOrEmpty(json))
			{
				string[] split = json.Split('\n');
				foreach (string effect in split)
				{
					// Assume that the format is always "[EffectType](xxx)"
					string[] inner = effect.Split(new[] { '(', ',' });
					// For a line X(a, b), splitting gives X, a and " b)", so the type is X and the
					// parameter is a. Anything after the first comma is dropped, and trimming
					// removes spaces, the closing parenthesis and a trailing carriage return.
					string effectType = inner[0].Trim(TRIM_CHARS);
					string effectParam = inner.Length > 1 ? inner[1].Trim(TRIM_CHARS) : string.Empty;

					// The parse ignores case; an unrecognised name is logged and skipped without
					// failing the rest of the array.
					if (!Enum.TryParse(effectType, true, out DialogueEffectType parsedType))
					{
						Debug.LogError("Invalid Effect " + effectType);
						continue;
					}
					
					effects.Add(new DialogueEffect()
					{
						type = parsedType,
						parameter = effectParam,
					});
				}
			}

			return effects.ToArray();
		}
	}
}
