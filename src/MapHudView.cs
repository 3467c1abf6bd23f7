/*
 * Map HUD whose two toggle buttons, on confirm, find the scene's PrototypeController and open the
 * inventory or consumables screen; Show and Hide toggle the GameObject, and it starts hidden.
 */
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using Galnefen;
using UnityEngine;

namespace BeastBreaker
{
    public class MapHudView : MonoBehaviour
    {
        [SerializeField] private ToggleButton inventoryButton    = default;
        [SerializeField] private ToggleButton consumablesButton = default;

        private void Awake() {
            inventoryButton.onConfirm    += OnInventoryClick;
            consumablesButton.onConfirm += OnConsumablesClick;
            
            // Hide runs after subscribing, so the handlers stay attached while the HUD starts
            // inactive.
            Hide();
        }

        private void OnDestroy() {
            inventoryButton.onConfirm    -= OnInventoryClick;
            consumablesButton.onConfirm -= OnConsumablesClick;
        }

        private void OnConsumablesClick() {
            // The controller is looked up again on each click rather than cached.
            FindObjectOfType<PrototypeController>().OpenConsumables();
        }

        private void OnInventoryClick() {
            FindObjectOfType<PrototypeController>().OpenInventory();
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
