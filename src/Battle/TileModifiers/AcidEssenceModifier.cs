/*
 * Tile modifier that draws an overlay mesh. Unless its part is a redirect entity, it also damages
 * that part, with a sound, after each beast regrow, and removes itself when the part dies.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen.Extensions;

namespace BeastBreaker.Battle.TileModifiers
{
    public class AcidEssenceModifier : TileModifier
    {
        [SerializeField] private int damage;
        [SerializeField, EventRef] private string damageSound;
        
        [SerializeField] private MeshGenerator meshGenerator;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);
            
            // Redirect entities get the overlay but no subscriptions; StopEvents returns early for
            // the same case, so subscribing and unsubscribing stay paired.
            if (isRedirectEntity) return;

            beastPart.beast.onPostRegrowParts += OnBeastPostRegrow;
            beastPart.entity.onDie += OnPartDie;
        }
        
        protected override void StopEvents()
        {
            if (beastPart == null || beastPart.beast == null ||
                isRedirectEntity) return;
            
            beastPart.beast.onPostRegrowParts -= OnBeastPostRegrow;
            beastPart.entity.onDie -= OnPartDie;
        }
        
        private async Task OnBeastPostRegrow()
        {
            // Unity's overloaded null check skips a destroyed modifier whose handler is still
            // subscribed.
            if (this != null)
            {
                SoundController.I.PlayOneShot(damageSound);
                await beastPart.entity.AttackAndDamage(damage, null);
                // Whoever awaits this handler also waits the extra 0.125 s after the damage.
                await Await.Seconds(0.125f);
            }
        }
        
        private async Task OnPartDie(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
