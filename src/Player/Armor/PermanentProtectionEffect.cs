/*
 * While its listeners run, removes every negative status effect as soon as it is added to the
 * avatar and plays the trigger sound each time. Effects of any other type are left alone. The
 * subscription lasts only from StartListeners to StopListeners.
 */
using System.Threading.Tasks;

using FMODUnity;

using BeastBreaker.Player.StatusEffects;

namespace BeastBreaker.Player.Armor
{
    public class PermanentProtectionEffect : ArmorEffect
    {
        [EventRef] public string triggerSound;
        
        public override void StartListeners()
        {
            avatar.onStatusEffectAdded += OnStatusEffectAdded;
        }

        public override void StopListeners()
        {
            avatar.onStatusEffectAdded -= OnStatusEffectAdded;
        }
        
        private async Task OnStatusEffectAdded(StatusEffect statusEffect)
        {
            if (statusEffect.effectType != StatusEffect.EffectType.Negative)
            {
                return;
            }
            
            SoundController.I.PlayOneShot(triggerSound);
            avatar.RemoveStatusEffect(statusEffect);
        }
    }
}
