/*
 * Spawns particle effects and camera shakes in response to signal calls, and reports the end of an
 * effect-driven animation through onFxComplete. Looping particles are tracked per prefab so the
 * same looping prefab is not spawned twice. ClearFX turns all tracked loops into one-shots that
 * destroy themselves when their systems stop. Signal_FinishEarly and Signal_OnAnimationComplete
 * share the didFinishEarly flag, so an early finish followed by the animation's end raises
 * onFxComplete only once.
 */
using System;
using System.Collections.Generic;
using BeastBreaker;
using Galnefen.Attributes;
using UnityEngine;

namespace Galnefen.FX
{
    public class FXEmitter : MonoBehaviour
    {
        /// <summary>
        /// Keyed by prefab and holding the live instance, so a repeated LoopUntilStop signal for
        /// the same prefab is detected.
        /// </summary>
        private Dictionary<ParticleFX, ParticleFX> loopingParticles = new Dictionary<ParticleFX, ParticleFX>();

        public Action onFxComplete = null;
        private bool didFinishEarly = false;

        //- Particle FX -------------------------------------------------------------------
        public void Signal_SpawnParticles(ParticleFX particlePrefab)
        {
            if (particlePrefab == null)
            {
                Debug.LogWarning("FXEmitter tried to spawn particles, but was passed a null prefab!");
                return;
            }

            // The prefab is instantiated before the duplicate check because the check reads the
            // spawned copy's loopingBehavior; a duplicate is destroyed at once.
            ParticleFX spawn = Instantiate(particlePrefab);

            if (spawn.loopingBehavior == ParticleFX.LoopingBehavior.LoopUntilStop && loopingParticles.ContainsKey(particlePrefab))
            {
                Destroy(spawn.gameObject);
                return;
            }

            switch (spawn.spawnParent)
            {
                case ParticleFX.SpawnParent.Local:
                    // Local parents the spawn to the emitter and keeps its prefab-local transform.
                    // World leaves it unparented and only moves it to the emitter's position.
                    spawn.transform.SetParent(transform, false);
                    break;

                case ParticleFX.SpawnParent.World:
                    spawn.transform.position = transform.position;
                    break;
            }

            switch (spawn.spawnRotation)
            {
                case ParticleFX.SpawnRotation.NoRotation:
                    spawn.transform.rotation = Quaternion.identity;
                    break;
                case ParticleFX.SpawnRotation.MatchEmitter:
                    spawn.transform.rotation = transform.rotation;
                    break;
            }

            switch (spawn.loopingBehavior)
            {
                case ParticleFX.LoopingBehavior.FireAndForget:
                    // Fire-and-forget spawns stop looping, and ParticleFX destroys them once all
                    // their systems have stopped.
                    spawn.destroyWhenDone = true;
                    foreach (ParticleSystem system in spawn.allSystems)
                    {
                        ParticleSystem.MainModule main = system.main;
                        main.loop = false;
                    }
                    break;
                case ParticleFX.LoopingBehavior.LoopUntilStop:
                    loopingParticles[particlePrefab] = spawn;
                    break;
            }
        }

        //- Sound FX ----------------------------------------------------------------------
        public void Signal_PlaySound(SoundFX sound)
        {

        }

        //- Trail FX ----------------------------------------------------------------------
        public void Signal_SetTrail()
        {

        }

        //- Screenshake FX ----------------------------------------------------------------
        public void Signal_Screenshake(ShakeDefinition shake)
        {
            if (shake == null)
            {
                Debug.LogWarning("FXEmitter tried to screenshake, but was passed a null shake definition!");
                return;
            }

            // The shake direction is taken from the emitter's rotation.
            ShakeController.cameraShaker.Shake(shake, VoHelp2D.GetVector(transform.rotation));
        }

        //- Clear Methods -----------------------------------------------------------------

        // Signal to call before playing an animation clip that plays a FX that should autoFinish and stop blocking flow
        public void Signal_FinishEarly()
        {
            if (didFinishEarly)
            {
                Debug.LogWarning("Recieved Signal_StopBlocking multiple times before an animation registered as finished.");
            }
            else
            {
                // The flag makes the next Signal_OnAnimationComplete skip its invoke, so
                // onFxComplete is not raised twice.
                didFinishEarly = true;
                onFxComplete?.Invoke();
            }
        }
        
        // Signal (Override) that should be at the end of a filter to fire the onFxComplete event, which marks power as finished.
        public void Signal_OnAnimationComplete()
        {
            // If we finished early (which means POWER has moved on from the FX myself), do nothing, then reset to false. 
            if (didFinishEarly)
            {
                didFinishEarly = false;
            }
            else
            {
                onFxComplete?.Invoke();
            }
        }


        // Clear looping particles from being stuck in UI
        public void ClearFX()
        {
            foreach (ParticleFX fx in loopingParticles.Values)
            {
                fx.destroyWhenDone = true;
                foreach (ParticleSystem system in fx.allSystems)
                {
                    ParticleSystem.MainModule main = system.main;
                    main.loop = false;
                }
            }
            // The cleared loops are no longer tracked, so the same looping prefab can be spawned
            // again afterwards.
            loopingParticles.Clear();
        }
    }
}
