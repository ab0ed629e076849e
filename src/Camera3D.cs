/*
 * Orbits a camera around CameraTarget using three values: an arc, a rotation and a distance.
 * Update changes these from keyboard and first-gamepad input each frame and clamps the arc and the
 * distance. CameraOffset turns them into the eye position, View looks from that position at the
 * target, and Projection is rebuilt from the window size on each read. InitVariables registers
 * debug counters that Update refreshes under the same names.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class Camera3D : GameComponent
    {
        float cameraArc = 0;
        float cameraRotation = 0;
        float cameraDistance = 100;

        public float CameraArc
        {
            get { return cameraArc; }
            set { cameraArc = value; }
        }
        public float CameraRotation
        {
            get { return cameraRotation; }
            set { cameraRotation = value; }
        }
        public float CameraDistance
        {
            get { return cameraDistance; }
            set { cameraDistance = value; }
        }

        public Vector3 CameraOffset
        {
            get
            {
                // XNA applies row-vector matrices left to right, so the Z rotation by the arc
                // tilts first and the Y rotation by minus the rotation turns second, both in
                // degrees.
                Matrix rotationMatrix = Matrix.CreateRotationZ(MathHelper.ToRadians(cameraArc)) * Matrix.CreateRotationY(MathHelper.ToRadians(-cameraRotation));

                // Example: arc 0, rotation 0, distance 100 and a target at the origin give an eye
                // position of (-100, 100, 0), 45 degrees up.
                Vector3 transformedReference = new Vector3(-cameraDistance, cameraDistance, 0);
                transformedReference = Vector3.Transform(transformedReference, rotationMatrix);
                return transformedReference + CameraTarget;
            }
        }

        public Vector3 CameraTarget = new Vector3();

        public Matrix View
        {
            get
            {
                // CameraOffset is used as the eye position here, not as an offset from the target.
                return Matrix.CreateLookAt(CameraOffset, CameraTarget, Vector3.Up);
            }
        }

        public Matrix Projection
        {
            get
            {
                // Read from the window on every call, so a resize takes effect without any extra
                // call.
                float aspectRatio = (float)Game.Window.ClientBounds.Width / (float)Game.Window.ClientBounds.Height;
                return Matrix.CreatePerspectiveFieldOfView(
                                                           MathHelper.PiOver4,
                                                           aspectRatio,
                                                           1.0f, 10000.0f);
            }
        }

        KeyboardState currentKeyboardState = new KeyboardState();
        public Camera3D(Game game) : base(game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            currentKeyboardState = Keyboard.GetState();
            // Stores the pad state in the shared static BaseGame field, which every read below
            // uses.
            BaseGame.currentGamePadState = GamePad.GetState(PlayerIndex.One);
            // Turning speed scales with elapsedMs, so it is per time and not per frame: 16 ms at
            // ratio 0.1 adds 1.6 degrees.
            float elapsedMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Check for input to rotate the camera up and down around the target.
            float ratio = 0.1f;
            if (currentKeyboardState.IsKeyDown(Keys.LeftShift) || currentKeyboardState.IsKeyDown(Keys.RightShift))
            {
                // Shift speeds up only the arc and zoom keys; the rotation arrow keys stay at 0.1.
                ratio = 0.5f;
            }
            if (currentKeyboardState.IsKeyDown(Keys.O))
            {
                cameraArc += elapsedMs * ratio;
            }
            if (currentKeyboardState.IsKeyDown(Keys.L))
            {
                cameraArc -= elapsedMs * ratio;
            }
            // Right-stick Y changes the arc by up to 0.05 degrees per millisecond, whether or not
            // Shift is held.
            cameraArc += BaseGame.currentGamePadState.ThumbSticks.Right.Y * elapsedMs * 0.05f;
            // The arc is clamped to -44..90 degrees; the reference already rises 45 degrees, so
            // this keeps the camera short of straight overhead and it never flips over the top.
            if (cameraArc > 90.0f)
                cameraArc = 90.0f;
            else
                if (cameraArc < -44.0f)
                    cameraArc = -44.0f;

            // Check for input to rotate the camera around the target
            if (currentKeyboardState.IsKeyDown(Keys.Right))
            {
                cameraRotation += elapsedMs * 0.1f;
            }
            if (currentKeyboardState.IsKeyDown(Keys.Left))
            {
                cameraRotation -= elapsedMs * 0.1f;
            }
            // Rotation is never clamped and can grow without bound in either direction.
            cameraRotation += BaseGame.currentGamePadState.ThumbSticks.Right.X * elapsedMs * 0.1f;

            // Check for input to zoom camera in and out.
            if (currentKeyboardState.IsKeyDown(Keys.Down))
                cameraDistance += elapsedMs * ratio;

            if (currentKeyboardState.IsKeyDown(Keys.Up))
                cameraDistance -= elapsedMs * ratio;

            // The left trigger pulls the camera back and the right trigger moves it in, at up to
            // 0.25 units per millisecond.
            cameraDistance += BaseGame.currentGamePadState.Triggers.Left * elapsedMs * 0.25f;
            cameraDistance -= BaseGame.currentGamePadState.Triggers.Right * elapsedMs * 0.25f;

            // Keeps the distance in the range 10 to 1900, inside the 1 to 10000 clip range that
            // Projection uses.
            if (cameraDistance > 1900.0f)
                cameraDistance = 1900.0f;
            else
                if (cameraDistance < 10.0f)
                cameraDistance = 10.0f;

            if (BaseGame.currentGamePadState.Buttons.RightStick == ButtonState.Pressed || currentKeyboardState.IsKeyDown(Keys.R))
            {
                // Resets the arc, rotation and distance but leaves CameraTarget where it is. The
                // reset repeats every frame while R or the stick button is held.
                cameraArc = -30;
                cameraRotation = 0;
                cameraDistance = 100;
            }
            BaseGame.debugmanager.UpdateCounter("CameraTarget", CameraTarget);
            BaseGame.debugmanager.UpdateCounter("CameraOffset", CameraOffset);
            BaseGame.debugmanager.UpdateCounter("cameraArc", cameraArc);
            BaseGame.debugmanager.UpdateCounter("cameraRotation", cameraRotation);
            BaseGame.debugmanager.UpdateCounter("cameraDistance", cameraDistance);

            base.Update(gameTime);
        }

        public void InitVariables()
        {
            // Registers each counter with its format string; Update refreshes the same five names.
            BaseGame.debugmanager.InitCounter("CameraTarget", "CameraTarget:{0}", CameraTarget);
            BaseGame.debugmanager.InitCounter("CameraOffset", "CameraOffset:{0}", CameraOffset);
            BaseGame.debugmanager.InitCounter("cameraArc", "cameraArc:{0}", cameraArc);
            BaseGame.debugmanager.InitCounter("cameraRotation", "cameraRotation:{0}", cameraRotation);
            BaseGame.debugmanager.InitCounter("cameraDistance", "cameraDistance:{0}", cameraDistance);
        }

        public Point GetProjectPoint(Vector3 vec)
        {
            // The point is a row vector, so it goes through View first and then Projection.
            Matrix trans = Matrix.Identity * View * Projection;
            Vector4 projectptVec = Vector4.Transform(vec, trans);
            // Dividing by W gives coordinates in the range -1 to 1, which are then mapped to
            // pixels with Y flipped. For example, (0, 0) lands at the window centre and (1, 1) at
            // the top-right corner.
            return new Point((int)((projectptVec.X / projectptVec.W + 1) * (Game.Window.ClientBounds.Width / 2)), (int)((1 - projectptVec.Y / projectptVec.W) * (Game.Window.ClientBounds.Height / 2)));
        }
    }
}
