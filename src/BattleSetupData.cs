/*
 * Carries everything needed to build one battle, from scene, beast and tier data to the player's
 * relics, weapon view and every prefab to spawn. It has no behaviour; code elsewhere fills it and
 * reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Player;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Beasts;
using BeastBreaker.Shared.Tutorial;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker
{
	public class BattleSetupData
	{
		public SceneData sceneData;
		public BeastClass beastClass;
		public TierData tierData;
		public Avatar avatarPrefab;
		public IList<Relic> relics;
		public WeaponViewController weaponViewController;
		public GameObject essencePrefab;
		public GameObject beastPrefab;
		public ICollection<GameObject> snailCharmPrefabs;
		public ICollection<GameObject> companionPrefabs;
		/// <summary>
		/// Each Mote key maps to the prefab spawned for that mote.
		/// </summary>
		public Dictionary<Mote, GameObject> motePrefabs;
		public GameObject armorPrefab;
		public BeastStats stats;
		public BeastAppearanceData beastAppearance;
		public GameObject arenaPrefab;
		public IntroMode introMode;
		public TutorialController tutorialControllerPrefab;
	}
}
