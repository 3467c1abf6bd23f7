/*
 * Exposes the bucketState dictionary of NarrativeStateSave, which maps string keys to int values,
 * through one writable Unity.Properties property. No list or dictionary registration happens in
 * this constructor.
 */
using System.Collections.Generic;
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for NarrativeStateSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_NarrativeStateSave_PropertyBag : ContainerPropertyBag<NarrativeStateSave>
    {
        public BeastBreaker_Roguelike_Prototype_NarrativeStateSave_PropertyBag()
        {
            AddProperty(new bucketState_Property());
        }

        class bucketState_Property : Property<NarrativeStateSave, Dictionary<string, int>>
        {
            public override string Name => "bucketState";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the dictionary reference itself, so changes made through it update the saved
            /// narrative state directly.
            /// </summary>
            public override Dictionary<string, int> GetValue(ref NarrativeStateSave container) => container.bucketState;
            /// <summary>
            /// Assigns the dictionary reference as given, so the save shares that instance with the
            /// caller, and null is accepted.
            /// </summary>
            public override void SetValue(ref NarrativeStateSave container, Dictionary<string, int> value) => container.bucketState = value;
        }
    }
}
