/*
 * Exposes GameStateEventDatabase to Unity.Properties visitors through one writable property named
 * "events", which holds its list of DialogueGameStateEvent. The constructor registers a list bag
 * for that list type and then adds the property, so a visitor that reaches the list can walk each
 * element.
 */
using System.Collections.Generic;
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for GameStateEventDatabase.
    /// </summary>
    class BeastBreaker_Dialogue_GameStateEventDatabase_PropertyBag : ContainerPropertyBag<GameStateEventDatabase>
    {
        public BeastBreaker_Dialogue_GameStateEventDatabase_PropertyBag()
        {
            // Bags are looked up by type, so without this registration a visitor would reach the
            // events list but could not enumerate its DialogueGameStateEvent items.
            PropertyBag.RegisterList<GameStateEventDatabase, List<DialogueGameStateEvent>, DialogueGameStateEvent>();
            AddProperty(new events_Property());
        }

        class events_Property : Property<GameStateEventDatabase, List<DialogueGameStateEvent>>
        {
            public override string Name => "events";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Hands back the database's own list reference, so edits made to its items through
            /// this property change the database directly.
            /// </summary>
            public override List<DialogueGameStateEvent> GetValue(ref GameStateEventDatabase container) => container.events;
            public override void SetValue(ref GameStateEventDatabase container, List<DialogueGameStateEvent> value) => container.events = value;
        }
    }
}
