/*
 * Turns a BeastModifier into localized text. SetModifier picks the strong-versus or weak-versus
 * template from the modifier type. It fills that template with the condition name chosen by
 * GetConditionString and writes the awaited result into the cached text view. DisplayUnknown
 * writes the unknown string instead. All the strings are public per-instance fields.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Common;
using BeastBreaker.Data;
using JetBrains.Annotations;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Beasts
{
    public class BeastModifierView : MonoBehaviour
    {
        [Header("Base Strings")]
        public string unknownString;
        public string strongVsString;
        public string weakVsString;
        
        [Header("Condition Strings")]
        public string angerString;
        public string scarString;
        public string slowString;
        public string stunString;
        public string weakenString;
        
        [Cached(CacheMode.Always)]
        public TextView textStringEvent;

        private BeastModifier modifier;
        
        /// <summary>
        /// Declared async void, so callers cannot await it, and the text changes only after both
        /// awaits finish. Only the two condition modifier types are handled; any other type reaches
        /// the default branch and throws NotImplementedException inside this async method instead
        /// of returning a value to the caller.
        /// </summary>
        public async void SetModifier([NotNull] BeastModifier modifier)
        {
            this.modifier = modifier;
            switch (modifier.type)
            {
                case BeastModifier.Type.StrongVsCondition:
                    // The inner await runs first and gets the condition name, which is then passed
                    // as the argument to the template lookup.
                    textStringEvent.localizedString = await Localizer.GetString(strongVsString, await GetConditionString(modifier.conditionType));
                    break;
                case BeastModifier.Type.WeakVsCondition:
                    textStringEvent.localizedString = await Localizer.GetString(weakVsString, await GetConditionString(modifier.conditionType));
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        [ItemCanBeNull]
        private async Task<string> GetConditionString(BeastConditionType type)
        {
            switch (type)
            {
                case BeastConditionType.Anger:
                    return angerString;
                case BeastConditionType.Scar:
                    return scarString;
                case BeastConditionType.Slow:
                    return slowString;
                case BeastConditionType.Stun:
                    return stunString;
                case BeastConditionType.Weaken:
                    return weakenString;
            }

            return null;
        }

        public void DisplayUnknown()
        {
            textStringEvent.localizedString = unknownString;
        }
    }
}
