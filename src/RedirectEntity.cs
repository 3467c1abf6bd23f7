/*
 * An entity that stands in for another. Its alive state, block and health are read from the
 * target, and damage, death and resurrection calls are passed on to it. The target's attacked,
 * damaged, die and resurrect events are raised again as this entity's own events. Start hooks
 * those events. When both objects carry a breakable and redirectTileModifiers is set, Start also
 * copies the target's tile modifier additions and removals onto this one. OnDestroy undoes the
 * hooks. Editor callbacks keep the tag and physics layer in line with the kind of target.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker
{
    public class RedirectEntity : Entity
    {
        /// <summary>
        /// Start dereferences this without a null check, so it must be set before the object
        /// starts.
        /// </summary>
        [RequireReference]
        public Entity targetEntity;
        /// <summary>
        /// Copied into isInvulnerable in Start, not at Awake.
        /// </summary>
        public bool invulnerable;
        public bool redirectTileModifiers = true;

        private BeastBreakable targetBreakable;
        private BeastBreakable thisBreakable;

        public override bool isAlive
        {
            get { return targetEntity.isAlive; }
        }

        public override Resource block
        {
            get { return targetEntity.block; }
        }

        public override Resource health
        {
            get { return targetEntity.health; }
        }

        /// <summary>
        /// Runs when the component is added or reset in the editor. It tags the object only when a
        /// BeastBone sits above it in the hierarchy.
        /// </summary>
        private void Reset()
        {
            if (GetComponentInParent<BeastBone>() != null)
            {
                gameObject.tag = "BeastRedirect";
            }
        }

        /// <summary>
        /// The layer follows the target's component: BeastCore is checked first, then BeastScale,
        /// then BeastBarrier, and the first match wins.
        /// </summary>
        private void OnValidate()
        {
            if (targetEntity != null)
            {
                if (targetEntity.GetComponent<RedirectEntity>() != null)
                {
                    Debug.LogWarning(
                        "Setting a redirect entity as a target for a redirect entity is not supported!!", this);
                    // For a chained redirect it copies the target's layer. A core, scale or
                    // barrier match below can still overwrite that.
                    if (gameObject.layer != targetEntity.gameObject.layer)
                    {
                        gameObject.layer = targetEntity.gameObject.layer;
                    }
                }

                if (targetEntity.GetComponent<BeastCore>() != null)
                {
                    if (gameObject.layer != (int) GameLayer.BeastCore)
                    {
                        gameObject.layer = (int) GameLayer.BeastCore;
                    }
                }
                else if (targetEntity.GetComponent<BeastScale>() != null)
                {
                    if (gameObject.layer != (int) GameLayer.BeastScale)
                    {
                        gameObject.layer = (int) GameLayer.BeastScale;
                    }
                }
                else if (targetEntity.GetComponent<BeastBarrier>() != null)
                {
                    if (gameObject.layer != (int) GameLayer.BeastBarrier)
                    {
                        gameObject.layer = (int) GameLayer.BeastBarrier;
                    }
                }
            }
        }

        /// <summary>
        /// An empty override with no base call, so the base Awake logic does not run for this
        /// object.
        /// </summary>
        protected override void Awake()
        {
        }

        private void Start()
        {
            isInvulnerable = invulnerable;

            targetBreakable = targetEntity.GetComponent<BeastBreakable>();
            thisBreakable = GetComponent<BeastBreakable>();
            
            // The same three-part test guards the unsubscribe in OnDestroy.
            if (targetBreakable != null && thisBreakable != null && redirectTileModifiers)
            {
                targetBreakable.onTileModifierAdded += OnTargetTileModifierAdded;
                targetBreakable.onTileModifierRemoved += OnTargetTileModifierRemoved;
            }

            targetEntity.onAttacked += OnAttacked;
            targetEntity.onDamaged += OnDamaged;
            targetEntity.onDie += OnDie;
            targetEntity.onResurrect += OnResurrect;
        }

        private void OnDestroy()
        {
            // The target may already be gone when this object is destroyed, so its events are only
            // unhooked if it still exists.
            if (targetEntity != null)
            {
                targetEntity.onAttacked -= OnAttacked;
                targetEntity.onDamaged -= OnDamaged;
                targetEntity.onDie -= OnDie;
                targetEntity.onResurrect -= OnResurrect;
            }
            
            if (targetBreakable != null && thisBreakable != null && redirectTileModifiers)
            {
                targetBreakable.onTileModifierAdded -= OnTargetTileModifierAdded;
                targetBreakable.onTileModifierRemoved -= OnTargetTileModifierRemoved;
            }

            // Clears the redirect tag set by Reset.
            gameObject.tag = "Untagged";
        }

        private void OnTargetTileModifierAdded(TileModifier tileModifier)
        {
            thisBreakable.AddTileModifier(tileModifier);
        }

        /// <summary>
        /// Does not pass the target's instance. It searches the beast's modifiers of the same type
        /// for the first one parented to this breakable's transform. If none matches,
        /// FirstOrDefault yields null, and that null is passed on.
        /// </summary>
        private void OnTargetTileModifierRemoved(TileModifier tileModifier)
        {
            thisBreakable.RemoveTileModifier(
                thisBreakable.beast.GetTileModifiers(tileModifier.GetType()).FirstOrDefault(x => x.transform.parent == thisBreakable.transform));
        }

        /// <summary>
        /// Each handler skips raising when nothing is subscribed to this entity's matching event.
        /// </summary>
        private async Task OnAttacked(Records.AttackRecord record)
        {
            if (onAttacked != null)
            {
                await onAttacked.Invoke(record);
            }
        }

        private async Task OnDamaged(Records.DamageRecord record)
        {
            if (onDamaged != null)
            {
                await onDamaged.Invoke(record);
            }
        }

        private async Task OnDie(Records.DeathRecord record)
        {
            if (onDie != null)
            {
                await onDie.Invoke(record);
            }
        }

        private async Task OnResurrect()
        {
            if (onResurrect != null)
            {
                await onResurrect.Invoke();
            }
        }

        public override async Task<Records.DamageRecord> Damage(Records.AttackRecord attack)
        {
            if (attack.impact != null && attack.impact.hitEntities.Contains(targetEntity))
            {
                return null;
            }
            return await targetEntity.Damage(attack);
        }

        /// <summary>
        /// Forwards every argument unchanged, including the invulnerability override.
        /// </summary>
        public override async Task Die(IDamageDealer attacker, bool fromTouch, bool fromDamage = false, bool overrideInvulnerable = false,
            Records.DamageRecord damageRecord = null)
        {
            await targetEntity.Die(attacker, fromTouch, fromDamage, overrideInvulnerable, damageRecord);
        }

        public override async Task Resurrect(int withHealth = 0)
        {
            await targetEntity.Resurrect(withHealth);
        }

        /// <summary>
        /// The turn hooks are empty, so this entity takes no action of its own at turn start or
        /// end.
        /// </summary>
        protected override async Task StartTurn()
        {
        }

        protected override async Task EndTurn()
        {
            
        }
    }
}
