/*
 * Adds to a beast part's mote drops and draws an overlay on the part while the modifier is active.
 * On start it subscribes to the part entity's attack and death events (except on redirect
 * entities), then adds random extra drops to the part's MoteDropper. On death the modifier removes
 * itself from the part.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
    public class LootModifier : TileModifier
    {
        [SerializeField] MeshGenerator meshGenerator;

        [SerializeField] float moteBonus = 0.75f;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);

            // The same condition guards the unsubscribe in StopEvents, so subscribe and
            // unsubscribe stay paired.
            if (!isRedirectEntity)
            {
                beastPart.entity.onAttacked += OnAttacked;
                beastPart.entity.onDie += OnDied;
            }

            MoteDropper dropper = beastPart.GetComponent<MoteDropper>();
            if(dropper != null)
			{
                // Count is read once, before the loop adds anything. For example, 4 motes with
                // moteBonus 0.75 gives ceil(3.0) = 3 extra, and 5 motes gives ceil(3.75) = 4. An
                // empty list adds none.
                int extraMotesToBeDropped = (int)Mathf.Ceil(dropper.motesToDrop.Count * moteBonus);
                for (int i = 0; i < extraMotesToBeDropped; ++i)
				{
                    dropper.AddMoteDrop(dropper.motesToDrop.PickRandom());

                }
            }
            else
			{
                Debug.LogWarning("WARNING: Loot attached to tile without mote dropper!");
			}
        }

        protected override void StopEvents()
        {
            // With no part there is no entity to unsubscribe from, so this returns early instead
            // of dereferencing null.
            if (beastPart == null)
            {
                return;
            }

            if(!isRedirectEntity)
            {
                beastPart.entity.onAttacked -= OnAttacked;
                beastPart.entity.onDie -= OnDied;
            }
        }

        async Task OnAttacked(AttackRecord record) // Never called for redirect entities
        {
        }

        async Task OnDied(DeathRecord record) // Never called for redirect entities
        {
            // When the part's entity dies, the modifier detaches itself from the part.
            beastPart.RemoveTileModifier(this);
        }
    }
}
