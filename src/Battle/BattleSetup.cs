/*
 * Builds a battle from scene data: OnReceivedData turns the incoming FightData into a fresh
 * BattleConfig and hands it to Execute, which packs fight values, the weapon view controller found
 * in the scene and addressable prefabs into a BattleSetupData. Each prefab load is queued in the
 * Battle asset group with a callback that fills a field or list of that object. Execute therefore
 * waits for the whole group before calling FightManager.StartFight; otherwise the fight would
 * begin with those fields still unset. The config supplies tier, class, beast, essence and
 * companions, while stats, relics, weapon parts and consumables are read again from FightData.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike;
using BeastBreaker.Data;
using System.Linq;
using BeastBreaker.Player;
using UnityEngine;
using BeastBreaker.AssetManagement;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Player.Weapons.Parts;
using BeastBreaker.Beasts;
using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.Battle
{
public class BattleSetup : MonoBehaviour, ISceneDataReceiver
{
    /// <summary>
    /// Addressable avatar prefab; Execute loads it and keeps its Avatar component for the fight.
    /// </summary>
    [SerializeField]
    AssetReferenceAvatar avatarPrefab;

    /// <summary>
    /// Serialized config used here only as the source of the companion list copied into each new
    /// config.
    /// </summary>
    [SerializeField]
    BattleConfig tempConfig;

    void Awake()
    {
        SingletonManager<SettingsManager>.ResetStatics();
    }

    /// <summary>
    /// Entry point for scene data. Because it is async void, the sender cannot await it. The battle
    /// is set up only when the previous scene is not the main menu.
    /// </summary>
    public async void OnReceivedData(SceneData data)
    {
        // only do this when launching from debug
        if(data.previousScene == SceneID.MainMenu) 
            return;
        Debug.Log("Beginning to bootstrop Battle scene in BattleSetup");

        // A fresh in-memory config each time, so the serialized tempConfig is never written to on
        // this path.
        BattleConfig config = ScriptableObject.CreateInstance<BattleConfig>();

        FightData fightData = data.GetData<FightData>();
        var metadata = data.GetData<SceneTransitioner.SceneTransitionMetadata>();
        // A missing transition metadata object is treated the same as a fresh entry, not as a
        // just-loaded save.
        if (metadata == null || !metadata.justLoadedSave)
        {
            Debug.Log("Autosaving during battle setup");
        }
        else
        {
            Debug.Log("Skipping battle autosave since save was just loaded");
        }

        config.tierData = fightData.tierData;
        config.beastClass = fightData.beastClass;
        config.beast = fightData.beastIdentity;
        config.consumables = fightData.consumables.ToArray();
        config.essence = fightData.essenceData;
        // The weapon is fixed to Sword on this path, which makes Execute pick the
        // SwordViewController.
        config.weaponType = WeaponType.Sword;
        config.companions = tempConfig.companions;

        IntroMode introMode = IntroMode.NoIntro;

        Debug.Log("Executing battle setup");
        await Execute(config, introMode, data);
        
    }

    /// <summary>
    /// Can be called with any config; when config.quest is set, the quest's beast identity replaces
    /// config.beast for the beast prefab load.
    /// </summary>
    public async Task Execute(BattleConfig config, IntroMode introMode, SceneData sceneData)
    {
        FightData fightData = sceneData.GetData<FightData>();

        // setup data object
        TierData t = config.tierData;
        bool isQuest = config.quest != null;
        BeastIdentity identity = isQuest ? config.quest.beastIdentity : config.beast;

        BattleSetupData battleData = new BattleSetupData
        {
            tierData = t,
            beastClass = config.beastClass,
            introMode = introMode,
            sceneData = sceneData,
            stats = fightData.beastStats,
            relics = fightData.relics,
            beastAppearance = t.beastAppearance
        };

        // avatar + weapon
        WeaponType type = config.weaponType;
        // Each weapon type maps to the view controller of that type already present in the scene,
        // and that controller then receives the weapon parts and consumables from FightData.
        switch (type)
        {
            case WeaponType.Sword:
                battleData.weaponViewController = FindObjectOfType<SwordViewController>();
                break;
            case WeaponType.Bow:
                battleData.weaponViewController = FindObjectOfType<BowViewController>();
                break;
            case WeaponType.Hammer:
                battleData.weaponViewController = FindObjectOfType<HammerViewController>();
                break;
            case WeaponType.Dagger:
                battleData.weaponViewController = FindObjectOfType<DaggerViewController>();
                break;
            case WeaponType.Spellbook:
                battleData.weaponViewController = FindObjectOfType<SpellbookViewController>();
                break;
        }

        battleData.weaponViewController.SetWeaponParts(fightData.weaponParts);
        battleData.weaponViewController.SetConsumables(fightData.consumables);

            // load avatar prefab
            BBAssetManager.I.Load(avatarPrefab, (GameObject asset) => { battleData.avatarPrefab = asset.GetComponent<BeastBreaker.Player.Avatar>(); }, BBAssetGroup.Battle, "avatar prefab");

            // load beast prefab
            BBAssetManager.I.Load(identity.battlePrefab,
                (GameObject asset) => { battleData.beastPrefab = asset; }, BBAssetGroup.Battle, $"battle prefab for beast \"{identity.name}\"");

            // load arena background
            BBAssetManager.I.Load(t.arenaBackground,
                (GameObject asset) => { battleData.arenaPrefab = asset; }, BBAssetGroup.Battle, $"arena background for tierData \"{t.name}\"");

            // load essence
            if (config.essence != null)
                BBAssetManager.I.Load(config.essence.battlePrefab,
                    (GameObject asset) => { battleData.essencePrefab = asset; }, BBAssetGroup.Battle, $"battle prefab for essence \"{config.essence.name}\"");

            // load snail charms
            battleData.snailCharmPrefabs = new List<GameObject>();

            // load companion battlePrefabs
            battleData.companionPrefabs = new List<GameObject>();
            // Each companion queues one LoadInto call that adds its loaded prefab to
            // companionPrefabs, which is why the list is created before the loop.
            foreach(CompanionData companion in config.companions)
            {
                int upgradeLevel = 0;
                string prefabDescriptor = upgradeLevel > 0 ? "upgraded" : "default";
                AssetReferenceGameObject prefabRef = upgradeLevel > 0 ? companion.upgradedBattlePrefab : companion.battlePrefab;
                BBAssetManager.I.LoadInto(prefabRef, battleData.companionPrefabs, BBAssetGroup.Battle,
                    $"{prefabDescriptor} battle prefab for companion \"{companion.name}\"");
            }

            // spawn battle
            Debug.Log("Waiting for all battle assets to load during setup...");
        // Awaiting the whole Battle group is what guarantees every callback above has run;
        // loadCount is the number of loaded assets, and a count of 1 logs "asset" while 0 or 2 log
        // "assets".
        int loadCount = await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Battle);
            Debug.Log($"Loaded {loadCount} battle {(loadCount == 1 ? "asset" : "assets")} during battle setup");
            // Only now is battleData complete enough to hand to the fight manager, and this task
            // ends when StartFight's task does.
            await FightManager.I.StartFight(battleData);
    }
}
}
