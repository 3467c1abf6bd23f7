/*
 * Raises the avatar's isDazed flag when listeners start and lowers it when they stop, which the
 * base class does on destroy.
 */
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Defs;
using BeastBreaker.Roguelike.Prototype;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.StatusEffects {
	public class DazedStatus : StatusEffect {
		protected override void StartListeners() {
			avatar.isDazed = true;
		}
		protected override void StopListeners() {
			avatar.isDazed = false;
		}
	}
}
