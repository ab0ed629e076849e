/*
 * Shows a circular angle picker. Draw(game, offset) outlines the circle and draws spokes for the
 * committed angle, for the angle toward the mouse, and for optional min/max limits.
 * Update(gameTime, offset) recomputes the mouse angle, and UpdateRotationFromMouse commits it as
 * the current angle. The GUIControlBase overrides do nothing, so the work happens only through
 * these overloads, with offset subtracted from the drawn points and from center in the mouse math.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI
{
    public class GUI2DRotateWidget:GUIControlBase
    {
        Vector2 center;
        float radius;
        float currentangle;
        float mouseangle;
        /// <summary>
        /// -1 means no limits are set. Both limit spokes are drawn only when minangle is not -1.
        /// </summary>
        float minangle=-1, maxangle=-1;
        int segments = 32;

        public GUI2DRotateWidget(Rectangle loc)
        {
            controlRect = loc;
            // The center is the rectangle's middle and the radius is half its width; the height
            // affects only the center.
            center = new Vector2(controlRect.X + controlRect.Width / 2, controlRect.Y + controlRect.Height / 2);
            radius = controlRect.Width / 2f;
            currentangle = 0;
        }

        public void SetLimits(float min, float max)
        {
            minangle = min;
            maxangle = max;
        }

        public void SetRotation(float angle)
        {
            currentangle = angle;
        }
        /// <summary>
        /// Puts the center itself at (x, y), unlike the constructor, which placed it at the
        /// rectangle's middle.
        /// </summary>
        public void ChangeLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            center.X = x;
            center.Y = y;
        }

        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
        }

        public override void Update()
        {
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            center.X = x;
            center.Y = y;
        }

        public void Draw(BaseGame game,Vector2 offset, float alpha = 0.5f)
        {
            Vector2 k = VectorMath.GetPositionOnCircle(center, 0, radius);
            for (int i = 1; i <= segments + 1; i++)
            {
                // 360 / segments is integer division. With 32 segments the step is 11 degrees, and
                // i running up to 33 ends the outline at 363 degrees.
                Vector2 thispoint = VectorMath.GetPositionOnCircle(center, i * (360 / segments), radius);
                game.DrawLine(Color.White * alpha, thispoint - offset, k - offset, 4);
                k = thispoint;
            }
            game.DrawLine(Color.Lime * alpha, center - offset, VectorMath.GetPositionOnCircle(center, currentangle, radius) - offset, 2);
            game.DrawLine(Color.Red * alpha, center - offset, VectorMath.GetPositionOnCircle(center, mouseangle, radius) - offset, 2);
            if (minangle != -1)
            {
                game.DrawLine(Color.Yellow * alpha, center - offset, VectorMath.GetPositionOnCircle(center, minangle, radius) - offset, 2);
                game.DrawLine(Color.Yellow * alpha, center - offset, VectorMath.GetPositionOnCircle(center, maxangle, radius) - offset, 2);
            }
        }

        public void Update(GameTime gameTime,Vector2 offset)
        {
            // This vector points from the mouse to the center. Adding 180 turns its angle into the
            // angle from the center toward the mouse.
            Vector2 mousevector = center - offset - BaseGame.mouseInput.GetMouseVector();
            mouseangle = VectorMath.GetAngleForVectorInDegrees(mousevector) + 180;
        }
        
        public float UpdateRotationFromMouse()
        {
            currentangle = mouseangle;
            return mouseangle;
        }
    }
}
