/*
 * Opens the pause menu during a battle when the menu action fires, freezing time until the menu
 * resolves. If the player chooses to abandon, it ends the fight as a player quit and then ends the
 * avatar's weapon turn in the background.
 */
using BeastBreaker;
using Newtonsoft.Json;
using Unity.Properties;
using UnityAsync;
using UnityEngine;
using Galnefen;
using System;
using BeastBreaker.Beasts;
using Random = UnityEngine.Random;

namespace Battle
{
    public class BattlePauseController : MonoBehaviour
    {
        public string unsavedAlertContent = "Your progress in the current battle will be lost. Are you sure you want to quit?";

        private void Update()
        {
            if (!VoSingleton<FightManager>.I.isIntroComplete) return;

            // Pausing is allowed only while time is running, input is enabled, the avatar is
            // resolving its turn and its weapon is not in the middle of an ability.
            if (GalnefenInput.I.IsActionTriggered("UI/Menu") && Time.timeScale > 0 && !GalnefenInput.I.isDisabled && VoSingleton<FightManager>.I?.avatar?.weapon?.isResolvingAbility != true && VoSingleton<FightManager>.I?.avatar?.isResolvingTurn == true)
            {
                OnPause();
            }
        }

        private async void OnPause()
        {
            Time.timeScale = 0;

            PauseMenuController pauseMenu = await BBToolbox.I.GetPauseMenu();

            pauseMenu.GetComponent<BBPauseMenuController>()
                .ToggleAbandonButton(VoSingleton<FightManager>.I?.allowAbandonExpedition ?? false);

            UnpauseRequest request = await pauseMenu.ResolvePause(true);

            // Time resumes before the abandon request is handled.
            Time.timeScale = 1;

            if (request.type == UnpauseType.Custom && request.customType == "Abandon")
            {
                VoSingleton<FightManager>.I.EndFight(BeastBreaker.EndCondition.PlayerQuit);
                AsyncUtils.FireAndForget(() => VoSingleton<FightManager>.I.avatar.weapon.EndTurn());
            }
        }
    }
}
