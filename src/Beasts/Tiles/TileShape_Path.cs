/*
 * Freeform tile shape built from editable control points. Each point's x and y is a vertex, and a
 * nonzero z makes the edge to the next point a cubic Bézier whose handles bend by z. GetLocalPath
 * flattens points and curves into the vertex loop the base class uses. PathIndexToPointIndex maps
 * a flattened index back to its control point, and GetEdgeLength measures one edge in world space.
 * Recenter, GetCenter and GetRadius support moving and sizing the shape.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Path : TileShape
    {
        /// <summary>
        /// Points per curved edge: the start vertex plus samples at t = 0.05 to 0.95; the end
        /// vertex comes from the next point.
        /// </summary>
        public const int kBezierPoints = 20;

        public List<Vector3> pathPoints;

        public override bool isValid => pathPoints != null && pathPoints.Count > 0;

        /// <summary>
        /// Unity calls Reset when the component is added or reset, giving a 200-unit square with
        /// straight edges.
        /// </summary>
        void Reset()
        {
            pathPoints = new List<Vector3>();
            pathPoints.Add(new Vector3(-100, -100));
            pathPoints.Add(new Vector3(-100, 100));
            pathPoints.Add(new Vector3(100, 100));
            pathPoints.Add(new Vector3(100, -100));
        }

        public override List<Vector2> GetLocalPath()
        {
            List<Vector2> localPath = new List<Vector2>();
            for (int i = 0; i < pathPoints.Count; i++)
            {
                // The curve already begins with this point, so it replaces the plain vertex rather
                // than following it.
                if (pathPoints[i].z != 0)
                {
                    List<Vector2> curve = GetBezierCurve(i);
                    localPath.AddRange(curve);
                }
                else
                {
                    localPath.Add(pathPoints[i]);
                }
            }

            return localPath;
        }

        public override Vector2 GetCenter()
        {
            return VoHelp2D.GetCenter(GetPath());
        }

        public void Recenter(Vector3 newGlobalCenter)
        {
            // Zeroing z keeps the transform in the plane.
            newGlobalCenter.z = 0;

            Vector2 localCenter = transform.InverseTransformPoint(newGlobalCenter);

            for (int i = 0; i < pathPoints.Count; i++)
            {
                // localCenter has z 0, so this subtraction leaves each point's curve value
                // untouched.
                pathPoints[i] -= (Vector3)localCenter;
            }

            // Shifting the points by the local centre and moving the transform to the matching
            // world point cancel out, so the shape stays where it was in the world.
            transform.position = newGlobalCenter;
        }

        public List<Vector2> GetBezierCurve(int index)
        {
            List<Vector2> curvePoints = new List<Vector2>();

            Vector4 start = pathPoints[index];
            // Wraps to point 0 after the last point, so the final edge closes the loop.
            Vector4 end = pathPoints[VoHelp.WrapCount(index + 1, pathPoints.Count)];

            Vector2 s = (Vector2)start;
            Vector2 e = (Vector2)end;
            curvePoints.Add(s);

            // Handles sit half the chord length from each end. c1 leaves s at the chord angle plus
            // z, and c2 leaves e at the reverse angle minus z, giving a mirrored bend.
            float dirVal = VoHelp2D.GetAngle(e - s);
            float ct1_dirVal = VoHelp.WrapAngle(start.z + dirVal);
            float ct2_dirVal = VoHelp.WrapAngle(-start.z + (dirVal + 180));
            float distVal = (e - s).magnitude;

            Vector2 c1 = s + VoHelp2D.GetVector(ct1_dirVal, distVal * 0.5f);
            Vector2 c2 = e + VoHelp2D.GetVector(ct2_dirVal, distVal * 0.5f);

            // 0.05 × 19 = 0.95 is the last sample, which matches kBezierPoints 20 with t = 0
            // already added as s.
            float incre = 0.05f;

            for (int i = 1; i < kBezierPoints; i++)
            {
                float time = i * incre;
                curvePoints.Add(VoHelp2D.EvalBezier(time, s, c1, c2, e));
            }

            return curvePoints;
        }

        /// <summary>
        /// Walks the points, adding 20 indices per curved point and 1 per straight point. Example:
        /// straight, curved, straight occupy 0, 1..20 and 21, so path index 5 maps to point 1;
        /// indices past the end map to the last point.
        /// </summary>
        public int PathIndexToPointIndex(int pathIndex)
        {
            int numIndices = 0;
            for (int i = 0; i < pathPoints.Count; i++)
            {
                if (pathPoints[i].z != 0)
                {
                    numIndices += kBezierPoints;
                }
                else
                {
                    numIndices += 1;
                }
                if (pathIndex < numIndices)
                {
                    return i;
                }
            }

            return pathPoints.Count - 1;
        }

        /// <summary>
        /// Sums segment lengths in world space from this point to the next, going through the
        /// sampled curve when the edge is curved.
        /// </summary>
        public float GetEdgeLength(int pointIndex)
        {
            List<Vector2> localPoints = new List<Vector2>();
            Vector3 pathPoint = pathPoints[pointIndex];
            if (pathPoint.z == 0)
            {
                localPoints.Add(transform.TransformPoint(pathPoint));
            }
            else
            {
                localPoints.AddRange(GetBezierCurve(pointIndex));
                for (int i = 0; i < localPoints.Count; i++)
                {
                    localPoints[i] = transform.TransformPoint(localPoints[i]);
                }
            }
            localPoints.Add(transform.TransformPoint(pathPoints[VoHelp.WrapCount(pointIndex + 1, pathPoints.Count)]));

            float dist = 0;
            for (int i = 0; i < localPoints.Count - 1; i++)
            {
                dist += (localPoints[i] - localPoints[i + 1]).magnitude;
            }

            return dist;
        }

        public override void OnDrawGizmos()
        {
            if (!canEdit)
            {
                return;
            }

            base.OnDrawGizmos();

            if (GetPath().Count == 0)
            {
                return;
            }

            Gizmos.color = Color.clear;
            Gizmos.DrawSphere(VoHelp2D.GetCenter(GetPath()), GetRadius() * 0.5f);
        }

        /// <summary>
        /// Half of the larger side of the local bounding box, with the transform's scale and
        /// rotation not applied; a 200 by 100 box gives 100.
        /// </summary>
        public float GetRadius()
        {
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            List<Vector2> path = GetLocalPath();

            foreach (Vector2 lp in path)
            {
                min.x = Mathf.Min(min.x, lp.x);
                min.y = Mathf.Min(min.y, lp.y);

                max.x = Mathf.Max(max.x, lp.x);
                max.y = Mathf.Max(max.y, lp.y);
            }

            return Mathf.Max(max.x - min.x, max.y - min.y) * 0.5f;
        }
    }
}
