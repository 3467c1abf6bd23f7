/*
 * Declares plain data structs for animation effector handles and a Bezier effector, each pairing
 * positions with radii and a scale, and lists the named arena regions.
 */
using UnityEngine;
using BeastBreaker.BBUI;
using UnityEngine.Events;
using System.Linq.Expressions;
using BeastBreaker.Animation;

namespace BeastBreaker.Animation
{
    /// <summary>
    /// Being a struct, each copy carries its own positions, so editing a copy leaves the original
    /// unchanged; BezierEffectorData behaves the same way.
    /// </summary>
    public struct AnimationEffectorHandleData
    {
        public Vector3 translationHandlePosition;
        public float translationHandleRadius;

        public Vector3 rotationHandlePosition;
        public float rotationHandleRadius;

        public float scale;
    }

    public struct BezierEffectorData
    {
        public Vector3 anchorPosition;
        public float anchorRadius;

        public Vector3 handle1Position;
        public Vector3 handle2Position;
        public float handleRadius;

        public float scale;
    }
}

namespace BeastBreaker.Arenas
{
    public enum ArenaArea
    {
        Anywhere,

        InBounds,
        OutOfBounds,
        
        CenterOfArena,
        EdgeOfArena,
        
        NorthTriangle,
        EastTriangle,
        SouthTriangle,
        WestTriangle,
        
        NorthQuadrant,
        EastQuadrant,
        SouthQuadrant,
        WestQuadrant
    }
}
