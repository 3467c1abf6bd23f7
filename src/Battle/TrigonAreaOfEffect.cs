/*
 * Triangular area of effect. Three world points become local points of the AreaOfEffect's
 * transform, and those local points shape both the generated mesh and the polygon collider.
 */
using BeastBreaker.Battle;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Battle
{
[RequireComponent(typeof(AreaOfEffect))]
public class TrigonAreaOfEffect : MonoBehaviour
{
    public AreaOfEffect aoe { get; private set; }
    public MeshGenerator meshGenerator;
    public PolygonCollider2D polyCollider;

    void Awake()
    {
        aoe = GetComponent<AreaOfEffect>();
    }

    public void SetPoints(List<Vector3> worldPoints)
    {
        if (worldPoints.Count != 3)
        {
            Debug.LogError($"Expecting 3 points, got {worldPoints.Count}");
        }
        List<Vector2> localPoints = new List<Vector2>();

        // hacky globals to local space but works for now (maybe)
        for (int i = 0; i < 3; i++)
        {
            // The Vector3 result converts implicitly to Vector2, dropping z, and only indices 0 to
            // 2 are read.
            localPoints.Add(aoe.transform.InverseTransformPoint(worldPoints[i]));
        }

        meshGenerator.outline = localPoints;
        meshGenerator.Generate();
        polyCollider.SetPath(0, localPoints.ToArray());
    }
}
}
