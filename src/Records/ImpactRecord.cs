/*
 * Records one impact of a projectile: where it happened, its directions before and after, the
 * surface normal, the kind of impact, and the entities it hit. The hit queries and angle
 * properties are worked out on each access from the stored list and directions, so they reflect
 * later AddEntity or SetEntities calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Galnefen;

namespace BeastBreaker.Records
{
    public class ImpactRecord
    {
        public Projectile projectile;
        
        public Vector2 pos { get; private set; }
        public Vector2 preImpactDir { get; private set; }
        public Vector2 postImpactDir { get; private set; }
        public Vector2 normalDir { get; private set; }
        public bool isBounce { get; private set; }
        public bool isPierce { get; private set; }
        public bool isGrind { get; private set; }
        public bool isAreaOfEffect { get; private set; }
        public List<Entity> hitEntities { get; private set; }
        public bool didHitArena { get; set; }
        
        // The index of this overall impact item out of all impacts for the projectile
        public int index;

        // The index of this bounce out of the array of bounces
        public int bounceIndex;
        
        /// <summary>
        /// Set by the constructor and not tied to the size of hitEntities.
        /// </summary>
        public int numObjectsHit;

        /// <summary>
        /// Each check scans the list with Any and returns false when nothing was hit.
        /// </summary>
        public bool didHitBeast => hitEntities.Any(e => e.isBeastComponent);
        public bool canDoDamage => hitEntities.Any(e => e.isBeastBreakable || e.isBeastCore || e.isBeastScale);
        public bool didHitCore => hitEntities.Any(e => e.isBeastCore);
        public bool didHitScale => hitEntities.Any(e => e.isBeastScale);

        public float normalAngle => VoHelp2D.GetAngle(normalDir);
        public float preImpactAngle => VoHelp2D.GetAngle(preImpactDir);
        public float postImpactAngle => VoHelp2D.GetAngle(postImpactDir);

        public ImpactRecord(Projectile projectile, Vector2 pos, Vector2 preImpactDir, Vector2 postImpactDir,
            Vector2 normalDir, int numObjectsHit, bool isPierce, bool isGrind, bool isAreaOfEffect)
        {
            this.projectile = projectile;
            this.pos = pos;
            this.preImpactDir = preImpactDir;
            this.postImpactDir = postImpactDir;
            this.normalDir = normalDir;
            // Grinds never count as bounces; otherwise any change of direction does, so equal pre
            // and post directions mean no bounce.
            isBounce = !isGrind && preImpactDir != postImpactDir;
            this.numObjectsHit = numObjectsHit;
            this.isPierce = isPierce;
            this.isGrind = isGrind;
            this.isAreaOfEffect = isAreaOfEffect;
            hitEntities = new List<Entity>();
        }

        public void AddEntity(Entity entity)
        {
            // Null entities are dropped, so the list holds only real hits.
            if (entity == null)
            {
                return;
            }
            
            hitEntities.Add(entity);
        }

        public void SetEntities(List<Entity> entities)
        {
            // Stores the given list itself rather than a copy, so later changes the caller makes
            // to it show up here.
            hitEntities = entities;
        }

        public override string ToString()
        {
            if (hitEntities.Count == 0)
            {
                return $"({projectile.name} -> No hits)";
            }
            
            // Only the first hit entity is named, however many were hit.
            return $"({projectile.name} -> hit {hitEntities[0].name}";
        }
    }
}
