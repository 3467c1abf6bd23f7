/*
 * Exposes the playfield RectTransform used to frame the arena camera.
 */
using UnityEngine;
using UnityEngine.UI;
using BeastBreaker.Data;

namespace BeastBreaker.UI
{
    public class FightView : MonoBehaviour
    {
        [Header("Pointers")]
        public RectTransform playfield;
    }
}
