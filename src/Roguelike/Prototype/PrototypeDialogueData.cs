/*
 * Asset mapping activity types to dialogue table references. Get returns the first
 * ActivityDialogues entry whose activity matches, or null when none does.
 */
using Data;
using System;
using System.Linq;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "PrototypeDialogueData", menuName = "Beast Breaker/Roguelike/Prototype/DialogueData")]
    public class PrototypeDialogueData : ScriptableObject
    {
        public ActivityDialogues[] activityDialogues;

        public ActivityDialogues Get (ActivityType type)
        {
            return activityDialogues.FirstOrDefault(x => x.activity == type);
        }

        [Serializable]
        public class ActivityDialogues
        {
            public ActivityType activity;
            public DataTableRef[] dialogues;
        }
    }
}
