/*
 * Holds one drawable sprite: a frame from the sprite sheets or from the current animation, plus
 * placement, tint, rotation, origin, slicing and shader effects, and draws it through the
 * renderer. The constructors look up a frame, size the draw rectangle at twice the frame's source
 * size and give the instance a sequential Address. Each tick a caller runs one of the Update
 * overloads, which set position, flip and colour, then advance the Animation and copy its frame
 * into SpriteFrame. Draw then restarts the sprite batch for any active effect, works out a source
 * rectangle, draws in rectangle or vector mode and restarts the batch again afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MonoProtoFramework.NewSprites
{
    public class NewSprite
    {
        /// <summary>
        /// Shared by every instance, so Address values follow construction order starting at 0.
        /// Draw passes Address to the palette-swap and dissolve batch restarts.
        /// </summary>
        private static int AutoAddress = 0;
        public int Address { get; set; }
        public PaletteSwapInstance PaletteSwap { get; set; }
        /// <summary>
        /// Set only through SetAnimation. While it is non-null, UpdateAnimation overwrites
        /// SpriteFrame on every update, so a frame set directly is replaced on the next tick.
        /// </summary>
        public Animation Animation { get; private set; }
        public SpriteFrame SpriteFrame { get; set; }

        /// <summary>
        /// Defaults to Vector, the first enum member. The most recent SetPosition or SetSize call
        /// picks it, and Draw uses it to choose between drawRect and drawPosition.
        /// </summary>
        private DrawModes drawMode;
        /// <summary>
        /// Defaults to TopLeft, the first enum member. SetAnimation reapplies it so a named origin
        /// is recomputed for each new frame's size; None leaves an explicit origin as it is.
        /// </summary>
        private Origins lastOrigin;

        /// <summary>
        /// Created on the first SetAnimation call; it keeps every Animation this sprite has used,
        /// so switching back to one reuses the same instance.
        /// </summary>
        private List<Animation> animations;

        /// <summary>
        /// Used as the target in Rectangle draw mode, and its size is reused when Update or Draw is
        /// given only a Point.
        /// </summary>
        private Rectangle drawRect;
        public Rectangle DrawRect { get { return drawRect; } }
        public Vector2 drawPosition { get; private set; }
        public Vector2 Origin { get; set; } = new Vector2(0);
        public float Rotation { get; set; } = 0f;

        public bool SolidColor { get; set; }
        public float Dissolve { get; set; }
        public DissolveColorSets DissolveColorSet { get; set; }
        public Color Color { get; set; }
        public SpriteEffects SpriteEffect { get; set; }

        /// <summary>
        /// Stays null unless a constructor or SetScale sets it; only the vector draw path reads it.
        /// </summary>
        private Vector2? scale = null;
        /// <summary>
        /// Any value above zero turns the outline on and also scales outlineColor before it reaches
        /// the shader.
        /// </summary>
        private float outlineStrength = 0f;
        private bool outlineFlashSolid;
        private Color outlineColor;

        /// <summary>
        /// When set, this wins over the slice rectangle in Draw.
        /// </summary>
        private Rectangle? partialSource;

        /// <summary>
        /// Point.Zero means unsliced; only Slice sets it, and only when both counts are positive
        /// and a frame exists.
        /// </summary>
        public Point Slices { get; private set; } = Point.Zero;
        public Point SliceSize { get; private set; } = Point.Zero;
        /// <summary>
        /// Every Slice call writes this, including calls whose counts are rejected.
        /// </summary>
        private bool sliceExcludeOnePixelBorder = false;
        public bool Sliced { get { return Slices != Point.Zero; } }
        public bool SnapTo2xGrid { get; set; } = false;
        public int CurrentSliceX { get; set; } = 0;
        public int CurrentSliceY { get; set; } = 0;
        public Point CurrentSlice { get { return new Point(CurrentSliceX, CurrentSliceY); } set { CurrentSliceX = value.X; CurrentSliceY = value.Y; } }
        /// <summary>
        /// Gives the slice in texture coordinates, offset from the frame's location with no border
        /// adjustment. For example, a frame at (64,32) with 16x16 slices and slice (2,1) gives
        /// (96,48,16,16). SpriteFrame must be non-null.
        /// </summary>
        public Rectangle CurrentSliceSource => new Rectangle(this.SpriteFrame.Frame.X + CurrentSliceX * SliceSize.X, this.SpriteFrame.Frame.Y + CurrentSliceY * SliceSize.Y, SliceSize.X, SliceSize.Y);

        /// <summary>
        /// Leaves SpriteFrame null and drawRect empty, so Draw returns at once until a sprite or
        /// animation is set.
        /// </summary>
        public NewSprite(float? scale = null)
        {
            this.Color = Color.White;
            // A single scale value is applied to both axes.
            if (scale != null)
                this.scale = new Vector2((float)scale);

            SetAutoAddress();
        }

        public NewSprite(string group, string name, float? scale = null)
        {
            // Passes false for the flag that SetSprite exposes as returnNullIfMissing.
            this.SpriteFrame = SpriteSheets.GetSpriteFrame(group, name, false);
            this.Color = Color.White;
            // The draw size is double the source size: a 24x16 source gives a 48x32 rectangle at
            // the origin. A null frame gives an empty rectangle.
            this.drawRect = new Rectangle(Point.Zero, this.SpriteFrame != null ? this.SpriteFrame.SourceSize * new Point(2) : Point.Zero);
            if (scale != null)
                this.scale = new Vector2((float)scale);

            SetAutoAddress();
        }

        /// <summary>
        /// This overload takes no scale, so scale stays null.
        /// </summary>
        public NewSprite(SpriteFrame spriteFrame)
        {
            this.SpriteFrame = spriteFrame;
            this.Color = Color.White;
            this.drawRect = new Rectangle(Point.Zero, this.SpriteFrame != null ? this.SpriteFrame.SourceSize * new Point(2) : Point.Zero);
            SetAutoAddress();
        }

        public NewSprite(int id, SpriteTypes type, float? scale = null)
        {
            this.SpriteFrame = SpriteSheets.GetSpriteFrame(id, type);
            this.Color = Color.White;
            this.drawRect = new Rectangle(Point.Zero, this.SpriteFrame != null ? this.SpriteFrame.SourceSize * new Point(2) : Point.Zero);
            if (scale != null)
                this.scale = new Vector2((float)scale);

            SetAutoAddress();
        }

        private void SetAutoAddress()
        {
            this.Address = AutoAddress;
            AutoAddress++;
        }

        public void SetScale(Vector2 scale)
        {
            this.scale = scale;
        }
        /// <summary>
        /// The animations list is kept, so a later SetAnimation with the same group and name reuses
        /// the cached instance.
        /// </summary>
        public void ClearSprite()
        {
            this.Animation = null;
            this.SpriteFrame = null;
        }
        /// <summary>
        /// Looks up the current frame's name in another group, so SpriteFrame must be non-null. Any
        /// running animation is dropped.
        /// </summary>
        public void SetSpriteGroup(string group)
        {
            this.Animation = null;
            this.SpriteFrame = SpriteSheets.GetSpriteFrame(group, this.SpriteFrame.Name, false);
        }
        public void SetSprite(string group, string name, bool returnNullIfMissing = false)
        {
            this.Animation = null;
            this.SpriteFrame = SpriteSheets.GetSpriteFrame(group, name, returnNullIfMissing);
        }
        public void SetSprite(int id, SpriteTypes type)
        {
            this.Animation = null;
            this.SpriteFrame = SpriteSheets.GetSpriteFrame(id, type);
        }
        public void SetOutline(Color color, float strength, bool flashSolid)
        {
            this.outlineColor = color;
            this.outlineStrength = strength;
            this.outlineFlashSolid = flashSolid;
        }
        /// <summary>
        /// Only the strength is zeroed; colour and flash flag stay for a later SetOutline.
        /// </summary>
        public void ClearOutline()
        {
            this.outlineStrength = 0f;
        }
        public void SetPartialSource(Rectangle partialSource)
        {
            this.partialSource = partialSource;
        }
        public void ClearPartialSource()
        {
            this.partialSource = null;
        }

        /// <summary>
        /// Width and height come from the slice size when sliced, else from the frame's source
        /// size, or 0 with no frame. Integer division rounds down: a 15-wide frame with Middle
        /// gives x 7, and 32x24 with BottomMiddle gives (16,24). Pivot reads the frame's PivotPX
        /// and needs a frame. None matches no case and leaves Origin unchanged.
        /// </summary>
        public NewSprite SetOrigin(Origins o)
        {
            int w = Sliced ? this.SliceSize.X : this.SpriteFrame == null ? 0 : this.SpriteFrame.SourceSize.X;
            int h = Sliced ? this.SliceSize.Y : this.SpriteFrame == null ? 0 : this.SpriteFrame.SourceSize.Y;
            switch (o)
            {
                case Origins.Pivot:
                    Origin = this.SpriteFrame.PivotPX;
                    break;
                case Origins.TopLeft:
                    Origin = new Vector2(0, 0); break;
                case Origins.TopMiddle:
                    Origin = new Vector2(w / 2, 0); break;
                case Origins.TopRight:
                    Origin = new Vector2(w + 0, 0); break;
                case Origins.MiddleLeft:
                    Origin = new Vector2(0, h / 2); break;
                case Origins.Middle:
                    Origin = new Vector2(w / 2, h / 2); break;
                case Origins.MiddleRight:
                    Origin = new Vector2(w + 0, h / 2); break;
                case Origins.BottomLeft:
                    Origin = new Vector2(0, h + 0); break;
                case Origins.BottomMiddle:
                    Origin = new Vector2(w / 2, h + 0); break;
                case Origins.BottomRight:
                    Origin = new Vector2(w + 0, h + 0); break;
            }
            // Recorded so SetAnimation can recompute the origin when the frame changes.
            this.lastOrigin = o;
            return this;
        }
        public NewSprite SetOrigin(float x, float y)
        {
            SetOrigin(new Vector2(x, y));
            return this;
        }
        /// <summary>
        /// Marks the origin as explicit (None), so SetAnimation's SetOrigin(lastOrigin) will not
        /// replace it.
        /// </summary>
        public NewSprite SetOrigin(Vector2 origin)
        {
            this.Origin = origin;
            this.lastOrigin = Origins.None;
            return this;
        }

        public void Slice(int horizontalSegments, int verticalSegments)
        {
            Slice(horizontalSegments, verticalSegments, false);
        }
        public void SliceBordered(int horizontalSegments, int verticalSegments)
        {
            Slice(horizontalSegments, verticalSegments, true);
        }
        /// <summary>
        /// Divides the frame's Frame size, not SourceSize, into equal cells and drops remainders.
        /// With the border excluded, a 66x34 frame cut 4x2 becomes 64x32, giving 16x16 cells and a
        /// 32x32 draw size.
        /// </summary>
        private void Slice(int horizontalSegments, int verticalSegments, bool excludeOnePixelBorder)
        {
            this.sliceExcludeOnePixelBorder = excludeOnePixelBorder;
            if (horizontalSegments > 0 && verticalSegments > 0 && this.SpriteFrame != null)
            {
                this.Slices = new Point(horizontalSegments, verticalSegments);
                int w = this.SpriteFrame.Frame.Width;
                int h = this.SpriteFrame.Frame.Height;
                if (excludeOnePixelBorder)
                {
                    w -= 2;
                    h -= 2;
                }
                this.SliceSize = new Point(w / this.Slices.X, h / this.Slices.Y);
                // Doubles the cell size, matching the constructors' 2x draw size.
                this.drawRect.Size = this.SliceSize * new Point(2);
            }
        }
        /// <summary>
        /// Picks a cell index per axis from the game's shared random generator, using Slices as the
        /// upper bound.
        /// </summary>
        public void SetRandomSlice()
        {
            this.CurrentSliceX = BaseGame.randgenerator.Next(this.Slices.X);
            this.CurrentSliceY = BaseGame.randgenerator.Next(this.Slices.Y);
        }

        /// <summary>
        /// Keeps the rectangle's location and switches to Rectangle mode.
        /// </summary>
        public void SetSize(Point size)
        {
            drawRect.Size = size;
            drawMode = DrawModes.Rectangle;
        }

        // ~~~~ NON-ANIMATIONS ~~~~

        public void Update(StickDirection? direction = null) { UpdateAnimation(Animation.GetDirection(direction)); }
        /// <summary>
        /// Reuses the current draw size at the new location.
        /// </summary>
        public void Update(Point position, StickDirection? direction = null, Color? color = null, float? rotation = null, Vector2? origin = null)
        {
            Update(new Rectangle(position, drawRect.Size), direction, color, rotation, origin);
        }
        public void Update(Rectangle drawRect, StickDirection? direction = null, Color? color = null, float? rotation = null, Vector2? origin = null)
        {
            // A null direction leaves the flip unchanged; LEFT flips horizontally and any other
            // direction clears the flip.
            if (direction != null)
                SpriteEffect = direction == StickDirection.LEFT ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            // This switches the sprite to Rectangle draw mode.
            SetPosition(drawRect);
            if (color != null) Color = color.Value;
            if (rotation != null) Rotation = rotation.Value;
            if (origin != null) Origin = origin.Value;

            // The stick direction is converted through Animation.GetDirection before the animation
            // advances.
            UpdateAnimation(Animation.GetDirection(direction));
        }
        public void Update(Vector2 position, StickDirection? direction = null)
        {
            if (direction != null)
                SpriteEffect = direction == StickDirection.LEFT ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            // This switches the sprite to Vector draw mode, so drawPosition and scale are used.
            SetPosition(position);

            UpdateAnimation(Animation.GetDirection(direction));
        }

        public NewSprite SetPosition(Vector2 position)
        {
            this.drawPosition = position;
            this.drawMode = DrawModes.Vector;
            return this;
        }
        public NewSprite SetPosition(Rectangle rect)
        {
            drawRect = rect;
            drawMode = DrawModes.Rectangle;
            return this;
        }

        /// <summary>
        /// Resets the animation before dropping it; the instance stays cached in animations.
        /// </summary>
        public void UnsetAnimation()
        {
            Animation?.Reset();
            Animation = null;
            SpriteFrame = null;
        }

        // ~~~~ ANIMATIONS ~~~~

        public NewSprite SetAnimation(string animationName, bool loop = false, bool forceRestart = false, int? defaultFrameLength = null)
        {
            // A null group is part of the cache key, so it matches only animations set with a null
            // group.
            return SetAnimation(null, animationName, loop, forceRestart, defaultFrameLength);
        }
        /// <summary>
        /// Takes one of three paths: the same group and name updates settings in place, a cached
        /// match is reset and reused, and anything else is created with Animation.Get and cached.
        /// Every path reapplies lastOrigin at the end.
        /// </summary>
        public NewSprite SetAnimation(string group, string animationName, bool loop = false, bool forceRestart = false, int? defaultFrameLength = null)
        {
            if (animations == null) animations = new List<Animation>();

            if (Animation?.Group == group && Animation?.Name == animationName)
            {
                // Without forceRestart a repeated call keeps the current frame position, so
                // calling this every tick does not restart the animation.
                if (forceRestart) Animation.Reset();

                Animation.Loop = loop;
                // Assigned on every call, so passing null clears an earlier override.
                Animation.OverrideFrameLength = defaultFrameLength;

                SetOrigin(lastOrigin);

                return this;
            }

            else
            {
                foreach (var anim in animations)
                {
                    if (anim.Group == group && anim.Name == animationName)
                    {
                        anim?.Reset();

                        Animation = anim;
                        Animation.Loop = loop;
                        Animation.OverrideFrameLength = defaultFrameLength;
                        // Copies the frame at once so SetOrigin and Draw see the new frame before
                        // the next Update.
                        SpriteFrame = Animation.UpdateSpriteFrame();

                        SetOrigin(lastOrigin);

                        return this;
                    }
                }

                // Resets the outgoing animation before the new one takes over.
                Animation?.Reset();

                var anm = Animation.Get(group, animationName, defaultFrameLength);
                this.Animation = anm;
                this.Animation.Loop = loop;
                // Cached so that switching back later takes the reuse path.
                animations.Add(anm);
                SpriteFrame = Animation.UpdateSpriteFrame();

                SetOrigin(lastOrigin);

                return this;
            }
        }
        /// <summary>
        /// Needs a current Animation and passes this sprite so the animation can update it.
        /// </summary>
        public void SetAnimationFrame(int frame) { Animation.SetFrame(frame, this); }
        /// <summary>
        /// These queries return false when no animation is set.
        /// </summary>
        public bool AnimationHitFrame(int frame) { return Animation != null && Animation.HitFrame(frame); }
        public bool AnimationEnded() { return Animation != null && Animation.Ended; }
        public bool AnimationEnded(string name) { return Animation != null && Animation.Name == name && Animation.Ended; }
        /// <summary>
        /// Does nothing without an animation; otherwise it advances it and adopts its current
        /// frame.
        /// </summary>
        private void UpdateAnimation(Animation.Directions? direction)
        {
            if (Animation == null) return;

            Animation.Update(direction);
            this.SpriteFrame = Animation.SpriteFrame;
        }

        // ~~~~ DRAW ~~~~

        enum DrawModes { Vector, Rectangle }
        public enum DissolveColorSets { Blue, Red }
        public enum Origins { TopLeft, TopMiddle, TopRight, MiddleLeft, Middle, MiddleRight, BottomLeft, BottomMiddle, BottomRight, Pivot, None }


        /// <summary>
        /// Target priority is overrideDrawRect, then overrideDrawLocation, then overridePosition,
        /// then the stored draw mode. overrideScale is used only with overrideDrawLocation. Returns
        /// at once when there is no frame.
        /// </summary>
        public void Draw(Point? overrideDrawLocation = null, Rectangle? overrideDrawRect = null, Vector2? overridePosition = null, Vector2? overrideScale = null, SpriteBatch spriteBatch = null, bool banFurtherEmission = false)
        {
            if (this.SpriteFrame == null) return;

            // Records whether the renderer is in world state; every batch restart below needs it.
            var state_in_world = Renderer.State == Renderer.States.World;

            if (spriteBatch == null) spriteBatch = BaseGame.gameInstance.renderer.SpriteBatch;

            bool pop = false;
            // A frame marked DoNotTransform drawn in world state gets a batch restart with false
            // for the world flag; pop makes sure the batch is restarted afterwards.
            if (this.SpriteFrame.DoNotTransform & state_in_world)
            {
                Renderer.RestartSpriteBatch(false);
                pop = true;
            }
            else if (SolidColor)
            {
                Renderer.RestartSpriteBatch_SolidColor(state_in_world);
            }
            else if (PaletteSwap != null)
            {
                // The palette-swap restart also carries the outline and dissolve settings, so
                // these effects combine here.
                Renderer.RestartSpriteBatch_PaletteSwap(PaletteSwap, state_in_world, null, outlineStrength > 0, outlineColor * outlineStrength, new Vector2(SpriteFrame.Texture.Width, SpriteFrame.Texture.Height), true, Dissolve, Address, (int)DissolveColorSet, SpriteFrame);
            }
            else if (Dissolve > 0)
            {
                // Dissolve without a palette reuses the palette-swap restart with a null palette
                // and no outline.
                Renderer.RestartSpriteBatch_PaletteSwap(null, state_in_world, null, false, null, new Vector2(SpriteFrame.Texture.Width, SpriteFrame.Texture.Height), true, Dissolve, Address, (int)DissolveColorSet, SpriteFrame);
            }
            else if (outlineStrength > 0f)
            {
                Renderer.RestartSpriteBatch_Outline(outlineColor * outlineStrength, outlineFlashSolid, SpriteFrame.Texture, state_in_world, spriteBatch, false);
            }

            Rectangle? src = null;
            if (partialSource != null) { src = partialSource.Value; }
            else if (Slices.X > 0 || Slices.Y > 0) { var b = sliceExcludeOnePixelBorder ? 1 : 0; src = new Rectangle(SliceSize.X * CurrentSliceX + b, SliceSize.Y * CurrentSliceY + b, SliceSize.X, SliceSize.Y); }

            if (overrideDrawRect != null)
            {
                var o = SnapTo2xGrid ? SnapTo2x(overrideDrawRect.Value) : overrideDrawRect.Value;
                this.SpriteFrame.Draw(o, Color, Rotation, Origin, SpriteEffect, true, src, false, default, null, false, banFurtherEmission);
            }
            else if (overrideDrawLocation != null)
            {
                var o = SnapTo2xGrid ? SnapTo2x(overrideDrawLocation.Value) : overrideDrawLocation.Value;
                this.SpriteFrame.Draw(new Rectangle(o, drawRect.Size), Color, Rotation, Origin, SpriteEffect, true, src, false, default, overrideScale, false, banFurtherEmission);
            }
            else if (overridePosition != null)
            {
                var o = SnapTo2xGrid ? SnapTo2x(overridePosition.Value) : overridePosition.Value;
                this.SpriteFrame.Draw(o, Color, Rotation, Origin, SpriteEffect, true, src, false, default, null, false, banFurtherEmission);
            }
            else if (drawMode == DrawModes.Rectangle)
            {
                this.SpriteFrame.Draw(SnapTo2xGrid ? SnapTo2x(drawRect) : drawRect, Color, Rotation, Origin, SpriteEffect, true, src, false, default, null, false, banFurtherEmission);
            }
            else if (drawMode == DrawModes.Vector)
            {
                // With slicing, scale is divided by the slice counts: (2,2) over 4x2 slices gives
                // (0.5,1). A null scale stays null.
                this.SpriteFrame.Draw(SnapTo2xGrid ? SnapTo2x(drawPosition) : drawPosition, Color, Rotation, Origin, SpriteEffect, true, src, false, default, Sliced ? scale / Slices.ToVector2() : scale, sliceExcludeOnePixelBorder, banFurtherEmission);
            }

            // Any effect restart above changed the batch, so it is restarted in its plain state
            // for later draws.
            if ((PaletteSwap != null || outlineStrength > 0f || SolidColor || Dissolve > 0f) || pop)
            {
                Renderer.RestartSpriteBatch(state_in_world, spriteBatch, null, true);
            }
        }

        /// <summary>
        /// Odd coordinates move down by one (7 becomes 6). A negative odd value gives -1 from % and
        /// is not changed.
        /// </summary>
        private Rectangle SnapTo2x(Rectangle rect) { if (rect.X % 2 == 1) rect.X -= 1; if (rect.Y % 2 == 1) rect.Y -= 1; return rect; }
        private Point SnapTo2x(Point p) { if (p.X % 2 == 1) p.X -= 1; if (p.Y % 2 == 1) p.Y -= 1; return p; }
        /// <summary>
        /// Truncates toward zero first, so 7.8 becomes 7 and then 6.
        /// </summary>
        private Vector2 SnapTo2x(Vector2 v) { v.X = (int)v.X; v.Y = (int)v.Y; if (v.X % 2 == 1) v.X -= 1; if (v.Y % 2 == 1) v.Y -= 1; return v; }

        /// <summary>
        /// Skips every effect and the null-frame check, and uses the renderer's static batch when
        /// none is given. The final flag is not read.
        /// </summary>
        public void Draw(Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffect, SpriteBatch spriteBatch = null, bool banFurtherEmission_alwaysTrueHere = true)
        {
            if (spriteBatch == null) spriteBatch = Renderer.StaticSpriteBatch;
            this.SpriteFrame.Draw(position, spriteBatch, color, rotation, origin, scale, spriteEffect);
        }

        /// <summary>
        /// Stretches the whole frame over the game window, ignoring position, origin, rotation,
        /// flip and effects.
        /// </summary>
        public void DrawFullScreen(SpriteBatch spriteBatch = null)
        {
            if (this.SpriteFrame == null) return;

            if (spriteBatch == null) spriteBatch = BaseGame.gameInstance.renderer.SpriteBatch;

            spriteBatch.Draw(this.SpriteFrame.Texture, BaseGame.GameWindowRect,
                new Rectangle(this.SpriteFrame.Frame.Location, this.SpriteFrame.Frame.Size), this.Color);
        }
    }
}
