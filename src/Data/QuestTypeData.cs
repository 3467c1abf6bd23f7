/*
 * A quest type asset that only carries a display name, referenced from QuestData.type.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Quest Type")]
    public class QuestTypeData : ScriptableObject
    {
        public string displayName;
    }
}
