/*
 * Holds one aim preview's path, shape and effect settings, which the aim view reads to draw lines,
 * end markers and area previews.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Player.Abilities;

namespace BeastBreaker.Player
{
	/// <summary>
	/// Describes the active aim while the player is choosing their movement.
	/// </summary>
	public class AimData
	{
		public Vector2 start;
		public Vector2 end;
		public Vector2 startDir;
		public Vector2 endDir;
		public float radius;
		public bool doesBounce;
		public bool doesGrind;
		public float remainingDist;
		public AoeData aoeData;
		public bool isSolid;
		public bool isFullMovement;
		public PlayerAbilityProjectile projectileData;
		public Roguelike.Prototype.Abilities.Ability ability;
		
		public List<(Vector2 p1, Vector2 p2)> stepPoints;

		/// <summary>
		/// A hit is reported whenever some distance is left over after the path ends.
		/// </summary>
		public bool doesHit => remainingDist > 0;
		public bool hasMovement => start != end;
	}
}
