/*
 * Drops a ring of area-of-effect strikes around the world origin in random order, each dealing
 * fixed damage to whatever it overlaps. Execute shuffles sector indices and places each strike in
 * its sector with some angular jitter. It then plays the sound, waits, spawns the area and lets it
 * flash and expire without awaiting. Each area reports overlapped entities to
 * OnAoeOverlapEntities, and an upgraded companion also stuns the beast after all strikes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Controller;
using BeastBreaker.Data;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
    public class NobleBattleCompanion : BattleCompanion, IDamageDealer
    {
        [SerializeField] private AreaOfEffect aoePrefab;
        [SerializeField, EventRef] private string hitSound;

        [SerializeField] private int aoeCount = 5;
        [SerializeField] private int damage = 4;
        [SerializeField] private float aoePreDelay = 1f;
        [SerializeField] private float aoePostDelay = 0.1f;
        
        [SerializeField] private bool isUpgraded;
        
        public string damageDealerName { get; }

        public override async Task Execute()
        {
            isUsed = true;
            Rect arenaBounds = FightManager.I.arena.bounds;

            var numbers = new List<int>();
            for (int i = 0; i < aoeCount; i++)
            {
                numbers.Add(i);
            }
            // After shuffling, each sector is still used exactly once, but in random order.
            VoHelp.Shuffle(ref numbers);

            foreach (int index in numbers)
            {
                float total = 360f / aoeCount;

                float pos = total * index;

                // Jitter of up to 20% of a sector: with aoeCount 5, sectors are 72° wide and index
                // 2 lands within 144 ± 14.4°.
                pos += Random.Range(-total * 0.2f, total * 0.2f);
                
                // The radius is half of the smaller half-extent; e.g. a 20 x 12 arena gives
                // min(10, 6) / 2 = 3.
                float minBound = Mathf.Min(arenaBounds.width / 2f, arenaBounds.height / 2f) / 2f;

                // Sine for x and cosine for y, so 0° points along +y and angles run clockwise;
                // positions are measured from the world origin, not from the arena centre.
                Vector2 offset = new Vector2(Mathf.Sin(pos * Mathf.Deg2Rad), Mathf.Cos(pos * Mathf.Deg2Rad)) * minBound;

                // The sound plays aoePreDelay seconds before the area is spawned.
                SoundController.I.PlayOneShot(hitSound);
                await Await.Seconds(aoePreDelay);

                AreaOfEffect aoe = Instantiate(aoePrefab, offset, Quaternion.identity);
                aoe.onAddEntities += OnAoeOverlapEntities;

                AsyncUtils.FireAndForget(() => aoe.FlashAndDie());
                
                await Await.Seconds(aoePostDelay);
            }

            if (isUpgraded)
            {
                // Applied once, after all strikes, and only when isUpgraded is set.
                await FightManager.I.beast.AddConditionBuildup(BeastConditionType.Stun, 99999);
            }
            
            await Await.Seconds(1f);
            
            BeastBreaker.Beasts.Tiles.TileAfterImage.FadeAllAfterImages();
        }
        
        /// <summary>
        /// A vital beast core whose health is at most the damage takes health - 1 instead (e.g.
        /// health 3 against damage 4 takes 2); every other entity takes the full damage, one after
        /// another.
        /// </summary>
        private async Task OnAoeOverlapEntities(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                int dmg = damage;
                if (entity.isBeastCore && 
                    FightManager.I.beast.vitalEntities.Contains(entity) &&
                    entity.health <= damage)
                {
                    dmg = entity.health - 1;
                }
                
                await entity.AttackAndDamage(dmg, this, null);
            }
        }
    }   
}
