/*
 * Models a rectangular arena centered on the world origin. Its width equals a stored size, and its
 * height is that size divided by 1.285. SetArenaSize stores the size, moves four wall colliders to
 * sit just outside the edges, then raises onArenaSetup. The extent and bounds properties are
 * recomputed from size on each read, so they are all zero until SetArenaSize runs.
 */
using System;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Arenas
{
    public class Arena : MonoBehaviour
    {
        [Header("Collision")]
        public BoxCollider2D topWall;
        public BoxCollider2D bottomWall;
        public BoxCollider2D leftWall;
        public BoxCollider2D rightWall;

        /// <summary>
        /// Only SetArenaSize writes this. For example, size 12.85 gives width 12.85, height 10,
        /// left -6.425 and top 5.
        /// </summary>
        public float size { get; private set; }

        public float width => size;
        public float height => size / 1.285f;

        public float left => -width / 2;
        public float right => width / 2;
        public float top => height / 2;
        public float bottom => -height / 2;

        public Rect bounds => Rect.MinMaxRect(left, bottom, right, top);

        public event Action onArenaSetup;

        public void SetArenaSize(float size)
        {
            this.size = size;
            // Each wall's center is set half a thickness beyond its edge, and its scale uses the
            // same thickness. The top and bottom walls are also lengthened by two thicknesses so
            // they reach past the corners.
            var thickness = 10000;

            topWall.transform.position = new Vector2(0, top + thickness/2);
            topWall.transform.localScale = new Vector2(width + 2 * thickness, thickness);
            bottomWall.transform.position = new Vector2(0, bottom - thickness/2);
            bottomWall.transform.localScale = new Vector2(width + 2 * thickness, thickness);
            leftWall.transform.position = new Vector2(left - thickness/2, 0);
            leftWall.transform.localScale = new Vector2(thickness, height + 2 * thickness);
            rightWall.transform.position = new Vector2(right + thickness/2, 0);
            rightWall.transform.localScale = new Vector2(thickness, height + 2 * thickness);
            
            // This is raised after the walls have moved, so listeners read the new extents.
            onArenaSetup?.Invoke();
        }

        /// <summary>
        /// Only x and y are read. OutOfBounds is the exact complement of InBounds, which includes
        /// the edges. EdgeOfArena is the complement of CenterOfArena, a centered box half the
        /// arena's width and height. Any unlisted value returns false.
        /// </summary>
        public bool IsPointInArea(Vector3 point, ArenaArea area)
        {
            switch (area)
            {
                case ArenaArea.Anywhere:
                    return true;
                case ArenaArea.InBounds:
                    return left <= point.x && point.x <= right && bottom <= point.y && point.y <= top;
                case ArenaArea.OutOfBounds:
                    return left > point.x|| point.x > right || bottom > point.y || point.y > top;
                case ArenaArea.CenterOfArena:
                    return -width * 0.5f / 2 <= point.x && point.x <= width * 0.5f / 2 &&
                           -height * 0.5f / 2 <= point.y && point.y <= height * 0.5f / 2;
                case ArenaArea.EdgeOfArena:
                    return -width * 0.5f / 2 > point.x || point.x > width * 0.5f / 2 ||
                           -height * 0.5f / 2 > point.y || point.y > height * 0.5f / 2;
                // The triangles are split by lines through the corners. For size 12.85, the point
                // (6, 5) is North because 6 <= 5 × 1.285 = 6.425. Points on a diagonal, and the
                // origin, fall in North or South.
                case ArenaArea.NorthTriangle:
                    return point.y >= 0 && Mathf.Abs(point.x) <= point.y * 1.285f;
                case ArenaArea.EastTriangle:
                    return point.x >= 0 && Mathf.Abs(point.y) * 1.285f < point.x;
                case ArenaArea.SouthTriangle:
                    return point.y < 0 && Mathf.Abs(point.x) <= -point.y * 1.285f;
                case ArenaArea.WestTriangle:
                    return point.x < 0 && Mathf.Abs(point.y) * 1.285f < -point.x;
                // The quadrants are overlapping half-planes, so (1, 1) is both North and East. y =
                // 0 counts as North, and x = 0 counts as East.
                case ArenaArea.NorthQuadrant:
                    return point.y >= 0;
                case ArenaArea.EastQuadrant:
                    return point.x >= 0;
                case ArenaArea.SouthQuadrant:
                    return point.y < 0;
                case ArenaArea.WestQuadrant:
                    return point.x < 0;
                default:
                    return false;
            }
        }

        public static Vector2 GetArenaDimensions(float size)
        {
            return new Vector2(size, size/1.285f);
        }
    }
}
