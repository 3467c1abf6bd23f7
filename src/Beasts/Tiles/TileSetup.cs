/*
 * Tile component that requires a TileShape, with fields for preview objects and per-access lookups
 * of the shape and TileData on the same GameObject.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Extensions;
using ClipperLib;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    [SelectionBase, ExecuteInEditMode, RequireComponent(typeof(TileShape))]
    public class TileSetup : MonoBehaviour
    {
        public int orderInLayer;

        /// <summary>
        /// Static, so a single flag is shared by every TileSetup.
        /// </summary>
        public static bool ShowPreviewMesh;

        GameObject innerPreview;
        List<GameObject> interiorMortarPreviews;
        List<GameObject> exteriorMortarPreviews;
        public TileShape shape => GetComponent<TileShape>();
        public TileData data => GetComponent<TileData>();
    }
}
