/*
 * Holds a 2D level as drawable pieces plus a separate list of the collision shapes those pieces
 * carry, and answers movement and overlap queries against those shapes. AddLevelPiece keeps the
 * two lists in step. Each query walks the collision list in insertion order and stops at the first
 * shape whose CheckIntersect reports a hit.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MonoProtoFramework
{
    public class Level2D
    {
        public List<Level2DPiece> pieces = new List<Level2DPiece>();
        public List<Level2DCollision> collision = new List<Level2DCollision>();
        /// <summary>
        /// Static, so this one switch governs debug drawing for every Level2D at once.
        /// </summary>
        public static bool ShowDebugCollision = true;

        public void Draw(BaseGame game)
        {
            for(int i = 0; i < pieces.Count; i++)
            {
                pieces[i].Draw(game);
            }

            if (ShowDebugCollision)
            {
                for (int i = 0; i < collision.Count; i++)
                {
                    collision[i].Draw(game);
                }
            }
        }

        public Vector2 CheckAndAdjustForCollision(Vector2 start, Vector2 dest, out float angle)
        {
            Vector2 tempDest = dest;

            angle = 0;

            for (int i = 0; i < collision.Count; i++)
            {
                // Every CheckIntersect call overwrites tempDest and angle, hit or not. With an
                // empty list, dest and angle 0 come back; otherwise the result is whatever the
                // last tested shape wrote, which on a hit is the hitting shape.
                if (collision[i].CheckIntersect(start, dest, out tempDest, out angle))
                {
                    break;
                }
            }

            return tempDest;
        }


        public void AddLevelPiece(Level2DPiece level2DPiece)
        {
            pieces.Add(level2DPiece);
            // A piece without a collision shape is drawn but never joins collision queries.
            if (level2DPiece.Collision != null)
            {
                collision.Add(level2DPiece.Collision);
            }
        }

        public bool CheckForCollision(Vector2 pos, Vector2 size, float rotation, out float angle)
        {
            Vector2 topLeft = pos;
            Vector2 topRight = pos + new Vector2(size.X, 0);
            Vector2 bottomRight = pos + size;
            Vector2 bottomLeft = pos + new Vector2(0, size.Y);

            Vector2 center = new Vector2(pos.X + size.X / 2, pos.Y + size.Y / 2);

            float r = VectorMath.ConvertAngleToRadians(rotation);

            // These overwrite the corners set above with the rectangle rotated by r about its
            // center. With pos (0,0), size (4,2) and r = 0, the center is (2,1) and the corners
            // are topLeft (0,2), topRight (4,2), bottomRight (4,0), bottomLeft (0,0).
            topLeft = new Vector2((float)(-(size.X / 2 * Math.Cos(r) + size.Y / 2 * Math.Sin(r)) + center.X), (float)(-(size.X / 2 * Math.Sin(r) - size.Y / 2 * Math.Cos(r)) + center.Y));
            topRight = new Vector2((float)(size.X / 2 * Math.Cos(r) - size.Y / 2 * Math.Sin(r) + center.X), (float)(size.X / 2 * Math.Sin(r) + size.Y / 2 * Math.Cos(r) + center.Y));
            bottomRight = new Vector2((float)(size.X / 2 * Math.Cos(r) + size.Y / 2 * Math.Sin(r) + center.X), (float)(size.X / 2 * Math.Sin(r) - size.Y / 2 * Math.Cos(r) + center.Y));
            bottomLeft = new Vector2((float)(-(size.X / 2 * Math.Cos(r) - size.Y / 2 * Math.Sin(r)) + center.X), (float)(-(size.X / 2 * Math.Sin(r) + size.Y / 2 * Math.Cos(r)) + center.Y));

            angle = 0;
            // The four edges are tested in order, and the first edge that hits returns true with
            // that hit's angle.
            if (CheckCollision(topLeft, topRight, out angle))
            {
                return true;
            }
            if (CheckCollision(topRight, bottomRight, out angle))
            {
                return true;
            }
            if (CheckCollision(bottomRight, bottomLeft, out angle))
            {
                return true;
            }
            if (CheckCollision(bottomLeft, topLeft, out angle))
            {
                return true;
            }

            return false;
        }

        public bool CheckCollision(Vector2 start, Vector2 dest, out float angle)
        {
            Vector2 tempDest = dest;

            angle = 0;

            // Same scan as CheckAndAdjustForCollision, but only the hit flag and angle are kept
            // and the adjusted point is discarded.
            for(int i = 0; i < collision.Count; i++)
            {
                if (collision[i].CheckIntersect(start, dest, out tempDest, out angle))
                    return true;
            }

            return false;
        }
    }
}
