/*
 * Shows at most one of four arrow objects, the one matching a unit direction. Zero, diagonal or
 * longer vectors hide all four, which ClearArrows relies on.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class GridAvatarView : MonoBehaviour
    {
        public GameObject upArrow;
        public GameObject downArrow;
        public GameObject leftArrow;
        public GameObject rightArrow;

        public void ShowArrow(Vector2Int direction)
        {
            rightArrow.SetActive(direction == Vector2Int.right);
            leftArrow.SetActive(direction == -Vector2Int.right);
            upArrow.SetActive(direction == Vector2Int.up);
            downArrow.SetActive(direction == -Vector2Int.up);
        }

        public void ClearArrows() => ShowArrow(Vector2Int.zero);
    }
}
