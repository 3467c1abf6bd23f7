/*
 * An empty component that requires an Avatar on the same GameObject.
 */
using UnityEngine;

namespace BeastBreaker
{
    [RequireComponent(typeof(Player.Avatar))]
    public class CardManager : MonoBehaviour
    {
    }
}
