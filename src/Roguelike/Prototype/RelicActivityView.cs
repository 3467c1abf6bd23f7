/*
 * Shows a set of relics to pick from, each in a pooled ChooseRelicView, with inventory and skip
 * buttons, and turns a pick into onChooseRelic carrying the chosen relic. The per-relic onChoose
 * handlers are bound only while the component is active and enabled: ShowRelics rebinds after
 * rebuilding the list, OnEnable binds and OnDisable clears them, which keeps one handler per view.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
    public class RelicActivityView : OpenCloseView
    {
        public Action<Relic> onChooseRelic;
        public Action onViewInventory;
        public Action onSkip;
        [Cached] public Canvas canvas;
        public ToggleButton inventoryButton;
        public ToggleButton skipButton;
        [SerializeField] private Transform relicArea;
        
        [SerializeField] private ObjectPool chooseRelicViewPool;
        [SerializeField] private ChooseRelicView placeholderChooseRelicView;
        
        [Header("Activity Icon")]
        [SerializeField] private ActivityIconView activityIcon;

        [SerializeField] private ActivityData minorRelicActivity;
        [SerializeField] private ActivityData majorRelicActivity;

        protected override void Awake()
        {
            base.Awake();
            
            // Hides the placeholder so only spawned views are visible.
            placeholderChooseRelicView.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            inventoryButton.onConfirm += OnViewInventory;
            skipButton.onConfirm += OnSkip;
            
            BindChooseRelicViewEvents();

            // Points the canvas at the run's camera each time the view is enabled.
            canvas.worldCamera = RoguelikeToolbox.I.run.camera;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            inventoryButton.onConfirm -= OnViewInventory;
            skipButton.onConfirm -= OnSkip;
            
            UnbindChooseRelicViewEvents();
        }

        public void SetRarity(Data.RelicRarity rarity)
        {
            // Major rarity picks the major activity icon; every other rarity falls back to the
            // minor one.
            activityIcon.SetActivity(rarity == Data.RelicRarity.Major ? majorRelicActivity : minorRelicActivity);
        }

        public void ShowRelics(List<Relic> relics)
        {
            Debug.Log($"Showing {relics.Count} {(relics.Count == 1 ? "relic" : "relics")}: {string.Join(", ", relics.Select(x => x.displayName))}");
            
            // Handlers are cleared before the views go back to the pool, so a reused view does not
            // keep a closure for an old relic.
            UnbindChooseRelicViewEvents();

            foreach (var view in views)
            {
                chooseRelicViewPool.Despawn(view);
            }
            
            views.Clear();
            
            foreach (var relic in relics)
            {
                var view = chooseRelicViewPool.Spawn<ChooseRelicView>();
                view.transform.SetParent(relicArea);
                view.gameObject.SetActive(true);
                view.SetRelic(relic);
                view.transform.localScale = new Vector3(1f, 1f, 1f);
                views.Add(view);
            }
            
            BindChooseRelicViewEvents();
        }

        private List<ChooseRelicView> views = new();

        private void BindChooseRelicViewEvents()
        {
            // While disabled, binding waits for OnEnable, so a list built while hidden still ends
            // up with one handler per view.
            if (isActiveAndEnabled)
            {
                foreach (var view in views)
                {
                    view.onChoose += () =>
                    {
                        // foreach gives each closure its own view, so every handler reports the
                        // relic of the view it was attached to, read at click time.
                        onChooseRelic?.Invoke(view.relic);
                    };
                }
            }
        }

        private void UnbindChooseRelicViewEvents()
        {
            foreach (var view in views)
            {
                // Assigning null drops every handler on the view, not only the ones added here.
                view.onChoose = null;
            }
        }

        private void OnViewInventory()
        {
            // Button confirms are ignored unless the base view reports it is open.
            if (!isOpen) return;

            onViewInventory?.Invoke();
        }

        private void OnSkip()
        {
            if (!isOpen) return;

            onSkip?.Invoke();
        }
    }
}
