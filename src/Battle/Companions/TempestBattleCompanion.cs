/*
 * Fires a two-shot cannon volley from the top corners of the arena, kills beast scales that the
 * shots hit according to a shuffled chance deck, and can optionally add a large Scar buildup to
 * the beast. Awake fills the chance deck before Execute runs the volley. Execute runs one cannon
 * at a time: it slides the cannon in, fires a projectile, then pulls the cannon back out. Each
 * projectile is wired to OnArrowImpact for hit rolls and to OnEndMove for cleanup, and both rolls
 * share the one chanceDeck.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.Cards;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Records;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Debug = UnityEngine.Debug;

namespace BeastBreaker.Battle.Companions {
    public class TempestBattleCompanion : BattleCompanion, IDamageDealer {
        [SerializeField]
        private PlayerAbilityProjectile projectileData;
        [SerializeField]
        private GameObject hitParticles;
        [SerializeField]
        private GameObject shootParticles;

        [SerializeField]
        private GameObject cannonPrefab;
        [Header("Cannon Anim")]
        public float startOffset = 400;
        public float shootTime = 1;
        public float recoilTimeTime = 1;
        
        
        
        
        [SerializeField]
        [Range(0f, 1f)]
        private float damageChance = 0.5f; // 0 = always miss, 1 = always hit
        [SerializeField]
        private int damageChanceRandomness = 2; // 0 = no randomness, all equal chance "spread"
        [SerializeField]
        private float preDelay = 0.2f;
        [SerializeField]
        private float midDelay = 0.05f;
        [SerializeField]
        private float postDelay = 2.0f;
        [SerializeField]
        [EventRef]
        private string shootSound;
        [SerializeField]
        [EventRef]
        private string hitSound;
        [SerializeField]
        private bool isUpgraded;
        [SerializeField]
        private ProjectileBehaviour projectileBehavior;

        [NonSerialized]
        private Deck<int> chanceDeck;
        public string damageDealerName { get; }

        private void Awake() {
            // The deck holds the 21 values 0, 5, ..., 100, so the hit threshold is checked in
            // steps of five percent.
            this.chanceDeck = new Deck<int>(this.damageChanceRandomness);
            for (int i = 0; i <= 100; i += 5) {
                this.chanceDeck.Add(i, 1);
            }
            this.chanceDeck.Shuffle();
        }

        public override async Task Execute() {
            this.isUsed = true;

            var bounds = VoSingleton<FightManager>.I.arena.bounds;
            // These are the top-right corner and the top-left corner, reached by stepping one
            // arena width left from the maximum.
            var points = new Vector2[] { bounds.max, bounds.max - Vector2.right * bounds.width };

            await Await.Seconds(this.preDelay);

            for (int i = 0; i < points.Length; i++) {
                // Pulls each corner 100 units toward the arena centre so the cannon stops inside
                // the bounds, and the angle is then taken from the centre out to that point.
                var point = Vector2.MoveTowards(points[i], Vector2.zero, 100);
                var angle = VoHelp2D.GetAngleDiff(Vector2.zero, point);

                var cannon = Instantiate(this.cannonPrefab);
                // The cannon starts startOffset units back along the firing line, so the tween
                // below slides it in toward the arena.
                var launchPos = point - VoHelp2D.GetVector(angle, this.startOffset);
                cannon.transform.position = launchPos;
                cannon.transform.rotation = Quaternion.AngleAxis(angle - 90, Vector3.forward);

                var cannonPos = launchPos;
                await DOTween.To(() => cannonPos, x => {
                    cannonPos = x;
                    cannon.transform.position = cannonPos;
                }, point, this.shootTime).SetEase(Ease.OutElastic).WaitForCompletion();

                var projectileObj = Instantiate(this.projectileData.prefab);
                projectileObj.speedMultiplier = this.projectileData.speedMultiplier;
                // Steps are set to 1000, and the projectile is removed through OnEndMove rather
                // than by running out of steps.
                projectileObj.stepsRemaining = 1000;
                projectileObj.collision.AddModifier(this.projectileData.collisionModifier);
                projectileObj.transform.position = point;
                AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(angle, 1.0f),
                    this.projectileData));
                // Handlers are attached per projectile and detached again in OnEndMove before the
                // projectile is destroyed.
                projectileObj.onImpact += OnArrowImpact;
                projectileObj.onEndMove += this.OnEndMove;

                var hitParticlesObj = Instantiate(this.shootParticles);
                hitParticlesObj.transform.position = point;
                
                AsyncUtils.FireAndForget(() =>projectileObj.Shoot(null, this.projectileBehavior));
                SoundController.I.PlayOneShot(this.shootSound);

                // Returns the cannon to its off-screen start before destroying it. The next cannon
                // only spawns after this finishes, so the shots are sequential.
                await DOTween.To(() => cannonPos, x => {
                    cannonPos = x;
                    cannon.transform.position = cannonPos;
                }, launchPos, this.shootTime).SetEase(Ease.OutExpo).WaitForCompletion();
                
                Destroy(cannon);

                await Await.Seconds(this.midDelay);
            }
            
            if (this.isUpgraded) {
                // This runs once after both shots and does not depend on any shot hitting.
                await VoSingleton<FightManager>.I.beast.AddConditionBuildup(BeastConditionType.Scar, 99999);
            }
            
            TileAfterImage.FadeAllAfterImages();
            
            await Await.Seconds(this.postDelay);
        }
        
        private async Task OnArrowImpact(Projectile projectile, ImpactRecord impact, MovePath movePath) {
            // This is a hit if the drawn value is at or below the threshold. With damageChance 0.5
            // the threshold is 50, so draws 0 to 50 hit, which is 11 of the 21 values. A single
            // roll covers all entities in this impact.
            if (Mathf.RoundToInt(this.damageChance * 100) < chanceDeck.Draw()) {
                // miss
                return;
            }

            SoundController.I.PlayOneShot(this.hitSound);
            
            // damage
            foreach (var entity in impact.hitEntities) {
                // Only beast scales are affected; they are killed outright, and any other hit
                // entity is left untouched.
                if (entity.isBeastScale) {
                    AsyncUtils.FireAndForget(() => entity.Die(this, false));
                    continue;
                }
            }
        }
        
        private async Task OnEndMove(Projectile projectile, MovePath movePath) {
            projectile.onImpact -= OnArrowImpact;
            projectile.onEndMove -= this.OnEndMove;
            Destroy(projectile.gameObject);
        }

        
        private async Task OnAoeOverlapEntities(List<Entity> entities) {
            foreach (var entity in entities) {
                var damage = 1;
                // A vital beast core at 1 health or less takes health minus one, for example 0
                // damage at 1 health, so this overlap never brings it below 1.
                if (entity.isBeastCore && VoSingleton<FightManager>.I.beast.vitalEntities.Contains(entity) && (int)entity.health <= 1) {
                    damage = (int)entity.health - 1;
                }
                await entity.AttackAndDamage(damage, this);
            }
        }
    }
}
