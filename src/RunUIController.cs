/*
 * Coordinates the run's UI phases. OnInit opens the root view and hands run state to the info
 * view, player HUD, battle view and nettle view. OnEnterBattle and OnExitBattle toggle the battle
 * view and subscribe and unsubscribe fight start and end handlers that just forward to the player
 * HUD. OnEnterMap and OnExitMap show and hide the map HUD. The camera is realigned to the arena on
 * each screen size change, but only while in battle.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.UI;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    public class RunUIController : MonoBehaviour
    {
        [SerializeField]
        private RunUIView view;
        [SerializeField]
        private CommonInfoView commonInfo;
        [SerializeField]
        private PlayerHudView playerHud;
        [SerializeField]
        private MapHudView mapHudView;
        [SerializeField]
        private BattleUIView battleView;
        [SerializeField]
        public NettleUIView nettleView;
        
        [Header("Menus")]
        public RunAlertsView alerts;

        public NettleDeckMenuView nettleDeckMenu;
        
        public BeastStatsView beastView => battleView.beastView;
        
        public bool isInBattle { get; private set; }
        public bool isOnMap { get; private set; }
        
        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled controller gets no screen size
            // notifications.
            PlatformState.onChangeScreenSize += AlignCameraToArena;
        }

        private void OnDisable()
        {
            PlatformState.onChangeScreenSize -= AlignCameraToArena;
        }

        public void OnInit()
        {
            view.OpenInstantly();
            commonInfo.SetData(new CommonInfoView.Data(RoguelikeToolbox.I.runState));
            playerHud.Init(RoguelikeToolbox.I.runState);
            battleView.Init(view, alerts);
            nettleView.Init();
            TooltipData.disableTooltips = false;
        }

        public void OnEnterBattle()
        {
            isInBattle = true;
            battleView.OnEnterBattle();

            FightManager.I.onFightStart += OnFightStart;
            FightManager.I.onFightEnd += OnFightEnd;

            FightManager.I.SetupView(battleView);
        }

        public void OnExitBattle()
        {
            isInBattle = false;
            TooltipData.disableTooltips = false;
            battleView.OnExitBattle();
            
            FightManager.I.onFightStart -= OnFightStart;
            // Delegates made from the same method on this instance compare equal, so these
            // removals match the additions in OnEnterBattle; pairing each enter with an exit keeps
            // a single subscription.
            FightManager.I.onFightEnd -= OnFightEnd;
        }

        public void OnEnterMap()
        {
            isOnMap = true;
            mapHudView.Show();
        }

        public void OnExitMap()
        {
            isOnMap = false;
            mapHudView.Hide();
        }

        public void AlignCameraToArena()
        {
            if (isInBattle)
            {
                battleView.AlignCameraToArena();
            }
        }

        /// <summary>
        /// Has no await, so it runs synchronously and hands back an already completed task.
        /// </summary>
        private async Task OnFightStart()
        {
            playerHud.OnFightStart();
        }

        private async Task OnFightEnd(EndCondition endCondition)
        {
            playerHud.OnFightEnd();
        }

    }
}
