/*
 * Base for tile outlines. Subclasses supply a local vertex loop through GetLocalPath, and the
 * shared code turns its world-space form into mortar strips, an inner outline, a collider and
 * gizmos. exteriorIndexStart and exteriorIndexEnd select the run of vertices that gets the wider
 * exterior mortar. GetMortarData splits the closed loop at those indices, and GetMortarPathCount
 * predicts how many pieces that split makes. Offsetting goes through VoHelp2D.ExpandShape with
 * ClipperLib join and end types, converting between world and local space around it.
 */
using System.Collections.Generic;
using UnityEngine;
using ClipperLib;
using Galnefen;
using System.Linq;

namespace BeastBreaker.Beasts.Tiles
{
    [DisallowMultipleComponent]
    public abstract class TileShape : MonoBehaviour
    {
        public bool hasMortar = true;
        public JoinType cornerType = JoinType.jtRound;

        /// <summary>
        /// Offset widths: interior mortar and the inner outline use 6, exterior strips use 8.
        /// </summary>
        public const float interiorMortarSize = 6;
        public const float exteriorMortarSize = 8;

        /// <summary>
        /// Arc tolerances passed to ExpandShape; the collider uses its own value, separate from the
        /// drawn outlines.
        /// </summary>
        const float kArcTolerance = 3000;
        const float kArcToleranceCollider = 10000;

        [ShowIfBool("hasMortar")]
        public int exteriorIndexStart = 0;

        [ShowIfBool("hasMortar")]
        public int exteriorIndexEnd = 0;

        public abstract List<Vector2> GetLocalPath();

        /// <summary>
        /// True when mortar is on and the indices differ, which includes the full-loop case of
        /// start 0 and end equal to the vertex count.
        /// </summary>
        public bool hasExteriorMortar => hasMortar && exteriorIndexStart != exteriorIndexEnd;
        /// <summary>
        /// Editing and gizmo drawing are offered only until a Tile component is on the same
        /// GameObject.
        /// </summary>
        public bool canEdit => !TryGetComponent(out Tile t);

        public virtual bool isValid => false;

        protected void OnValidate()
        {
            // Clamped to 0..vertex count inclusive, because the count itself names the closing
            // vertex that GetMortarData appends.
            int pathLength = GetPath().Count;
            exteriorIndexStart = Mathf.Clamp(exteriorIndexStart, 0, pathLength);
            exteriorIndexEnd = Mathf.Clamp(exteriorIndexEnd, 0, pathLength);
        }

        // Gets the path of the tile without mortar
        public virtual List<Vector2> GetPath()
        {
            return VoHelp2D.LocalToGlobal(GetLocalPath(), transform);
        }

        /// <summary>
        /// Must stay in step with the branches of GetMortarData. Both treat start 0 with end equal
        /// to the vertex count as the full loop, and both treat equal indices as no exterior run,
        /// each giving two pieces. On a square, start 1 and end 3 give 1+1+1 = 3.
        /// </summary>
        public int GetMortarPathCount()
        {
            int pathCount = 1;  // Has at least one

            if (exteriorIndexStart == 0 && exteriorIndexEnd == GetPath().Count)
            {
                // Full exterior mortar is split into two halves
                pathCount++;
            }
            else if (exteriorIndexEnd > exteriorIndexStart)
            {
                List<Vector2> path = GetPath();
                if (exteriorIndexStart > 0)
                {
                    pathCount++;
                }
                if (exteriorIndexEnd < path.Count)
                {
                    pathCount++;
                }
            }
            else if (exteriorIndexStart > exteriorIndexEnd)
            {
                List<Vector2> path = GetPath();
                if (exteriorIndexEnd > 0)
                {
                    pathCount++;
                }
                if (exteriorIndexStart < path.Count)
                {
                    pathCount++;
                }
            }
            else
            {
                pathCount++;
            }

            return pathCount;
        }

        // Returns if each path is exterior mortar, and the path
        public List<MortarData> GetMortarData()
        {
            List<MortarData> mortarData = new List<MortarData>();
            List<Vector2> path = GetPath();
            // Closing the loop makes index n equal vertex 0. With n vertices, valid indices run
            // 0..n, and each range shares its last vertex with the next range.
            path.Add(path[0]);

            // For a square (n = 4, closed length 5), halfIndex is 2, giving the ranges 0..2 and
            // 2..4.
            if (exteriorIndexStart == 0 && exteriorIndexEnd == path.Count - 1)
            {
                // Full exterior mortar
                int halfIndex = path.Count / 2;
                mortarData.Add(new MortarData(true, path.GetRange(0, halfIndex + 1)));
                mortarData.Add(new MortarData(true, path.GetRange(halfIndex, path.Count - halfIndex)));
            }
            else if (exteriorIndexEnd > exteriorIndexStart)
            {
                // Starts interior mortar, ends interior mortar
                if (exteriorIndexStart > 0)
                {
                    mortarData.Add(new MortarData(false, path.GetRange(0, exteriorIndexStart + 1)));
                }

                // On a square with start 1 and end 3, this yields interior 0..1, exterior 1..3 and
                // interior 3..4. An end piece is skipped when the run touches index 0 or n.
                mortarData.Add(new MortarData(true, path.GetRange(exteriorIndexStart, exteriorIndexEnd - exteriorIndexStart + 1)));

                if (exteriorIndexEnd < path.Count - 1)
                {
                    mortarData.Add(new MortarData(false, path.GetRange(exteriorIndexEnd, path.Count - exteriorIndexEnd)));
                }
            }
            else if (exteriorIndexStart > exteriorIndexEnd)
            {
                // Starts exterior mortar, ends exterior mortar
                if (exteriorIndexEnd > 0)
                {
                    // Here the exterior run wraps through the closing vertex: start 3 and end 1 on
                    // a square give exterior 0..1, interior 1..3 and exterior 3..4.
                    mortarData.Add(new MortarData(true, path.GetRange(0, exteriorIndexEnd + 1)));
                }

                mortarData.Add(new MortarData(false, path.GetRange(exteriorIndexEnd, exteriorIndexStart - exteriorIndexEnd + 1)));

                if (exteriorIndexStart < path.Count - 1)
                {
                    mortarData.Add(new MortarData(true, path.GetRange(exteriorIndexStart, path.Count - exteriorIndexStart)));
                }
            }
            else
            {
                // No exterior mortar
                int halfIndex = path.Count / 2;
                mortarData.Add(new MortarData(false, path.GetRange(0, halfIndex + 1)));
                mortarData.Add(new MortarData(false, path.GetRange(halfIndex, path.Count - halfIndex)));
            }

            return mortarData;
        }

        public virtual Vector2 GetCenter()
        {
            return transform.position;
        }

        // The outline of the entire tile excluding any mortar
        public List<Vector2> GetInnerOutline()
        {
            // A negative offset shrinks the world path by the interior mortar width, so the inner
            // body sits inside the mortar band.
            float tileAdjustment = hasMortar ? -interiorMortarSize : 0;
            return VoHelp2D.GlobalToLocal(VoHelp2D.ExpandShape(GetPath(), tileAdjustment, kArcTolerance, cornerType, EndType.etClosedPolygon), transform);
        }

        // The outline of a mortar path
        public List<Vector2> GetMortarOutline(MortarData mortarData)
        {
            float radius = mortarData.isExterior ? exteriorMortarSize : interiorMortarSize;
            // Open paths are offset with round ends, which turns each strip into a band of the
            // chosen radius around its line.
            return VoHelp2D.GlobalToLocal(VoHelp2D.ExpandShape(mortarData.path, radius, kArcTolerance, cornerType, EndType.etOpenRound), transform);
        }

 
        public virtual Collider2D CreateCollider()
        {
            // Uses the local path directly, since the collider lives on this transform, and grows
            // it outward by the interior mortar width when mortar is on.
            List<Vector2> expandedPath = VoHelp2D.ExpandShape(GetLocalPath(), hasMortar ? TileShape.interiorMortarSize : 0, kArcToleranceCollider, cornerType, EndType.etClosedPolygon);

            PolygonCollider2D collider = gameObject.AddComponent<PolygonCollider2D>();
            collider.SetPath(0, expandedPath.ToArray());

            return collider;
        }

        public virtual void OnDrawGizmos()
        {
            if (!canEdit)
            {
                return;
            }

            List<MortarData> mortarData = GetMortarData();

            foreach (MortarData data in mortarData)
            {
                Gizmos.color = data.isExterior ? Color.yellow : Color.white;
                VoHelp2D.DrawPathGizmos(data.path, false);
            }
        }
    }

    /// <summary>
    /// Pairs a piece of the closed outline with whether it takes exterior or interior mortar width.
    /// </summary>
    public class MortarData
    {
        public bool isExterior;
        public List<Vector2> path;

        public MortarData(bool isExterior, List<Vector2> path)
        {
            this.isExterior = isExterior;
            this.path = path;
        }
    }
}
