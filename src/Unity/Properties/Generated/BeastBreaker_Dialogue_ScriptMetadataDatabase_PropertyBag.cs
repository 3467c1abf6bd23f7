/*
 * Lets Unity.Properties visitors read and write ScriptMetadataDatabase through one property named
 * "scripts", which holds a List<DialogueScriptMetadata>. The list bag is registered before the
 * property is added, so visitors can also descend into each metadata entry.
 */
using System.Collections.Generic;
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for ScriptMetadataDatabase.
    /// </summary>
    class BeastBreaker_Dialogue_ScriptMetadataDatabase_PropertyBag : ContainerPropertyBag<ScriptMetadataDatabase>
    {
        public BeastBreaker_Dialogue_ScriptMetadataDatabase_PropertyBag()
        {
            // Registers the element-level bag for List<DialogueScriptMetadata> so the scripts list
            // is visited item by item rather than as an opaque value.
            PropertyBag.RegisterList<ScriptMetadataDatabase, List<DialogueScriptMetadata>, DialogueScriptMetadata>();
            AddProperty(new scripts_Property());
        }

        class scripts_Property : Property<ScriptMetadataDatabase, List<DialogueScriptMetadata>>
        {
            public override string Name => "scripts";
            public override bool IsReadOnly => false;
            public override List<DialogueScriptMetadata> GetValue(ref ScriptMetadataDatabase container) => container.scripts;
            /// <summary>
            /// Swaps in the given list reference; a null value is stored as is and returned by
            /// later GetValue calls.
            /// </summary>
            public override void SetValue(ref ScriptMetadataDatabase container, List<DialogueScriptMetadata> value) => container.scripts = value;
        }
    }
}
