/*
 * Makes a sprite pulse by setting its alpha every frame between minAlpha and maxAlpha, following a
 * sine wave of time scaled by flashSpeed.
 */
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class WarningView : MonoBehaviour
    {
        public SpriteRenderer sprite;
        public float maxAlpha = 0.75f;
        public float minAlpha = 0.25f;
        public float flashSpeed = 5f;

        // Update is called once per frame
        void Update()
        {
            // Mathf.Lerp clamps its factor, so alpha stays between the two limits.
            var alpha = Mathf.Lerp(minAlpha, maxAlpha, VoHelp.SinWave(Time.time * flashSpeed));
            sprite.color = VoHelp.HardAlpha(sprite.color, alpha);
        }
    }
}
