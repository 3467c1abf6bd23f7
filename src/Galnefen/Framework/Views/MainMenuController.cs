using UnityEngine;

namespace Galnefen
{
    /// <summary>The main menu's view: its buttons, with the continue button shown only when there is something to continue.</summary>
    public class MainMenuView : OpenCloseView
    {
        public ToggleButton newGameButton;
        public ToggleButton continueButton;

        public void ShowContinueButton(bool show)
        {
            continueButton.gameObject.SetActive(show);
        }
    }

    /// <summary>Base of the game's main menu: the view's buttons call OnClickNewGame and OnClickContinue.</summary>
    public class MainMenuController : MonoBehaviour
    {
        [SerializeField] protected MainMenuView view;

        protected virtual void OnEnable()
        {
            if (view == null) return;
            view.newGameButton.onConfirm += OnClickNewGame;
            view.continueButton.onConfirm += OnClickContinue;
        }

        protected virtual void OnDisable()
        {
            if (view == null) return;
            view.newGameButton.onConfirm -= OnClickNewGame;
            view.continueButton.onConfirm -= OnClickContinue;
        }

        public virtual void OnClickNewGame()
        {
        }

        public virtual void OnClickContinue()
        {
        }
    }
}
