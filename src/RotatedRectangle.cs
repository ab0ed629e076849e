/*
 * Models a rectangle with a rotation and tests overlap between two of them by the separating axis
 * method. Each corner accessor rotates a corner of the axis-aligned CollisionRectangle by Rotation
 * about the rectangle's centre. Intersects takes two edge directions from each rectangle and
 * reports a collision only if the corner projections of both rectangles pass IsAxisCollision on
 * every one of those axes.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
    public class RotatedRectangle
    {
        public Rectangle CollisionRectangle;
        public float Rotation;
        public Vector2 Origin;

        public RotatedRectangle(Rectangle theRectangle, float theInitialRotation)
        {
            CollisionRectangle = theRectangle;
            Rotation = theInitialRotation;
            // Half the size by integer division, so a width of 5 gives 2; added to X and Y it
            // gives the centre used for rotation.
            Origin = new Vector2(theRectangle.Width / 2, theRectangle.Height / 2);
        }
        /// <summary>
        /// Moves the rectangle without changing Rotation or Origin.
        /// </summary>
        public void ChangePosition(int theXPositionAdjustment, int theYPositionAdjustment)
        {
            CollisionRectangle.X += theXPositionAdjustment;
            CollisionRectangle.Y += theYPositionAdjustment;
        }
        public bool Intersects(Rectangle theRectangle)
        {
            // A plain Rectangle is tested as a rotated one with rotation 0.
            return Intersects(new RotatedRectangle(theRectangle, 0));
        }

        public bool Intersects(RotatedRectangle theRectangle)
        {
            // Two adjacent edges per rectangle are enough, since each rectangle's other two edges
            // are parallel to these.
            List<Vector2> aAxis = new List<Vector2>();
            aAxis.Add(UpperRightCorner() - UpperLeftCorner());
            aAxis.Add(UpperRightCorner() - LowerRightCorner());

            aAxis.Add(theRectangle.UpperLeftCorner() - theRectangle.LowerLeftCorner());
            aAxis.Add(theRectangle.UpperLeftCorner() - theRectangle.UpperRightCorner());

            foreach (var Axis in aAxis)
            {
                // Stops at the first axis on which the projections are judged apart; all four axes
                // must pass for a hit.
                if (!IsAxisCollision(theRectangle, Axis))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Projects all four corners of each rectangle onto the axis, truncated to int, and
        /// compares the minimum and maximum of the two sets.
        /// </summary>
        private bool IsAxisCollision(RotatedRectangle theRectangle, Vector2 aAxis)
        {
            List<int> aBox1Scalars = new List<int>();
            aBox1Scalars.Add(GenerateScalar(theRectangle.UpperLeftCorner(), aAxis));
            aBox1Scalars.Add(GenerateScalar(theRectangle.UpperRightCorner(), aAxis));
            aBox1Scalars.Add(GenerateScalar(theRectangle.LowerLeftCorner(), aAxis));
            aBox1Scalars.Add(GenerateScalar(theRectangle.LowerRightCorner(), aAxis));

            List<int> aBox2Scalars = new List<int>();
            aBox2Scalars.Add(GenerateScalar(UpperLeftCorner(), aAxis));
            aBox2Scalars.Add(GenerateScalar(UpperRightCorner(), aAxis));
            aBox2Scalars.Add(GenerateScalar(LowerLeftCorner(), aAxis));
            aBox2Scalars.Add(GenerateScalar(LowerRightCorner(), aAxis));

            int aBox1Min = aBox1Scalars.Min();
            int aBox1Max = aBox1Scalars.Max();
            int aBox2Min = aBox2Scalars.Min();
            int aBox2Max = aBox2Scalars.Max();


            //Does The Left->Right Collide?
            if (aBox2Min <= aBox1Max && (!(aBox2Max < aBox1Max)))
            {
                return true;
            }
            //Does The Right->Left Collide?
            if (aBox1Min <= aBox2Max && (!(aBox1Max < aBox2Max)))
            {
                return true;
            }
            return false;
        }

        private int GenerateScalar(Vector2 theRectangleCorner, Vector2 theAxis)
        {
            //p * u / |u|^2 *u

            float A1 = theRectangleCorner.X * theAxis.X + theRectangleCorner.Y * theAxis.Y;
            // Dividing by |u|^2 and then taking the dot product with the axis again leaves the
            // corner's plain dot product with the axis, so values only compare along the same
            // axis.
            float A2 = theAxis.X * theAxis.X + theAxis.Y * theAxis.Y;
            float RatioA1A2 = A1 / A2;
            Vector2 V2 = new Vector2(RatioA1A2 * theAxis.X, RatioA1A2 * theAxis.Y);

            float A3 = theAxis.X * V2.X  + theAxis.Y * V2.Y;

            return (int)(A3);
        }

        private Vector2 RotatePoint(Vector2 thePoint, Vector2 theOrigin, float theRotation)
        {
            // The centre used is Origin plus X and Y; the point's angle and distance from it are
            // measured, Rotation is converted by ConvertRadiansToAngle and added, and
            // GetPositionOnCircle gives the point at the new angle and same distance.
            var position = Origin + new Vector2(X, Y);
            var angleFromCentre = VectorMath.GetAngleForVectorInDegrees(thePoint - position);
            return VectorMath.GetPositionOnCircle(position, VectorMath.ConvertRadiansToAngle(theRotation) + angleFromCentre, Vector2.Distance(thePoint, position));
        }

        private Vector2 RotatePointOld(Vector2 thePoint, Vector2 theOrigin, float theRotation)
        {
            // Rotates thePoint about theOrigin by theRotation radians: (1,0) about (0,0) by π/2
            // gives (0,1).
            return new Vector2()
            {
                X = (float)(theOrigin.X + (thePoint.X - theOrigin.X) * Math.Cos(theRotation) - (thePoint.Y - theOrigin.Y) * Math.Sin(theRotation)),
                Y = (float)(theOrigin.Y + (thePoint.Y - theOrigin.Y) * Math.Cos(theRotation) + (thePoint.X - theOrigin.X) * Math.Sin(theRotation)),
            };
        }

        public Vector2 UpperLeftCorner()
        {
            Vector2 point = new Vector2(CollisionRectangle.Left, CollisionRectangle.Top);
            point = RotatePoint(point, point + Origin, Rotation);

            return point;
        }
        public Vector2 UpperRightCorner()
        {
            Vector2 point = new Vector2(CollisionRectangle.Right, CollisionRectangle.Top);
            point = RotatePoint(point, point + new Vector2(-Origin.X, Origin.Y), Rotation);

            return point;
        }
        public Vector2 LowerLeftCorner()
        {
            Vector2 point = new Vector2(CollisionRectangle.Left, CollisionRectangle.Bottom);
            point = RotatePoint(point, point + new Vector2(Origin.X, -Origin.Y), Rotation);

            return point;
        }
        public Vector2 LowerRightCorner()
        {
            Vector2 point = new Vector2(CollisionRectangle.Right, CollisionRectangle.Bottom);
            point = RotatePoint(point, point + new Vector2(-Origin.X, -Origin.Y), Rotation);

            return point;
        }

        /// <summary>
        /// These write straight through to CollisionRectangle, so changing Width or Height leaves
        /// Origin as it was.
        /// </summary>
        public int X { get { return CollisionRectangle.X; } set { CollisionRectangle.X = value; } }
        public int Y { get { return CollisionRectangle.Y; } set { CollisionRectangle.Y = value; } }
        public int Width { get { return CollisionRectangle.Width; } set { CollisionRectangle.Width = value; } }
        public int Height { get { return CollisionRectangle.Height; } set { CollisionRectangle.Height = value; } }
        /// <summary>
        /// Integer centre from Rectangle.Center, converted to a vector.
        /// </summary>
        public Vector2 Centre { get { return CollisionRectangle.Center.ToVector2(); } }
    }
}
