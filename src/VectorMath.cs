using Microsoft.Xna.Framework;
using System;

namespace MonoProtoFramework
{
    /// <summary>
    /// Provides a set of static (shared in some languages) methods for
    /// common vector operations.
    /// </summary>
    public static class VectorMath
    {
        /// <summary>
        /// Given a length and an angle (in radians), returns the horizontal
        /// component of a vector of the specified length and angle with the horizontal axis.
        /// </summary>
        /// <param name="length">The length of the vector.</param>
        /// <param name="angle">The angle (in radians) that the vector makes 
        /// to the horizontal axis, in a counter-clockwise direction.</param>
        /// <returns>The component of the vector on the horizonal axis.</returns>
        public static float GetXComponent(float length, float angle)
        {
            return length * (float)Math.Cos(angle);
        }

        /// <summary>
        /// Given a length and an angle (in radians), returns the vertical
        /// component of a vector of the specified length and angle with the horizontal axis.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <param name="angle">The angle.</param>
        /// <returns>The vertical component.</returns>
        public static float GetYComponent(float length, float angle)
        {
            return length * (float)Math.Sin(angle);
        }

        public static Vector2 Move(float angle, float distance)
        {
            // Unit direction scaled by distance; the result is an offset from the origin, not a
            // point moved from anywhere.
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * distance;
        }

        public static void Move(ref Vector2 vector, float angle, float distance)
        {
            // Adds the offset in place, so repeated calls accumulate; angle is in radians.
            vector += new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * distance;
        }

        /// <summary>
        /// Converts a vector of a given length and angle to an XNA vector.
        /// </summary>
        /// <param name="length">The length of the vector.</param>
        /// <param name="angle">The angle (in radians) that the vector makes to
        /// the horizontal axis, in a counter-clockwise direction.</param>
        /// <returns></returns>
        public static Vector2 GetVectorForAngleInRadiansAndLength(float length, float angle)
        {
            return new Vector2(GetXComponent(length, angle),
                               GetYComponent(length, angle));
        }
        public static Vector2 GetVectorForAngleInDegreesAndLength(float length, float angle)
        {
            // Angle is in degrees here and is converted once per component before use.
            return new Vector2(GetXComponent(length, VectorMath.ConvertAngleToRadians(angle)),
                               GetYComponent(length, VectorMath.ConvertAngleToRadians(angle)));
        }


        /// <summary>
        /// Given a circle's center and an angle in degrees, gets the position
        /// on the circle at that angle.
        /// </summary>
        /// <param name="center">The position of the circle's center.</param>
        /// <param name="angleInDegrees">The angle of the position on the circle.</param>
        /// <param name="radius">The radius of the circle.</param>
        /// <returns>The position on the circle.</returns>
        public static Vector2 GetPositionOnCircle(Vector2 center, float angleInDegrees, float radius)
        {
            Vector2 position = new Vector2();
            // Degrees, not radians, unlike Move and GetXComponent; 90 puts the point at center
            // plus (0, radius), which is below the center in screen coordinates where Y grows
            // downward.
            float angleInRadians = ConvertAngleToRadians(angleInDegrees);
            position.X = center.X + (float)Math.Cos(angleInRadians) * radius;
            position.Y = center.Y + (float)Math.Sin(angleInRadians) * radius;

            return position;
        }

        /// <summary>
        /// Determines whether or not a position exists within the bounds of a circle.
        /// </summary>
        /// <param name="center">The circle's center.</param>
        /// <param name="radius">The circle's radius.</param>
        /// <param name="position">The position to check.</param>
        /// <returns>True if inclusive, false if not.</returns>
        public static bool IsPositionInCircle(Vector2 center, float radius, Vector2 position)
        {
            // Cheap rejections first: if either axis distance exceeds the radius, the point cannot
            // be inside, so no squaring is needed.
            float xdistocenter = Math.Abs(position.X - center.X);
            if (xdistocenter > radius)
            {
                return false;
            }

            float ydistocenter = Math.Abs(position.Y - center.Y);
            if (ydistocenter > radius)
            {
                return false;
            }
            // If the Manhattan distance is within the radius, the Euclidean distance is too, so
            // this accepts points near the center early. Example: radius 5, offsets 2 and 2 give 4
            // <= 5.
            if (xdistocenter + ydistocenter <= radius)
            {
                return true;
            }


            // Compares squared values to avoid a square root; points exactly on the edge count as
            // inside.
            return ((xdistocenter * xdistocenter) + (ydistocenter * ydistocenter)) <= (radius * radius);
        }

        /// <summary>
        /// Converts an angle (in degrees) to an angle (in radians).
        /// </summary>
        /// <param name="angle">An angle, in degrees.</param>
        /// <returns>An angle, in radians.</returns>
        public static float ConvertAngleToRadians(float angle)
        {
            // Approximates pi / 180. Example: 180 degrees gives about 3.14159.
            return .0174532925f * angle;
        }

        /// <summary>
        /// Converts an angle (in radians) to an angle (in degrees).
        /// </summary>
        /// <param name="radians">An angle, in radians.</param>
        /// <returns>An angle, in degrees.</returns>
        public static float ConvertRadiansToAngle(float radians)
        {
            // Inverse of ConvertAngleToRadians, using the same constant so a round trip returns
            // close to the input.
            return (radians / .0174532925f);
        }

        /// <summary>
        /// Given an XNA vector, returns the angle this vector makes to the horizontal axis.
        /// </summary>
        /// <param name="vector2">The vector.</param>
        /// <returns>The angle, in degrees.</returns>
        public static float GetAngleForVectorInDegrees(Vector2 vector2, bool inversey = false)
        {
            float x = vector2.X;
            // Set inversey to flip Y for screen coordinates, where Y grows downward, so angles
            // read counter-clockwise on screen.
            float y = inversey ? -vector2.Y : vector2.Y;
            float angle = 0;

            // X within 1e-6 of zero is treated as vertical, avoiding division by a near-zero X in
            // the Atan calls below; a zero vector returns 0.
            if (Math.Abs(x) < Math.Pow(10, -6))
            {
                //tangent is 0/0
                if (Math.Abs(y) < Math.Pow(10, -6))
                {
                    angle = 0;
                }
                else if (y > 0)
                {
                    angle = 90;
                }
                else if (y < 0)
                {
                    angle = 270;
                }
            }
            else if (x > 0)
            {
                if (y >= 0)
                {
                    // First quadrant: Atan(y/x) is already in 0 to 90.
                    angle = (float)(180 * Math.Atan(y / x) / Math.PI);
                }
                else if (y < 0)
                {
                    // Fourth quadrant: Atan gives a negative angle, and adding 360 maps it into
                    // 270 to 360. Example: (1, -1) gives -45 + 360 = 315.
                    angle = (float)((180 * Math.Atan(y / x) / Math.PI) - -360);
                }
            }
            else if (x < 0)
            {
                if (y >= 0)
                {
                    // Second quadrant: -y/x is positive, so this gives 180 minus the reference
                    // angle. Example: (-1, 1) gives 180 - 45 = 135.
                    angle = (float)(180 - (180 * Math.Atan(-y / x) / Math.PI));
                }
                else if (y < 0)
                {
                    // Third quadrant, which works out to 180 plus Atan(y/x). Example: (-1, -1)
                    // gives 180 + 45 = 225. The result is always within [0, 360).
                    angle = (float)(-180 - -180 * Math.Atan(y / x) / Math.PI - -360);
                }
            }

            return angle;
        }

        public static float AngleBetween(Vector2 a, Vector2 b)
        {
            // Returns radians in (-pi, pi], measured from a toward b, unlike the degree results of
            // GetAngleForVectorInDegrees.
            return (float)Math.Atan2(b.Y - a.Y, b.X - a.X);
        }




        /// <summary>
        /// Given a length vector of "t", interpolates along a bezier with points 
        /// p0, p1, p2, p3.  
        /// </summary>
        /// <param name="t">A value from [0, 1)</param>
        /// <param name="p0">The first point of the bezier.</param>
        /// <param name="p1">The second point of the bezier.</param>
        /// <param name="p2">The third point of the bezier.</param>
        /// <param name="p3">The fourth point of the bezier.</param>
        /// <returns></returns>
        public static Vector2 GetPointOnBezierSpline(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            //The below is "unrolled" from a simple matrix multiplication and
            //vector calculation into the simple below.
            float cx = 3.0f * (p1.X - p0.X);
            // Cubic polynomial coefficients, so the result is a*t^3 + b*t^2 + c*t + p0; t = 0
            // gives p0 and t = 1 gives p3.
            float cy = 3.0f * (p1.Y - p0.Y);
            float bx = 3.0f * (p2.X - p1.X) - cx;
            float by = 3.0f * (p2.Y - p1.Y) - cy;
            float ax = p3.X - p0.X - cx - bx;
            float ay = p3.Y - p0.Y - cy - by;

            float tcube = t * t * t;
            float tsquared = t * t;

            float resultx = ax * tcube + bx * tsquared + cx * t + p0.X;
            float resulty = ay * tcube + by * tsquared + cy * t + p0.Y;

            return new Vector2(resultx, resulty);
        }

        /// <summary>
        /// B1 must be the minimum corner and B2 the maximum corner on every axis. Hit is only
        /// written when the method returns true.
        /// </summary>
        public static bool CheckLineBox(Vector3 B1, Vector3 B2, Vector3 L1, Vector3 L2, ref Vector3 Hit)
        {
            // Rejects the segment if both endpoints lie beyond the same face.
            if (L2.X < B1.X && L1.X < B1.X) return false;
            if (L2.X > B2.X && L1.X > B2.X) return false;
            if (L2.Y < B1.Y && L1.Y < B1.Y) return false;
            if (L2.Y > B2.Y && L1.Y > B2.Y) return false;
            if (L2.Z < B1.Z && L1.Z < B1.Z) return false;
            if (L2.Z > B2.Z && L1.Z > B2.Z) return false;
            // A start point strictly inside the box is reported as the hit itself.
            if (L1.X > B1.X && L1.X < B2.X &&
                L1.Y > B1.Y && L1.Y < B2.Y &&
                L1.Z > B1.Z && L1.Z < B2.Z)
            {
                Hit = L1;
                return (true);
            }
            // Tries the min faces, then the max faces, stopping at the first face whose crossing
            // lies within that face. This is not necessarily the crossing nearest L1. Hit may be
            // overwritten by a failed candidate before a later one succeeds.
            if ((GetIntersection(L1.X - B1.X, L2.X - B1.X, L1, L2, ref Hit) && InBox(Hit, B1, B2, 1))
                || (GetIntersection(L1.Y - B1.Y, L2.Y - B1.Y, L1, L2, ref Hit) && InBox(Hit, B1, B2, 2))
                || (GetIntersection(L1.Z - B1.Z, L2.Z - B1.Z, L1, L2, ref Hit) && InBox(Hit, B1, B2, 3))
                || (GetIntersection(L1.X - B2.X, L2.X - B2.X, L1, L2, ref Hit) && InBox(Hit, B1, B2, 1))
                || (GetIntersection(L1.Y - B2.Y, L2.Y - B2.Y, L1, L2, ref Hit) && InBox(Hit, B1, B2, 2))
                || (GetIntersection(L1.Z - B2.Z, L2.Z - B2.Z, L1, L2, ref Hit) && InBox(Hit, B1, B2, 3)))
                return (true);

            return (false);
        }

        private static bool GetIntersection(float fDst1, float fDst2, Vector3 P1, Vector3 P2, ref Vector3 Hit)
        {
            // Distances with a product >= 0 lie on the same side of the plane, or one of them is
            // on it, so a segment that only touches the plane is not a crossing.
            if ((fDst1 * fDst2) >= 0.0f) return false;
            if (fDst1 == fDst2) return false;
            // Linear interpolation to the zero crossing. Example: distances -1 and 3 give t =
            // 0.25.
            Hit = P1 + (P2 - P1) * (-fDst1 / (fDst2 - fDst1));
            return true;
        }

        /// <summary>
        /// Axis 1, 2 and 3 mean the hit lies on an X, Y or Z face respectively; only the other two
        /// coordinates are tested, strictly inside.
        /// </summary>
        private static bool InBox(Vector3 Hit, Vector3 B1, Vector3 B2, int Axis)
        {
            if (Axis == 1 && Hit.Z > B1.Z && Hit.Z < B2.Z && Hit.Y > B1.Y && Hit.Y < B2.Y) return true;
            if (Axis == 2 && Hit.Z > B1.Z && Hit.Z < B2.Z && Hit.X > B1.X && Hit.X < B2.X) return true;
            if (Axis == 3 && Hit.X > B1.X && Hit.X < B2.X && Hit.Y > B1.Y && Hit.Y < B2.Y) return true;
            return false;
        }


        /// <summary>
        /// The 2D version of the Vector3 overload, with the same corner ordering and face order.
        /// </summary>
        public static bool CheckLineBox(Vector2 B1, Vector2 B2, Vector2 L1, Vector2 L2, ref Vector2 Hit)
        {
            if (L2.X < B1.X && L1.X < B1.X) return false;
            if (L2.X > B2.X && L1.X > B2.X) return false;
            if (L2.Y < B1.Y && L1.Y < B1.Y) return false;
            if (L2.Y > B2.Y && L1.Y > B2.Y) return false;
            if (L1.X > B1.X && L1.X < B2.X &&
                L1.Y > B1.Y && L1.Y < B2.Y)
            {
                Hit = L1;
                return (true);
            }
            if ((GetIntersection(L1.X - B1.X, L2.X - B1.X, L1, L2, ref Hit) && InBox(Hit, B1, B2, 1))
            || (GetIntersection(L1.Y - B1.Y, L2.Y - B1.Y, L1, L2, ref Hit) && InBox(Hit, B1, B2, 2))
            || (GetIntersection(L1.X - B2.X, L2.X - B2.X, L1, L2, ref Hit) && InBox(Hit, B1, B2, 1))
            || (GetIntersection(L1.Y - B2.Y, L2.Y - B2.Y, L1, L2, ref Hit) && InBox(Hit, B1, B2, 2)))
                return (true);

            return (false);
        }

        private static bool GetIntersection(float fDst1, float fDst2, Vector2 P1, Vector2 P2, ref Vector2 Hit)
        {
            if ((fDst1 * fDst2) >= 0.0f) return false;
            if (fDst1 == fDst2) return false;
            Hit = P1 + (P2 - P1) * (-fDst1 / (fDst2 - fDst1));
            return true;
        }

        private static bool InBox(Vector2 Hit, Vector2 B1, Vector2 B2, int Axis)
        {
            if (Axis == 1 && Hit.Y > B1.Y && Hit.Y < B2.Y) return true;
            if (Axis == 2 && Hit.X > B1.X && Hit.X < B2.X) return true;
            return false;
        }

        public static Vector2 GetPerpendicularVector(Vector2 direction)
        {
            // Rotates 90 degrees: (1, 0) becomes (0, 1). Length is preserved.
            return new Vector2(-direction.Y, direction.X);
        }

        /// <summary>
        /// Steps an angle in degrees toward endvalue by increment, taking the shorter way around.
        /// Inputs are expected in [0, 360).
        /// </summary>
        public static float RotateTowardsEndValue(float initialvalue, float endvalue, float increment)
        {
            if (Math.Abs(endvalue - initialvalue) < 180)
            {
                // Snaps to the target when it is within one step, preventing oscillation around
                // it.
                if (Math.Abs(endvalue - initialvalue) < increment)
                {
                    return endvalue;
                }
                else if (endvalue > initialvalue)
                {
                    return initialvalue + increment;
                }
                else
                {
                    return initialvalue - increment;
                }
            }
            else
            {
                // The difference is 180 or more, so going the other way around is shorter; snap
                // when within one step across the wrap. Example: from 350 to 5 with increment 20,
                // the gap is 345 > 340, so 5 is returned.
                if (Math.Abs(endvalue - initialvalue) > (360 - increment))
                {
                    return endvalue;
                }
                else
                {
                    float nextstep = 0f;
                    if (endvalue > initialvalue)
                    {
                        // Moves away from the larger value numerically, which is toward it through
                        // the 0/360 wrap.
                        nextstep = initialvalue - increment;
                    }
                    else
                    {
                        nextstep = initialvalue + increment;
                    }

                    // Wraps the result back into [0, 360].
                    if (nextstep > 360f)
                    {
                        nextstep -= 360f;
                    }
                    else if (nextstep < 0f)
                    {
                        nextstep += 360f;
                    }
                    return nextstep;
                }
            }
        }




        /// <summary>
        /// Reports true only when the direction cross product is exactly zero; ptIntersection is
        /// never written.
        /// </summary>
        public static bool AreLinesParallel(Vector2 L1V1, Vector2 L1V2, Vector2 L2V1, Vector2 L2V2, ref Vector2 ptIntersection)
        {
            double denominator = ((L2V2.Y - L2V1.Y) * (L1V2.X - L1V1.X)) - ((L2V2.X - L2V1.X) * (L1V2.Y - L1V1.Y));
            if (denominator == 0) return true;
            return false;
        }

        /// <summary>
        /// Determines if two line segments intersect.
        /// </summary>
        /// <param name="L1V1">The start point of the first line segment.</param>
        /// <param name="L1V2">The end point of the first line segment.</param>
        /// <param name="L2V1">The start point of the second line segment.</param>
        /// <param name="L2V2">The end point of the second line segment.</param>
        /// <returns>True if the two line segments intersect, and false otherwise.</returns>
        public static bool DoLinesIntersect(Vector2 L1V1, Vector2 L1V2, Vector2 L2V1, Vector2 L2V2)
        {
            // Cross product of the two directions; it is zero for parallel or degenerate segments.
            double denominator = ((L2V2.Y - L2V1.Y) * (L1V2.X - L1V1.X)) - ((L2V2.X - L2V1.X) * (L1V2.Y - L1V1.Y));

            double a = ((L2V2.X - L2V1.X) * (L1V1.Y - L2V1.Y)) - ((L2V2.Y - L2V1.Y) * (L1V1.X - L2V1.X));
            double b = ((L1V2.X - L1V1.X) * (L1V1.Y - L2V1.Y)) - ((L1V2.Y - L1V1.Y) * (L1V1.X - L2V1.X));

            // Parallel
            if (denominator == 0) return false;

            // Coincident
            if (a == 0 && b == 0)
            {
                return false;
            }

            // uA and uB are the parameters along the first and second segments; endpoints count as
            // touching.
            double uA = a / denominator;
            double uB = b / denominator;

            // lines intersect only if 0 ≤ uA ≤ 1 and 0 ≤ uB ≤ 1
            if (uA >= 0 && uA <= 1 && uB >= 0 && uB <= 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if two line segments intersect.
        /// </summary>
        /// <param name="L1V1">The start point of the first line segment.</param>
        /// <param name="L1V2">The end point of the first line segment.</param>
        /// <param name="L2V1">The start point of the second line segment.</param>
        /// <param name="L2V2">The end point of the second line segment.</param>
        /// <param name="ptIntersection">A reference to the intersection point.</param>
        /// <returns>True if the two line segments intersect, and false otherwise.</returns>
        public static bool DoLinesIntersect(Vector2 L1V1, Vector2 L1V2, Vector2 L2V1, Vector2 L2V2, ref Vector2 ptIntersection)
        {
            double denominator = ((L2V2.Y - L2V1.Y) * (L1V2.X - L1V1.X)) - ((L2V2.X - L2V1.X) * (L1V2.Y - L1V1.Y));

            double a = ((L2V2.X - L2V1.X) * (L1V1.Y - L2V1.Y)) - ((L2V2.Y - L2V1.Y) * (L1V1.X - L2V1.X));
            double b = ((L1V2.X - L1V1.X) * (L1V1.Y - L2V1.Y)) - ((L1V2.Y - L1V1.Y) * (L1V1.X - L2V1.X));

            // Parallel
            if (denominator == 0) return false;

            // Coincident
            if (a == 0 && b == 0)
            {
                return false;
            }

            double uA = a / denominator;
            double uB = b / denominator;

            // lines intersect only if 0 ≤ uA ≤ 1 and 0 ≤ uB ≤ 1
            if (uA >= 0 && uA <= 1 && uB >= 0 && uB <= 1)
            {
                // The point is built from the first segment using uA.
                ptIntersection.X = L1V1.X + (float)(uA * (L1V2.X - L1V1.X));
                ptIntersection.Y = L1V1.Y + (float)(uA * (L1V2.Y - L1V1.Y));
                return true;
            }

            return false;
        }





        /// <summary>
        /// Determines if two line segments intersect.
        /// </summary>
        /// <param name="L1V1">The start point of the first line segment.</param>
        /// <param name="L1V2">The end point of the first line segment.</param>
        /// <param name="L2V1">The start point of the second line segment.</param>
        /// <param name="L2V2">The end point of the second line segment.</param>
        /// <param name="lineintersect">Where, as a [0,1] percentage of the first
        /// line, did the two line segments intersect?</param>
        /// <param name="ptIntersection">A reference to the intersection point.</param>
        /// <returns>True if the two line segments intersect, and false otherwise.</returns>
        public static bool DoLinesIntersect(Vector2 L1V1, Vector2 L1V2, Vector2 L2V1, Vector2 L2V2, out double lineintersect, ref Vector2 ptIntersection)
        {
            double denominator = ((L2V2.Y - L2V1.Y) * (L1V2.X - L1V1.X)) - ((L2V2.X - L2V1.X) * (L1V2.Y - L1V1.Y));

            double a = ((L2V2.X - L2V1.X) * (L1V1.Y - L2V1.Y)) - ((L2V2.Y - L2V1.Y) * (L1V1.X - L2V1.X));
            double b = ((L1V2.X - L1V1.X) * (L1V1.Y - L2V1.Y)) - ((L1V2.Y - L1V1.Y) * (L1V1.X - L2V1.X));

            // Parallel
            lineintersect = -1;
            if (denominator == 0) return false;

            // Coincident
            if (a == 0 && b == 0)
            {
                return false;
            }

            double uA = a / denominator;
            double uB = b / denominator;

            // lines intersect only if 0 ≤ uA ≤ 1 and 0 ≤ uB ≤ 1
            if (uA >= 0 && uA <= 1 && uB >= 0 && uB <= 1)
            {
                ptIntersection.X = L1V1.X + (float)(uA * (L1V2.X - L1V1.X));
                ptIntersection.Y = L1V1.Y + (float)(uA * (L1V2.Y - L1V1.Y));
                lineintersect = uA;
                return true;
            }

            return false;
        }










        public static Vector3 GetVector3ForAngleInDegreesAndLength(int length, int angle)
        {
            // Maps the 2D angle onto the XZ plane with Y set to 0; integer degrees only.
            return new Vector3(GetXComponent(length, VectorMath.ConvertAngleToRadians(angle)),
                                0,
                                GetYComponent(length, VectorMath.ConvertAngleToRadians(angle)));
        }


        /// <summary>
        /// Tests the top, left, right and bottom edges in that order and returns the first hit, not
        /// necessarily the one nearest lineStart. A segment fully inside the box is not detected.
        /// </summary>
        public static bool FindBoxLineInteraction(Vector2 boxTopLeft, Vector2 boxBottomRight, Vector2 lineStart, Vector2 lineEnd, ref Vector2 whereithit)
        {
            if (DoLinesIntersect(boxTopLeft, new Vector2(boxBottomRight.X, boxTopLeft.Y), lineStart, lineEnd, ref whereithit))
                return true;
            if (DoLinesIntersect(boxTopLeft, new Vector2(boxTopLeft.X, boxBottomRight.Y), lineStart, lineEnd, ref whereithit))
                return true;
            if (DoLinesIntersect(new Vector2(boxBottomRight.X, boxTopLeft.Y), boxBottomRight, lineStart, lineEnd, ref whereithit))
                return true;
            if (DoLinesIntersect(new Vector2(boxTopLeft.X, boxBottomRight.Y), boxBottomRight, lineStart, lineEnd, ref whereithit))
                return true;
            return false;
        }

        /// <summary>
        /// Takes a moving vector, current velocity, and a destination and a constant and tweaks acceleration.
        /// </summary>
        /// <param name="current">The current position</param>
        /// <param name="destination">The destination position</param>
        /// <param name="velocity">The current velocity applied to the position</param>
        /// <param name="value">A constant, where 0 is constant acceleration and 1+ gets slower and slower over time.</param>
        /// <param name="elasticityStrength">The rate at which the velocity is added to the new value.  1 is instant.</param>
        /// <param name="maxSpeed">The fastest allowed movement through this method.</param>
        /// <param name="minSpeed">The slowest allowed movement through this method.</param>
        /// <returns>The new position.</returns>
        public static Vector2 VelocityMove(Vector2 current, Vector2 destination, ref Vector2 velocity, float value, float elasticityStrength = 1f, float maxSpeed = float.MaxValue, float minSpeed = 0)
        {
            return VelocityMove(current, destination, ref velocity, new Vector2(value), elasticityStrength, maxSpeed, minSpeed);
        }

        public static Vector2 VelocityMove(Vector2 current, Vector2 destination, ref Vector2 velocity, Vector2 value, float elasticityStrength = 1f, float maxSpeed = float.MaxValue, float minSpeed = 0)
        {
            //Elastic equation
            var a = velocity - (current - destination) * (value * value);
            var b = Vector2.One + value;
            // Blends toward the new velocity; an elasticityStrength of 1 replaces it outright.
            velocity += (a / (b * b) - velocity) * elasticityStrength;
            // A zero vector has no direction to normalize, so a stopped velocity is not raised
            // to minSpeed.
            if (minSpeed > 0f && velocity != Vector2.Zero && velocity.Length() < minSpeed)
            {
                velocity.Normalize();
                velocity *= minSpeed;
            }
            // The float.MaxValue default skips the length computation and the clamp.
            if (maxSpeed < float.MaxValue && velocity.Length() > maxSpeed)
            {
                velocity.Normalize();
                velocity *= maxSpeed;
            }

            return current + velocity;
        }

        public static float VelocityMove(float current, float destination, ref float velocity, float value, float velocityLimit = float.MaxValue, float elasticityStrength = 1f)
        {
            var a = velocity - (current - destination) * (value * value);
            var b = 1f + value;
            // Unlike the Vector2 overload, elasticityStrength scales the velocity directly instead
            // of blending with the old one.
            velocity = (a / (b * b)) * elasticityStrength;

            velocity = MathHelper.Clamp(velocity, -velocityLimit, velocityLimit);

            return current + velocity;
        }

        public static Point RoundToPoint(Vector2 v)
        {
            // Halves round away from zero: 2.5 becomes 3 and -2.5 becomes -3.
            return new Point((int)Math.Round(v.X, MidpointRounding.AwayFromZero), (int)Math.Round(v.Y, MidpointRounding.AwayFromZero));
        }

        public static Point SnapToDoublePoint(Vector2 v)
        {
            // Rounds up to the next even integer per axis: 3.1 becomes 4, 4 stays 4, and -1.5
            // becomes 0.
            return new Point(((int)Math.Ceiling(v.X / 2f)) * 2, ((int)Math.Ceiling(v.Y / 2f)) * 2);
        }
    }
}
