using BeastBreaker.Beasts;

namespace BeastBreaker.Records
{
    /// <summary>
    /// Passed to Beast.onDie: who dealt the killing blow and which beast died.
    /// </summary>
    public class BeastDeathRecord
    {
        public Entity attacker;
        public Beast beast;

        public BeastDeathRecord(Entity attacker, Beast beast)
        {
            this.attacker = attacker;
            this.beast = beast;
        }
    }

    /// <summary>
    /// How a hit reads on screen; the shatter effects pick their size and sound by it.
    /// </summary>
    public enum DamageFlavor
    {
        Normal,
        Pop,
        PowerfulAreaOfEffect,
        LastVitalCoreDeath
    }
}
