/*
 * Exposes BBSaveStoryProgression to Unity.Properties as a string id and an int phase, added in
 * that order and both writable through the ref container.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveStoryProgression.
    /// </summary>
    class BeastBreaker_Save_BBSaveStoryProgression_PropertyBag : ContainerPropertyBag<BBSaveStoryProgression>
    {
        public BeastBreaker_Save_BBSaveStoryProgression_PropertyBag()
        {
            AddProperty(new id_Property());
            AddProperty(new phase_Property());
        }

        class id_Property : Property<BBSaveStoryProgression, string>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returning the string field directly is enough because strings are immutable, so a
            /// visitor can change id only through SetValue.
            /// </summary>
            public override string GetValue(ref BBSaveStoryProgression container) => container.id;
            public override void SetValue(ref BBSaveStoryProgression container, string value) => container.id = value;
        }

        class phase_Property : Property<BBSaveStoryProgression, int>
        {
            public override string Name => "phase";
            public override bool IsReadOnly => false;
            /// <summary>
            /// phase is copied in and out as a plain int; nothing here limits it to a range or ties
            /// it to id.
            /// </summary>
            public override int GetValue(ref BBSaveStoryProgression container) => container.phase;
            public override void SetValue(ref BBSaveStoryProgression container, int value) => container.phase = value;
        }
    }
}
