/*
 * Component with an empty Start, so it does nothing at runtime.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class PrototypeTester : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
