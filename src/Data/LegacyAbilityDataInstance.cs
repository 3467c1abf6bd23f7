/*
 * Pairs an ability asset with the upgraded flag that its getters take.
 */
namespace BeastBreaker.Data
{
    public class LegacyAbilityDataInstance
    {
        public LegacyAbilityData data;
        public bool isUpgraded;
    }
}
