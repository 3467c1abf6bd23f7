/*
 * Scene-wide singleton extending BBToolbox with roguelike settings: the config, the five content
 * pools and the narrative controller prefab. It exposes the current game state and derives run and
 * meta state from it, tracks the active RunController, and creates the narrative controller and
 * tooltip manager once on startup. Only the first instance to wake keeps its GameObject; later
 * ones destroy theirs.
 */
using BeastBreaker.Roguelike.Narrative;
using Data.Mindmap;
using UnityEngine;
using Galnefen;
using System.Collections.Generic;

namespace BeastBreaker.Roguelike.Prototype
{
    public class RoguelikeToolbox : BBToolbox
    {
        public static new RoguelikeToolbox I = null;

        [Header("Roguelike")]
        [SerializeField]
        public Data.Config config;
        public SwordPartSet weaponPool;
        public RelicSet relicPool;
        public ConsumableSet consumablePool;
        public NettleCardSet cardPool;
        public EnhancementSet enhancementPool;
        public NarrativeController narrativeControllerPrefab;
        
        /// <summary>
        /// Excluded from Unity serialization, so it holds nothing until runtime code assigns it.
        /// </summary>
        [System.NonSerialized]
        public GameState gameState;

        public BeastBreaker.Shared.TooltipManager tooltips {get; private set;}
        /// <summary>
        /// Both run and meta state are null while gameState is unset.
        /// </summary>
        public RunState runState => gameState?.runState;
        public MetaState metaState => gameState?.metaState;
        public RunController run { get; set; } = null;
        public NarrativeController narrative { get; private set; }
        
        /// <summary>
        /// Looks up the component on every access rather than caching it.
        /// </summary>
        public PrototypeStateInitializer stateInitializer => GetComponent<PrototypeStateInitializer>();

        /// <summary>
        /// A run counts as active only while some caller has assigned run.
        /// </summary>
        public bool isInRun => run != null;
        
        protected override void Awake()
        {
            // Base setup runs before the duplicate check, so it also runs for instances that are
            // then destroyed.
            base.Awake();
           
            //check if there's already copy of object exist
            if (I != null && I != this)
            {
                //destroy new object
                Destroy(gameObject);
            }
            else
            {
                //assign this to static variable
                I = this;
                // Only the surviving instance spawns a controller, so duplicates never create a
                // second narrative controller.
                narrative = Instantiate(narrativeControllerPrefab);
                narrative.name = "NarrativeController";

                tooltips = new BeastBreaker.Shared.TooltipManager();
                // Init is started without being awaited, so Awake returns before tooltip setup
                // finishes.
                AsyncUtils.FireAndForget(() => tooltips.Init());
            }
        }

        public Deck<int> GetFreshRandomDeck() => GetComponent<PrototypeStateInitializer>().GetFreshRandomDeck();
        
        /// <summary>
        /// Yields the pools in a fixed order (weapon, relic, consumable, card, enhancement) and
        /// includes any that are unassigned.
        /// </summary>
        public IEnumerable<Set> GetAllPools()
        {
            yield return weaponPool;
            yield return relicPool;
            yield return consumablePool;
            yield return cardPool;
            yield return enhancementPool;
        }
    }
}
