/*
 * An abstract per-beast AI component that sits next to a Beast, with static and instance helpers
 * for subclasses. Setup caches the Beast and subscribes eight virtual handlers to its turn and
 * event hooks, and OnDestroy removes the same eight, so subclasses override only the phases they
 * need. A turn runs PlanTurn, which picks a plan string, then SetupTurn and ResolveTurn, which act
 * on it; the plan property carries that choice between calls. The static helpers attach or remove
 * a TriggerTile modifier with a callback on a breakable tile. The instance helpers check avatar
 * position, part liveness and the status field count through the FightManager singleton.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;
using BeastBreaker.Arenas;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using Debug = UnityEngine.Debug;

namespace BeastBreaker.Beasts.Brains
{
    /// <summary>
    /// RequireComponent makes Unity add a Beast when this brain is added, so the GetComponent
    /// lookup in Setup finds one.
    /// </summary>
    [RequireComponent(typeof(Beast))]
    public abstract class BeastBrain : MonoBehaviour {
        /// <summary>
        /// This is assigned only in Setup, so every hook and helper that uses it needs Setup to
        /// have run first.
        /// </summary>
        public Beast beast { get; private set; }
        /// <summary>
        /// Subclasses write it in PlanTurn and read it in SetupTurn; FrogBrain also reads last
        /// turn's value while planning.
        /// </summary>
        public string plan { get; set; } // Might be null

        /// <summary>
        /// Subclass overrides must call base.Setup, or beast stays unset and none of the handlers
        /// are subscribed.
        /// </summary>
        public virtual void Setup()
        {
            beast = GetComponent<Beast>();
            beast.onStartTurn += OnStartTurn;
            beast.onPreSetup += OnPreSetup;
            beast.onPostSetup += OnPostSetup;
            beast.onPreResolve += OnPreResolve;
            beast.onPostResolve += OnPostResolve;
            beast.onEndTurn += OnEndTurn;
            beast.onCustomEvent += OnCustomEvent;
            beast.onGainCondition += OnGainCondition;
        }

        /// <summary>
        /// It removes exactly the handlers that Setup added, so the beast's events keep no
        /// delegates pointing at a destroyed brain.
        /// </summary>
        public virtual void OnDestroy()
        {
            beast.onStartTurn -= OnStartTurn;
            beast.onPreSetup -= OnPreSetup;
            beast.onPostSetup -= OnPostSetup;
            beast.onPreResolve -= OnPreResolve;
            beast.onPostResolve -= OnPostResolve;
            beast.onEndTurn -= OnEndTurn;
            beast.onCustomEvent -= OnCustomEvent;
            beast.onGainCondition -= OnGainCondition;
        }

        /// <summary>
        /// The default hooks do nothing; a subclass overrides only the phases it reacts to.
        /// </summary>
        protected virtual void OnStartTurn() {}
        protected virtual void OnPreSetup() {}
        protected virtual void OnPostSetup() {}
        protected virtual void OnPreResolve() {}
        protected virtual void OnPostResolve() {}
        protected virtual void OnEndTurn() {}
        protected virtual void OnCustomEvent(string eventName) {}
        protected virtual void OnGainCondition(BeastCondition condition) {}
        /// <summary>
        /// This is a no-op by default; FrogBrain overrides it to clear its flip flags.
        /// </summary>
        public virtual void Unflip() {}

        /// <summary>
        /// The default leaves plan unchanged and has no await, so the task completes synchronously.
        /// </summary>
        public virtual async Task PlanTurn()
        {
            // Null Plan usually because beast doesn't need to vary what they do.
        }
        
        public virtual async Task SetupTurn() {}
        public virtual async Task ResolveTurn() {}

        #region Helpers
        
        /// <summary>
        /// It returns the first tile in shuffled order whose Entity exists and is alive, so an
        /// empty list or a list of only dead tiles gives null.
        /// </summary>
        public static Tile ChooseValidTile( List<Tile> tiles )
        {
            // Shuffle the tiles
            foreach (Tile tile in VoHelp.ShuffleList(tiles))
            {
                Entity tileEntity = tile.GetComponent<Entity>();
                if (tileEntity!=null && 
                    tileEntity.isAlive)
                {
                    return tile;
                }
            }

            return null;
        }
        
        /// <summary>
        /// It delegates to the BeastBreakable overload using the tile's component.
        /// </summary>
        public static bool HasTrigger(TileData tile) {
            return HasTrigger(tile.GetComponent<BeastBreakable>());
        }
        
        public static bool HasTrigger( BeastBreakable part ) {
            return part.HasTileModifier<TriggerTile>();
        }


        /// <summary>
        /// This overload adds a BeastBreakable when the tile has none, so the part overload always
        /// gets a part. Its default condition is OnDamage, while the part overload defaults to
        /// OnDeath.
        /// </summary>
        public static void AddTrigger( TileData tile, Func<Task> callback, TooltipData tooltipData, TriggerCondition triggerCondition = TriggerCondition.OnDamage, bool overrideMaterial = true, bool isAttackTrigger = false ) {
            if( !tile.TryGetComponent( out BeastBreakable breakable ) ) {
                breakable = tile.gameObject.AddComponent<BeastBreakable>();
            }
            AddTrigger( breakable, callback, tooltipData, triggerCondition, overrideMaterial, isAttackTrigger );
        }

        /// <summary>
        /// An existing TriggerTile is reused, and a new one is created only the first time.
        /// Condition, event type and callback are overwritten on every call, so a second call
        /// replaces the earlier callback rather than stacking. Tooltip, UI material and tile
        /// material are applied only when the modifier is created.
        /// </summary>
        public static void AddTrigger( BeastBreakable part, Func<Task> callback, TooltipData tooltipData, TriggerCondition triggerCondition = TriggerCondition.OnDeath, bool overrideMaterial = true, bool isAttackTrigger = false ) {
            if( part == null ) {
                Debug.LogError( "Cannot add a Trigger to a non-breakable tile" );
                return;
            }
            TriggerTile trigger = part.GetTileModifier<TriggerTile>();
            if( trigger == null ) {
                // The TriggerTile is set up on a temporary GameObject and passed to
                // AddTileModifier, which returns the modifier kept from here on; the temporary
                // object is then destroyed.
                GameObject go = new GameObject( "TriggerTile" );
                go.AddComponent<TriggerTile>();
                TriggerTile triggerTile = go.GetComponent<TriggerTile>();
                triggerTile.uiMaterial = BBToolbox.I.visualSettings.triggerTileMaterialUI;
                triggerTile.tooltipData = tooltipData;
                trigger = part.AddTileModifier( triggerTile ) as TriggerTile;
                Destroy( go );
                if( overrideMaterial ) {
                    trigger.tile.OverrideMaterial( BBToolbox.I.visualSettings.triggerTileMaterial );
                }
            }
            trigger.triggerCondition = triggerCondition;
            trigger.triggerEvent = TriggerEventType.CustomCallback;
            // The wrapper awaits the caller's callback, then the beast's triggered animation for
            // attack triggers only. It then syncs 2D physics transforms so the avatar's
            // LeaveOverlap sees current collider positions.
            trigger.callback     = async () => {
                await callback.Invoke();
                if( isAttackTrigger ) {
                    await trigger.beast.PlayTriggeredAnimation();
                }
                Physics2D.SyncTransforms();
                await VoSingleton<FightManager>.I.avatar.LeaveOverlap();
            };
        }

        /// Same as adding a Trigger, except this one will also play a "Triggered Animation" on the Beast
        public static void AddAttackTrigger( TileData tile, Func<Task> callback, TooltipData tooltipData, TriggerCondition triggerCondition = TriggerCondition.OnDeath, bool overrideMaterial = true ) {
            AddTrigger( tile, callback, tooltipData, triggerCondition, overrideMaterial, isAttackTrigger: true );
        }

        /// <summary>
        /// Both RemoveTrigger overloads above the BeastBreakable one look up the component and pass
        /// it on.
        /// </summary>
        public static void RemoveTrigger( BeastPart part ) {
            RemoveTrigger( part.GetComponent<BeastBreakable>() );
        }

        public static void RemoveTrigger( TileData tile ) {
            RemoveTrigger( tile.GetComponent<BeastBreakable>() );
        }

        /// <summary>
        /// The material is reset before the modifier is removed; a part with no TriggerTile is left
        /// as it is.
        /// </summary>
        public static void RemoveTrigger( BeastBreakable part ) {
            if( part == null ) {
                Debug.LogError( "Cannot remove a Trigger from a non-breakable tile" );
                return;
            }
            TriggerTile trigger = part.GetTileModifier<TriggerTile>();
            if( trigger != null ) {
                trigger.tile.ResetMaterial();
                part.RemoveTileModifier( trigger );
            }
        }

        /// <summary>
        /// It asks the arena whether the avatar's current world position lies in the named area.
        /// </summary>
        public bool IsAvatarInArea( ArenaArea area ) {
            return VoSingleton<FightManager>.I.arena.IsPointInArea( VoSingleton<FightManager>.I.avatar.transform.position, area );
        }

        /// <summary>
        /// A null area is logged and read as "not inside" instead of throwing.
        /// </summary>
        public bool IsAvatarInArea( TriggerArea area ) {
            if( area == null ) {
                Debug.LogError( "BrainHelpers.IsAvatarInArea: No area has been assigned!" );
                return false;
            }
            return area.ContainsPoint( VoSingleton<FightManager>.I.avatar.transform.position );
        }

        /// <summary>
        /// A null tile counts as not alive, so an unassigned reference reads as a destroyed part.
        /// </summary>
        public bool IsBeastPartAlive( TileData tile ) {
            return tile != null && tile.entity.isAlive;
        }

        public bool IsBeastPartAlive( BeastPart part ) {
            return part != null && part.entity.isAlive;
        }

        /// <summary>
        /// Only a part that is not alive is resurrected; a living part is left untouched.
        /// </summary>
        public async Task RegenerateBeastPart( BeastPart part ) {
            if( !IsBeastPartAlive( part ) ) {
                await part.entity.Resurrect();
            }
        }
        
        public async Task RegenerateBeastPart(TileData tile) {
            if( !IsBeastPartAlive( tile ) ) {
                await tile.entity.Resurrect();
            }
        }
        
        /// <summary>
        /// FrogBrain plans Spit when this count is 0.
        /// </summary>
        public int GetStatusFieldCount() {
            return VoSingleton<FightManager>.I.statusFieldCount;
        }
        
        #endregion Helpers
    }
}
