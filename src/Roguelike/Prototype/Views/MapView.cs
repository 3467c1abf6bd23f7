/*
 * Map screen that redraws the whole map from pooled node views whenever its data changes. It marks
 * the player's node and forwards each node click through onNodeClicked.
 */
using System;
using BeastBreaker.Roguelike.Prototype.Models;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Views
{
    public class MapView : BaseView<MapView.Data>
    {
        public record Data(StsMap map, StsMapNode playerNode);
        
        [SerializeField] private ObjectPool nodeViewPool;
        
        public event Action<StsMapNode> onNodeClicked;

        protected override void OnDataChanged()
        {
            // Unsubscribes each returned view before the pool can hand it out again; otherwise a
            // reused view would raise the click twice.
            foreach (var go in nodeViewPool.DespawnAll<MapNodeView>())
            {
                go.onClick -= OnNodeClicked;
            }
            
            foreach (var node in data.map.nodes)
            {
                var view = nodeViewPool.Spawn<MapNodeView>();
                // Only the node equal (==) to the player's node gets isPlayerHere set to true.
                view.SetData(new MapNodeView.Data(node, data.playerNode == node));
                view.onClick += OnNodeClicked;
            }
        }
        
        private void OnNodeClicked(StsMapNode node)
        {
            onNodeClicked?.Invoke(node);
        }
    }
}
