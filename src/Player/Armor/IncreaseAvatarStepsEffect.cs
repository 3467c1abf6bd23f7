/*
 * Armor effect whose start and stop hooks do nothing, so it leaves the avatar unchanged.
 */
namespace BeastBreaker.Player.Armor
{
    public class IncreaseAvatarStepsEffect : ArmorEffect
    {
        public override void StartListeners()
        {
        }
        
        public override void StopListeners()
        {
        }
    }
}
