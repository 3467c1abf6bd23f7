/*
 * Panel that fades in to show a map cell's activity icon, tint and name, and fades out for cells
 * without an activity. It starts fully transparent.
 */
using BeastBreaker.Roguelike.RogueMovement;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeastBreaker.Roguelike.Prototype.Views
{
    public class CellInfoView : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text text;
        [SerializeField] private CanvasGroup canvasGroup;

        private void Awake()
        {
            // Starts invisible so nothing shows until the first Show with an activity.
            canvasGroup.alpha = 0;
        }

        public void Show(Cell cell)
        {
            // A cell with no activity hides the panel instead of showing stale content.
            if (cell.activity == null)
            {
                Hide();
                return;
            }
            
            icon.sprite = cell.activity.icon;
            icon.color = cell.activity.iconColor;
            text.text = cell.activity.displayName;
            
            // Stops any running fade first so only one tween drives alpha, starting from whatever
            // alpha it had reached.
            canvasGroup.DOKill();
            canvasGroup.DOFade(1, 0.1f);
        }

        public void Hide()
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(0, 0.1f);
        }
    }
}
