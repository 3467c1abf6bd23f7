/*
 * Tiles the generator's soft outline with Penrose P3 thin and thick rhombs, growing outward from
 * one seed rhomb. Rhombs are built in internal units and share Corner objects keyed by rounded
 * position. Each Corner tracks the two lines that bound its unfilled gap. GenerateOutlines keeps
 * taking pending corners inside the outline, and SolveCorner lays rhombs against each gap,
 * matching side labels, until the gap closes. A corner that cannot be closed restarts the whole
 * tiling, and finished rhombs are scaled back to generator units.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Galnefen;
using System;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_PenroseP3 : ScalePattern
    {
        /// <summary>
        /// Internal side length of every rhomb; all tiling math runs in these units.
        /// </summary>
        private const float kSideLength = 100;
        /// <summary>
        /// Converts internal units to output units and depends on sideScale being set first; with
        /// p3SideScale 20 it is 0.2, so a side of 100 becomes 20.
        /// </summary>
        private float resultScale => sideScale/kSideLength;

        #region Tiling Logic

        /// <summary>
        /// Side labels: a side is laid against a side of the same letter and opposite sex; None
        /// pairs only with None.
        /// </summary>
        public enum SideId
        {
            None,
            A_Male,
            A_Female,
            B_Male,
            B_Female,
        }

        /// <summary>
        /// One rhomb type: ids gives the label of each side in walk order, and angles gives the
        /// heading turn made after each side.
        /// </summary>
        public class ShapeDef
        {
            public SideId[] ids { get; private set; }
            public float[] angles { get; private set; }

            public ShapeDef(SideId[] ids, float[] angles)
            {
                this.ids = ids;
                this.angles = angles;
            }
        }

        private List<Shape> shapes = new();

        /// <summary>
        /// Prefers a pending corner that has lines and an open gap under 90 degrees, otherwise
        /// takes the first pending corner; pendingCorners must not be empty. Lines always arrive in
        /// pairs, so any corner with lines has both pending lines set for IsAcute.
        /// </summary>
        private Corner GetNextPendingCorner()
        {
            foreach (Corner corner in pendingCorners)
            {
                if (corner.hasLines && corner.IsAcute())
                {
                    return corner;
                }
            }

            return pendingCorners[0];
        }

        /// <summary>
        /// Walks four sides from position at the given heading, each kSideLength long, turning
        /// after each side; startIndex picks which side of shapeDef is laid first. Returns null and
        /// attaches nothing when any side would point into a corner's filled region or touch a
        /// solved corner.
        /// </summary>
        private Shape AddShape(Vector2 position, float angle, ShapeDef shapeDef, int startIndex=0)
        {
            Shape shape = new Shape(4, position, angle);

            Vector2 nextPosition = position;
            float nextAngle = angle;

            Corner[] corners = new Corner[4];
            for (int i = 0; i < 4; i++)
            {
                int cornerIndex = (i + startIndex).Wrap(0, 4);
                int hashCode = Corner.GetHashCode(nextPosition);
                Corner corner;
                // Corners are shared across shapes by rounded position. Only newly created corners
                // inside the outline are queued, so growth stops past the edge.
                if (!cornerDict.ContainsKey(hashCode))
                {
                    corner = new Corner(nextPosition);
                    cornerDict[hashCode] = corner;
                    if (IsContained(nextPosition))
                    {
                        pendingCorners.Add(corner);
                    }
                }
                else
                {
                    corner = cornerDict[hashCode];
                }

                corners[cornerIndex] = corner;

                // The thin rhomb turns 36, 144, 36, 144 and the thick one 72, 108, 72, 108; both
                // total 360, so the walk returns to its start.
                nextPosition += VoHelp2D.GetVector(nextAngle, kSideLength);
                nextAngle += shapeDef.angles[cornerIndex];
            }

            bool isValid = true;
            for (int i = 0; i < 4; i++)
            {
                int sideIndex = (i + startIndex).Wrap(0, 4);
                Line line = new Line();
                line.shape = shape;
                line.id = shapeDef.ids[sideIndex];
                line.cornerA = corners[sideIndex];
                // Side k runs from corner k to corner k+1, so each corner ends one side and starts
                // the next.
                line.cornerB = corners[(sideIndex+1).Wrap(0, 4)];

                // Both ends are checked before any corner changes, so a rejected shape leaves no
                // lines behind, though corners it created stay in cornerDict and pendingCorners.
                if (!line.cornerA.IsValidNewAngle(line.GetRelativeAngle(line.cornerA)))
                {
                    isValid = false;
                }
                if (!line.cornerB.IsValidNewAngle(line.GetRelativeAngle(line.cornerB)))
                {
                    isValid = false;
                }

                shape.lines[sideIndex] = line;
            }

            if (isValid)
            {
                // Every side is added to its end corner before any side is added to its start
                // corner. Each corner thus receives this shape's incoming side and then its
                // outgoing side as one pair, which is how AddLine pairs them.
                for (int i = 0; i < 4; i++)
                {
                    int sideIndex = (i + startIndex).Wrap(0, 4);
                    Line line = shape.lines[sideIndex];
                    line.cornerB.AddLine(line);
                }
                for (int i = 0; i < 4; i++)
                {
                    int sideIndex = (i + startIndex).Wrap(0, 4);
                    Line line = shape.lines[sideIndex];
                    line.cornerA.AddLine(line);
                }

                return shape;
            }

            return null;
        }

        /// <summary>
        /// Lays the side of shapeDef whose label matches the line's first, starting at the line's
        /// cornerB and heading back toward cornerA, so the new side lies on the line in reverse and
        /// shares both its corners.
        /// </summary>
        private Shape AddShape(Line attachToLine, ShapeDef shapeDef)
        {
            SideId matchingSideId = GetMatchingSide(attachToLine.id);
            int startIndex = -1;
            for (int i = 0; i < shapeDef.ids.Length; i++)
            {
                if (shapeDef.ids[i] == matchingSideId)
                {
                    startIndex = i;
                    break;
                }
            }

            return AddShape(attachToLine.cornerB.position,
                attachToLine.GetRelativeAngle(attachToLine.cornerB),
                shapeDef,
                startIndex);
        }

        /// <summary>
        /// Every corner created in the current attempt, keyed by Corner.GetHashCode of its
        /// position.
        /// </summary>
        private Dictionary<int, Corner> cornerDict = new();

        private List<Corner> pendingCorners = new();

        private void SolveCorner(Corner corner, ShapeDef shapeDef)
        {
            SolveCorner(corner, new ShapeDef[] { shapeDef });
        }   

        /// <summary>
        /// Adds shapes against pendingLine1 until the corner's gap closes, at most 20 of them. Each
        /// round shuffles the options and tries the first, then the second if the first does not
        /// fit. If neither fits, the loop stops with the corner unsolved, which the caller treats
        /// as a failed attempt.
        /// </summary>
        private void SolveCorner(Corner corner, ShapeDef[] optionsList)
        {
            int safety = 20;
            while (!corner.isSolved && safety > 0)
            {
                safety--;
                Line pendingLine1 = corner.pendingLine1;
                ShapeDef[] shuffledOptions = VoHelp.ShuffleList(optionsList);
                Shape newShape = AddShape(pendingLine1, shuffledOptions[0]);
                if (newShape is null && shuffledOptions.Length > 1)
                {
                    newShape = AddShape(pendingLine1, shuffledOptions[1]);
                }

                if (newShape is null)
                {
                    break;
                }
                shapes.Add(newShape);
            }

            if (safety <= 0)
            {
                Debug.LogWarning("Failed to solve");
            }
        }

        #endregion

        /// <summary>
        /// Tiling positions are in internal units, so they are scaled into generator units before
        /// testing against the outline.
        /// </summary>
        private bool IsContained(Vector2 position) => VoHelp2D.IsPointInPolygon(position*resultScale, outline);
        bool IsMatch(SideId id1, SideId id2) => id1 switch
        {
            SideId.A_Male => id2 == SideId.A_Female,
            SideId.A_Female => id2 == SideId.A_Male,
            SideId.B_Male => id2 == SideId.B_Female,
            SideId.B_Female => id2 == SideId.B_Male,
            _ => id2 == SideId.None,
        };
        SideId GetMatchingSide(SideId id) => id switch
        {
            SideId.A_Male => SideId.A_Female,
            SideId.A_Female => SideId.A_Male,
            SideId.B_Male => SideId.B_Female,
            SideId.B_Female => SideId.B_Male,
            _ => SideId.None,
        };

        /// <summary>
        /// A vertex of the tiling. Lines arrive in pairs, one pair per shape that touches it.
        /// pendingLine1 and pendingLine2 bound the still-open gap, and the corner is solved once
        /// shapes fill all the way round.
        /// </summary>
        private class Corner
        {
            bool waitingForPair;

            public Vector2 position { get; private set; }
            public bool isSolved { get; private set; }
            public Line pendingLine1 { get; private set; }
            public Line pendingLine2 { get; private set; }

            public List<Line> lines { get; private set; }

            public bool hasLines => lines.Count > 0;

            public Corner(Vector2 position)
            {
                this.position = position;
                lines = new List<Line>();
                isSolved = false;
            }

            /// <summary>
            /// The first line of a pair only sets waitingForPair; the second does the bookkeeping
            /// together with the pair's first line, the last entry in lines.
            /// </summary>
            public void AddLine(Line newLine)
            {
                if (isSolved)
                {
                    Debug.LogError(string.Format("Adding {0} to solved corner {1}", newLine, this));
                } 
                
                if (!waitingForPair)
                {
                    waitingForPair = true;
                }
                else
                {
                    Line lastLine = lines[lines.Count - 1];
                    // First shape at this corner: its two sides become the gap's bounds.
                    if (pendingLine1 is null && pendingLine2 is null)
                    {
                        pendingLine1 = lastLine;
                        pendingLine2 = newLine;
                    }
                    else
                    {
                        // A later shape shares one side with a bound, and that bound moves to the
                        // shape's other side, so the bounds keep enclosing the open gap.
                        if (pendingLine1.DoesMatch(newLine))
                        {
                            pendingLine1 = lastLine;
                        }
                        else if (pendingLine1.DoesMatch(lastLine))
                        {
                            pendingLine1 = newLine;
                        }

                        if (pendingLine2.DoesMatch(newLine))
                        {
                            pendingLine2 = lastLine;
                        }
                        else if (pendingLine2.DoesMatch(lastLine))
                        {
                            pendingLine2 = newLine;
                        }

                        // Both bounds now lie on the new shape's own pair, which happens only when
                        // its two sides covered both old bounds, leaving no gap.
                        if (pendingLine1 == newLine && pendingLine2 == lastLine)
                        {
                            isSolved = true;
                        }
                        else if (pendingLine1 == lastLine && pendingLine2 == newLine)
                        {
                            isSolved = true;
                        }
                    }

                    waitingForPair = false;
                }
                lines.Add(newLine);
            }

            /// <summary>
            /// Rejects any side at a solved corner and any side pointing into the filled region,
            /// which runs from angle2 round to angle1. Angles are rounded to whole degrees, and the
            /// bound directions themselves pass. Example: bounds at 0 and 90 lift angle1 to 360, so
            /// 45 and 90 pass and 100 fails.
            /// </summary>
            public bool IsValidNewAngle(float angle)
            {
                if (isSolved)
                {
                    return false;
                }

                if (pendingLine1 is null || pendingLine2 is null)
                {
                    return true;
                }

                int newAngleInt = Mathf.RoundToInt(angle);
                int angle1Int= Mathf.RoundToInt(pendingLine1.GetRelativeAngle(this));
                int angle2Int = Mathf.RoundToInt(pendingLine2.GetRelativeAngle(this));

                if (angle1Int < angle2Int)
                {
                    angle1Int += 360;
                }

                if (newAngleInt > angle2Int && newAngleInt < angle1Int)
                {
                    return false;
                }

                // Retests with the angle shifted by a full turn, for directions that fall into the
                // region only after wrapping.
                newAngleInt += 360;

                if (newAngleInt > angle2Int && newAngleInt < angle1Int)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Measures the open gap from pendingLine1 round to pendingLine2; both bounds must be
            /// set.
            /// </summary>
            public bool IsAcute()
            {
                float angle1 = pendingLine1.GetRelativeAngle(this);
                float angle2 = pendingLine2.GetRelativeAngle(this);

                if (angle2 < angle1)
                {
                    angle2 += 360;
                }

                return angle2-angle1 < 90;
            }

            public void DrawGizmos(Transform transform)
            {
                Gizmos.color = isSolved ? Color.blue : Color.yellow;
                Gizmos.DrawWireSphere(transform.TransformPoint(position), 10);

                if (isSolved || pendingLine1 is null || pendingLine2 is null)
                {
                    return;
                }

                Gizmos.color = Color.white;

                Gizmos.color = Color.black;
            }

            public override string ToString()
            {
                return string.Format("({0}, {1} / {2})", Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y), GetHashCode());
            }

            public override int GetHashCode()
            {
                return GetHashCode(position);
            }

            /// <summary>
            /// Rounds each coordinate to thousandths before hashing, so positions reached by
            /// different walks that differ only by float error share one key.
            /// </summary>
            public static int GetHashCode(Vector2 position)
            {
                return Tuple.Create<float, float>(Mathf.RoundToInt(1000*position.x)+1073741824f, Mathf.RoundToInt(1000*position.y)+1073741824f).GetHashCode();
            }
        }

        private class Line
        {
            public SideId id;
            public Corner cornerA;
            public Corner cornerB;
            public Shape shape;

            public float angle => VoHelp2D.GetAngle(cornerB.position-cornerA.position);
            public bool DoesMatch(Line otherLine) => (cornerA == otherLine.cornerA && cornerB == otherLine.cornerB) || (cornerA == otherLine.cornerB && cornerB == otherLine.cornerA);

            /// <summary>
            /// Direction leaving the given corner along this line: unchanged from cornerA, turned
            /// 180 degrees from cornerB; any other corner logs an error and yields 0.
            /// </summary>
            public float GetRelativeAngle(Corner corner)
            {
                if (corner == cornerA)
                {
                    return angle;
                }
                else if (corner == cornerB)
                {
                    return (angle + 180).WrapAngle();
                }
                Debug.LogError(string.Format("Corner {0} is not part of line {1}", corner, this));
                return 0;
            }

            public override string ToString()
            {
                return string.Format("Line[{0}<->{1} {2}°]", cornerA, cornerB, angle);
            }

            public void DrawGizmos(Transform transform, Vector2 shapeCenter)
            {
                Gizmos.color = id switch
                {
                    SideId.A_Female => Color.Lerp(Color.red, Color.white, 0.75f),
                    SideId.A_Male => Color.Lerp(Color.red, Color.black, 0),
                    SideId.B_Female => Color.Lerp(Color.green, Color.white, 0.75f),
                    SideId.B_Male => Color.Lerp(Color.green, Color.black, 0),
                    _ => Color.black,
                };


                // Ends are pulled 5% toward the shape centre, so two shapes sharing an edge draw
                // separate lines.
                Gizmos.DrawLine(transform.TransformPoint(Vector2.Lerp(cornerA.position, shapeCenter, 0.05f)), transform.TransformPoint(Vector2.Lerp(cornerB.position, shapeCenter, 0.05f)));
            }
        }

        private class Shape
        {
            public Vector2 position;
            public float angle;

            public Line[] lines;
            public Shape[] attachedShapes;

            public Shape(int numSides, Vector2 position, float angle)
            {
                this.position = position;
                this.angle = angle;
                lines = new Line[numSides];
                attachedShapes = new Shape[numSides];
            }

            public void DrawGizmos(Transform transform)
            {
                Vector2 center = Vector2.zero;
                float num = 0;
                foreach (var line in lines)
                {
                    center += line.cornerA.position;
                    center += line.cornerB.position;
                    num += 2;
                }
                center /= num;

                foreach(var line in lines)
                {
                    line.DrawGizmos(transform, center);
                }
            }

            public List<Vector2> GetOutline(float scale)
            {
                List<Vector2> outline = new();
                foreach(var line in lines)
                {
                    outline.Add(line.cornerA.position*scale);
                }
                return outline;
            }
        }
        #region Test

        [Range(0,20)]
        public int showCorner = 0;

        [Range(-180,180)]
        public float testAngle = 0;

        private Vector2 origin;
        List<Vector2> outline;
        float sideScale = 0;
        const int kIntScale = 10000;
        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            sideScale = generator.p3SideScale;

            // Origin moves into internal units; for example, (50, 30) at resultScale 0.2 becomes
            // (250, 150).
            origin = generator.origin/resultScale;
            outline = new List<Vector2>(generator.softOutline.points);
            
            if (!IsContained(origin))
            {
                Debug.LogError(string.Format("Origin ({0}) is not contained in outline", origin));
                return new();
            }

            ShapeDef shapeDefA = new ShapeDef(new SideId[] {
                        SideId.A_Male,
                        SideId.A_Female,
                        SideId.B_Female,
                        SideId.B_Male,
                    }, new float[] {
                        36,
                        144,
                        36,
                        144,
                    });

            ShapeDef shapeDefB = new ShapeDef(new SideId[] {
                        SideId.A_Female,
                        SideId.B_Female,
                        SideId.B_Male,
                        SideId.A_Male,
                    }, new float[] {
                        72,
                        108,
                        72,
                        108,
                    });

            ShapeDef[] options = new ShapeDef[] { shapeDefA, shapeDefB };

            bool didFail = false;
            int retryCount = 0;
            // Each attempt starts from empty state with a random seed shape, and it is retried
            // when a corner cannot be closed.
            do
            {
                shapes = new();
                cornerDict = new();
                pendingCorners = new();

                didFail = false;
                ShapeDef baseShape = Random.value < 0.5f ? shapeDefA : shapeDefB;

                Vector2 adjustedOrigin = new Vector2(Mathf.Floor(origin.x), Mathf.Floor(origin.y));
                Shape newShape = AddShape(adjustedOrigin, generator.angle, baseShape);
                shapes.Add(newShape);

                int infiniteLoopPreventer = 0;
                didFail = false;
                // Processes pending corners until none are left, at most kIntScale of them.
                while (pendingCorners.Count > 0 && infiniteLoopPreventer < kIntScale)
                {
                    Corner corner = GetNextPendingCorner();
                    if (corner.hasLines)
                    {
                        // The first corner is filled only with copies of the seed shape; later
                        // corners may use either rhomb.
                        if (infiniteLoopPreventer == 0)
                        {
                            SolveCorner(corner, baseShape);
                        }
                        else
                        {
                            SolveCorner(corner, options);
                        }

                        // One unclosable corner abandons the whole attempt.
                        if (!corner.isSolved)
                        {
                            didFail = true;
                            break;
                        }
                    }
                    else
                    {
                        // A corner without lines came only from a rejected shape; removing it from
                        // cornerDict lets a later shape create it again and queue it afresh.
                        cornerDict.Remove(corner.GetHashCode());
                    }
                    pendingCorners.Remove(corner);
                    infiniteLoopPreventer++;
                }

                // Hitting the loop cap logs an error and keeps the partial tiling without further
                // retries.
                if (infiniteLoopPreventer >= kIntScale)
                {
                    Debug.LogError("Infinite Loop");
                    break;
                }

                retryCount++;
            }
            while (didFail && retryCount < 50);

            if (retryCount >= 50)
            {
                shapes.Clear();
                Debug.LogError("Too many failures");
            }

            // Each rhomb outline is scaled back to generator units.
            List<List<Vector2>> vertices = new();
            foreach (Shape shape in shapes)
            {
                vertices.Add(shape.GetOutline(resultScale));
            }
            return vertices;
        }

        #endregion
    }
}
