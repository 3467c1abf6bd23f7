/*
 * A test harness for starting battles directly. After a short delay it builds one battle config
 * per addressable beast identity, cloned from a default template. It then draws an on-screen grid
 * for picking a config and a row of buttons, one per intro mode. A click overwrites the run's
 * weapons, consumables, relics, enhancements and random-chance deck from the config's overrides,
 * sets up the beast stats and fight data, and passes everything to BattleSetup. OnReceivedData
 * keeps the harness only when the scene was entered from the main menu; otherwise it removes
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
    public class TestSetup : MonoBehaviour, ISceneDataReceiver
    {
        /// <summary>
        /// Receives the chosen config, the intro mode and the built scene data.
        /// </summary>
        [SerializeField]
        private BattleSetup battleSetup;

        /// <summary>
        /// Generated configs are appended after any entries set in the inspector, so those come
        /// first in the grid.
        /// </summary>
        [SerializeField]
        private List<BattleConfig> configs;

        [SerializeField]
        private BattleConfig defaultConfig;

        /// <summary>
        /// Names in the same order as configs, so one index selects from both.
        /// </summary>
        private string[] configChoices;
        private int configChoiceIndex;

        bool hasAwoken;
        
        private async void Awake()
        {
            // Unity's overloaded equality makes this true if the component was destroyed during
            // the wait, for example by OnReceivedData; Awake then stops.
            await Await.Seconds(0.1f); // For some reason, the cache data does not register in time.
            if (this == null) return;
            
            // Populate configs with all possible beasts.
            var beastIdentities = await Addressables.LoadAssetsAsync<BeastIdentity>("BeastIdentity", null).Task;
            // Sorted by name so the grid order is stable; each clone takes the beast's name and
            // identity.
            foreach (BeastIdentity beast in beastIdentities.OrderBy(x => x.name).ToList())
            {
                BattleConfig newConfig = Instantiate(defaultConfig);
                newConfig.name = beast.name;
                newConfig.beast = beast;
                    
                configs.Add(newConfig);
            }

            configChoices = configs.Select(x => x.name).ToArray();
            // Set last, so OnGUI never draws before configChoices exists.
            hasAwoken = true;
        }

        private bool showTestSetupButton = true;

        private void OnGUI()
        {
            if (!hasAwoken) return;
            if (!showTestSetupButton) return;

            // The grid area is 600 wide and centred. On a 1920x1080 screen it starts at x 660, y
            // 230. The flexible space above pushes the three-column grid to the bottom of the
            // area.
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 300, Screen.height - 850, 600, 600));
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            configChoiceIndex = GUILayout.SelectionGrid(configChoiceIndex, configChoices, 3);
            GUILayout.EndVertical();
            GUILayout.EndArea();

            // The button row is 150 tall and starts 200 above the bottom edge, y 880 on a
            // 1080-high screen.
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 300, Screen.height - 200, 600, 150));
            GUILayout.BeginHorizontal();
            foreach (IntroMode mode in Enum.GetValues(typeof(IntroMode)))
            {
                if (GUILayout.Button(mode.ToString(), GUILayout.ExpandHeight(true)))
                {
                    // Hidden first, so later frames draw nothing and a second click cannot start
                    // another Execute; Execute itself is not awaited.
                    showTestSetupButton = false;
                    Execute(mode);
                }
            }

            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        async void Execute(IntroMode mode)
        {
            // Uses the grid index, which lines up with configs because configChoices was built
            // from it.
            BattleConfig config = configs.ElementAt(configChoiceIndex);

            GameState runState = RoguelikeToolbox.I.gameState;

            // Override parts, consumables, and relics if needed.
            var weaponParts = new List<WeaponPart>();
            foreach (WeaponPartDefinition weaponPartDefinition in config.testSetupWeaponPartOverrides)
            {
                weaponParts.Add(WeaponPart.Create(weaponPartDefinition));
            }
            // The existing equipped list is emptied and refilled rather than replaced.
            runState.runState.inventory.equippedWeapons.Clear();
            runState.runState.inventory.equippedWeapons.AddRange(weaponParts);

            var consumables = new List<Consumable>();
            foreach (ConsumableDefinition consumableDefinition in config.testSetupConsumableOverrides)
            {
                consumables.Add(new Consumable(consumableDefinition));
            }
            runState.runState.inventory.consumables.Clear();
            runState.runState.inventory.consumables.AddRange(consumables);

            VoList<Relic> relics = new VoList<Relic>();
            foreach (RelicDefinition relicDefinition in config.testSetupRelicOverrides)
            {
                relics.Add(new Relic(relicDefinition));
            }
            // Relics are equipped before the list is stored in the inventory.
            foreach (Relic relic in relics)
            {
                relic.Equip();
            }
            
            var enhancements = new List<Enhancement>();
            foreach (EnhancementDefinition enhancementDefinition in config.testSetupEnhancementOverrides)
            {
                enhancements.Add(new Enhancement(enhancementDefinition));
            }
            foreach(Enhancement enhancement in enhancements)
            {
                // Every enhancement goes onto the first weapon part. Any enhancement override
                // therefore needs at least one weapon override, or indexing an empty list throws.
                enhancement.Equip(weaponParts[0]);
            }

            runState.runState.inventory.relics = relics;
            
            // Always fresh random deck
            runState.runState.avatar.randomChanceDeck = RoguelikeToolbox.I.GetFreshRandomDeck();
            
            // Upgraded companions?
            if (config.companionsAreUpgraded)
            {
                // The Contains check keeps the global upgraded list free of duplicates across
                // repeated runs.
                foreach (CompanionData companionData in config.companions)
                {
                    if (!GlobalGameData.I.avatarData.upgradedCompanions.Contains(companionData))
                    {
                        GlobalGameData.I.avatarData.upgradedCompanions.Add(companionData);
                    }
                }
            }

            
            int level = config.level;
            // Strength and weakness are both condition modifiers, taken from the config's
            // strong-against and weak-against conditions.
            var beastStats = new BeastStats(config.beast, level)
            {
                strengthModifier = new BeastModifier
                {
                    type = BeastModifier.Type.StrongVsCondition,
                    conditionType = config.strongVsCondition
                },
                weaknessModifier = new BeastModifier
                {
                    type = BeastModifier.Type.WeakVsCondition,
                    conditionType = config.weakVsCondition
                }
            };

            // relics is the same list object now held by the inventory. Weapons and consumables
            // point to the same elements as the inventory, but in separate lists.
            var fightData = new FightData
            {
                tierData = config.tierData,
                beastIdentity = config.beast,
                stats = Array.Empty<StatData>(),
                beastStats = beastStats,
                weaponParts = weaponParts,
                consumables = consumables,
                relics = relics
            };
            
            var sceneData = new SceneData(fightData);
            
            // Execute the BattleSetup
            await battleSetup.Execute(config, mode, sceneData);
           
            // Destroy itself
            Destroy(this);
        }

        /// <summary>
        /// Coming from the main menu, the harness marks the scene as set up and stays. From any
        /// other scene it destroys itself and leaves the normal flow alone.
        /// </summary>
        public void OnReceivedData(SceneData data)
        {
            // Allow this to get past the normal client-server flow.
            if (data.previousScene == SceneID.MainMenu) // Assumed to have come from the main menu.
            {
                BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp(true);
                return;
            }
            
            Destroy(this);
        }
    }
}
