/*
 * Describes a conversation as a list of lines, each an action with an actor, expression, text and
 * optional effects. DialogueDataObj wraps one conversation in an addressable asset. DialogueData
 * is also a data table row whose JsonProperty names match the Status, Action, Actor, Expression,
 * Line and Effect columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Dialogue/Conversation")]
    public class DialogueDataObj : AddressableScriptableObject
    {
        public DialogueData data;
    }
    
    [Serializable]
    public class DialogueDataCondition
    {
        public int type;
        public string id;
        public int intValue;
    }

    [Serializable]
    public class DialogueData : DefaultNamespace.DataTableRow
    {
        public List<DialogueLineData> lines;
        
        public override bool Validate()
        {
            // Passes when there are no lines, when the list is empty, or when every line has
            // status None; a single line with any other status fails the row.
            return lines?.All(x => x.status == DialogueStatus.None) ?? true;
        }
    }

    [Serializable]
    public class DialogueEffect
    {
        public DialogueEffectType type;
        public string parameter;
    }

    [Serializable]
    public class DialogueLineData
    {
        [JsonProperty("Status")]
        public DialogueStatus status;
        
        [JsonProperty("Action")]
        public DialogueLineType type = DialogueLineType.SpeakLine;
        
        [ShowIfEnum("type", new []{nameof(DialogueLineType.SpeakLine), nameof(DialogueLineType.ChangeExpression), nameof(DialogueLineType.JoinConversation), nameof(DialogueLineType.LeaveConversation)})]
        [JsonProperty("Actor")]
        public string actor;
        
        [ShowIfEnum("type", new []{nameof(DialogueLineType.SpeakLine), nameof(DialogueLineType.ChangeExpression), nameof(DialogueLineType.JoinConversation)})]
        [JsonProperty("Expression")]
        public string expression;
        
        /// <summary>
        /// Each ShowIfEnum names the values of type under which its field applies; text belongs
        /// only to SpeakLine and JoinConversation.
        /// </summary>
        [ShowIfEnum("type", new []{nameof(DialogueLineType.SpeakLine), nameof(DialogueLineType.JoinConversation)})]
        [JsonProperty("Line")]
        public string text;
        
        /// <summary>
        /// Has no JsonProperty, so Json.NET reads it under its own member name.
        /// </summary>
        [ShowIfEnum("type", new []{nameof(DialogueLineType.SpeakLine)})]
        public string nameOverride;
      
        /// <summary>
        /// Effects are read through a custom converter rather than the default array handling.
        /// </summary>
        [JsonConverter(typeof(global::Data.DialogueEffectConvertor))]
        [JsonProperty("Effect")]
        public DialogueEffect[] effects;
    }
}
