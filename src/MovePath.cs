/*
 * Records one projectile route: a start point and direction, the impacts in order, a timed
 * position history, and an end set by Complete. Distance queries treat the route as straight
 * segments from start through each impact position to end. end is the zero vector until Complete
 * runs, so GetTotalDist and GetPoint should be used after completion.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Records;

namespace BeastBreaker {
    public class MovePath {

        #region Properties
        public Vector2 start {
            get; private set;
        }

        public Vector2 startDir {
            get; private set;
        }

        public Vector2 end {
            get; private set;
        }

        public Vector2 endDir {
            get; private set;
        }

        public List<ImpactRecord> impacts {
            get; private set;
        }

        public List<PositionRecord> history {
            get; private set;
        }

        public bool isCompleted {
            get; private set;
        }

        public int bounceCount {
            get; private set;
        }
        #endregion

        public MovePath(Vector2 startPos, Vector2 startDirection) {
            start = startPos;
            startDir = startDirection;

            impacts = new List<ImpactRecord>();
            history = new List<PositionRecord>();
            bounceCount = 0;
            isCompleted = false;
        }

        public void Complete(Vector2 endPos, Vector2 endDirection) {
            end = endPos;
            endDir = endDirection;
            isCompleted = true;
        }

        public void AddPosition(Vector2 position, float time) {
            history.Add(new PositionRecord(position, time));
        }

        /// <summary>
        /// Stamps each impact with its list position and numbers bounces consecutively, giving
        /// non-bounces -1. Adding bounce, hit, bounce yields indices 0, 1, 2 and bounce indices 0,
        /// -1, 1.
        /// </summary>
        public void AddImpact(ImpactRecord impact) {
            impact.index = impacts.Count;
            impacts.Add(impact);
            if (impact.isBounce){
                impact.bounceIndex = bounceCount;
                bounceCount ++;
            } else {
                impact.bounceIndex = -1;
            }
        }

        /// <summary>
        /// Sums the segment lengths start → impacts → end; start (0,0), one impact at (3,4), end
        /// (3,10) gives 5 + 6 = 11.
        /// </summary>
        public float GetTotalDist() {
            float dist = 0;
            Vector2 prev = start;
            foreach(var impact in impacts) {
                dist += (impact.pos - prev).magnitude;
                prev = impact.pos;
            }
            dist += (end - prev).magnitude;
            return dist;
        }

        /// <summary>
        /// Walks the segments, subtracting each length until the remaining distance fits inside
        /// one, then interpolates along it and reports that segment's direction. On the route
        /// above, atDist 8 passes the first segment (left 3), lands halfway along the second at
        /// (3,7) with dir (0,1). A negative distance clamps to start. Distances past the total
        /// return end with endDir.
        /// </summary>
        public Vector2 GetPoint(float atDist, out Vector2 dir) {
            float distLeft = atDist;
            Vector2 prev = start;
            foreach(var impact in impacts) {
                var d = impact.pos - prev;
                var remDist = d.magnitude;
                if (distLeft <= remDist) {
                    var frac = Mathf.Clamp01(distLeft / remDist);
                    dir = (impact.pos - prev).normalized;
                    return Vector2.Lerp(prev, impact.pos, frac);
                } else {
                    prev = impact.pos;
                    distLeft -= remDist;
                }
            }
            var rem = (end - prev).magnitude;
            if (distLeft <= rem) {
                var frac = Mathf.Clamp01(distLeft / rem);
                dir = (end - prev).normalized;
                return Vector2.Lerp(prev, end, frac);
            } else {
                dir = endDir;
                return end;
            }
        }

        #region Structs
        /// <summary>
        /// A position paired with a time, appended to history by AddPosition.
        /// </summary>
        public class PositionRecord {
            public Vector2 position;
            public float time;
            public PositionRecord(Vector2 pos, float t) {
                position = pos;
                time = t;
            }
        }
        #endregion
    }
}
