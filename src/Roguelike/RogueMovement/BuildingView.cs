/*
 * Draws a building as one outline mesh. Each occupied cell becomes a unit square and the squares
 * are merged into a single polygon. That polygon is inset by shrinkBuildingAmnt with rounded joins
 * and handed to the cached MeshGenerator to build.
 */
using System.Collections.Generic;

using BeastBreaker.Roguelike.RogueMovement;

using Galnefen;
using Galnefen.Attributes;

using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class BuildingView : MonoBehaviour
    {
        [Cached]
        public MeshGenerator mesh;

        public float shrinkBuildingAmnt = 0.1f;

        public Building building { get; private set; }

        public void ShowBuilding(Building building)
        {
            this.building = building;

            List<List<Vector2>> combined = new List<List<Vector2>>();
            // Needs at least one cell. The first square seeds combined[0] and every later square
            // is merged into it. Any extra pieces a merge returns, such as a square not yet
            // touching the shape, are kept as separate entries for the next pass.
            combined.Add(GetSquare(building.cellCoords[0]));
            for (int i = 1; i < building.cellCoords.Length; i++)
            {

                var fancy = GetSquare(building.cellCoords[i]);
                var check = VoHelp2D.CombineShapesMulti(combined[0], fancy);

                combined[0] = check[0];
                if (check.Count > 1)
                {
                    check.RemoveAt(0);
                    combined.AddRange(check);
                }
            }

            if (combined.Count > 1)
            {
                int tries = 0;
                // Up to 20 passes retry merging each leftover piece into combined[0], accepting a
                // merge only when it yields exactly one shape. The i-- stops the loop from
                // skipping the entry that slides into the removed slot.
                while (combined.Count > 1 && tries < 20)
                {
                    for (int i = 1; i < combined.Count; i++)
                    {
                        var check = VoHelp2D.CombineShapesMulti(combined[0], combined[i]);
                        if (check.Count == 1)
                        {
                            combined[0] = check[0];
                            combined.RemoveAt(i);
                            i--;
                        }
                    }
                    tries++;
                }

                if (tries >= 20)
                {
                    Debug.LogWarning("Failed to fix orphaned shape!");
                }
            }


            // Only combined[0] is outlined, so a piece still unmerged is not drawn.
            var expand = VoHelp2D.ExpandShape(combined[0], -shrinkBuildingAmnt, 0.5f, ClipperLib.JoinType.jtRound, ClipperLib.EndType.etClosedPolygon);
            mesh.outline = expand;

            mesh.Generate();
        }

        /// <summary>
        /// Returns the unit square centred on the cell, with corners in SW, SE, NE, NW order: cell
        /// (2,3) gives (1.5,2.5), (2.5,2.5), (2.5,3.5), (1.5,3.5).
        /// </summary>
        private List<Vector2> GetSquare(Vector2Int coords)
        {
            List<Vector2> shape = new List<Vector2>();

            // SWCorner
            shape.Add(new Vector2(coords.x - 0.5f, coords.y - 0.5f));
            // SECorner
            shape.Add(new Vector2(coords.x + 0.5f, coords.y - 0.5f));
            // NECorner
            shape.Add(new Vector2(coords.x + 0.5f, coords.y + 0.5f));
            // NWCorner
            shape.Add(new Vector2(coords.x - 0.5f, coords.y + 0.5f));

            return shape;
        }
    }
}
