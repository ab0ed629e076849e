using Microsoft.Xna.Framework;
using System;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using System.Diagnostics;

namespace MonoProtoFramework {

    /// <summary>
    /// A 2D camera class for a camera that can be moved, shook, zoomed and rotated.
    /// </summary>
    public class Camera2d {

        /// <summary>
        /// Defaults to off; while off, Shake and Wobble ignore their calls, but StopWobble and the
        /// decay in Update still run.
        /// </summary>
        public static bool ScreenshakeEnabled = false;

        /// <summary>
        /// The last position the the mid-point of the camera was in
        /// </summary>
        public Vector2 PreviousMidPoint { get; private set; }

        /// <summary>
        /// Whether the camera is being automated by the player logic at the moment, or whether it's being manually managed
        /// </summary>
        public bool UsingDefaultPlayerCamera { get; private set; }

        public Matrix _transform;
        /// <summary>
        /// The screen shake being applied to the position of the camera. No this isn't polite, but I can't come up with a better name.
        /// </summary>
        public Vector2 ShakeOffset {
            get {
                return shakeOffset;
            }
        }

        public Vector2 WobbleOffset {
            get {
                return wobbleOffset;
            }
        }

        /// <summary>
        /// zoom is the target value; Zoom's getter returns animatedZoom, which Update eases toward
        /// this target.
        /// </summary>
        protected FloatVariable zoom= new FloatVariable(1, MIN_ZOOM, MAX_ZOOM, 0.1f, 2, "Camera Zoom:  {0}");
        protected FloatVariable rotation= new FloatVariable(0, -360, 360, 1f, 1, "Camera Rotation:  {0}");
        protected Vector2Variable midPointPos = new Vector2Variable( new Vector2(BaseGame.GameWindowWidth * 0.5f, BaseGame.GameWindowHeight * 0.5f), new Vector2(-10000, -10000), new Vector2(10000, 10000), new Vector2(1, 1), 1, "Camera Position: {0}");

        /// <summary>
        /// These statics are read by the zoom field initialiser above. Static fields are set before
        /// any instance exists, so the order in the file does not matter here.
        /// </summary>
        private static float MIN_ZOOM = 0.05f;
        private static float MAX_ZOOM = 10f;
        protected Rectangle visiblearea = new Rectangle();

        FloatVariable maxposchangeperframe = new FloatVariable(1, 0.1f, 100, 1, 2, "Camera Change Per Frame: {0}");
        FloatVariable maxzoomchangeperframe = new FloatVariable(0.25f, 0.1f, 100, 1, 2, "Camera Zoom Change Per Frame: {0}");
        BoolVariable usechangeperframesettings = new BoolVariable(true, "Use Change per frame settings");

        private float animatedZoom = 1f;
        private int lastShakeAngle = 0;
        private float shake;
        private Vector2 shakeOffset;
        private Vector2 wobbleOffset;
        private float wobble;
        private float targetWobble;

        public Camera2d() {

            // Each instance adds another set of entries to the shared debug menu, so creating more
            // than one camera gives duplicate menu items.
            BaseGame.debugmenu.AddMenuItem("Camera ->", new MenuVariable("CameraZoom", zoom));
            BaseGame.debugmenu.AddMenuItem("Camera ->", new MenuVariable("CameraRotation", rotation));
            BaseGame.debugmenu.AddMenuItem("Camera ->", new MenuVariable("CameraPos", midPointPos));

        }
        /// <summary>
        /// The zoom level on the camera. Returns values from the latest update (even if it hasn't updated recently)
        /// </summary>
        public float Zoom {
            get {
                return animatedZoom;
            }
            set {

                // Reading Zoom straight after setting it returns the old animated value, not the
                // new one, until Update has run or animatedZoom is set directly.
                zoom.Value =value;
                if (zoom.Value < MIN_ZOOM) zoom.Value = MIN_ZOOM;
                if (zoom.Value > MAX_ZOOM) zoom.Value = MAX_ZOOM;
            }
        }

        /// <summary>
        /// Should be called once a frame to easily animate visual values
        /// </summary>
        public void Update() {
            // This records the previous frame's final position, because MidPoint still includes
            // last frame's shake and wobble offsets.
            PreviousMidPoint = MidPoint;

            // When within 0.001 of the target, zoom snaps to it; otherwise it halves the gap each
            // frame. Going from 1 to 2 gives 1.5, 1.75, 1.875, and so on.
            if (animatedZoom > zoom.Value - 0.001f && animatedZoom < zoom.Value + 0.001f) {
                animatedZoom = zoom.Value;
            } else {
                animatedZoom += (zoom.Value - animatedZoom) / 2f;
            }

            //Screenshake
            if (BaseGame.UpdateFrames % 4 == 0) {

                shake = Math.Max(shake - 0.5f, 0);
                this.lastShakeAngle += 90 + BaseGame.randgenerator.Next(180);

                SetShakeOffset();

            }



            // targetWobble decays by 0.1 per frame and wobble follows it at most 0.1 per frame, so
            // a wobble dies out on its own unless Wobble keeps being called.
            targetWobble = Math.Max(0, targetWobble - 0.1f);
            if (wobble < targetWobble) wobble = Math.Min(wobble + 0.1f, targetWobble);
            if (wobble > targetWobble) wobble = Math.Max(wobble - 0.1f, targetWobble);

            wobbleOffset = new Vector2(
                    (float)Math.Sin(BaseGame.UpdateFrames / 100f) * wobble,
                    (float)(Math.Sin(BaseGame.UpdateFrames / 90f) * wobble * 0.6f)
                );



        }

        private void SetShakeOffset() {

            // The magnitude lies between shake and about shake + 1. For example, shake 2 gives (10
            // + Next(10)) / 5, which is 2.0 to 3.8.
            float shakebetween = ((shake * 5) + BaseGame.randgenerator.Next((int)Math.Ceiling(shake * 5))) / 5;
            this.shakeOffset = VectorMath.Move(MathHelper.ToRadians(this.lastShakeAngle), shakebetween);
            // Only the vertical part is kept, so screen shake never moves the view sideways.
            shakeOffset.X = 0;
            BaseGame.UpdateCameraWindow();

        }

        /// <summary>
        /// Causes the camera to shake! Set shake to zero to stop it
        /// </summary>
        /// <param name="value">The amount of shake. 20 is a lot.</param>
        public void Shake(float value) {

            if (!ScreenshakeEnabled) return;
            // A weaker shake never cuts short a stronger one that is already running.
            shake = Math.Max(value, shake);
            SetShakeOffset();

        }

        public void Wobble(float amount) {
            if (ScreenshakeEnabled)
                targetWobble = amount;
        }

        public void StopWobble() {
            targetWobble = 0;
            wobble = 0;
        }

        /// <summary>
        /// The camera rotation in degrees.
        /// </summary>
        public float Rotation {
            get {
                return rotation.Value;
            }
            set {
                rotation.Value = value;
            }
        }

        public void Move(Vector2 amount, Rectangle midPointExtents) {
            // Rectangle.Empty means there is no clamp. Otherwise the result is clamped to the
            // rectangle, with Right and Bottom included.
            if (midPointExtents == Rectangle.Empty) {
                midPointPos.Value += amount;
            }
            else {
                Vector2 val = midPointPos.Value + amount;
                if (val.X < midPointExtents.X) {
                    val.X = midPointExtents.X;
                } else if (val.X > midPointExtents.Right) {
                    val.X = midPointExtents.Right;
                }
                if (val.Y < midPointExtents.Y) {
                    val.Y = midPointExtents.Y;
                } else if (val.Y > midPointExtents.Bottom) {
                    val.Y = midPointExtents.Bottom;
                }
                midPointPos.Value = val;

            }
        }

        /// <summary>
        /// Sets a new location for the mid point of the camera
        /// </summary>
        public void SetNewMidPoint(int x, int y, bool defaultPlayerCamera = false) {
            midPointPos.Value = new Vector2(x, y);
            // Manual calls default to false, so any outside move clears UsingDefaultPlayerCamera
            // until CameraAdjust sets it again.
            UsingDefaultPlayerCamera = defaultPlayerCamera;
        }

        /// <summary>
        /// point in game world that the camera has been moved to.
        /// </summary>
        public Vector2 MidPoint {
            get {
                // The wobble is cut down to whole pixels but the shake is not; midPointPos itself
                // is never changed by either.
                return midPointPos.Value + shakeOffset + wobbleOffset.ToPoint().ToVector2();
            }
            set {
                midPointPos.Value = value;
            }
        }

        /// <summary>
        /// Top left corner of the camera
        /// </summary>
        public Vector2 TopLeft {
            get {
                return MidPoint - Renderer.RenderSize.ToVector2() * 0.5f;
            }
        }

        public Matrix GetTransformation(GraphicsDevice graphicsDevice = null) {

            // Order: move the midpoint to the origin, rotate about it, scale, then move to the
            // window centre. Zoom therefore scales around the camera midpoint.
            _transform = Matrix.CreateTranslation(new Vector3(-this.MidPoint.X, -this.MidPoint.Y, 0))
             * Matrix.CreateRotationZ(MathHelper.ToRadians(this.Rotation))
             * Matrix.CreateScale(new Vector3(this.Zoom, this.Zoom, 1))
             * Matrix.CreateTranslation(new Vector3(BaseGame.GameWindowWidth * 0.5f, BaseGame.GameWindowHeight * 0.5f, 0));
            return _transform;

        }

        /// <summary>
        /// This function returns an alternate transformation which can be used for extending the viewport
        /// into areas that aren't visible normally.
        /// Works almost exactly like GetTransformation
        /// </summary>
        /// <param name="extraWidth">How much extra width the extended viewport should be</param>
        /// <param name="extraHeight">How much extra height the extended viewport should be</param>
        /// <returns>Transformation Matrix</returns>
        public Matrix GetTransformation(int extraWidth, int extraHeight) {

            return Matrix.CreateTranslation(new Vector3(-this.MidPoint.X, -this.MidPoint.Y, 0))
             * Matrix.CreateRotationZ(MathHelper.ToRadians(this.Rotation))
             * Matrix.CreateScale(new Vector3(this.Zoom, this.Zoom, 1))
             * Matrix.CreateTranslation(new Vector3((BaseGame.GameWindowWidth + extraWidth) * 0.5f, (BaseGame.GameWindowHeight + extraHeight) * 0.5f, 0));

        }

        public Rectangle GetVisibleArea() {

            // Rotation is ignored here, so the rectangle is only exact when Rotation is 0.
            visiblearea.Width = (int)(BaseGame.GameWindowWidth / Zoom);
            visiblearea.Height = (int)(BaseGame.GameWindowHeight / Zoom);
            visiblearea.X = (int)(MidPoint.X - (visiblearea.Width / 2));
            visiblearea.Y = (int)(MidPoint.Y - (visiblearea.Height / 2));
            return visiblearea;

        }

        public void SetCameraPositionArea(float minx, float miny, float width, float height, bool jumpto) {

            //First set camera size

            float zoom1 = (BaseGame.GameWindowWidth / width);
            float zoom2 = (BaseGame.GameWindowHeight / height);

            if (usechangeperframesettings.Value && !jumpto) {

                Vector2 destTarget;
                float tarzoom;
                if (zoom1 > zoom2) {
                    tarzoom = zoom2;
                    // This uses the current animated Zoom, not tarzoom, so the target centre moves
                    // while the zoom is still easing.
                    destTarget = new Vector2(minx + (BaseGame.GameWindowWidth / Zoom) / 2, miny + height / 2);
                } else {
                    tarzoom = zoom1;
                    destTarget = new Vector2(minx + width / 2, miny + (BaseGame.GameWindowHeight / Zoom) / 2);
                }
                // Each call moves Zoom by at most maxzoomchangeperframe toward the fit. Because
                // the getter lags, the steps are taken from the animated value.
                if (Math.Abs(Zoom - tarzoom) < maxzoomchangeperframe.Value) {
                    Zoom = tarzoom;
                } else {
                    if (Zoom < tarzoom) {
                        Zoom = Zoom + maxzoomchangeperframe.Value;
                    } else {
                        Zoom = Zoom - maxzoomchangeperframe.Value;
                    }
                }
                //Now move the camera

                if (Vector2.Distance(destTarget, MidPoint) < maxposchangeperframe.Value) {
                    MidPoint = destTarget;
                } else {
                    // Outside the step distance the midpoint moves one step of
                    // maxposchangeperframe toward the target.
                    Vector2 target = destTarget - MidPoint;
                    float new_angle = VectorMath.GetAngleForVectorInDegrees(target, false);
                    Vector2 toAdd = VectorMath.GetVectorForAngleInDegreesAndLength(maxposchangeperframe.Value, new_angle);
                    midPointPos.Value += toAdd;
                }
            } else {
                if (zoom1 > zoom2) {
                    Zoom = zoom2;
                    // The Zoom getter still returns the old animated value, so this centre uses
                    // the newly set target zoom instead.
                    MidPoint = new Vector2(minx + (BaseGame.GameWindowWidth / zoom.Value) / 2, miny + height / 2);
                } else {
                    Zoom = zoom1;
                    MidPoint = new Vector2(minx + width / 2, miny + (BaseGame.GameWindowHeight / zoom.Value) / 2);
                }
            }
       }

        /// <summary>
        /// Sets a zoom and mid-point to create a view that represents the whole game window. Needed by lots of GUI elements.
        /// </summary>
        public void ResetToScreenSize() {
            Zoom = 1f;
            // animatedZoom is set as well so that 1 takes effect at once instead of easing over
            // several frames.
            animatedZoom = 1f;
            MidPoint = new Vector2(BaseGame.GameWindowWidth * 0.5f, BaseGame.GameWindowHeight * 0.5f);
            Trace.WriteLine("Reset Mid point is "+MidPoint);
            Rotation = 0f;
        }

        /// <summary>
        /// Unlike ResetToScreenSize, this leaves the midpoint where it is.
        /// </summary>
        internal void Reset() {
            Zoom = 1f;
            animatedZoom = 1f;
            Rotation = 0f;
        }
    }

}
