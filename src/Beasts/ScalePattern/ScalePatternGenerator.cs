/*
 * Builds a preview of a beast's scale shapes. One enabled ScalePattern is chosen and asked for raw
 * outlines. The outlines are optionally clipped against the hard outline, filtered by area, and
 * expanded into an inner and an outer outline each. Every surviving shape becomes a child of a
 * single "Mesh Preview" object, with two meshes and a polygon collider placed relative to the
 * shape's centre. Patterns read their settings straight from this component's public fields, and
 * the last pattern used is kept so its gizmos can be drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePatternGenerator : MonoBehaviour
    {
        
        [Header("General")]
        public Vector2 origin = Vector2.zero;
        /// <summary>
        /// These offsets go to VoHelp2D.ExpandShape to derive each shape's inner and outer outlines
        /// from its base outline; arcTolerance is passed along with both.
        /// </summary>
        public float innerExpand = -2f;
        public float outerExpand = 2f;
        /// <summary>
        /// Shapes whose base outline has an area below this value are dropped before any expansion.
        /// </summary>
        public float minArea = 1500f;
        public float arcTolerance = 30f;
        /// <summary>
        /// Patterns read this as their rotation; ScalePattern_Circles adds it to the angle of each
        /// neighbour step.
        /// </summary>
        [Range(-180, 180)]
        public float angle = 0f;

        public bool showPatternGizmos = false;
        
        [Header("Pattern: Single")]
        public bool enableSingle = true;
        
        [Header("Pattern: Grid")]
        public bool enableGrid = false;
        [ShowIfBool(nameof(enableGrid))]
        public bool gridAlignToCorner = false;
        [ShowIfBool(nameof(enableGrid))]
        public float gridCellWidth = 100f;
        [ShowIfBool(nameof(enableGrid))]
        public float gridCellHeight = 100f;
        
        [Header("Pattern: Hex")]
        public bool enableHex = false;
        [ShowIfBool(nameof(enableHex))]
        public float hexRadius = 50f;
        
        [Header("Pattern: Circles")]
        public bool enableCircles = false;
        [ShowIfBool(nameof(enableCircles))]
        public float circleRadius = 50f;
        [ShowIfBool(nameof(enableCircles))]
        public float circleResolution = 30f;

        [Header("Pattern: Penrose P3")]
        public bool enablePenroseP3 = false;
        [ShowIfBool(nameof(enablePenroseP3))]
        public float p3SideScale = 100f;
        
        /// <summary>
        /// softOutline must be set for generation to run; hardOutline is optional and, when set,
        /// clips every generated outline.
        /// </summary>
        [Header("Pointers")]
        public PolygonCollider2D softOutline;
        public PolygonCollider2D hardOutline;
        public Material innerMaterial;
        public Material outerMaterial;

        public GameObject generatedPreview;
        
        /// <summary>
        /// Both are filled by GenerateShapes; lastPattern stays null until a generation gets past
        /// its checks, so no pattern gizmos are drawn before that.
        /// </summary>
        private List<ScaleShape> shapes;
        private ScalePattern lastPattern;
        
        [ContextMenu("Show Preview")]
        public void ShowPreview() {
            GenerateShapes();
        }

        /// <summary>
        /// Creates a fresh instance of each enabled pattern, then returns null when none is
        /// enabled, otherwise VoHelp.PickRandom's result over that list.
        /// </summary>
        private ScalePattern GetScalePattern() {

            var viablePatterns = new List<ScalePattern>();
            
            if (enableSingle) {
                viablePatterns.Add(new ScalePattern_Single());
            }
            if (enablePenroseP3) {
                viablePatterns.Add(new ScalePattern_PenroseP3());
            }
            if (enableGrid) {
                viablePatterns.Add(new ScalePattern_Grid());
            }
            if (enableHex) {
                viablePatterns.Add(new ScalePattern_Hex());
            }
            if (enableCircles) {
                viablePatterns.Add(new ScalePattern_Circles());
            }
            
            return viablePatterns.Count <= 0 ? null : VoHelp.PickRandom(viablePatterns);
        }
        
        private void GenerateShapes() {

            var pattern = GetScalePattern();

            // Either failure returns before the old preview is touched, so an invalid setup leaves
            // the previous preview in place.
            if (pattern == null) {
                Debug.LogError("Generate Shape Failure: No available scale patterns");
                return;
            }
            if (softOutline == null) {
                Debug.LogError("Generate Shape Failure: Cannot generate shapes without soft outline");
                return;
            }
            
            if (generatedPreview != null) {
                DestroyImmediate(generatedPreview);
            }

            var outlines = pattern.GenerateOutlines(this);

            if (hardOutline != null) {
                
                // The hard outline's points are used as they are, with no transform applied.
                var hardOutlinePoints = new List<Vector2>(hardOutline.points);
                
                for (int i = 0; i < outlines.Count; i++) {
                    outlines[i] = VoHelp2D.ClipShapeIntersect(outlines[i], hardOutlinePoints);
                    
                    // A null clip result is removed; stepping i back keeps the next outline from
                    // being skipped, since RemoveAt shifts it into index i.
                    if (outlines[i] == null) {
                        outlines.RemoveAt(i);
                        i--;
                    }
                }
            }

            shapes = new List<ScaleShape>();
            
            foreach (var outline in outlines) {

                var shape = new ScaleShape(outline);

                // A shape is kept only if it passes the area check and both expansions return
                // non-null; any failure drops it before it reaches shapes.
                if (VoHelp2D.GetArea(shape.baseOutline) < minArea) {
                    continue;
                }

                shape.innerOutline = VoHelp2D.ExpandShape(shape.baseOutline, innerExpand, arcTolerance);
                
                if (shape.innerOutline == null) {
                    continue;
                }
            
                shape.outerOutline = VoHelp2D.ExpandShape(shape.baseOutline, outerExpand, arcTolerance);
                
                if (shape.outerOutline == null) {
                    continue;
                }

                shapes.Add(shape);
            }

            lastPattern = pattern;

            generatedPreview = new GameObject("Mesh Preview");
            generatedPreview.transform.SetParent(transform, false);

            // i2 only numbers the child names and counts kept shapes, not raw outlines: the third
            // kept shape becomes "Scale [2]".
            int i2 = 0;
            foreach (var shape in shapes) {
                
                var shapeContainer = new GameObject($"Scale [{i2}]");
                shapeContainer.transform.SetParent(generatedPreview.transform, false);
                // The container sits at the inner outline's centre. Every mesh and collider point
                // below is shifted back by that position, so the points keep their places relative
                // to the preview root.
                shapeContainer.transform.localPosition = VoHelp2D.GetCenter(shape.innerOutline);

                // The inner mesh gets a z offset of -1 so it does not share a depth with the outer
                // mesh at 0.
                CreatePathMesh(shape.innerOutline, shapeContainer.transform, "InnerScale", innerMaterial, -1f);
                CreatePathMesh(shape.outerOutline, shapeContainer.transform, "OuterScale", outerMaterial);
                
                var colliderPoints = new List<Vector2>();

                // The collider follows the outer outline, made local to the container the same way
                // CreatePathMesh makes its points local.
                foreach (var point in shape.outerOutline) {
                    colliderPoints.Add(point - (Vector2) shapeContainer.transform.localPosition);
                }
                
                var collider = shapeContainer.AddComponent<PolygonCollider2D>();
                collider.SetPath(0, colliderPoints.ToArray());
                
                i2++;
            }
        }

        /// <summary>
        /// Builds one child object whose MeshGenerator receives the path made local to parent.
        /// Parent must already be placed: for example, point (120, 40) under a parent at (100, 50)
        /// becomes (20, -10).
        /// </summary>
        private void CreatePathMesh(List<Vector2> path, Transform parent, string name, Material material, float zOffset = 0) {
            
            var meshGo = new GameObject(name);
            meshGo.transform.SetParent(parent, false);
            
            // The offset is added to the world position after parenting, so it moves the object
            // along world z.
            meshGo.transform.position += Vector3.forward * zOffset;

            var points = new List<Vector2>();
            foreach (var point in path) {
                points.Add(point - (Vector2) parent.localPosition);
            }
            
            meshGo.AddComponent<MeshFilter>();
            var meshRenderer = meshGo.AddComponent<MeshRenderer>();
            var meshGenerator = meshGo.AddComponent<MeshGenerator>();
            meshGenerator.outline = points;
            meshGenerator.Generate();

            meshRenderer.sharedMaterial = material;
        }

        /// <summary>
        /// Draws the origin as a yellow sphere and the soft outline as black lines, both mapped
        /// through this object's transform rather than the collider's. Each point is joined to the
        /// one WrapCount gives for i + 1.
        /// </summary>
        private void OnDrawGizmos() {
            
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.TransformPoint(origin), 10f);
            
            if (softOutline != null) {
                Gizmos.color = Color.black;
                for (int i = 0; i < softOutline.points.Length; i++) {
                    Gizmos.DrawLine(transform.TransformPoint(softOutline.points[i]), transform.TransformPoint(softOutline.points[(i + 1).WrapCount(softOutline.points.Length)]));
                }
            }

            if (lastPattern != null && showPatternGizmos) {
                lastPattern.OnDrawGizmos(transform);
            }
        }

        /// <summary>
        /// Keeps origin on whole units; Mathf.RoundToInt rounds halves to even, so (10.5, -3.4)
        /// becomes (10, -3).
        /// </summary>
        private void OnValidate() {
            origin = new Vector2(Mathf.RoundToInt(origin.x), Mathf.RoundToInt(origin.y));
        }
    }
}
