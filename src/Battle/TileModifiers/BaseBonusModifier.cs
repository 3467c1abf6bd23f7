/*
 * Abstract base for one-shot bonus tiles. It swaps the tile's material and, on the part's first
 * damage or death, marks itself resolved, removes itself and plays an optional collect sound.
 * Subclasses override OnDamaged: they return early when isResolved is set, call the base, grant
 * their reward, then call RegisterTrigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using FMODUnity;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
    public abstract class BaseBonusModifier : TileModifier
    {
        [SerializeField] private Material material;
        
        [SerializeField, EventRef] private string collectSound;

        protected override void StartEvents()
        {
            if (isRedirectEntity) return;
            
            beastPart.entity.onDamaged += OnDamaged;
            beastPart.entity.onDie += OnDie;

            beastPart.tile.OverrideMaterial(material);
        }
        
        protected override void StopEvents()
        {
            if (beastPart == null || isRedirectEntity) return;
            
            beastPart.entity.onDamaged -= OnDamaged;
            beastPart.entity.onDie -= OnDie;
            
            beastPart.tile.ResetMaterial();
        }

        /// <summary>
        /// Guards against paying out twice when both the damage and death events reach the
        /// modifier.
        /// </summary>
        protected bool isResolved;

        protected virtual async Task OnDie(DeathRecord death)
        {
            if (isResolved) return;
         
            // A death without a damage record is routed through OnDamaged with a record built from
            // its attacker and target.
            await OnDamaged(death.damage ?? new DamageRecord(death.attacker, death.targetEntity, null));
        }
        
        protected virtual async Task OnDamaged(DamageRecord record)
        {
            isResolved = true;
            
            beastPart.RemoveTileModifier(this);

            if (!string.IsNullOrEmpty(collectSound))
            {
                SoundController.I.PlayOneShot(collectSound);
            }
        }
        
        protected async Task RegisterTrigger(DamageRecord record)
        {
            record.didTriggerBonus = true;
            
            await FightManager.I.beast.onBonusTileTriggered?.Invoke(beastPart, prefab);
        }
    }
}
