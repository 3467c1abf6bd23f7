/*
 * Base for essences that attach to a player avatar and add effects when its projectiles impact.
 * SetAvatar parents the essence under the avatar and subscribes to its ability start and end
 * events, and OnDestroy removes those subscriptions. Apply runs the impact hook and then takes one
 * of two paths. With an area-of-effect prefab, it spawns one at the projectile and handles the
 * entities that prefab reports. Otherwise it handles the entities the impact hit directly.
 * Subclasses define OnAoeOverlap and may override the other hooks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using FMODUnity;
using UnityEngine;
using Galnefen.AssetManagement;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.Essences {
    public abstract class Essence : AddressableMonoBehaviour {
        public EssenceData data;
        public AreaOfEffect aoePrefab;
        public int numBounces = 1;
        [EventRef]
        public string splashSound;

        protected Avatar avatar;


        public void SetAvatar(Avatar avatar) {
            this.avatar = avatar;
            avatar.onAbilityStart += OnAbilityStart;
            avatar.onAbilityEnd += OnAbilityEnd;
            
            transform.SetParent(avatar.transform, false);
            transform.localPosition = Vector3.zero;
        }

        private void OnDestroy() {
            if (avatar == null) {
                return;
            }
            
            avatar.onAbilityStart -= OnAbilityStart;
            avatar.onAbilityEnd -= OnAbilityEnd;
        }

        protected virtual async Task OnAbilityStart(Ability ability) { }
        protected virtual async Task OnAbilityEnd(Ability ability) { }

        public async Task Apply(Projectile projectile, ImpactRecord impact) {
            // Does nothing before SetAvatar has been called, when the projectile is missing, or
            // while the avatar has a Stymied status effect.
            if (avatar == null || projectile == null || avatar.GetStatusEffectOfType(typeof(StymiedStatus)) != null) {
                return;
            }

            if (aoePrefab != null) {
                SoundController.I.PlayOneShot(splashSound);
                await OnImpact(impact);
                var aoe = Instantiate(aoePrefab);
                aoe.transform.position = projectile.transform.position;
                aoe.transform.up = projectile.moveDir;
                // The handler is subscribed before FlashAndDie is awaited, so entities the area
                // reports during its flash reach OnAoeOverlap.
                aoe.onAddEntities += OnAoeOverlap;
                await aoe.FlashAndDie();
            }
            else {
                await OnImpact(impact);
                await OnAoeOverlap(impact.hitEntities);
            }
        }
        
        protected virtual async Task OnImpact(ImpactRecord record) { }
        protected abstract Task OnAoeOverlap(List<Entity> entities);
    }
}
