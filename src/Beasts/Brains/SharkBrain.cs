/*
 * Keeps an attack state and a current tile. After setup, a Chomp, Slash or Swipe state copies the
 * tile into lastTriggerTile, and before resolve that reference is cleared. The tile lists, trigger
 * areas and cores are inspector fields grouped by header.
 */
using UnityEngine;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Core;
using System.Collections.Generic;

namespace BeastBreaker.Beasts.Brains
{
    public class SharkBrain : BeastBrain
    {
        /// <summary>
        /// None and Charge are the states that record no trigger tile in OnPostSetup.
        /// </summary>
        private enum AttackState { None, Chomp, Slash, Swipe, Charge }

        [Header("Triggers")]
        public List<Tile> possibleChompTriggerTiles;
        public List<Tile> possibleSlashTriggerTiles;
        public List<Tile> possibleSwipeTriggerTiles;

        [Header("TriggerAreas")]
        public TriggerArea topTri;
        public TriggerArea rightTri;
        public TriggerArea bottomTri;
        public TriggerArea leftTri;

        [Header("Cores")]
        public Entity finCore, tailCore;

        private Tile lastTriggerTile;
        private Tile tile;
        private AttackState attackState;

        protected override void OnPreSetup()
        {
        }

        protected override void OnPostSetup()
        {
            // At most one of the three checks matches, since attackState holds a single value.
            if (attackState == AttackState.Chomp)
            {
                lastTriggerTile = tile;
            }

            if (attackState == AttackState.Slash)
            {
                lastTriggerTile = tile;
            }

            if (attackState == AttackState.Swipe)
            {
                lastTriggerTile = tile;
            }
        }

        protected override void OnPreResolve()
        {
            if (lastTriggerTile != null)
            {
                lastTriggerTile = null;
            }
        }

        protected override void OnPostResolve()
        {
        }
    }
}
