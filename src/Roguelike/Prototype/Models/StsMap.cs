/*
 * Holds a map as a flat list of nodes, each with a position, an activity and its outgoing
 * connections.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Models {
	public class StsMap {
		public List<StsMapNode> nodes = new();
	}

	[Serializable] public class StsMapNode {
		public StsMapNode(Vector2 pos) {
			position = pos;
		}
		
		public int id  { get; init; }
		public Vector2 position;
		public ActivityData activity;
		public readonly List<Connection> connections = new();
		
		/// <summary>
		/// Adds a link only on this node's side, so a two-way link takes two calls, and repeated
		/// calls add duplicates.
		/// </summary>
		public void ConnectTo(StsMapNode other) {
			connections.Add(new Connection(this, other));
		}
		
		/// <summary>
		/// As a record, two connections between the same pair of nodes compare equal.
		/// </summary>
		public record Connection(StsMapNode from, StsMapNode to);
	}
}
