/*
 * Places a sprite in a 2D level with a position, rotation, scale and tint. It can be backed by a
 * Level2DCollision sized from the sprite's source rectangle. SetRotation and AdjustDestination
 * keep that collision in step, and Draw renders the sprite at its destination offset by the
 * sprite's origin.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System;

namespace MonoProtoFramework
{
    public class Level2DPiece
    {
        /// <summary>
        /// Null when the piece was built without collision; the setters check for this before using
        /// it.
        /// </summary>
        public Level2DCollision Collision;

        public Sprite sprite;
        protected float scale;
        public Vector2 destination;
        public Color color;

        protected float rotation;
        public float Rotation {
            get { return rotation; }
        }

        /// <summary>
        /// Leaves every field at its default, including a null sprite and no collision.
        /// </summary>
        public Level2DPiece()
        {
        }

        public Level2DPiece(Color color, Sprite s, bool hascollision)
        {
            // Next(600) + 300 puts X in the range 300 to 899, and Next(500) + 150 puts Y in the
            // range 150 to 649.
            destination = new Vector2(BaseGame.randgenerator.Next(600) + 300, BaseGame.randgenerator.Next(500) + 150);
            // Gives a scale from 0.5 to 0.99 in steps of 0.01.
            scale = 0.5f + ((BaseGame.randgenerator.Next(50)) * 0.01f);
            this.color = color;
            rotation = 0;
            sprite = s;
            if (hascollision)
            {
                Collision = new Level2DCollision(destination, sprite.sourcerect, rotation);
            }
        }

        public Level2DPiece(Vector2 position, Sprite s, bool hascollision, float rotation = 0)
        {
            destination = position;
            sprite = s;
            scale = 0.5f + ((BaseGame.randgenerator.Next(50)) * 0.01f);
            color = Color.White;
            this.rotation = rotation;

            // A position more than 32 units left of or above the origin throws.
            if (destination.X < -32f || destination.Y < -32f)
            {
                throw new Exception();
            }
            if (hascollision)
            {
                Collision = new Level2DCollision(position, sprite.sourcerect, rotation);
            }
        }
        /// <summary>
        /// Only the stored angle changes here; the collision box keeps its old corners until
        /// SetRotation or AdjustDestination is called.
        /// </summary>
        public virtual void AdjustRotation(float adjustvalue)
        {
            rotation += adjustvalue;
        }
        /// <summary>
        /// Moves the collision corners in place around the collision's existing position.
        /// </summary>
        public virtual void SetRotation(float newrotation)
        {
            rotation = newrotation;
            if (Collision != null)
            {
                Collision.UpdateRotation(newrotation);
            }
        }

        /// <summary>
        /// Collision, when present, is rebuilt at the new position so it follows the piece.
        /// </summary>
        public virtual void AdjustDestination(float x, float y)
        {
            destination.X += x;
            destination.Y += y;
            if (Collision != null)
            {
                // The rebuilt collision takes the current rotation, so a change made only through
                // AdjustRotation reaches the collision here.
                Collision = new Level2DCollision(destination, sprite.sourcerect, rotation);
            }
        }

        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                // Calls the virtual hook, which is empty here, so subclasses can react to a new
                // scale.
                AdjustRotatedRectangleToNewScale();
            }
        }

        protected virtual void AdjustRotatedRectangleToNewScale()
        {
        }

        internal void Draw(BaseGame game)
        {
            // Drawn with a white tint and the stored rotation.
            game.DrawSprite(sprite, destination + sprite.Origin, Color.White, rotation);
        }
    }
}
