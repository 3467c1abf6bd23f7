/*
 * A beetle brain that holds inspector settings: candidate trigger tiles, front and behind areas, a
 * torso core and arm bone, and spawn options. It overrides the six phase hooks with empty bodies
 * and does not override PlanTurn, SetupTurn or ResolveTurn, so its turns run BeastBrain's default
 * no-op versions.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Fights;


namespace BeastBreaker.Beasts.Brains
{
    public class BeetleBrain : BeastBrain
    {
        /// <summary>
        /// These are serialized tiles assigned in the inspector; a List&lt;Tile&gt; like this is
        /// the type BeastBrain.ChooseValidTile takes.
        /// </summary>
        public List<Tile> possibleTriggerTiles;

        [Header( "Areas" )] public TriggerArea frontArea;
        public TriggerArea behindArea;

        [Header( "Specific Parts" )] public BeastCore torsoCore;
        public BeastBone      armBone;

        [Header( "Minibeast" )] public bool doSpawnBeast;
        public Transform spawnAt;
        
        [Header("SpawnTest")]
        public bool doSpawnTest = false;
        public int spawnTestMagnitude = 3;

        // --------------------------------------------
        #region Messages
        // --------------------------------------------



        // START TURN
        protected override void OnStartTurn()
        {
        }



        // END TURN
        protected override void OnEndTurn()
        {
        }

        // PRESETUP
        protected override void OnPreSetup()
        {
        }

        // POSTSETUP
        protected override void OnPostSetup()
        {
        }

        // PRERESOLVE
        protected override void OnPreResolve()
        {
        }

        // POSTRESOLVE
        protected override void OnPostResolve()
        {
        }

        #endregion Messages
        // --------------------------------------------
    }
}
