/*
 * Mindmap node assets pair a display name and icon with an optional unlock behaviour asset.
 * Unlocking a node runs that behaviour, and the placeholder behaviour only logs its message as a
 * warning.
 */
using BeastBreaker.Data;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;
using Data.Nettle;
using UnityEngine;

namespace Data.Mindmap
{
    [CreateAssetMenu(menuName = "Beast Breaker/Mindmap Node")]
    public class MindmapNode : AddressableScriptableObject
    {
        public string displayName;
        public AssetReferenceSprite icon;
        public MindmapNodeUnlock unlock;

        public void OnUnlock()
        {
            // Unity's object check skips nodes that have no unlock behaviour assigned.
            if (unlock)
            {
                unlock.OnUnlock();
            }
        }
    }

    public abstract class MindmapNodeUnlock : ScriptableObject
    {
        public abstract void OnUnlock();
    }

    public class PlaceholderUnlock : MindmapNodeUnlock
    {
        [SerializeField] private string message;

        public override void OnUnlock()
        {
            Debug.LogWarning("Mindmap Node Placeholder: " + message);
        }
    }
}
