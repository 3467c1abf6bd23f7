using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Shared;
using System;
using UnityEngine;


namespace BeastBreaker.Roguelike.Prototype
{
    public class RoguelikePrototypeToolbox : BBToolbox
    {
        public static RoguelikePrototypeToolbox I;

        [Header("Roguelike")]
        [SerializeField]
        public global::BeastBreaker.Roguelike.Prototype.Data.Config config;
        public NarrativeController narrativeControllerPrefab;

        public TooltipManager tooltips { get; private set; }

        [NonSerialized]
        public GameState gameState;

        /// <summary>
        /// Both accessors return null while gameState is unset, instead of throwing.
        /// </summary>
        public RunState runState { get { return gameState?.runState; } }
        public MetaState metaState { get { return gameState?.metaState; } }

        public NarrativeController narrative { get; private set; }

        /// <summary>
        /// GetComponent is called on every access, so the result is never cached.
        /// </summary>
        public PrototypeStateInitializer stateInitializer { get { return GetComponent<PrototypeStateInitializer>(); } }

        protected override void Awake()
        {
            base.Awake();

            // base.Awake has already run for a duplicate before it is destroyed here. Returning
            // early keeps the duplicate from spawning a second narrative controller.
            if (I != null && I != this)
            {
                Destroy(this.gameObject);
                return;
            }

            I = this;

            narrative = Instantiate(narrativeControllerPrefab);
            narrative.name = "NarrativeController";

            {
                tooltips = new TooltipManager();
                // Init is started without being awaited, so the tooltip data may still be loading
                // after Awake has returned.
                Galnefen.AsyncUtils.FireAndForget(() => tooltips.Init());
            }
        }

        public Deck<int> GetFreshRandomDeck()
        {
            return GetComponent<PrototypeStateInitializer>().GetFreshRandomDeck();
        }
    }
}
