using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace Galnefen
{
    public enum UnpauseType
    {
        /// <summary>Back to the game.</summary>
        Resume,
        /// <summary>The player asked to start the scene over; the caller restarts it.</summary>
        RestartScene,
        /// <summary>The player left for the main menu (GalnefenToolbox.GotoMainMenu has been called).</summary>
        MainMenu,
        /// <summary>A button of the game's own; customType names it.</summary>
        Custom,
    }

    /// <summary>How a pause ended.</summary>
    public class UnpauseRequest
    {
        public UnpauseType type;
        public string customType;

        public UnpauseRequest(UnpauseType type, string customType = null)
        {
            this.type = type;
            this.customType = customType;
        }
    }

    /// <summary>
    /// The pause menu. ResolvePause opens the view, waits for a choice and closes it again:
    /// resume (also the menu or cancel input), restart, main menu, or one of the game's custom
    /// buttons. With warnOnQuit, the first press of main menu shows quitWarning and a second press
    /// leaves. The menu is hidden while no pause runs.
    /// </summary>
    public class PauseMenuController : MonoBehaviour
    {
        [Serializable]
        public class CustomButton
        {
            public string customType;
            public ToggleButton button;
        }

        /// <summary>True from the start of ResolvePause until the menu has closed.</summary>
        public static bool isActive { get; private set; }

        public OpenCloseView view;
        public ToggleButtonGroup buttonGroup;
        public ToggleButton resumeButton;
        public ToggleButton restartButton;
        public ToggleButton mainMenuButton;
        public List<CustomButton> customButtons = new List<CustomButton>();

        public bool warnOnQuit;
        public GameObject quitWarning;

        void Awake()
        {
            if (view != null)
            {
                view.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs one pause. Custom buttons only answer when allowCustomRequests is set. Choosing the
        /// main menu also calls GalnefenToolbox.GotoMainMenu.
        /// </summary>
        public async Task<UnpauseRequest> ResolvePause(bool allowCustomRequests = false)
        {
            isActive = true;
            UnpauseRequest request = null;
            var handlers = new List<(ToggleButton button, Action handler)>();
            void Listen(ToggleButton button, Action handler)
            {
                if (button == null) return;
                button.onConfirm += handler;
                handlers.Add((button, handler));
            }

            if (quitWarning != null) quitWarning.SetActive(false);
            Listen(resumeButton, () => request = new UnpauseRequest(UnpauseType.Resume));
            Listen(restartButton, () => request = new UnpauseRequest(UnpauseType.RestartScene));
            Listen(mainMenuButton, () =>
            {
                if (warnOnQuit && quitWarning != null && !quitWarning.activeSelf)
                {
                    quitWarning.SetActive(true);
                    return;
                }
                request = new UnpauseRequest(UnpauseType.MainMenu);
            });
            if (allowCustomRequests)
            {
                foreach (var custom in customButtons)
                {
                    string customType = custom.customType;
                    Listen(custom.button, () => request = new UnpauseRequest(UnpauseType.Custom, customType));
                }
            }

            if (buttonGroup != null) ToggleButtonGroup.RegisterPendingFocus(buttonGroup, int.MaxValue - 1);
            await view.Open();

            while (request == null)
            {
                await Await.NextUpdate();
                var input = GalnefenInput.I;
                if (request == null && input != null && (input.IsActionTriggered("UI/Menu") || input.IsCancelButtonDown()))
                {
                    request = new UnpauseRequest(UnpauseType.Resume);
                }
            }

            foreach (var (button, handler) in handlers)
            {
                button.onConfirm -= handler;
            }
            if (buttonGroup != null)
            {
                ToggleButtonGroup.UnregisterPendingFocus(buttonGroup);
                buttonGroup.LoseFocus();
            }
            await view.Close();
            isActive = false;

            if (request.type == UnpauseType.MainMenu)
            {
                GalnefenToolbox.I.GotoMainMenu();
            }
            return request;
        }
    }
}
