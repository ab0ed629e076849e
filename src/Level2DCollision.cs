/*
 * Models a collision rectangle as four rotated corner points and tests a movement segment against
 * its edges. UpdateRotation rebuilds the corners from the stored position and rectangle size.
 * CheckIntersect picks one hit among the four edges and reports where it is and the angle of that
 * edge. Draw outlines the corners in red.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System;

namespace MonoProtoFramework
{
    public class Level2DCollision
    {
        // At the moment this only works well with squares, but can be edited to work with any shape really.
        private Vector2 position;
        /// <summary>
        /// Only Width and Height are read; the rectangle's own X and Y play no part in the corners.
        /// </summary>
        private Rectangle rectangle;
        /// <summary>
        /// Corners are stored in walking order around the rectangle, so the edges are 0-1, 1-2, 2-3
        /// and 3-0.
        /// </summary>
        private Vector2[] points = new Vector2[4];
        private float rotation;

        public Level2DCollision(Vector2 position, Rectangle rectangle, float rotation)
        {
            this.position = position;
            this.rectangle = rectangle;
            UpdateRotation(rotation);
        }

        // Outputs an angle in degrees in angle variable...
        internal bool CheckIntersect(Vector2 start, Vector2 dest, out Vector2 result, out float angle)
        {
            Vector2 intersectionPointIfThereIsOne = new Vector2();

            angle = 0;
            double acceptableDist;
            // Bar for later edges: a hit on another edge replaces the current one only when its
            // score is below the best so far, which starts here.
            double closestDist = 0.6;

            bool nointersect = true;

            // Stays at dest when no hit is chosen. If only later edges hit and every score is 0.6
            // or more, the method still returns true, with result equal to dest and angle 0.
            result = dest;

            // A hit on the first edge is always taken, whatever its score. The score is the
            // distance value from DoLinesIntersect minus 0.5, made absolute. For example, values
            // 0.9 and 0.45 on edges 0 and 1 score 0.4 and 0.05, so edge 1 wins.
            if (VectorMath.DoLinesIntersect(start, dest, points[0], points[1], out acceptableDist, ref intersectionPointIfThereIsOne))
            {
                nointersect = false;
                acceptableDist -= 0.5;
                acceptableDist = Math.Abs(acceptableDist);
                closestDist = acceptableDist;
                result = intersectionPointIfThereIsOne;
                angle = VectorMath.GetAngleForVectorInDegrees((points[1] - points[0]));
            }
            if (VectorMath.DoLinesIntersect(start, dest, points[1], points[2], out acceptableDist, ref intersectionPointIfThereIsOne))
            {
                nointersect = false;
                acceptableDist -= 0.5;
                acceptableDist = Math.Abs(acceptableDist);
                if (acceptableDist < closestDist)
                {
                    closestDist = acceptableDist;
                    result = intersectionPointIfThereIsOne;
                    angle = VectorMath.GetAngleForVectorInDegrees((points[2] - points[1]));
                }
            }
            if (VectorMath.DoLinesIntersect(start, dest, points[2], points[3], out acceptableDist, ref intersectionPointIfThereIsOne))
            {
                nointersect = false;
                acceptableDist -= 0.5;
                acceptableDist = Math.Abs(acceptableDist);
                if (acceptableDist < closestDist)
                {
                    closestDist = acceptableDist;
                    result = intersectionPointIfThereIsOne;
                    angle = VectorMath.GetAngleForVectorInDegrees((points[3] - points[2]));
                }
            }
            if (VectorMath.DoLinesIntersect(start, dest, points[3], points[0], out acceptableDist, ref intersectionPointIfThereIsOne))
            {
                nointersect = false;
                acceptableDist -= 0.5;
                acceptableDist = Math.Abs(acceptableDist);
                if (acceptableDist < closestDist)
                {
                    closestDist = acceptableDist;
                    result = intersectionPointIfThereIsOne;
                    // This edge's direction runs from corner 0 to corner 3, against the walking
                    // order used for the other three edges.
                    angle = VectorMath.GetAngleForVectorInDegrees((points[3] - points[0]));
                }
            }
            if (nointersect)
            {
                return false;
            }
            return true;
        }

        internal void Draw(BaseGame game)
        {
            // The last corner joins back to the first to close the outline.
            for (int i = 0; i < points.Length; i++)
            {
                if (i + 1 < points.Length)
                {
                    game.DrawLine(Color.Red, points[i], points[i + 1], 2);
                }
                else
                {
                    game.DrawLine(Color.Red, points[i], points[0], 2);
                }
            }
        }

        internal void UpdateRotation(float newrotation)
        {
            rotation = newrotation;
            // These are integer halves, so an odd width of 33 gives 16.
            Vector2 rotatedcentre = new Vector2(position.X + rectangle.Width / 2, position.Y + rectangle.Height / 2);
            float radians = VectorMath.ConvertAngleToRadians(newrotation);
            // Each corner is a half-size offset rotated by the angle and added to the centre. For
            // example, angle 0, position (0, 0) and size 64 by 32 give centre (32, 16) and corners
            // (0, 32), (64, 32), (64, 0) and (0, 0).
            points[0].X = (float)(-((rectangle.Width / 2) * Math.Cos(radians) + (rectangle.Height / 2) * Math.Sin(radians)) + rotatedcentre.X);
            points[0].Y = (float)(-((rectangle.Width / 2) * Math.Sin(radians) - (rectangle.Height / 2) * Math.Cos(radians)) + rotatedcentre.Y);

            points[1].X = (float)((rectangle.Width / 2) * Math.Cos(radians) - (rectangle.Height / 2) * Math.Sin(radians) + rotatedcentre.X);
            points[1].Y = (float)((rectangle.Width / 2) * Math.Sin(radians) + (rectangle.Height / 2) * Math.Cos(radians) + rotatedcentre.Y);

            points[2].X = (float)((rectangle.Width / 2) * Math.Cos(radians) + (rectangle.Height / 2) * Math.Sin(radians) + rotatedcentre.X);
            points[2].Y = (float)((rectangle.Width / 2) * Math.Sin(radians) - (rectangle.Height / 2) * Math.Cos(radians) + rotatedcentre.Y);

            points[3].X = (float)(-((rectangle.Width / 2) * Math.Cos(radians) - (rectangle.Height / 2) * Math.Sin(radians)) + rotatedcentre.X);
            points[3].Y = (float)(-((rectangle.Width / 2) * Math.Sin(radians) + (rectangle.Height / 2) * Math.Cos(radians)) + rotatedcentre.Y);
        }
    }
}
