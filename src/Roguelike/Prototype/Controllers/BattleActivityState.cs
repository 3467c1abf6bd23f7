/*
 * Holds a battle activity's state: the live object keeps the beast as a BeastIdentity plus its
 * class, and the paired save type holds the beast as a string beside the same BeastClass.
 */
using System;
using BeastBreaker.ArtAssets;
using BeastBreaker.Battle;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Roguelike.Prototype.Data;
using DG.Tweening;
using Unity.Properties;
using Galnefen.State;
using TransitionSystem = BeastBreaker.Battle.TransitionSystem;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	[Serializable, GeneratePropertyBag] public class BattleActivityStateSave : SaveData<BattleActivityState> {
		public string beast;
		public BeastClass beastClass;
	}

	[Serializable] public class BattleActivityState : GameStateData<BattleActivityStateSave> {
		public BeastIdentity beast;
		public BeastClass beastClass;
	}
}
