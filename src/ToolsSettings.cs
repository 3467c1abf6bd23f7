/*
 * Serializable ScriptableObject asset holding editor and gameplay references: a snap-tool toggle,
 * beast overlay assets and default ability effects.
 */
using System;
using UnityEngine;
[Serializable]
public class ToolsSettings : ScriptableObject{
		[Header("Snap Tool")]
		public bool snapToOtherBones;

		[Header("Beast Overlays")]
		//health display prefab, for beasts
		public GameObject healthDisplayPrefab;
		public Material beastAttackMaterial;
		public GameObject crackPrefab;
		public GameObject lootPrefab;

		[Header("Default Ability Prefabs")]
		public GameObject avatarAttackParticles;
		public GameObject projectileAttackParticles;
		public Galnefen.FX.ShakeDefinition damageShake;
	
}
