/*
 * Describes BBSaveWorld for Unity.Properties as one selectedExpedition value plus a list of
 * BBSaveExpedition entries. A list bag is registered just before the list property so that
 * visitors can enumerate the entries.
 */
using System.Collections.Generic;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveWorld.
    /// </summary>
    class BeastBreaker_Save_BBSaveWorld_PropertyBag : ContainerPropertyBag<BBSaveWorld>
    {
        public BeastBreaker_Save_BBSaveWorld_PropertyBag()
        {
            // selectedExpedition is a separate BBSaveExpedition member, not an index into
            // expeditions, so assigning it does not touch the list.
            AddProperty(new selectedExpedition_Property());
            PropertyBag.RegisterList<BBSaveWorld, List<BBSaveExpedition>, BBSaveExpedition>();
            AddProperty(new expeditions_Property());
        }

        class selectedExpedition_Property : Property<BBSaveWorld, BBSaveExpedition>
        {
            public override string Name => "selectedExpedition";
            public override bool IsReadOnly => false;
            public override BBSaveExpedition GetValue(ref BBSaveWorld container) => container.selectedExpedition;
            public override void SetValue(ref BBSaveWorld container, BBSaveExpedition value) => container.selectedExpedition = value;
        }

        class expeditions_Property : Property<BBSaveWorld, List<BBSaveExpedition>>
        {
            public override string Name => "expeditions";
            public override bool IsReadOnly => false;
            public override List<BBSaveExpedition> GetValue(ref BBSaveWorld container) => container.expeditions;
            /// <summary>
            /// Assigning a new list replaces the container's reference, and its entries are not
            /// merged with those of the old list.
            /// </summary>
            public override void SetValue(ref BBSaveWorld container, List<BBSaveExpedition> value) => container.expeditions = value;
        }
    }
}
