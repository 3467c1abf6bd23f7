/*
 * Defines the saved game: the current scene, a run state, a meta state with unlock points and
 * unlocked nodes, and narrative bucket counters. Each state is paired with a save class holding
 * its serializable shape. GameState ties them together, loading from a RoguelikePrototypeSave
 * through the asset manager and then replaying the unlock hooks of meta nodes. RunState answers
 * questions about the run, such as activity counts, owned weapons, relics and the cell under the
 * avatar.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.RogueMovement;
using Data.Mindmap;
using Data.Nettle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Properties;
using UnityEngine;
using Galnefen;
using Galnefen.SaveSystem;
using Galnefen.State;
using BeastBreaker.Resources;

namespace BeastBreaker.Roguelike.Prototype
{
    [Serializable, GeneratePropertyBag]
    public class RoguelikePrototypeSave : VoSave
    {
        public SceneID scene;
        public MetaStateSave metaState;
        public RunStateSave runState;
        public NarrativeStateSave narrativeState;
    }

    [Serializable, GeneratePropertyBag]
    public class RunStateSave
    {
        public string seed;
        public AvatarStateSave avatar;
        public InventoryStateSave inventory;
        public List<ActivityType> activitiesPerformed;
        public int tier;
        public Vector2Int avatarCoords;
        public CityMapSave grid;
        public SandControllerSave sandController;
    }

    [Serializable]
    public class RunState : GameStateData<RunStateSave>
    {
        public bool hasValidLoadout =>  true;
        public string seed;
        public AvatarState avatar = new AvatarState();
        public InventoryState inventory = new InventoryState();
        public List<ActivityType> activitiesPerformed = new List<ActivityType>();
        public int tier = 1;

        public CityMap grid;
        public Vector2Int avatarCoords;
        /// <summary>
        /// Looks up the cell at avatarCoords on every access, so grid must be set before this is
        /// read.
        /// </summary>
        public Cell curCell => grid.GetCell(avatarCoords);
        public SandController sandController;

        public int GetActivityCount(ActivityType type)
        {
            // activitiesPerformed holds one entry per performance, so two battles and a shop give
            // 2 for Battle.
            return activitiesPerformed.Count(x => x == type);
        }
        /// <summary>
        /// Builds a new list on every access from equipped and side weapons, dropping null slots.
        /// </summary>
        public List<WeaponPart> ownedWeapons => inventory.allWeapons.Where(w => w != null).ToList();

        /// <summary>
        /// Returns on the first owned part made from the definition.
        /// </summary>
        public bool DoesOwnWeapon(WeaponPartDefinition weaponPartDef)
        {
            foreach (var w in ownedWeapons)
            {
                if(w.IsFromDefinition(weaponPartDef))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by the definition's name, so any relic whose definition has that name counts.
        /// </summary>
        public bool HasRelic(string relicName)
        {
            foreach (var r in inventory.relics)
            {
                if (r.definition.name == relicName)
                    return true;
            }
            return false;
        }
    }

    [Serializable, GeneratePropertyBag]
    public class MetaStateSave
    {
        public ResourceSave unlockPoints;
        public List<string> unlockedNodes;
    }

    [Serializable]
    public class MetaState : GameStateData<MetaStateSave>
    {
        public Resource unlockPoints = new Resource(0);
        public List<MindmapNode> unlockedNodes = new List<MindmapNode>();

        public bool IsNodeUnlocked(string nodeId)
        {
            // Matches nodeId against each unlocked node's name.
            return unlockedNodes.Any(x => x.name == nodeId);
        }
    }

    [Serializable]
    [GeneratePropertyBag]
    public class NarrativeStateSave
    {
        public Dictionary<string, int> bucketState;
    }

    [Serializable]
    public class NarrativeState : GameStateData<NarrativeStateSave>
    {
        public Dictionary<string, int> bucketState = new Dictionary<string, int>();
    }


    [Serializable]
    public class GameState : 
        GameStateData<RoguelikePrototypeSave, BBAssetGroup>
    {
        public SceneID scene;

        public RunState runState;
        public MetaState metaState;
        public NarrativeState narrativeState;

        /// <summary>
        /// Awaits the base load with the toolbox's asset manager first, then runs OnUnlock for each
        /// node in metaState.unlockedNodes.
        /// </summary>
        public async Task LoadFrom (RoguelikePrototypeSave saveData)
        {
            await LoadFrom(saveData, BBToolbox.I.assetManager);
            foreach (var n in metaState.unlockedNodes)
            {
                n.OnUnlock();
            }
        }
    }
}
