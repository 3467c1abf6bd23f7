/*
 * Animates every child tile from wherever it currently sits back to its authored local pose. Awake
 * records each tile's original local pose. Setup or PostSetup captures the current world pose as
 * the start, and LateUpdate keeps re-applying it. Animating computes targets, a quadratic Bezier
 * control point and a negative timer for a staggered delay, then LateUpdate moves each tile along
 * its curve. When every timer reaches duration, the state goes back to None.
 */
using System;
using System.Linq;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Records;
using FMODUnity;
using JetBrains.Annotations;
using UnityEngine;
using Galnefen;

using Random = UnityEngine.Random;

namespace BeastBreaker.Beasts
{
    public class BeastTileTransitioner : MonoBehaviour
    {
        public enum TransitionState
        {
            None,
            Setup,
            PostSetup,
            Animating
        }

        public enum BezierMode
        {
            Wild,
            Constrained,
            Fixed
        }

        /// <summary>
        /// Per-tile record. The original local pose is captured once at construction, SetState
        /// fills the start and target poses, and a timer that starts negative stands for the tile's
        /// delay.
        /// </summary>
        private class TileTransitionData
        {
            public readonly Transform  transform;
            public readonly Tile       tile;
            public readonly Vector3    originalLocalPosition;
            public readonly Quaternion originalLocalRotation;
            public readonly Vector3    originalLocalScale;

            public Vector2    startPosition;
            public Quaternion startRotation;
            public Vector3    startScale;

            public Vector2    targetPosition;
            public Quaternion targetRotation;
            public Vector3    targetScale;

            public Vector2 bezierControl;
            public float   timer;
            public float   delaySortValue;

            public TileTransitionData(TileData tileData)
            {
                transform             = tileData.transform;
                tile                  = tileData.tile;
                originalLocalPosition = transform.localPosition;
                originalLocalRotation = transform.localRotation;
                originalLocalScale    = transform.localScale;
            }
        }

        [SerializeField] private AnimationCurve delayCurve;
        [SerializeField] private AnimationCurve movementCurve;
        [SerializeField] private float          duration = 1f;
        [SerializeField] private float          maxDelay = 0.3f;
        [SerializeField] private float          maxBezierControlOffsetMult = 2f;
        [SerializeField] [EventRef] private string transitionSound;
        
        [Header("Extra Config")]
        [SerializeField] private BezierMode bezierMode;
        [SerializeField] private bool sizeBasedDelay;
        [SerializeField] private bool delayScalesAfterCoresBarriers;
        public bool flipHorizontal;
        public bool flipVertical;

        private TileTransitionData[] tiles;
        private TransitionState      state;

        /// <summary>
        /// True only when every tile's timer has reached duration. AnimatingStateUpdate uses it to
        /// decide when to finish.
        /// </summary>
        public bool isDone => tiles.All(x => x.timer >= duration);
        public bool isAnimating => state != TransitionState.None;

        private void Awake()
        {
            // Only the tiles found under this object at Awake are ever animated.
            tiles = GetComponentsInChildren<TileData>().Select(x => new TileTransitionData(x)).ToArray();
        }

        /// <summary>
        /// LateUpdate runs after every Update in the frame, so the pinned or animated pose
        /// overrides positions set earlier that frame.
        /// </summary>
        private void LateUpdate()
        {
            switch (state)
            {
                case TransitionState.None:
                    return;
                case TransitionState.Setup:
                case TransitionState.PostSetup:
                    SetupStateUpdate();
                    break;
                case TransitionState.Animating:
                    AnimatingStateUpdate();
                    break;
                default:
                    return;
            }
        }
        
        public void SetState(TransitionState newState)
        {
            if (newState == TransitionState.Setup || newState == TransitionState.PostSetup)
            {
                foreach (var x in tiles)
                {
                    // Position and rotation are captured in world space, but scale is captured as
                    // local scale.
                    x.startPosition = x.transform.position;
                    x.startRotation = x.transform.rotation;
                    x.startScale    = x.transform.localScale;
                    if (newState == TransitionState.PostSetup)
                    {
                        // PostSetup replaces the current scale with the original scale, negated on
                        // the flipped axes. For example, an original scale of (1,1,1) with
                        // flipHorizontal gives a start of (-1,1,1), and the tile animates back to
                        // (1,1,1).
                        x.startScale = new Vector3(x.originalLocalScale.x * (flipHorizontal ? -1f : 1f), x.originalLocalScale.y * (flipVertical ? -1f : 1f), x.originalLocalScale.z); 
                    }
                }
            }
            else if (newState == TransitionState.Animating)
            {
                SoundController.I.PlayOneShot(transitionSound);
                var maxDistance = float.MinValue;
                var minDistance = float.MaxValue;
                foreach (var x in tiles)
                {
                    // Targets are taken from the parent's transform as it is now, so a parent that
                    // moved after Awake is still followed.
                    x.targetPosition = x.transform.parent.TransformPoint(x.originalLocalPosition);
                    x.targetRotation = x.transform.parent.rotation * x.originalLocalRotation;
                    x.targetScale    = x.originalLocalScale;

                    var offset   = x.tile.GetCenter() - x.startPosition;
                    // The same offset is added to both points, so the distance is unchanged and
                    // equals the plain start-to-target distance.
                    var distance = Vector2.Distance(x.startPosition + offset, x.targetPosition + offset);
                    if (sizeBasedDelay)
                    {
                        // In size mode the delay order uses the squared diagonal of the inner
                        // mesh's world bounds instead of the travel distance.
                        x.delaySortValue = x.tile.innerTile.meshRenderer.bounds.size.sqrMagnitude;
                    }
                    else
                    {
                        x.delaySortValue = distance;
                    }

                    // Despite their names, these track the range of whichever sort value was
                    // chosen above. That range is later used to normalize each tile's value.
                    maxDistance = Mathf.Max(x.delaySortValue, maxDistance);
                    minDistance = Mathf.Min(x.delaySortValue, minDistance);
                    
                    var dir = x.targetPosition - x.startPosition;

                    Vector2 norm = dir.normalized;

                    // The control point starts at the midpoint of start and target, which on its
                    // own would give a straight path.
                    x.bezierControl = (x.startPosition + x.targetPosition) / 2f;
                    switch (bezierMode)
                    {
                        case BezierMode.Wild:
                            // Wild moves the control point anywhere inside a circle of radius
                            // distance times the multiplier. With distance 4 and multiplier 2, it
                            // can move up to 8 units.
                            x.bezierControl += Random.insideUnitCircle * distance * maxBezierControlOffsetMult;
                            break;
                        case BezierMode.Fixed:
                            Vector2 perpendicular = Vector2.Perpendicular(norm);
                            // Fixed always bends to the same side: Vector2.Perpendicular turns the
                            // direction 90 degrees counterclockwise, and the offset is distance
                            // times the multiplier.
                            x.bezierControl      += perpendicular * distance * maxBezierControlOffsetMult;
                            break;   
                        case BezierMode.Constrained:
                            // Constrained picks a random point in a square with half-width
                            // distance/2 times the multiplier, then rotates it by the angle
                            // between the travel direction and up.
                            float relX         = Random.Range(-distance / 2f * maxBezierControlOffsetMult, distance / 2f * maxBezierControlOffsetMult);
                            float relY         = Random.Range(-distance / 2f * maxBezierControlOffsetMult, distance / 2f * maxBezierControlOffsetMult);
                            // Vector2.Angle is unsigned (0 to 180 degrees) and is converted here
                            // from degrees to radians, so directions mirrored across the vertical
                            // get the same rotation.
                            float angleRad     = Vector2.Angle(norm, Vector2.up) * 0.017453292f;
                            Vector2 relVector  = new Vector2(relX * Mathf.Cos(angleRad) - relY * Mathf.Sin(angleRad), relX * Mathf.Sin(angleRad) + relY * Mathf.Cos(angleRad));
                            x.bezierControl  += relVector;
                            break;   
                    }
                }

                foreach (var x in tiles)
                {
                    if (delayScalesAfterCoresBarriers)
                    {
                        // With this option, barriers and cores take curve-based delays in [0, h],
                        // assuming the curve outputs 0 to 1. Other tiles get random delays in [h,
                        // maxDelay]. With maxDelay 0.3, barriers and cores start within 0.15 s and
                        // the rest start between 0.15 and 0.3 s.
                        var h = maxDelay / 2f;
                        if (x.tile.data.type == TileType.Barrier || x.tile.data.type == TileType.Core)
                        {
                            // InverseLerp maps the sort value into 0 to 1 between the min and max.
                            // If every tile has the same value, it returns 0.
                            x.timer = -delayCurve.Evaluate(Mathf.InverseLerp(minDistance, maxDistance, x.delaySortValue)) * h;
                        }
                        else
                        {
                            x.timer = -Random.Range(h, maxDelay);
                        }
                    }
                    else
                    {
                        // A negative timer makes the tile wait that many seconds, because
                        // AnimatingStateUpdate skips tiles whose timer is below zero.
                        x.timer = -delayCurve.Evaluate(Mathf.InverseLerp(minDistance, maxDistance, x.delaySortValue)) * maxDelay;
                    }
                }
            }

            // The state is set only after all per-tile data is ready, so the next LateUpdate sees
            // complete values.
            state = newState;
        }

        private void SetupStateUpdate()
        {
            for (var i = 0; i < tiles.Length; i++)
            {
                // Re-applying the start pose every frame holds the tiles still while in a setup
                // state. Scale is forced only in PostSetup.
                tiles[i].transform.position = tiles[i].startPosition;
                tiles[i].transform.rotation = tiles[i].startRotation;
                if (state == TransitionState.PostSetup)
                {
                    tiles[i].transform.localScale = tiles[i].startScale;
                }
            }
        }

        private void AnimatingStateUpdate()
        {
            for (var i = 0 ; i < tiles.Length ; i++)
            {
                var tile = tiles[i];

                var prevTime = tile.timer;
                tile.timer += Time.deltaTime;
                // Skips tiles still waiting out their delay and tiles that finished in an earlier
                // frame. A tile that crosses duration this frame is clamped and drawn once at its
                // end pose.
                if (tile.timer < 0 || prevTime >= duration)
                {
                    continue;
                }

                if (tile.timer > duration)
                {
                    tile.timer = duration;
                }

                // The movement curve remaps normalized time into the progress used for position,
                // rotation and scale alike.
                var relativeTime = movementCurve.Evaluate(tile.timer / duration);
                tile.transform.position = VoHelp2D.GetBezierPoint(tile.startPosition, tile.bezierControl, tile.targetPosition, relativeTime);
                tile.transform.rotation = Quaternion.Slerp(tile.startRotation, tile.targetRotation, relativeTime);
                // If either axis keeps its scale, both axes blend only in the middle of the
                // motion. The factor clamp01(4*(t-0.375)) is 0 up to t=0.375 and 1 from t=0.625;
                // for example, t=0.5 gives 0.5. Otherwise x blends that way, y snaps at t=0.5, and
                // z always keeps the original scale.
                if (tile.startScale.x == tile.targetScale.x || tile.startScale.y == tile.targetScale.y)
                {
                    tile.transform.localScale = new Vector3(Mathf.Lerp(tile.startScale.x, tile.targetScale.x, Mathf.Clamp01(4f * (relativeTime - 0.375f))), Mathf.Lerp(tile.startScale.y, tile.targetScale.y, Mathf.Clamp01(4f * (relativeTime - 0.375f))), tile.originalLocalScale.z);
                }
                else
                {
                    tile.transform.localScale = new Vector3(Mathf.Lerp(tile.startScale.x, tile.targetScale.x, Mathf.Clamp01(4f * (relativeTime - 0.375f))), relativeTime > 0.5f ? tile.targetScale.y : tile.startScale.y, tile.originalLocalScale.z); 
                }
            }

            if (isDone)
            {
                for (var i = 0 ; i < tiles.Length ; i++)
                {
                    // Position and rotation are snapped exactly to the targets. Scale is not
                    // snapped here.
                    tiles[i].transform.position = tiles[i].targetPosition;
                    tiles[i].transform.rotation = tiles[i].targetRotation;
                }

                // Returning to None stops all per-frame work in LateUpdate.
                SetState(TransitionState.None);
            }
        }
    }
}
