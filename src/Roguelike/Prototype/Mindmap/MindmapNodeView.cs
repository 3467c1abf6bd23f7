/*
 * Displays one mindmap node. Init sets its look from two flags: hidden nodes show a placeholder,
 * visible locked nodes are grayscale with a cost marker, and unlocked nodes use the default
 * material. It also loads the icon sprite and draws one pooled line to each required node. Clicks
 * are forwarded only for nodes that are visible and still locked.
 */
using System;
using System.Collections.Generic;
using Data.Mindmap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype.Mindmap{
    public class MindmapNodeView : MonoBehaviour, IPointerClickHandler{
		public event Action<MindmapNodeView> onClicked;
        public MindmapNode node;
        public List<MindmapNodeView> requiredNodes;
        [Header("Visuals")]
        [SerializeField] private SpriteRenderer icon;
        [SerializeField] private SpriteRenderer unknown;
        [SerializeField] private Material defaultMaterial;
        [SerializeField] private Material grayscaleMaterial;
        [SerializeField] private ObjectPool linePool;
        [SerializeField] private GameObject cost;
        private bool isUnlocked;
        private bool isVisible;
        public void Init(bool isUnlocked, bool isVisible) {
            this.isUnlocked = isUnlocked;
            this.isVisible = isVisible;
            // isVisible chooses between the placeholder and the icon, so exactly one of them is
            // enabled.
            unknown.enabled = !isVisible;
            icon.enabled = isVisible;
            icon.material = isUnlocked ? defaultMaterial : grayscaleMaterial;
            cost.SetActive(isVisible && !isUnlocked);
            // The sprite is assigned in the load callback rather than here.
            BBToolbox.I.assetManager.Load<Sprite>(node.icon, BeastBreaker.AssetManagement.BBAssetGroup.Global, x => {
                icon.sprite = x;
            });
            // Lines are cleared first so that repeated Init calls do not stack duplicates.
            linePool.DespawnAll();
            foreach (MindmapNodeView requiredNode in requiredNodes) {
                var line = linePool.Spawn<LineRenderer>();
                line.SetPosition(0, transform.position);
                line.SetPosition(1, requiredNode.transform.position);
                // Line colour follows this node's unlock state, not the state of the required
                // node.
                var col = isUnlocked ? Color.magenta : Color.gray;
                line.startColor = col;
                line.endColor = col;
            }
        }
        public void OnPointerClick(PointerEventData eventData) {
            if (isUnlocked || !isVisible)
                return;
            onClicked?.Invoke(this);
        }
        private void OnDrawGizmos() {
            // Editor gizmos; the null checks cover unset list entries while editing.
            if (requiredNodes != null) {
                foreach (MindmapNodeView requiredNode in requiredNodes) {
                    if (requiredNode != null) {
                        Gizmos.DrawLine(transform.position, requiredNode.transform.position);
                    }
                }
            }
        }
    }
}
