/*
 * On an impact or pierce, shatters beast tiles next to the hit tile. One point of damage is dealt
 * per tile, with a sound and a short pause after each hit. The number of tiles hit is capped by
 * maxDamage. When onlyScales is set, only scales count, both as the hit tile and as neighbours.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Utility;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ShatterEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce
    {
        public AbilityVariableReference maxDamage = new AbilityVariableReference(6);
        public float pauseBetweenHits = 0.1f;
        [EventRef] public string shatterSound;
        [Tooltip("If you want this to affect other tiles like cores, turn this off")]
        public bool onlyScales = true;
        
        private const int DamagePerTile = 1;

        async Task Damage(Projectile projectile, ImpactRecord impact)
        {
            // Takes the Tile of the first hit entity; if none, or the hit tile is not a scale
            // while onlyScales is on, nothing shatters.
            var impactedTile = impact.hitEntities.Select(x => x.GetComponent<Tile>()).FirstOrDefault();
            if (impactedTile == null || (onlyScales && impactedTile.GetComponent<BeastScale>() == null)) return;

            // Counts down once per damaged tile, so with the default 6 at most six tiles are hit.
            var remainingDamage = maxDamage.currentValue;
            // The current beast, the hit tile, the maxDamage value and the filter go to BeastUtil;
            // the tiles it yields are damaged in the order given.
            foreach (var tile in BeastUtil.GetAdjacentTiles(FightManager.I.beast, impactedTile, maxDamage.currentValue, FilterNonScales))
            {
                SoundController.I.PlayOneShot(shatterSound);
                await DealDamage(DamagePerTile, projectile, impact, tile.GetComponent<Entity>());
                // The pause also runs after the last hit, so the effect ends pauseBetweenHits
                // after its final damage.
                await Await.Seconds(pauseBetweenHits);
                
                remainingDamage--;
                // The check comes after the hit, so each tile that is yielded is damaged before
                // the count is tested.
                if (remainingDamage <= 0) break;
            }
        }

        private bool FilterNonScales(Tile tile)
        {
            // Since && binds tighter than ||, this is true for any dead tile, and for a live
            // non-scale only when onlyScales is on; a live scale gives false.
            return onlyScales && tile.GetComponent<BeastScale>() == null || !tile.GetComponent<Entity>().isAlive;
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact);
        }
    }
}
