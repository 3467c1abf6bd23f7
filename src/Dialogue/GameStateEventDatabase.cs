/*
 * Data model for dialogue events tied to game state: the database holds a list of entries, and
 * each entry pairs one DialogueEvent, a type plus a string id, with an array of conditions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace BeastBreaker.Dialogue{
    [Serializable]
    public class GameStateEventDatabase{
        /// <summary>
        /// The inspector shows this list expanded, with drag reordering turned off, and labels each
        /// entry by its conditions member.
        /// </summary>
        [ListDrawerSettings(Expanded = true, Draggable = false, ListElementLabelName = "conditions",
            DefaultExpandedState = true)] [PropertyOrder(101)]
        public List<DialogueGameStateEvent> events = new();
    }

    [Serializable]
    public class DialogueGameStateEvent{
        public DialogueEvent dialogueEvent;
        /// <summary>
        /// This array has no initializer, so it may be null until it is assigned or deserialized.
        /// </summary>
        public DialogueCondition[] conditions;
    }

    [Serializable]
    public class DialogueEvent{
        public DialogueEventType type;
        /// <summary>
        /// No code here checks that this id fits the chosen type.
        /// </summary>
        public string id;
    }

    /// <summary>
    /// The members have implicit values that count up from 0 in declaration order, so inserting or
    /// reordering members shifts the numbers of the members after them, which breaks enum values
    /// already serialized as numbers.
    /// </summary>
    public enum DialogueEventType{
        Animate,
        SetActor,
        DolphinTransition,
        CenterTransition,
        SetCameraMode,
        SetCameraPosition,
        SetCameraConstrain,
        ExecuteAction,
        TalkToNpc,
        SetActorFunc,
        StartQuest,
        AddDeckItemIndex,
        AddTeammate,
        StartDollarAnimation,
        SaveQTE,
        StopQTE,
        TakeQTEResult,
        ResetQTEResult,
        FailQTEResult,
        StopBlink,
        AnimateDialogueImage,
        SetHunterPiece,
        ResetHunterPiece,
        ArchiveCheckpoint,
        SetIslandState,
        SelectQuestSlot,
        PlaceItemToSlot,
        SelectTabAndShowModal,
        UpdateQuestSlot,
        ProceedToNextFrame,
        Quest,
        DisableButton
    }
}
