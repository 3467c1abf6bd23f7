/*
 * Holds scene references and tunable gameplay values, and offers static helpers for directions.
 * Projectile speed is read from the fast-mode game setting on every access. Directions are snapped
 * to NUM_SNAP_DIRECTIONS evenly spaced angles. BounceAndSnapVectorOffOfSurface combines a
 * reflection with that snapping, then keeps turning the result one snap step at a time until it
 * leaves the surface.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Galnefen;
using TMPro;
using System.Text;
using DG.Tweening;
using UnityEngine.Events;
using BeastBreaker.Data;

namespace BeastBreaker {
    public class GameManager : VoSingleton<GameManager> {

        public const int BEAST_LAYER = 10;
        public const int ATTACK_LAYER = 11;
        /// <summary>
        /// With 32 directions, one snap step is 360 / 32 = 11.25 degrees; SnapDirection, SnapAngle
        /// and the bounce correction all use this count.
        /// </summary>
        public const int NUM_SNAP_DIRECTIONS = 32;

        [Header("Pointers")]
        public FightManager fightManager;
        public Camera worldCamera;

        [Header("Defaults")]
        public ZoomBehaviour defaultZoom;
        public ProjectileBehaviour defaultProjectile;

        [Header("Gameplay Settings")]
        public float beastAnimationSpeed = 1;

        public float pauseMultiplier = 1;
        public float freezeFrameMultiplier = 1;

        public float fastModeSpeed = 0.4f;
        public float normalModeSpeed = 0.25f;

        /// <summary>
        /// Looks up the settings state on each read and casts it to BBSettings, so a change to
        /// fastMode takes effect on the next access. The defaults give 0.4 in fast mode and 0.25
        /// otherwise.
        /// </summary>
        public float projectileSpeed { get {
            var settings = SettingsController.I.state as BBSettings;
            return settings.game.fastMode ? fastModeSpeed : normalModeSpeed;
        } }

        public static StringBuilder logStringBuilder = new StringBuilder();

        public static Vector2 SnapDirection (Vector2 dir) {
            return VoHelp2D.SnapDirection(dir, NUM_SNAP_DIRECTIONS);
        }

        public static float SnapAngle (float angle) {
            return VoHelp2D.SnapAngle(angle, NUM_SNAP_DIRECTIONS);
        }

        /// <summary>
        /// Reflects dir about the normal, optionally snaps it, then corrects the result so that its
        /// dot product with the normal ends up above 0.1.
        /// </summary>
        public static Vector2 BounceAndSnapVectorOffOfSurface(Vector2 dir, Vector2 normal, bool doSnap = true) {
            var outDir = Vector2.Reflect(dir, normal);
            if (doSnap)
                outDir = GameManager.SnapDirection(outDir);

            // Snapping can leave the reflected direction grazing or pointing into the surface, so
            // each pass rotates it by one snap step (11.25 degrees) away from the surface. The
            // sign of its dot with norm90, the normal turned 90 degrees, picks the rotation sign.
            // After any pass the result has length 1.
            while (Vector2.Dot(outDir, normal) <= 0.1f) { // Still going into the wall!
                var norm90 = new Vector2(normal.y, -normal.x);
                bool clockwise = Vector2.Dot(outDir, norm90) < 0;
                float newSnappedAngle = VoHelp2D.GetAngle(outDir) + (clockwise ? -1 : +1) * 360f / NUM_SNAP_DIRECTIONS;
                outDir = VoHelp2D.GetVector(newSnappedAngle, 1f);
            }
            return outDir;
        }

        public static bool IsIntentionButtonDown() {
            return false;
        }
    }

}
