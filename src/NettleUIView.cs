/*
 * Shows the size of the avatar's nettle deck and opens the deck menu when its button is confirmed.
 * Init hooks the count to deck changes and needs the run state to exist. The button handler is
 * attached only while the component is enabled.
 */
using BeastBreaker.Roguelike.Prototype;
using TMPro;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;


namespace BeastBreaker
{
    public class NettleUIView : MonoBehaviour
    {
        [SerializeField]
        [Cached]
        ToggleButton button;

        [SerializeField]
        [Cached]
        TMP_Text countText;

        [SerializeField]
        GameObject nettleGraphic;

        [SerializeField]
        GameObject deckContainer;

        public void Init()
        {
            RoguelikeToolbox.I.runState.avatar.nettleDeck.onListChanged += RefreshCount;
            // Refreshes once right away, so the text is correct before any change event fires.
            RefreshCount();
        }

        void OnEnable()
        {
            button.onConfirm += ShowMenu;
        }

        void OnDisable()
        {
            button.onConfirm -= ShowMenu;
        }

        void RefreshCount()
        {
            countText.text = RoguelikeToolbox.I.runState.avatar.nettleDeck.Count.ToString();
        }

        /// <summary>
        /// async void: the button's caller does not wait. The deck is handed to the menu before
        /// Open is awaited.
        /// </summary>
        async void ShowMenu()
        {
            var menu = RoguelikeToolbox.I.run.ui.nettleDeckMenu;
            menu.ShowDeck(RoguelikeToolbox.I.runState.avatar.nettleDeck);
            await menu.Open();
        }

        public void ToggleNettle(bool flag)
        {
            nettleGraphic.SetActive(flag);
        }
        
        public void ToggleUI(bool flag)
        {
            deckContainer.SetActive(flag);
        }
    }
}
