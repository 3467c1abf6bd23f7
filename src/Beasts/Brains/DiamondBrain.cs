/*
 * The diamond brain holds inspector settings for poison spawn positions and puddle magnitude. It
 * overrides every phase hook and OnCustomEvent with empty bodies and leaves PlanTurn, SetupTurn
 * and ResolveTurn as BeastBrain's no-op defaults.
 */
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Fights;


namespace BeastBreaker.Beasts.Brains
{
    public class DiamondBrain : BeastBrain
    {
        public Transform[] poisonSpawnPositions;
        
        public int poisonPuddleMagnitude = 3;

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
        
        /// <summary>
        /// BeastBrain.Setup subscribes this to the beast's custom events, so each event name
        /// arrives here.
        /// </summary>
        protected override void OnCustomEvent( string eventName ) {
        }

        #endregion Messages
        // --------------------------------------------
    }
}
