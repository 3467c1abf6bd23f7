/*
 * Exposes BBSaveScoringStat to Unity.Properties as two read-write int members, id then amount,
 * each forwarding straight to its field on the ref container.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveScoringStat.
    /// </summary>
    class BeastBreaker_Save_BBSaveScoringStat_PropertyBag : ContainerPropertyBag<BBSaveScoringStat>
    {
        public BeastBreaker_Save_BBSaveScoringStat_PropertyBag()
        {
            AddProperty(new id_Property());
            AddProperty(new amount_Property());
        }

        /// <summary>
        /// id here is an int, unlike the string id of BBSaveStoryProgression, so no reference or
        /// null case arises; any int value passes through unchecked.
        /// </summary>
        class id_Property : Property<BBSaveScoringStat, int>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveScoringStat container) => container.id;
            public override void SetValue(ref BBSaveScoringStat container, int value) => container.id = value;
        }

        class amount_Property : Property<BBSaveScoringStat, int>
        {
            public override string Name => "amount";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveScoringStat container) => container.amount;
            public override void SetValue(ref BBSaveScoringStat container, int value) => container.amount = value;
        }
    }
}
