using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using Newtonsoft.Json.Linq;

namespace BeastBreaker.Dialogue
{
    public static class DialogueParser
    {
        /// <summary>
        /// The columns of a dialogue line, named as DialogueLineData's JSON properties.
        /// </summary>
        private static readonly string[] LINE_COLUMNS = { "Status", "Action", "Actor", "Expression", "Line", "nameOverride", "Effect" };

        /// <summary>
        /// Reads conversations from CSV: a row with an Id starts a conversation, and each row with
        /// any line column filled adds a line to the current one. Rows before the first Id are
        /// skipped.
        /// </summary>
        public static Dictionary<string, DialogueData> ParseDialogueDataFromCSV(string csvData)
        {
            var conversations = new Dictionary<string, DialogueData>();
            DialogueData conversation = null;

            foreach (var row in CsvReader.Read(csvData))
            {
                if (row.TryGetColumn("Id", out var id) && !string.IsNullOrWhiteSpace(id))
                {
                    conversation = new DialogueData { id = id.Trim(), lines = new List<DialogueLineData>() };
                    conversations[conversation.id] = conversation;
                }

                if (conversation == null)
                    continue;

                var line = new JObject();
                foreach (var column in LINE_COLUMNS)
                {
                    if (row.TryGetColumn(column, out var value) && !string.IsNullOrWhiteSpace(value))
                        line[column] = value.Trim();
                }

                if (line.Count > 0)
                    conversation.lines.Add(line.ToObject<DialogueLineData>());
            }

            return conversations;
        }

        /// <summary>
        /// Reads a condition written "Type(id)" or "Type(id, value)", e.g. "StoryPhase(Main, 2)".
        /// The type is matched ignoring case.
        /// </summary>
        public static DialogueCondition ParseCondition(string condition)
        {
            var parts = condition.Split('(', ',', ')');
            if (parts.Length < 2 || !Enum.TryParse(parts[0].Trim(), true, out DialogueConditionType type))
                throw new FormatException($"Invalid dialogue condition \"{condition}\"");

            return new DialogueCondition
            {
                type = type,
                id = parts[1].Trim(),
                intValue = parts.Length > 2 && int.TryParse(parts[2].Trim(), out var value) ? value : 0,
            };
        }
    }
}
