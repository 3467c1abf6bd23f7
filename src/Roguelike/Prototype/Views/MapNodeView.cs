/*
 * One node on the map. On each data update it moves to the node's position, labels itself with the
 * activity type, sets the activity icon and colour, and redraws one pooled line per connection.
 * Lines are highlighted when the player stands on this node. Clicks are forwarded with the node,
 * and hovering switches the animator between its Highlight and Default states.
 */
using System;
using BeastBreaker.Roguelike.Combat;
using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Roguelike.Prototype.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using BeastBreaker.Dialogue;
using UnityEngine.Serialization;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype.Views
{
    public class MapNodeView : BaseView<MapNodeView.Data>, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public record Data(StsMapNode node, bool isPlayerHere);

        public event Action<StsMapNode> onClick;
        
        [SerializeField] private TMP_Text text;
        [SerializeField] private SpriteRenderer icon;
        [SerializeField] private Animator animator;

        [SerializeField] private ObjectPool linePool;
        [SerializeField] private Color lineColorDefault  = Color.gray;
        [SerializeField] private Color lineColorHighlight = Color.blue;

        protected override void OnDataChanged()
        {
            // Places the view at the node's stored position, so the map layout comes entirely from
            // the node data.
            this.transform.position = data.node.position;
            text.text = data.node.activity.type.ToString();
            icon.sprite = data.node.activity.icon;
            icon.color = data.node.activity.iconColor;

            // Returns the previous lines to the pool before spawning new ones, so repeated updates
            // do not stack lines.
            linePool.DespawnAll();
            foreach (var conn in data.node.connections)
            {
                var line = linePool.Spawn<LineRenderer>();
                line.SetPosition(0, conn.from.position);
                line.SetPosition(1, conn.to.position);
                // All of this node's connection lines share one colour, chosen only by whether the
                // player is on this node.
                line.startColor = line.endColor = data.isPlayerHere ? lineColorHighlight : lineColorDefault;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke(data.node);
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            animator.Play("Highlight");
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            animator.Play("Default");
        }
    }
}
