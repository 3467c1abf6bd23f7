using UnityEngine;

namespace BeastBreaker
{
    /// <summary>
    /// Requires an Avatar on the same object.
    /// </summary>
    [RequireComponent(typeof(Avatar))]
    public class CardManager : MonoBehaviour
    {
    }
}
