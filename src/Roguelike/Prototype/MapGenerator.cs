/*
 * Assigns an activity to every map node that lacks one. It first builds a shuffled pool of
 * Ability, RareAbility, Rest, Shop and Smith entries from the count of empty nodes. It then walks
 * the map breadth-first from the first node. For each newly reached node it picks a random pool
 * entry that passes the adjacency rules against the node it was reached from. The first node must
 * already have an activity, since every pick reads the source node's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Roguelike.Prototype.Models;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
	[Serializable]
	public class MapGenerator
	{
		public float abilityRatio = .5f;
		public int rareAbilities = 2;
		public int bosses = 1;
		public ActivityData[] activityDatas;

		public void Generate(StsMap map)
		{
			// Each chosen type needs exactly one ActivityData here: ToDictionary throws on
			// duplicates, and the lookup below throws on a missing type.
			var activityLookup = activityDatas.ToDictionary(x => x.type);
			var activities = new List<ActivityType>();
			int nodeCount = map.nodes.Count(x => x.activity == null);
			// Example: 10 empty nodes at ratio 0.5 give floor(5) - 2 = 3 abilities, 2 rare
			// abilities and 5 others. The 5 others over 3 types are 1 each plus 2 random extras.
			int abilities = Mathf.FloorToInt(abilityRatio * nodeCount) - rareAbilities;
			int others = nodeCount - (abilities + rareAbilities);
			
			for (int i = 0; i < abilities; i++)
			{
				activities.Add(ActivityType.Ability);
			}

			for (int i = 0; i < rareAbilities; i++)
			{
				activities.Add(ActivityType.RareAbility);
			}
			
			var otherTypes = new []{ActivityType.Rest, ActivityType.Shop, ActivityType.Smith};
			
			var otherCount = others / otherTypes.Length;
			var otherExtra = others - (otherCount * otherTypes.Length);
			
			foreach (var otherType in otherTypes)
			{
				for (var i = 0; i < otherCount; i++)
				{
					activities.Add(otherType);
				}
			}
			for (var i = 0; i < otherExtra; i++)
			{
				activities.Add(otherTypes.PickRandomFromArray());
			}

			activities.Shuffle();

			var currentQueue = new Queue<StsMapNode.Connection>();
			var nextQueue = new Queue<StsMapNode.Connection>();
			
			foreach (var connection in map.nodes[0].connections)
			{
				nextQueue.Enqueue(connection);
			}

			var valid = new List<ActivityType>(activities.Count);
			
			while (nextQueue.Count > 0)
			{
				// Swapping the queues processes the map one depth level at a time.
				var temp = nextQueue;
				nextQueue = currentQueue;
				currentQueue = temp;

				while (currentQueue.Count > 0)
				{
					var cur = currentQueue.Dequeue();
					// A node that several connections reach keeps the activity from the first one
					// processed.
					if (cur.to.activity != null)
					{
						continue;
					}

					var prevType = cur.from.activity.type;
					
					// Duplicates in the pool each pass the checks separately, so a type is
					// weighted by how many copies remain.
					foreach (var type in activities)
					{
						if (prevType == ActivityType.Rest && (type == ActivityType.RareAbility || type == ActivityType.Rest))
						{
							continue;
						}
						
						if (prevType == type)
						{
							continue;
						}

						if (otherTypes.Contains(prevType) && otherTypes.Contains(type))
						{
							continue;	
						}

						// Skips types already given to another node reached from the same source.
						if (cur.from.connections.Where(x => x != cur).Any(x => x.to.activity != null && x.to.activity.type == type))
						{
							continue;
						}

						if (type == ActivityType.BossBattle)
						{
							if (activities.Any(x => x != ActivityType.BossBattle))
							{
								continue;
							}
						}

						if (type == ActivityType.Rest)
						{
							if (activities.Count(x => x == ActivityType.Rest) == 1)
							{
								if (activities.Count(x => x != ActivityType.Rest && x != ActivityType.BossBattle) > 0)
								{
									continue;
								}
							}
						}
						
						valid.Add(type);
					}

					if (valid.Count == 0)
					{
						valid.Add(ActivityType.Ability);
						if (activities.Contains(ActivityType.Ability))
						{
							activities.Remove(ActivityType.Ability);
						}
						else if (activities.Count > 0)
						{
							activities.Remove(activities.PickRandom());
						}
					}

					var chosen = valid.PickRandom();

					cur.to.activity = activityLookup[chosen];
					activities.Remove(chosen);
					foreach (var connection in cur.to.connections)
					{
						nextQueue.Enqueue(connection);
					}

					valid.Clear();
				}
			}
		}
	}
}
