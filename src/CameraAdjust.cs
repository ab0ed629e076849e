/*
 * Turns a followed point into the camera's midpoint each frame and pushes it to BaseGame.camera.
 * Update first pulls the source point away from the nearest registered exit, then moves an
 * intermediate position toward either that point or a sole-focus adjustment source with
 * VelocityMove. A second "smooth away" position is blended in by a weight that rises while
 * SmoothAway is called each frame and decays otherwise. SnapNextUpdate, SmoothAwayInstantReset and
 * CutToSource change how the next Update behaves, so they should be called before it. The exit
 * list and adjustment sources persist across frames until cleared.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework {
    public class CameraAdjust {
        private Vector2 actualCameraPosition;
        private Vector2 intermediatePosition;
        private Vector2 lastIntermediatePosition;

        public Vector2 ActualCameraPosition {
            get {
                return actualCameraPosition;
            }
        }

        public Vector2 LastNonCutsceneCameraPosition {
            get;
            private set;
        }
        /// <summary>
        /// Per-frame working point: set from the caller's location, then pulled by the exit logic
        /// before anything follows it.
        /// </summary>
        private Point mainCameraSource;

        private int frames;

        //Smoothly moves to a new position instead of jumping instantly.
        private Vector2? smoothAwayTarget;
        /// <summary>
        /// Velocity of the smooth-away position; it is seeded from the follow velocity when a
        /// smooth-away starts and zeroed on snaps and resets.
        /// </summary>
        private Vector2 smoothAwayVelocity;
        private Vector2 smoothAwayPosition;
        private bool lastFrameWasSmoothAway;
        /// <summary>
        /// Blend weight from 0 to 1 between the follow position and the smooth-away position; it
        /// rises 0.03 a frame (34 frames to full) and falls 0.02 a frame (50 frames to zero).
        /// </summary>
        private float smoothAwayLerp;
        private bool smoothAwayInstantReset;
        /// <summary>
        /// Frame of the last Update that consumed a smooth-away target; SmoothAway compares it with
        /// frames to detect a fresh start.
        /// </summary>
        private int lastSmoothAwayFrame;

        /// <summary>
        /// Returns the current smoothed-away position rather than the pending target, and it always
        /// has a value.
        /// </summary>
        public Vector2? SmoothAwayTarget {
            get {
                return new Vector2?(smoothAwayPosition);
            }
        }
        public bool snapNextUpdate { get; private set; }

        private Vector2 velocity;

        /// <summary>
        /// Per-axis speed passed to VelocityMove for normal following; Y is faster than X.
        /// </summary>
        private Vector2 moveSpeed = new Vector2(0.15f, 0.4f);

        private List<CameraAdjustObject> adjustmentSources = new List<CameraAdjustObject>();

        Func<bool> UseSmoothCameraFollow;

        public CameraAdjust(Func<bool> isUsingSmoothCameraFollow) {
            UseSmoothCameraFollow = isUsingSmoothCameraFollow;
            exits = new List<Exit>(8);
        }

        List<Exit> exits;
        struct Exit {
            public Vector2 position;
            public bool smallZone;
            public StickDirection direction;
        }

        public void ClearExitBoundaries() {
            exits.Clear();
        }
        public void AddExitBoundary(Vector2 position, StickDirection direction, bool smallZone) {
            exits.Add(new Exit() { position = position, direction = direction, smallZone = smallZone });
        }

        /// <summary>
        /// The cloudBoundary and interior parameters are not read here. moveMultiplier scales only
        /// the normal follow speed.
        /// </summary>
        public void Update(Point location, bool interior, bool cutscene, Polygon cloudBoundary, bool instantSnap = false, float moveMultiplier = 1f) {
            if (cutscene) {
                velocity = Vector2.Zero;
                smoothAwayVelocity = Vector2.Zero;
            }
            mainCameraSource = location;

            //Position stabilizers
            Exit closestExit = new Exit();
            // With no exits dist stays at float.MaxValue, so inExitRange is false and the source
            // is left alone.
            float dist = float.MaxValue;
            foreach (var exit in exits) {
                float d = Vector2.Distance(exit.position, mainCameraSource.ToVector2());
                if (d < dist) {
                    dist = d;
                    closestExit = exit;
                }
            }

            float maxDistance;
            switch (closestExit.direction) {
                case StickDirection.UP:
                case StickDirection.DOWN:
                    maxDistance = 720;
                    break;

                case StickDirection.LEFT:
                case StickDirection.RIGHT:
                default:
                    maxDistance = 1280;
                    break;
            }

            // A small zone halves the range, so a vertical small zone (360) or a horizontal small
            // zone (640) always pulls at the full percent.
            if (closestExit.smallZone)
                maxDistance /= 2;

            bool inExitRange = dist < maxDistance;

            if (inExitRange) {

                float percent = 0;
                Point targetPosition = mainCameraSource;
                switch (closestExit.direction) {
                    case StickDirection.DOWN:
                        // Keeps the target at least 220 above a downward exit. Percent is 1 up to
                        // 360 away and then falls linearly, e.g. 540 away gives 0.5 and 720 gives
                        // 0.
                        targetPosition.Y = (int)Math.Min(closestExit.position.Y - 220, targetPosition.Y);
                        percent = 1 - Math.Max(0, dist - 360) / 360;
                        break;
                    case StickDirection.UP:
                        targetPosition.Y = (int)Math.Max(closestExit.position.Y + 220, targetPosition.Y);
                        percent = 1 - Math.Max(0, dist - 360) / 360;
                        break;
                    case StickDirection.LEFT:
                        // Horizontal exits use 640 in place of 220 and 360, e.g. 960 away from a
                        // left exit gives percent 0.5.
                        targetPosition.X = (int)Math.Max(closestExit.position.X + 640, targetPosition.X);
                        percent = 1 - Math.Max(0, dist - 640) / 640;
                        break;
                    case StickDirection.RIGHT:
                        targetPosition.X = (int)Math.Min(closestExit.position.X - 640, targetPosition.X);
                        percent = 1 - Math.Max(0, dist - 640) / 640;
                        break;
                }

                // Blends the raw source toward the clamped target, so the pull fades smoothly as
                // the player walks away from the exit.
                mainCameraSource = Vector2.Lerp(mainCameraSource.ToVector2(), targetPosition.ToVector2(), percent).ToPoint();
            }



            //I forgot why I needed this for cutscenes
            if (adjustmentSources.Count > 0) {
                // Every sole-focus source applies its own VelocityMove step in list order, so
                // several sources move the camera several times in one frame.
                for (int i = 0; i < adjustmentSources.Count; i++) {
                    if (adjustmentSources[i].SoleFocus) {
                        intermediatePosition = VectorMath.VelocityMove(intermediatePosition, adjustmentSources[i].location.ToVector2(), ref velocity, moveSpeed, 1, float.MaxValue, 0f);
                    }
                }
            } else {
                //Snap problems. Has to do with the ending of cutscenes to an extent, I think? This failsafe seems to work?? I dunno it's a bit sketchy really. Run it to the ground another other time.
                if (Vector2.Distance(mainCameraSource.ToVector2(), location.ToVector2()) > 300)
                    velocity = Vector2.Zero;
                // Smooth following needs the callback to agree, the renderer's outgoing transition
                // to be unfinished and no pending snap; otherwise the camera jumps straight to the
                // source.
                if (UseSmoothCameraFollow() && !Renderer.Instance.TransitionOutComplete && !snapNextUpdate) {
                    intermediatePosition = VectorMath.VelocityMove(intermediatePosition, mainCameraSource.ToVector2(), ref velocity, moveSpeed * moveMultiplier, 1, float.MaxValue, 0);
                } else {
                    velocity = Vector2.Zero;
                    intermediatePosition = mainCameraSource.ToVector2();
                }
            }

            // An instant snap overrides whichever branch ran above.
            if (instantSnap)
                intermediatePosition = mainCameraSource.ToVector2();

            // A target exists only on frames where SmoothAway was called since the last Update,
            // because it is cleared below; callers must call SmoothAway every frame to hold it.
            if (smoothAwayTarget.HasValue && !smoothAwayInstantReset) {
                lastSmoothAwayFrame = frames;
                if (snapNextUpdate) {
                    smoothAwayLerp = 1;
                    smoothAwayPosition = smoothAwayTarget.Value;
                    smoothAwayVelocity = Vector2.Zero;
                } else {
                    smoothAwayLerp = Math.Min(smoothAwayLerp + 0.03f, 1);
                    // Moves toward the target at 0.8 of the normal follow speed.
                    smoothAwayPosition = VectorMath.VelocityMove(smoothAwayPosition, smoothAwayTarget.Value, ref smoothAwayVelocity, moveSpeed * 0.8f, 1, float.MaxValue, 0);
                }
                smoothAwayTarget = null;
                lastFrameWasSmoothAway = true;
            } else {
                smoothAwayLerp = Math.Max(smoothAwayLerp - 0.02f, 0);
                // Once the weight reaches zero the smooth-away position simply tracks the follow
                // position, ready for the next smooth-away.
                if (smoothAwayLerp == 0)
                    smoothAwayPosition = intermediatePosition;
                else
                    smoothAwayPosition = VectorMath.VelocityMove(smoothAwayPosition, intermediatePosition, ref smoothAwayVelocity, 0.1f, 1, float.MaxValue, 0f);
                // The first frame after a smooth-away ends drops its leftover velocity so the
                // return starts from rest.
                if (lastFrameWasSmoothAway) {
                    lastFrameWasSmoothAway = false;
                    smoothAwayVelocity = Vector2.Zero;
                }
                if (smoothAwayInstantReset || snapNextUpdate) {
                    smoothAwayVelocity = Vector2.Zero;
                    smoothAwayPosition = intermediatePosition;
                    smoothAwayLerp = 0;
                    smoothAwayInstantReset = false;
                }
            }


            // SmoothStep eases the blend weight, and both axes are rounded to whole pixels before
            // use.
            actualCameraPosition = new Vector2((int)Math.Round(MathHelper.SmoothStep(intermediatePosition.X, smoothAwayPosition.X, smoothAwayLerp)), (int)Math.Round(MathHelper.SmoothStep(intermediatePosition.Y, smoothAwayPosition.Y, smoothAwayLerp)));

            if (!cutscene)
                LastNonCutsceneCameraPosition = actualCameraPosition;
            // Passes true so the camera records that the player-driven camera set this midpoint.
            BaseGame.camera.SetNewMidPoint((int)actualCameraPosition.X, (int)actualCameraPosition.Y, true);
            lastIntermediatePosition = intermediatePosition;
            // A snap request lasts exactly one Update.
            if (snapNextUpdate) snapNextUpdate = false;
            frames++;
        }

        /// <summary>
        /// Each pass moves the test point by one pixel for at most 1000 steps until an edge of the
        /// camera window lies inside the polygon. The Y passes run first, and the X passes use the
        /// adjusted Y.
        /// </summary>
        private void LockInCloudBoundary(bool interior, Polygon cloudBoundary) {
            if (interior || cloudBoundary == null) return;
            //This will stop the camera being where the clouds don't render. Imperfect, but more accurate if the level is designed right
            Point testPosition = mainCameraSource;
            Point testPosition2 = mainCameraSource;

            for (int i = 0; i < 1000; i++) {
                if (cloudBoundary.PointInside(testPosition.ToVector2() + new Vector2(0, BaseGame.CameraWindowRect.Height / -2), false)) {
                    break;
                }
                testPosition.Y++;
            }

            for (int i = 0; i < 1000; i++) {
                if (cloudBoundary.PointInside(testPosition.ToVector2() + new Vector2(0, BaseGame.CameraWindowRect.Height / 2), false)) {
                    break;
                }
                testPosition.Y--;
            }

            for (int i = 0; i < 1000; i++) {
                if (cloudBoundary.PointInside(testPosition.ToVector2() + new Vector2(BaseGame.CameraWindowRect.Width / -2, 0), false)) {
                    break;
                }
                testPosition.X++;
            }

            for (int i = 0; i < 1000; i++) {
                if (cloudBoundary.PointInside(testPosition.ToVector2() + new Vector2(BaseGame.CameraWindowRect.Width / 2, 0), false)) {
                    break;
                }
                testPosition.X--;
            }


            mainCameraSource.X = testPosition.X;
            mainCameraSource.Y = testPosition.Y;
        }

        public void SnapNextUpdate() {
            snapNextUpdate = true;
        }
        public void SmoothAway(Point newLocation) {
            // A target more than 1200 away triggers the instant reset of X below.
            bool instantReset = Vector2.Distance(smoothAwayPosition, newLocation.ToVector2()) > 1200;
            smoothAwayTarget = newLocation.ToVector2();
            // When no smooth-away ran on the previous frame, it starts with the current follow
            // velocity, so the motion carries on without a stop.
            if (lastSmoothAwayFrame < frames - 1) {
                smoothAwayVelocity = velocity;
            }
            if (instantReset) {
                smoothAwayPosition.X = smoothAwayTarget.Value.X;
            }
        }
        public void SmoothAwayInstantReset() {
            smoothAwayTarget = null;
            smoothAwayInstantReset = true;
        }
        /// <summary>
        /// Resets follow state without touching the smooth-away blend. SetNewMidPoint is called
        /// without the player-camera flag.
        /// </summary>
        public void CutToSource(Point newLocation) {
            mainCameraSource = newLocation;
            actualCameraPosition = newLocation.ToVector2();
            intermediatePosition = actualCameraPosition;
            velocity = Vector2.Zero;
            BaseGame.camera.SetNewMidPoint((int)actualCameraPosition.X, (int)actualCameraPosition.Y);
        }

        public void AddSource(Point point) {
            // Adjustment sources stay until ReturnToOriginal clears them; while any exist, Update
            // follows them instead of the player location.
            adjustmentSources.Add(new CameraAdjustObject() {
                location = point,
                SoleFocus = true,
                adjustDuration = 1d,
                startTime = BaseGame.gametime.TotalGameTime.TotalSeconds
            });

        }

        public bool HasAdjusted() {
            // Compares the source with the rounded final position, so a camera still catching up
            // also counts as adjusted.
            return mainCameraSource != actualCameraPosition.ToPoint() || adjustmentSources.Count > 0;
        }

        public void ReturnToOriginal() {
            adjustmentSources.Clear();
        }
    }

    public class CameraAdjustObject {
        public Point location;
        public double startTime;
        public double EndTime {
            get {
                return startTime + adjustDuration;
            }
        }
        public double adjustDuration;
        public bool SoleFocus;
    }
}
