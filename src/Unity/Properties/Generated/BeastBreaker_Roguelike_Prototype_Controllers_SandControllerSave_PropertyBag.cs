/*
 * Exposes the six saved fields of SandControllerSave to Unity.Properties as writable properties.
 * Four are plain numbers: the floats sandChance and addChancePerDraw, and the ints numTurns and
 * numTurnsToWait. sandChanceDeck is a DeckSave<float>, and sandActivity is a string. Every
 * accessor reads or assigns one field of a container passed by ref. This bag is what visitors use
 * when they step into the sandController property of RunStateSave.
 */
using BeastBreaker;
using BeastBreaker.Roguelike.Prototype.Controllers;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for SandControllerSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_Controllers_SandControllerSave_PropertyBag : ContainerPropertyBag<SandControllerSave>
    {
        /// <summary>
        /// No list bag is registered here because none of the six properties is declared as a List.
        /// The DeckSave&lt;float&gt; value is visited through whatever bag exists for that type.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_Controllers_SandControllerSave_PropertyBag()
        {
            AddProperty(new sandChance_Property());
            AddProperty(new numTurns_Property());
            AddProperty(new addChancePerDraw_Property());
            AddProperty(new numTurnsToWait_Property());
            AddProperty(new sandChanceDeck_Property());
            AddProperty(new sandActivity_Property());
        }

        /// <summary>
        /// The float and int properties hold plain values, so GetValue returns a copy and changes
        /// made to it take effect only when passed back through SetValue.
        /// </summary>
        class sandChance_Property : Property<SandControllerSave, float>
        {
            public override string Name => "sandChance";
            public override bool IsReadOnly => false;
            public override float GetValue(ref SandControllerSave container) => container.sandChance;
            public override void SetValue(ref SandControllerSave container, float value) => container.sandChance = value;
        }

        /// <summary>
        /// numTurns and numTurnsToWait are separate ints with separate names. Setting one through
        /// this bag never touches the other.
        /// </summary>
        class numTurns_Property : Property<SandControllerSave, int>
        {
            public override string Name => "numTurns";
            public override bool IsReadOnly => false;
            public override int GetValue(ref SandControllerSave container) => container.numTurns;
            public override void SetValue(ref SandControllerSave container, int value) => container.numTurns = value;
        }

        class addChancePerDraw_Property : Property<SandControllerSave, float>
        {
            public override string Name => "addChancePerDraw";
            public override bool IsReadOnly => false;
            public override float GetValue(ref SandControllerSave container) => container.addChancePerDraw;
            public override void SetValue(ref SandControllerSave container, float value) => container.addChancePerDraw = value;
        }

        class numTurnsToWait_Property : Property<SandControllerSave, int>
        {
            public override string Name => "numTurnsToWait";
            public override bool IsReadOnly => false;
            public override int GetValue(ref SandControllerSave container) => container.numTurnsToWait;
            public override void SetValue(ref SandControllerSave container, int value) => container.numTurnsToWait = value;
        }

        /// <summary>
        /// The only nested container in this bag. A visitor descending into sandChanceDeck relies
        /// on a property bag for DeckSave&lt;float&gt; being available.
        /// </summary>
        class sandChanceDeck_Property : Property<SandControllerSave, DeckSave<float>>
        {
            public override string Name => "sandChanceDeck";
            public override bool IsReadOnly => false;
            public override DeckSave<float> GetValue(ref SandControllerSave container) => container.sandChanceDeck;
            public override void SetValue(ref SandControllerSave container, DeckSave<float> value) => container.sandChanceDeck = value;
        }

        /// <summary>
        /// Stored as a string, so null or an empty string is passed through unchanged. Any meaning
        /// given to those values is left to code that reads the field.
        /// </summary>
        class sandActivity_Property : Property<SandControllerSave, string>
        {
            public override string Name => "sandActivity";
            public override bool IsReadOnly => false;
            public override string GetValue(ref SandControllerSave container) => container.sandActivity;
            /// <summary>
            /// Last property added, and therefore the last one visited on SandControllerSave.
            /// </summary>
            public override void SetValue(ref SandControllerSave container, string value) => container.sandActivity = value;
        }
    }
}
