/*
 * Gives Unity.Properties visitors named read and write access to the eight fields of
 * BBSaveBattleState: whether the player started the fight, the beast, consumables, scoring stats,
 * essence and three clue fields. Two list types are registered in the constructor just ahead of
 * the properties that hold them, so their elements can be visited. The beast field holds a
 * BBSaveBeast, whose own bag appears in this document, so a visitor can go from the battle state
 * down into the beast's fields.
 */
using System.Collections.Generic;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveBattleState.
    /// </summary>
    class BeastBreaker_Save_BBSaveBattleState_PropertyBag : ContainerPropertyBag<BBSaveBattleState>
    {
        public BeastBreaker_Save_BBSaveBattleState_PropertyBag()
        {
            // Enumeration follows this order, so didPlayerStartFight is always the first battle
            // field a visitor sees and clueQuest the last.
            AddProperty(new didPlayerStartFight_Property());
            AddProperty(new beast_Property());
            // Registers List<string> before consumables so the consumable strings are visitable
            // elements.
            PropertyBag.RegisterList<BBSaveBattleState, List<string>, string>();
            AddProperty(new consumables_Property());
            // A separate registration is needed for stats because its element type,
            // BBSaveScoringStat, differs from the string list above.
            PropertyBag.RegisterList<BBSaveBattleState, List<BBSaveScoringStat>, BBSaveScoringStat>();
            AddProperty(new stats_Property());
            AddProperty(new essence_Property());
            AddProperty(new didFindClue_Property());
            AddProperty(new clueIndex_Property());
            AddProperty(new clueQuest_Property());
        }

        class didPlayerStartFight_Property : Property<BBSaveBattleState, bool>
        {
            public override string Name => "didPlayerStartFight";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveBattleState container) => container.didPlayerStartFight;
            public override void SetValue(ref BBSaveBattleState container, bool value) => container.didPlayerStartFight = value;
        }

        /// <summary>
        /// Gets and sets the whole BBSaveBeast value at once; a visitor that wants single beast
        /// fields goes through the BBSaveBeast bag instead.
        /// </summary>
        class beast_Property : Property<BBSaveBattleState, BBSaveBeast>
        {
            public override string Name => "beast";
            public override bool IsReadOnly => false;
            public override BBSaveBeast GetValue(ref BBSaveBattleState container) => container.beast;
            public override void SetValue(ref BBSaveBattleState container, BBSaveBeast value) => container.beast = value;
        }

        class consumables_Property : Property<BBSaveBattleState, List<string>>
        {
            public override string Name => "consumables";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveBattleState container) => container.consumables;
            public override void SetValue(ref BBSaveBattleState container, List<string> value) => container.consumables = value;
        }

        class stats_Property : Property<BBSaveBattleState, List<BBSaveScoringStat>>
        {
            public override string Name => "stats";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the stored stats list object, so changes made to it through a visitor show
            /// up in the battle state.
            /// </summary>
            public override List<BBSaveScoringStat> GetValue(ref BBSaveBattleState container) => container.stats;
            public override void SetValue(ref BBSaveBattleState container, List<BBSaveScoringStat> value) => container.stats = value;
        }

        class essence_Property : Property<BBSaveBattleState, string>
        {
            public override string Name => "essence";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveBattleState container) => container.essence;
            public override void SetValue(ref BBSaveBattleState container, string value) => container.essence = value;
        }

        class didFindClue_Property : Property<BBSaveBattleState, bool>
        {
            public override string Name => "didFindClue";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveBattleState container) => container.didFindClue;
            public override void SetValue(ref BBSaveBattleState container, bool value) => container.didFindClue = value;
        }

        /// <summary>
        /// clueIndex is a plain int with no bounds check in this bag, so nothing here keeps it
        /// consistent with didFindClue or clueQuest.
        /// </summary>
        class clueIndex_Property : Property<BBSaveBattleState, int>
        {
            public override string Name => "clueIndex";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveBattleState container) => container.clueIndex;
            public override void SetValue(ref BBSaveBattleState container, int value) => container.clueIndex = value;
        }

        class clueQuest_Property : Property<BBSaveBattleState, string>
        {
            public override string Name => "clueQuest";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveBattleState container) => container.clueQuest;
            public override void SetValue(ref BBSaveBattleState container, string value) => container.clueQuest = value;
        }
    }
}
