/*
 * Exposes MetaStateSave to Unity.Properties as two writable properties: unlockPoints, a
 * ResourceSave, and unlockedNodes, a list of strings. The List<string> bag is registered right
 * before unlockedNodes is added, so visitors can read each entry of that list.
 */
using System.Collections.Generic;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for MetaStateSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_MetaStateSave_PropertyBag : ContainerPropertyBag<MetaStateSave>
    {
        /// <summary>
        /// unlockPoints is added first and needs no list registration. The list bag is only needed
        /// for the string list that follows it.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_MetaStateSave_PropertyBag()
        {
            AddProperty(new unlockPoints_Property());
            // Registers the bag for List<string> so that each entry in unlockedNodes can be
            // visited one at a time.
            PropertyBag.RegisterList<MetaStateSave, List<string>, string>();
            AddProperty(new unlockedNodes_Property());
        }

        class unlockPoints_Property : Property<MetaStateSave, ResourceSave>
        {
            public override string Name => "unlockPoints";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref MetaStateSave container) => container.unlockPoints;
            /// <summary>
            /// Replaces the whole ResourceSave value; partial edits must be written back through
            /// this setter.
            /// </summary>
            public override void SetValue(ref MetaStateSave container, ResourceSave value) => container.unlockPoints = value;
        }

        class unlockedNodes_Property : Property<MetaStateSave, List<string>>
        {
            public override string Name => "unlockedNodes";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the list reference itself, so a duplicate or empty string entry comes back
            /// exactly as it was stored.
            /// </summary>
            public override List<string> GetValue(ref MetaStateSave container) => container.unlockedNodes;
            public override void SetValue(ref MetaStateSave container, List<string> value) => container.unlockedNodes = value;
        }
    }
}
