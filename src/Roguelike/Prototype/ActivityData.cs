/*
 * Asset describing one map activity: its type, display name, icon and tint, an NPC name, and flags
 * for skipping battle and clearing on completion. The inspector shows beastClass only when the
 * type is Battle.
 */
using TMPro;
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName ="Activity", menuName ="Beast Breaker/Roguelike/Prototype/Activity")]
    public class ActivityData : AddressableScriptableObject
    {
        public ActivityType type;
        public bool isBattle => type == ActivityType.Battle;
        [ShowIfEnum(nameof(type), nameof(ActivityType.Battle))]
        public BeastBreaker.Data.BeastClass beastClass;
        public string displayName;
        public Sprite icon;
        public bool skipBattle;
        public Color iconColor = Color.black;
        public bool clearOnComplete = true;
        public string npcName;
    }
}
