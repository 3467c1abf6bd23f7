/*
 * Exposes the two fields of BBSaveBiomeStatus, the biome string and the hasBeatenBoss flag, to
 * Unity.Properties visitors as named, writable properties, with no checking or conversion of
 * either value.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveBiomeStatus.
    /// </summary>
    class BeastBreaker_Save_BBSaveBiomeStatus_PropertyBag : ContainerPropertyBag<BBSaveBiomeStatus>
    {
        public BeastBreaker_Save_BBSaveBiomeStatus_PropertyBag()
        {
            // biome is added first, so visitors see which biome a record refers to before its
            // hasBeatenBoss flag.
            AddProperty(new biome_Property());
            AddProperty(new hasBeatenBoss_Property());
        }

        class biome_Property : Property<BBSaveBiomeStatus, string>
        {
            public override string Name => "biome";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveBiomeStatus container) => container.biome;
            public override void SetValue(ref BBSaveBiomeStatus container, string value) => container.biome = value;
        }

        class hasBeatenBoss_Property : Property<BBSaveBiomeStatus, bool>
        {
            public override string Name => "hasBeatenBoss";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveBiomeStatus container) => container.hasBeatenBoss;
            public override void SetValue(ref BBSaveBiomeStatus container, bool value) => container.hasBeatenBoss = value;
        }
    }
}
