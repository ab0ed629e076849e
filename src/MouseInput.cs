/*
 * Reads the mouse once per frame and turns raw MonoGame mouse state into game-space position,
 * per-button pressed, clicked and just-pressed flags, and scroll direction. It also manages the OS
 * cursor image. Update must run every frame: it first copies the current state into the
 * previous-frame fields and then reads new state, and the edge properties compare the two. A
 * gamepad can drive a virtual offset through FakeMouseChange or FakeMouseMove, which is added to
 * the real position until the real mouse moves. Cursor images are cut from a sheet of 32-pixel
 * cells, drawn into a render target and set as the OS cursor, with a delayed retry if setting it
 * throws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework {
    public class MouseInput {
        /// <summary>
        /// idealCursor is the requested cursor and actualCursor is what the OS cursor shows;
        /// RenderCursor skips work when the two match unless forced.
        /// </summary>
        public MouseCursorState idealCursor { get; private set; }
        public MouseCursorState actualCursor { get; private set; }
        private static int MOUSE_TEXTURE_WIDTH = 32;
        private static int MOUSE_TEXTURE_HEIGHT = 32;
        /// <summary>
        /// Cells per row in the cursor sheet, used to turn a MouseCursorState value into a cell
        /// position.
        /// </summary>
        private static int MOUSE_STATE_TEXTURE_WIDTH = 20;
        /// <summary>
        /// Margin kept from the right and bottom edges when clamping the virtual offset, scaled
        /// into game space in Update.
        /// </summary>
        private static int FAKEMOUSE_LOCK_FROM_BOTTOMRIGHT = 20;

        public MouseState mouseState;
        public MouseState oldMouseState;
        Rectangle mousePosition = new Rectangle(0, 0, 1, 1);
        Rectangle oldMousePosition = new Rectangle(0, 0, 1, 1);
        public AutoReloadedTexture2D mouseTexture;
        Vector2 mousevector = new Vector2();
        Vector2 oldmousevector = new Vector2();
        Rectangle mousedrawpos = new Rectangle();
        Rectangle texturesourcerectangle = new Rectangle(0, 0, MOUSE_TEXTURE_WIDTH, MOUSE_TEXTURE_HEIGHT);

        /// <summary>
        /// Clicked flags mark the frame a button was released after being held and last one frame.
        /// </summary>
        public bool mouseLeftClicked = false;
        public bool mouseLeftPressed = false;
        /// <summary>
        /// Set once MouseLeftButtonJustPressedAndCancel reports a press, so later reads in the same
        /// frame return false; Update clears it at the start of each frame.
        /// </summary>
        private bool ignoreFutureLeftPressed;
        /// <summary>
        /// Claimed by MouseLeftButtonJustPressedFlagUse. It is not cleared each frame, only when
        /// ClearClickedStatus clears a pending left click, so one press can be claimed once.
        /// </summary>
        public bool mouseLeftUsed = false;
        public bool mouseRightClicked = false;
        public bool mouseRightPressed = false;
        public bool mouseMiddleClicked = false;
        public bool mouseMiddlePressed = false;
        public bool mouseXButton1Pressed = false;
        public bool mouseXButton1Clicked = false;
        public bool mouseLeftPressedLastFrame = false;
        public bool mouseRightPressedLastFrame = false;
        public bool mouseMiddlePressedLastFrame = false;
        int previousframe_scrollwheelvalue;
        /// <summary>
        /// Frames left before retrying a cursor set that threw; 0 means no retry is pending.
        /// </summary>
        private int failedCursorSetTimer;

        public bool mouseLeftClickedOnScreen { get { return mouseLeftClicked && isOnscreen; } }
        public bool mouseRightClickedOnScreen { get { return mouseRightClicked && isOnscreen; } }

        /// <summary>
        /// True only on the frame the button goes down, because Update copies the pressed flag into
        /// the last-frame field before reading new state.
        /// </summary>
        public bool MouseLeftButtonJustPressed {
            get {
                return !mouseLeftPressedLastFrame && mouseLeftPressed;
            }
        }

        public bool MouseLeftButtonJustPressedAndCancel {
            get {
                if (!mouseLeftPressedLastFrame && mouseLeftPressed && !ignoreFutureLeftPressed) {
                    ignoreFutureLeftPressed = true;
                    return true;
                }
                return false;
            }
        }

        public bool MouseLeftButtonJustPressedFlagUse {
            get {
                if (!mouseLeftPressedLastFrame && mouseLeftPressed && !mouseLeftUsed) {
                    mouseLeftUsed = true;
                    return true;
                }
                return false;
            }
        }

        public bool MouseRightButtonJustPressed {
            get {
                return !mouseRightPressedLastFrame && mouseRightPressed;
            }
        }

        public bool MouseMiddleButtonJustPressed {
            get {
                return !mouseMiddlePressedLastFrame && mouseMiddlePressed;
            }
        }

        private bool centretextureonposition;

        public bool isOnscreen;

        public Rectangle MousePosition { get { return mousePosition; } }
        public Point UnscaledMousePosition { get; private set; }
        /// <summary>
        /// Movement this frame in game-space pixels, including any change in the virtual offset.
        /// </summary>
        public Point MouseVelocity { get { return mousePosition.Location - oldMousePosition.Location; } }

        /// <summary>
        /// Position converted back to window pixels with the virtual offset included, for drawing a
        /// cursor that the OS does not move.
        /// </summary>
        public Vector2 MousePosition_FakeDraw;

        Vector2 fakeMouse = new Vector2();
        int FAKE_MOUSE_SPEED = 20;
        /// <summary>
        /// Dead zone: stick values within this distance of zero are ignored by FakeMouseChange.
        /// </summary>
        float minimumSensitivity = 0.05f;
        bool useFakeMouse = false;
        BaseGame game;
        SpriteBatch spriteBatch;
        RenderTarget2D cursorRenderTarget;


        /// <summary>
        /// actualCursor starts as DefaultOS and idealCursor as Point, so the first render sees them
        /// differ. The constructor also recolours the texture and re-renders the cursor when the
        /// resolution changes.
        /// </summary>
        public MouseInput(BaseGame game, AutoReloadedTexture2D texture, bool starttextureatcentre = false) {
            this.game = game;
            actualCursor = MouseCursorState.DefaultOS;
            idealCursor = MouseCursorState.Point;
            previousframe_scrollwheelvalue = 0;
            mousedrawpos.Height = MOUSE_TEXTURE_HEIGHT;
            mousedrawpos.Width = MOUSE_TEXTURE_WIDTH;
            centretextureonposition = starttextureatcentre;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);

            // Changes the given texture's pixel data in place, so a second MouseInput built on the
            // same texture would swap the channels back.
            SwapTextureRandB(texture);

            mouseTexture = texture;
            game.ChangedResolution += ForceCursorRerender;
        }

        private void SwapTextureRandB(AutoReloadedTexture2D texture) {
            Color[] d = new Color[texture.Texture.Width * texture.Texture.Height];
            texture.Texture.GetData<Color>(d);
            for (int i = 0; i < d.Length; i++) {
                byte tempR = d[i].R;
                d[i].R = d[i].B;
                d[i].B = tempR;
            }
            texture.Texture.SetData<Color>(d);
        }

        public void DrawSpriteCursor(Vector2 position) {
            SpriteSheets.Draw(mouseTexture, position, texturesourcerectangle, Color.White);
        }

        internal void ResetScrollWheel() {
            previousframe_scrollwheelvalue = mouseState.ScrollWheelValue;
        }

        /// <summary>
        /// True on the frame X1 goes from pressed to released, judged from the two stored states.
        /// </summary>
        public bool HasPressedMouseButton4() {
            return oldMouseState.XButton1 == ButtonState.Pressed && mouseState.XButton1 == ButtonState.Released;
        }

        public bool HasPressedMouseButton5() {
            return oldMouseState.XButton2 == ButtonState.Pressed && mouseState.XButton2 == ButtonState.Released;
        }
        bool firstUpdate;
        public void Update(BaseGame game) {
            if (!firstUpdate) {
                ResetMouseCursorState(true);
                firstUpdate = true;
            }

            // Previous-frame copies must be taken before Mouse.GetState so that velocity, scroll
            // difference and just-pressed edges compare this frame with the last.
            oldmousevector = mousevector;
            oldMouseState = mouseState;
            ignoreFutureLeftPressed = false;
            // Clears last frame's clicks before the button checks below can record new releases.
            ClearClickedStatus();
            mouseLeftPressedLastFrame = mouseLeftPressed;
            mouseRightPressedLastFrame = mouseRightPressed;
            mouseMiddlePressedLastFrame = mouseMiddlePressed;

            previousframe_scrollwheelvalue = mouseState.ScrollWheelValue;
            oldMousePosition = mousePosition;
            mouseState = Mouse.GetState();
            // Window pixels to game space: subtract the screen offset, then multiply by
            // Renderer.Scale. E.g. X 500 with offset 100 and scale 0.5 gives 200.
            mousePosition.X = (int)((mouseState.X - Renderer.ScreenOffset.X) * Renderer.Scale.X);
            mousePosition.Y = (int)((mouseState.Y - Renderer.ScreenOffset.Y) * Renderer.Scale.Y);
            UnscaledMousePosition = new Point(mouseState.X, mouseState.Y);
            MousePosition_FakeDraw = MousePosition.Location.ToVector2();
            if (useFakeMouse) {
                // Bounds in game space; the offset is clamped so that the real position plus the
                // offset stays between 0 and these edges.
                Rectangle BoundsForLocking = new Rectangle(0, 0, (int)((Renderer.ScreenSize.X - FAKEMOUSE_LOCK_FROM_BOTTOMRIGHT) * Renderer.Scale.X), (int)((Renderer.ScreenSize.Y - FAKEMOUSE_LOCK_FROM_BOTTOMRIGHT) * Renderer.Scale.Y));
                if (mousePosition.X + fakeMouse.X < 0) fakeMouse.X = -mousePosition.X;
                if (mousePosition.X + fakeMouse.X > BoundsForLocking.Right) fakeMouse.X = -mousePosition.X + BoundsForLocking.Right;

                if (mousePosition.Y + fakeMouse.Y < 0) fakeMouse.Y = -mousePosition.Y;
                if (mousePosition.Y + fakeMouse.Y > BoundsForLocking.Bottom) fakeMouse.Y = -mousePosition.Y + BoundsForLocking.Bottom;
                mousePosition.X += (int)fakeMouse.X;
                mousePosition.Y += (int)fakeMouse.Y;
                MousePosition_FakeDraw.X += fakeMouse.X;
                MousePosition_FakeDraw.Y += fakeMouse.Y;
                // Converts back to window pixels, the inverse of the mapping above.
                MousePosition_FakeDraw /= Renderer.Scale;
                MousePosition_FakeDraw += Renderer.ScreenOffset.ToVector2();
            }
            mousevector.X = mousePosition.X;
            mousevector.Y = mousePosition.Y;

            // Any real movement ends virtual mode and zeroes the offset, so the cursor snaps back
            // to the real position and controller use is marked off.
            if (HasMouseLocationChanged()) {
                useFakeMouse = false;
                BaseGame.LastUsedController = false;
                fakeMouse.X = 0;
                fakeMouse.Y = 0;
            }

            isOnscreen = (game.IsActive && IsMouseOnScreen());

            //Draw texture positions
            if (idealCursor == MouseCursorState.StretchX) {
                // StretchX is drawn centred on the position, which matches the centred hotspot set
                // in RenderCursor.
                mousedrawpos.X = (int)((float)mousePosition.X / Renderer.Scale.X) - mousedrawpos.Width / 2;
                mousedrawpos.Y = (int)((float)mousePosition.Y / Renderer.Scale.Y) - mousedrawpos.Height / 2;
            } else {
                mousedrawpos.X = (int)((float)mousePosition.X / Renderer.Scale.X);
                mousedrawpos.Y = (int)((float)mousePosition.Y / Renderer.Scale.Y);
            }

            //Left button
            if (mouseState.LeftButton == ButtonState.Pressed) {
                mouseLeftPressed = true;
            }
            if (mouseLeftPressed && mouseState.LeftButton == ButtonState.Released) {
                mouseLeftPressed = false;
                mouseLeftClicked = true;
            }

            //Right button
            if (mouseRightClicked) {
                mouseRightClicked = false;
            }
            if (mouseState.RightButton == ButtonState.Pressed) {
                mouseRightPressed = true;
            }
            if (mouseRightPressed && mouseState.RightButton == ButtonState.Released) {
                mouseRightPressed = false;
                mouseRightClicked = true;
            }

            //Middle button
            if (mouseMiddleClicked) {
                mouseMiddleClicked = false;
            }
            if (mouseState.MiddleButton == ButtonState.Pressed) {
                mouseMiddlePressed = true;
            }
            if (mouseMiddlePressed && mouseState.MiddleButton == ButtonState.Released) {
                mouseMiddlePressed = false;
                mouseMiddleClicked = true;
            }

            //Mouse buttom 4 yes this is X1
            if (mouseState.XButton1 == ButtonState.Pressed) {
                mouseXButton1Pressed = true;
            }
            if (mouseXButton1Pressed && mouseState.XButton1 == ButtonState.Released) {
                mouseXButton1Pressed = false;
                mouseXButton1Clicked = true;
            }
            // Counts frames down after a failed cursor set and retries at zero; another failure
            // restarts the count at 20.
            if (failedCursorSetTimer > 0) {
                failedCursorSetTimer--;
                if (failedCursorSetTimer == 0)
                    RenderCursor(false);
            }
        }

        public void SetMousePosition(Point position) {
            Mouse.SetPosition(position.X, position.Y);
        }

        public Vector2 GetMouseDirectionRelativeToScreenCentre() {
            return (BaseGame.mouseInput.MousePosition.Center - BaseGame.GameWindowRect.Center).ToVector2();
        }

        public Vector2 GetMouseDirectionRelativeToPosition(Point position) {
            return (BaseGame.mouseInput.MousePosition.Center - position).ToVector2();
        }

        /// <summary>
        /// Compares raw window coordinates, so changes to the virtual offset alone do not count as
        /// movement.
        /// </summary>
        public bool HasMouseLocationChanged(bool orMouseWheeled = false) {
            if (orMouseWheeled && GetScrollWheelDifference() != 0) return true;
            return oldMouseState.X != mouseState.X || oldMouseState.Y != mouseState.Y;
        }

        public void ClearLeftClickedStatus() {
            mouseLeftClicked = false;
        }

        /// <summary>
        /// mouseLeftUsed is reset only together with a pending left click, which ends the claim
        /// taken by MouseLeftButtonJustPressedFlagUse once that press is released.
        /// </summary>
        public void ClearClickedStatus() {
            if (mouseLeftClicked) {
                mouseLeftClicked = false;
                mouseLeftUsed = false;
            }
            mouseRightClicked = false;
            mouseXButton1Clicked = false;
        }

        public int GetScrollWheelDifference() {
            // Clamped to -1, 0 or 1, so only the scroll direction this frame counts, not its size.
            return MathHelper.Clamp(mouseState.ScrollWheelValue - previousframe_scrollwheelvalue, -1, 1);
        }

        internal Vector2 GetMouseVector() {
            return mousevector;
        }

        public Vector2 GetPositionChange() {
            return mousevector - oldmousevector;
        }

        /// <summary>
        /// DefaultOS switches to the system arrow at once. Any other state selects a sheet cell,
        /// with column = value % 20 and row = value / 20, each times 32 pixels. E.g. value 23 gives
        /// x 96, y 32.
        /// </summary>
        public void SetMouseCursorState(MouseCursorState state) {
            if (idealCursor != state) {
                if (state == MouseCursorState.DefaultOS) {
                    Mouse.SetCursor(MouseCursor.Arrow);
                    idealCursor = state;
                    actualCursor = state;
                } else {
                    idealCursor = state;
                    texturesourcerectangle.X = ((int)state % MOUSE_STATE_TEXTURE_WIDTH) * MOUSE_TEXTURE_WIDTH;
                    texturesourcerectangle.Y = ((int)state / MOUSE_STATE_TEXTURE_WIDTH) * MOUSE_TEXTURE_HEIGHT;
                    RenderCursor(false);
                }
            }
        }

        public void ResetMouseCursorState() {
            ResetMouseCursorState(false);
        }

        /// <summary>
        /// force re-renders even when Point is already requested; the first Update uses this to set
        /// the initial cursor.
        /// </summary>
        public void ResetMouseCursorState(bool force) {
            if (idealCursor != MouseCursorState.Point || force) {
                idealCursor = MouseCursorState.Point;
                texturesourcerectangle.X = 0;
                texturesourcerectangle.Y = 0;
                RenderCursor(false);
            }
        }

        void ForceCursorRerender() {
            RenderCursor(true);
        }

        void RenderCursor(bool force) {
            // Takes Renderer.Render_Lock because it switches the graphics device's render target.
            lock (Renderer.Render_Lock) {
                if (!force && actualCursor == idealCursor) return;
                int scale = 1;
                int size = MOUSE_TEXTURE_WIDTH * scale;
                // Creates the 32-pixel target on first use and rebuilds it only if its width no
                // longer matches.
                if (cursorRenderTarget == null || cursorRenderTarget.Width != MOUSE_TEXTURE_WIDTH * scale) {
                    cursorRenderTarget?.Dispose();
                    cursorRenderTarget = new RenderTarget2D(game.GraphicsDevice, size, size, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                }


                game.GraphicsDevice.SetRenderTarget(cursorRenderTarget);
                game.GraphicsDevice.Clear(Color.Transparent);
                spriteBatch.Begin();
                spriteBatch.Draw(mouseTexture, Vector2.Zero, texturesourcerectangle, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
                spriteBatch.End();
                game.GraphicsDevice.SetRenderTarget(null);
                int xoffset = 0, yoffset = 0;
                // StretchX puts the hotspot at the image centre, matching its centred draw
                // position in Update.
                if (idealCursor == MouseCursorState.StretchX) {
                    xoffset = MOUSE_TEXTURE_WIDTH / 2;
                    yoffset = MOUSE_TEXTURE_HEIGHT / 2;
                }
                // If the cursor cannot be set, actualCursor keeps its old value, so the retry that
                // Update makes 20 frames later still sees a mismatch.
                try {
                    Mouse.SetCursor(MouseCursor.FromTexture2D(cursorRenderTarget, xoffset, yoffset));
                    actualCursor = idealCursor;
                } catch {
                    failedCursorSetTimer = 20;
                }
            }

        }

        /// <summary>
        /// Tests the game-space position against the game window size.
        /// </summary>
        private bool IsMouseOnScreen() {
            return mousePosition.X >= 0 && mousePosition.X < BaseGame.GameWindowWidth && mousePosition.Y >= 0 && mousePosition.Y < BaseGame.GameWindowHeight;
        }

        /// <summary>
        /// Values within ±0.05 are dropped. Others are multiplied by 20, with Y negated because
        /// stick up is positive while screen Y grows downward. E.g. (0.5, 0.5) adds (10, -10).
        /// </summary>
        public void FakeMouseChange(Vector2 mouseChange) {
            if (mouseChange.X > minimumSensitivity || mouseChange.X < -minimumSensitivity) {
                mouseChange.X *= FAKE_MOUSE_SPEED;
            } else {
                mouseChange.X = 0;
            }

            if (mouseChange.Y > minimumSensitivity || mouseChange.Y < -minimumSensitivity) {
                mouseChange.Y *= -FAKE_MOUSE_SPEED;
            } else {
                mouseChange.Y = 0;
            }
            fakeMouse += mouseChange;
            useFakeMouse = true;
        }

        public void ResetFakeMouse() {
            // Zeroes the offset but leaves virtual mode on until the real mouse moves.
            fakeMouse = new Vector2();
        }

        /// <summary>
        /// Adds the change as given, with no dead zone or speed scaling.
        /// </summary>
        public void FakeMouseMove(Vector2 mouseChange) {
            fakeMouse += mouseChange;
            useFakeMouse = true;
        }

    }
}
