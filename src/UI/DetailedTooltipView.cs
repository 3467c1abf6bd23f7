/*
 * Builds a tooltip panel from a TooltipDetail. Show fills the header and spawns section views,
 * then two frames later spawns a keyword view for each distinct link ID in the section texts.
 * showVersion guards the delayed half: Clear bumps it, and Clear runs at the start of every Show
 * and on destroy, so an earlier pending Show sees the change and stops. isShowingKeywords is true
 * only once a keyword view has been spawned.
 */
namespace BeastBreaker.UI
{
    using BeastBreaker.Data;
    using BeastBreaker.Player.Abilities;
    using BeastBreaker.Roguelike.Prototype;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityAsync;
    using UnityEngine.UI;
    using Galnefen;
    using Galnefen.Attributes;
    using Galnefen.Localization;
    using Random = UnityEngine.Random;

    public class DetailedTooltipView : UnityEngine.MonoBehaviour
    {
        HashSet<string> linkIds = new HashSet<string>();
        /// <summary>
        /// Bumped by every Clear; each Show keeps the value it sees after its own Clear.
        /// </summary>
        private int showVersion;

        public HoverPopup hoverPopup { get; private set; }
        public TooltipDetail details { get; private set; }
        public bool isShowingKeywords { get; private set; }

        public UnityEngine.GameObject header;
        [Cached(CacheMode.GetComponent)] public TextView title;
        public PrefabPool sectionPool;
        public GraphicRaycaster graphicRaycaster;

        [UnityEngine.Header("Popup")]
        public PrefabPool keywordPool;

        private void Awake()
        {
            hoverPopup = GetComponent<HoverPopup>();
        }

        private void OnDestroy()
        {
            Clear();
        }

        /// <summary>
        /// Async void: a later Show or Clear can run while this one waits two frames; the earlier
        /// call then stops without spawning keyword views.
        /// </summary>
        public async void Show(TooltipDetail details)
        {
            Clear();
            var version = showVersion;

            this.details = details;

            isShowingKeywords = false;

            if (!string.IsNullOrEmpty(details.title))
            {
                header.SetActive(true);
                title.localizedString = details.title;
            }
            else
            {
                header.SetActive(false);
            }

            // Sections are despawned only here; Clear despawns keyword views alone.
            sectionPool.DespawnAll();

            var sectionViews = new List<DetailedTooltipSectionView>();

            if (!string.IsNullOrEmpty(details.description))
            {
                var sectionView = sectionPool.Spawn<DetailedTooltipSectionView>();
                // The description becomes an untitled section ahead of all listed sections.
                sectionView.Show(new TooltipSection(null, details.description));

                sectionViews.Add(sectionView);
            }

            foreach (var section in details.sections)
            {
                var sectionView = sectionPool.Spawn<DetailedTooltipSectionView>();
                sectionView.Show(section);

                sectionViews.Add(sectionView);
            }

            keywordPool.DespawnAll();

            // Link info is read only after two updates, giving the spawned section texts frames to
            // build their text info.
            await Await.NextUpdate();
            await Await.NextUpdate();

            if (version != showVersion)
                return;

            // Only the first linkCount entries of linkInfo hold links, hence the Take; Distinct
            // gives one keyword view per ID even when it appears in several sections.
            foreach (var linkID in sectionViews.SelectMany(x => x.descriptionText.text.textInfo.linkInfo.Take(x.descriptionText.text.textInfo.linkCount)).Select(x => x.GetLinkID()).Distinct())
            {
                var tooltip = RoguelikeToolbox.I.tooltips.GetTooltip(linkID);

                if (tooltip == null)
                {
                    UnityEngine.Debug.LogWarning($"Unknown link type {linkID}");
                    continue;
                }

                var view = keywordPool.Spawn<PlayerAbilityKeywordView>();
                view.SetData(tooltip);

                isShowingKeywords = true;
            }
        }

        public void Clear()
        {
            details = null;
            showVersion++;

            keywordPool.DespawnAll();
        }
    }
}
