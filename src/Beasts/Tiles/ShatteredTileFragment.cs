/*
 * Turns a tile's inner mesh into flying shards. ShatterTile copies the triangles into world space
 * and splits them with random planes over several rounds. It aims each piece away from an
 * explosion point chosen from the damage record, spawns a pooled fragment per piece, and plays
 * sparkles when an impact is present. Each fragment owns a mesh built around its own centre, slows
 * by per-frame friction, holds full size briefly, then shrinks to zero and returns to its pool.
 * The damage flavors Pop, LastVitalCoreDeath and PowerfulAreaOfEffect change shard count, speeds,
 * friction and timings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Battle;
using BeastBreaker.Records;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class ShatteredTileFragment : MonoBehaviour
    {
        /// <summary>
        /// A group of world-space triangles with a running bounding box; center is the box
        /// midpoint, not the average of the vertices.
        /// </summary>
        class FragmentData {
            public List<Triangle> triangles = new List<Triangle>();
            public float minX = float.PositiveInfinity;
            public float maxX = float.NegativeInfinity;
            public float minY = float.PositiveInfinity;
            public float maxY = float.NegativeInfinity;
            public float minZ = float.PositiveInfinity;
            public float maxZ = float.NegativeInfinity;
            public Vector3 center => new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, (minZ + maxZ) / 2f);

            public void AddTriangle(Triangle triangle) {
                triangles.Add(triangle);
                minX = Mathf.Min(minX, triangle.point1.x, triangle.point2.x, triangle.point3.x);
                maxX = Mathf.Max(maxX, triangle.point1.x, triangle.point2.x, triangle.point3.x);
                minY = Mathf.Min(minY, triangle.point1.y, triangle.point2.y, triangle.point3.y);
                maxY = Mathf.Max(maxY, triangle.point1.y, triangle.point2.y, triangle.point3.y);
                minZ = Mathf.Min(minZ, triangle.point1.z, triangle.point2.z, triangle.point3.z);
                maxZ = Mathf.Max(maxZ, triangle.point1.z, triangle.point2.z, triangle.point3.z);
            }
        }

        private struct Triangle {
            public Vector3 point1;
            public Vector3 point2;
            public Vector3 point3;

            public Triangle(Vector3 point1, Vector3 point2, Vector3 point3) {
                this.point1 = point1;
                this.point2 = point2;
                this.point3 = point3;
            }
        }
        
        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;

        /// <summary>
        /// friction is the fraction of velocity removed every frame, not every second.
        /// </summary>
        private Vector3 velocity;
        private float friction;

        /// <summary>
        /// Times in seconds: the fragment stays at full size for preFadeDuration, then shrinks over
        /// fadeDuration; Show overwrites the Awake defaults.
        /// </summary>
        private float timeSinceShown;
        private float preFadeDuration;
        private float fadeDuration;

        /// <summary>
        /// The mesh this fragment destroys when it is given a different one or when it is
        /// destroyed; each spawn brings a new mesh from CreateMesh.
        /// </summary>
        private Mesh ownedMesh;

        private void Awake() {
            
            meshRenderer = GetComponent<MeshRenderer>();
            meshFilter = GetComponent<MeshFilter>();

            velocity = Vector3.zero;
            friction = 0;
            
            timeSinceShown = 0;
            preFadeDuration = 1f;
            fadeDuration = 1f;
        }

        private void Update() {
            
            timeSinceShown += Time.deltaTime;

            // The decay is applied per frame, so it depends on frame rate: with friction 0.05, 60
            // frames leave about 0.95^60 ≈ 0.046 of the speed.
            velocity *= 1 - friction;
            transform.position += velocity * Time.deltaTime;
            
            // This value only drives scale. It stays 1 until preFadeDuration, then falls linearly:
            // with a pre-fade of 0.05 and a fade of 0.2, it is 0.5 at 0.15 s, and the fragment is
            // despawned at 0.25 s.
            float opacity = 1f - Mathf.Clamp01((timeSinceShown - preFadeDuration) / fadeDuration);
            transform.localScale = new Vector3(opacity, opacity, opacity);

            if (timeSinceShown >= preFadeDuration + fadeDuration) {
                VoSingleton<FightManager>.I.effects.shatteredTileFragmentPrefabPool.Despawn(gameObject);
            }
        }

        public void Show(Vector3 position, Mesh mesh, Vector3 velocity, DamageRecord damageRecord = null) {

            // All transform state is reset because the object comes from a pool and may still
            // carry a previous shard's pose.
            transform.SetParent(null);
            transform.position = position;
            transform.rotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            // Passing the same mesh again keeps it, while a different one destroys the old, so at
            // most one mesh is owned at a time.
            if (ownedMesh != null && ownedMesh != mesh) {
                Destroy(ownedMesh);
            }
            ownedMesh = mesh;
            meshFilter.mesh = mesh;

            this.velocity = velocity;

            if (damageRecord is { flavor: DamageFlavor.Pop }) {
                friction = 0.3f;    
            } else {
                friction = 0.05f;
            }
            
            timeSinceShown = 0;
            // The hold lasts 0.05 s by default and 0.4 s for LastVitalCoreDeath, plus 0.1 s for
            // PowerfulAreaOfEffect; the shrink itself lasts a random 0.15–0.35 s.
            if (damageRecord is { flavor: DamageFlavor.LastVitalCoreDeath }) {
                preFadeDuration = 0.4f;
            } else {
                preFadeDuration = 0.05f;
            }
            if (damageRecord is { flavor: DamageFlavor.PowerfulAreaOfEffect }) {
                preFadeDuration += 0.1f;
            }

            fadeDuration = UnityEngine.Random.Range(0.15f, 0.35f);

            // This advances one 60 fps frame of travel. CreateMesh centred the vertices on the
            // same advanced point, so at spawn the triangles appear exactly where they were on the
            // tile.
            transform.position += velocity / 60f;
        }

        public static void ShatterTile(Tile tile, DamageRecord damageRecord = null) {

            ImpactRecord impactRecord = damageRecord?.impact;
            
            var originalMesh = tile.innerTile.meshFilter.mesh;

            // Vertices are moved to world space because the fragments are spawned unparented.
            Vector3[] vertices = originalMesh.vertices.Select(x => tile.innerTile.transform.TransformPoint(x)).ToArray();

            var initialFragment = new FragmentData();
            // Stepping by 3 through the index buffer reads one triangle per pass; the Length - 2
            // bound keeps i + 2 in range.
            for (int i = 0; i < originalMesh.triangles.Length - 2; i += 3) {
                // A scale mirrored on exactly one axis reverses winding, so the second and third
                // indices are swapped to keep the original facing.
                bool isFlipped = (tile.innerTile.transform.lossyScale.x > 0f) != (tile.innerTile.transform.lossyScale.y > 0f);
                initialFragment.AddTriangle(new Triangle(vertices[originalMesh.triangles[i + 0]], vertices[originalMesh.triangles[i + (isFlipped ? 2 : 1)]], vertices[originalMesh.triangles[i + (isFlipped ? 1 : 2)]]));
            }

            var center = initialFragment.center;
            var fragments = new List<FragmentData>() { initialFragment };

            // Each round splits fragments in half until the new list holds more than 4, then
            // carries the rest over unsplit, so a round adds at most 3. The default 2 rounds give
            // at most 1 → 2 → 4; the 7 rounds give at most 4 → 7 → 10 → … → 19. A split that
            // leaves one side empty adds fewer.
            int shardCount = damageRecord is { flavor: DamageFlavor.LastVitalCoreDeath } ? 7 : 2;
            for (int i = 0; i < shardCount; i++) {
                var newFragments = new List<FragmentData>();
                foreach (var fragment in fragments) {
                    if (newFragments.Count > 4) {
                        newFragments.Add(fragment);
                    } else {
                        newFragments.AddRange(SplitFragmentInHalf(fragment));
                    }
                }
                fragments = newFragments;
            }

            // The centre stays the blast point when there is no impact, for Pop, and for
            // LastVitalCoreDeath; an area hit uses the impact position instead.
            Vector3 explosionPoint = center;

            if (impactRecord is not null) {
                if (damageRecord is not { flavor: DamageFlavor.Pop }) {
                    if (damageRecord is not { flavor: DamageFlavor.LastVitalCoreDeath }) {
                        if (impactRecord.isAreaOfEffect) {
                            explosionPoint = impactRecord.pos;
                        } else {
                            // Otherwise the point lies 55% of the way from the hit, with z
                            // flattened to 0, toward a spot 500 units behind the centre along the
                            // incoming direction. For example, a hit and centre at the origin with
                            // direction (1, 0) give (-275, 0, 0), so the shards fly along +x.
                            explosionPoint = Vector3.Lerp(new Vector3(impactRecord.pos.x, impactRecord.pos.y, 0f), center - 500f * new Vector3(impactRecord.preImpactDir.x, impactRecord.preImpactDir.y, 0f), 0.55f);
                        }
                    }
                }
            }

            // Min and max are taken over squared distances and square-rooted once afterwards.
            float minFragmentDistance = float.PositiveInfinity;
            float maxFragmentDistance = float.NegativeInfinity;
            foreach (var fragment in fragments) {
                float sqrDist = (fragment.center - explosionPoint).sqrMagnitude;
                minFragmentDistance = Mathf.Min(minFragmentDistance, sqrDist);
                maxFragmentDistance = Mathf.Max(maxFragmentDistance, sqrDist);
            }
            minFragmentDistance = Mathf.Sqrt(minFragmentDistance);
            maxFragmentDistance = Mathf.Sqrt(maxFragmentDistance);
            
            foreach (var fragment in fragments) {
                Vector3 distance = fragment.center - explosionPoint;
                Vector3 velocity = Vector3.zero;
                // A fragment centred exactly on the blast point keeps zero velocity, and no
                // direction is computed for it.
                if (distance.sqrMagnitude > 0f) {
                    
                    float magn = distance.magnitude;
                    Vector3 dir = distance / magn;

                    if (damageRecord is { flavor: DamageFlavor.PowerfulAreaOfEffect }) {
                        // Speed grows with distance as 4 × (magn + 200), for example 1000 at 50
                        // units.
                        velocity = 4f * (magn + 200f) * dir;
                    } else {
                        // lerp is 0 for the nearest fragment and 1 for the farthest, and Max(1, …)
                        // keeps the divisor positive when all distances match. The resulting
                        // speeds are 3000–5000 for LastVitalCoreDeath, 3500–5000 for Pop, and
                        // 400–2000 otherwise.
                        float lerp = (magn - minFragmentDistance) / Mathf.Max(1f, maxFragmentDistance - minFragmentDistance);

                        if (damageRecord is { flavor: DamageFlavor.LastVitalCoreDeath }) {
                            velocity = 5000f * Mathf.Lerp(0.6f, 1f, lerp) * dir;
                        } else if (damageRecord is { flavor: DamageFlavor.Pop}) {
                            velocity = 5000f * Mathf.Lerp(0.7f, 1f, lerp) * dir;
                        } else {
                            velocity = 2000f * Mathf.Lerp(0.2f, 1f, lerp) * dir;
                        }
                    }
                }
                SpawnShatteredTileFragment(fragment, velocity, damageRecord);
            }

            if (impactRecord is not null) {
                PrefabPool sparklesPool;
                // Pop and LastVitalCoreDeath use the omnidirectional sparkles; every other case
                // uses the directional ones.
                if (damageRecord is { flavor: DamageFlavor.Pop } || damageRecord is { flavor: DamageFlavor.LastVitalCoreDeath }) {
                    sparklesPool = VoSingleton<FightManager>.I.effects.omnidirectionalTileSparklesPrefabPool;
                } else {
                    sparklesPool = VoSingleton<FightManager>.I.effects.tileSparklesPrefabPool;
                }
                ParticleEffect sparkles = sparklesPool.Spawn<ParticleEffect>();
                sparkles.transform.SetParent(null);
                sparkles.transform.position = center;
                // An area hit turns the sparkles to point from the impact toward the centre,
                // measured from up; otherwise they follow the pre-impact angle minus 90.
                if (impactRecord.isAreaOfEffect) {
                    Vector2 angleVec = new Vector2(center.x - impactRecord.pos.x, center.y - impactRecord.pos.y);
                    sparkles.transform.eulerAngles = new Vector3(0f, 0f, Vector2.SignedAngle(Vector2.up, angleVec));
                } else {
                    sparkles.transform.eulerAngles = new Vector3(0f, 0f, impactRecord.preImpactAngle - 90f);
                }
                sparkles.transform.localScale = Vector3.one;
                // The handler clears itself so it cannot pile up across reuses. It despawns
                // to the same pool the sparkles were spawned from.
                sparkles.onFinish += () => {
                    sparkles.onFinish = null;
                    sparklesPool.Despawn(sparkles);
                };
                sparkles.Play();
            }
        }

        private void OnDestroy() {
            if (ownedMesh != null) {
                Destroy(ownedMesh);
            }
        }

        private static List<FragmentData> SplitFragmentInHalf(FragmentData fragment) {

            var fragment1 = new FragmentData();
            var fragment2 = new FragmentData();

            // The normal has z = 0, so the plane cuts the shape along a line in the xy-plane. Its
            // point is placed 30–70% of the way across the bounding box on each axis.
            Vector3 splitPlaneNormal = UnityEngine.Random.insideUnitCircle.normalized;
            Vector3 splitPlanePoint = new Vector3(Mathf.Lerp(fragment.minX, fragment.maxX, UnityEngine.Random.Range(0.3f, 0.7f)), Mathf.Lerp(fragment.minY, fragment.maxY, UnityEngine.Random.Range(0.3f, 0.7f)), Mathf.Lerp(fragment.minZ, fragment.maxZ, UnityEngine.Random.Range(0.3f, 0.7f))); 
            
            var plane = new Plane(splitPlaneNormal, splitPlanePoint);
            foreach (var triangle in fragment.triangles) {
                bool side1 = plane.GetSide(triangle.point1);
                bool side2 = plane.GetSide(triangle.point2);
                bool side3 = plane.GetSide(triangle.point3);

                // Triangles fully on one side move whole. A mixed triangle has exactly one vertex
                // alone on its side, and the vertices are rotated so that one comes first while
                // keeping the winding order.
                if(side1 && side2 && side3) {
                    fragment1.AddTriangle(triangle);
                } else if (!side1 && !side2 && !side3) {
                    fragment2.AddTriangle(triangle);
                } else {
                    if (side1 != side2 && side1 != side3) {
                        SplitTriangle(triangle.point1, triangle.point2, triangle.point3, plane, side1 ? fragment1 : fragment2, side1 ? fragment2 : fragment1);
                    } else if (side2 != side1 && side2 != side3) {
                        SplitTriangle(triangle.point2, triangle.point3, triangle.point1, plane, side2 ? fragment1 : fragment2, side2 ? fragment2 : fragment1);
                    } else {
                        SplitTriangle(triangle.point3, triangle.point1, triangle.point2, plane, side3 ? fragment1 : fragment2, side3 ? fragment2 : fragment1);
                    }
                }
            }

            // Empty halves are dropped, so the result holds one or two fragments.
            var newFragments = new List<FragmentData>();
            if (fragment1.triangles.Count > 0) {
                newFragments.Add(fragment1);
            }
            if (fragment2.triangles.Count > 0) {
                newFragments.Add(fragment2);
            }
            return newFragments;
        }

        /// <summary>
        /// The lone vertex keeps one triangle with the two cut points on its side. The other side
        /// gets the remaining quad as two triangles sharing the cut edge, all in the input winding.
        /// </summary>
        private static void SplitTriangle(Vector3 point1, Vector3 point2, Vector3 point3, Plane plane, FragmentData fragment1, FragmentData fragment2) {
            // We assume that point1 is isolated on a side
            Vector3 newPoint1 = FindCut(point1, point2, plane);
            Vector3 newPoint2 = FindCut(point1, point3, plane);
            fragment1.AddTriangle(new Triangle(point1, newPoint1, newPoint2));
            fragment2.AddTriangle(new Triangle(newPoint1, point2, point3));
            fragment2.AddTriangle(new Triangle(point3, newPoint2, newPoint1));
        }

        private static ShatteredTileFragment SpawnShatteredTileFragment(FragmentData fragment, Vector3 velocity, DamageRecord damageRecord = null) {
            var tileFragment = VoSingleton<FightManager>.I.effects.shatteredTileFragmentPrefabPool.Spawn<ShatteredTileFragment>();
            tileFragment.Show(fragment.center, CreateMesh(fragment, fragment.center + velocity * 1f / 60f), velocity, damageRecord);
            return tileFragment;
        }

        private static Mesh CreateMesh(FragmentData fragment, Vector3 center) {

            var vertices = new List<Vector3>();

            // Corners shared by neighbouring triangles are merged into one vertex by
            // GetOrAddVertexToList, so RecalculateNormals averages across them.
            int[] triangles = new int[3 * fragment.triangles.Count];

            for (int i = 0; i < fragment.triangles.Count; i++) {
                triangles[3 * i + 0] = GetOrAddVertexToList(vertices, fragment.triangles[i].point1 - center);
                triangles[3 * i + 1] = GetOrAddVertexToList(vertices, fragment.triangles[i].point2 - center);
                triangles[3 * i + 2] = GetOrAddVertexToList(vertices, fragment.triangles[i].point3 - center);
            }

            var mesh = new Mesh() {
                vertices = vertices.ToArray(),
                triangles = triangles,
            };
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// This is a linear search, so building a mesh is quadratic in vertex count; Unity's
        /// Vector3 == treats nearly equal points as equal, merging cut points that coincide.
        /// </summary>
        private static int GetOrAddVertexToList(List<Vector3> list, Vector3 vertex) {
            for (int i = 0; i < list.Count; i++) {
                if (vertex == list[i]) {
                    return i;
                }
            }
            list.Add(vertex);
            return list.Count - 1;
        }

        private static Vector3 FindCut(Vector3 v1, Vector3 v2, Plane plane) {
            // The endpoints lie on opposite sides, so the ray from v1 meets the plane between
            // them; Ray normalizes its direction, and GetPoint uses the distance Raycast returns
            // along it.
            var line = new Ray(v1, v2 - v1);
            plane.Raycast(line, out float enter);
            return line.GetPoint(enter);
        }
    }
}
