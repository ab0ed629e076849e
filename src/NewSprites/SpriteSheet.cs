/*
 * Holds sprite-atlas data read from JSON and draws single frames from it with the
 * Microsoft.Xna.Framework SpriteBatch. SpriteSheet groups a sheet's metadata, its lazily loaded
 * texture and its frames. Configure registers each SpriteFrame by folder and name, and the frame
 * can then be linked to emission, lighting-mask and seasonal variants. A frame draws by mapping
 * its trimmed atlas rectangle onto a destination. In the Renderer's World state a draw also queues
 * DrawData records for the lighting-mask and emission passes, which replay them later through the
 * same drawing code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// frames holds the atlas entries, which reach AutoReloadTexture through their Sheet.
    /// </summary>
    public class SpriteSheet
    {
        public Meta meta;
        public AutoReloadedTexture2D AutoReloadTexture;
        public SpriteTypes type;
        public SpriteFrame[] frames;
    }

    /// <summary>
    /// One rectangle inside a sheet's texture, plus the trim data needed to place it where it sat
    /// in its untrimmed source image.
    /// </summary>
    public class SpriteFrame
    {
        /// <summary>
        /// A queued draw for a later pass that keeps every argument of the original draw.
        /// </summary>
        public struct DrawData
        {
            public enum Effects 
            { 
                None, Dissolve
            }

            private Renderer.CurrentEffectData effect;

            private SpriteFrame spriteFrame;
            private Rectangle location;
            public Color color;
            private float rotation;
            private Vector2 origin;
            private SpriteEffects spriteEffect;
            private bool relativePartialSourcePercent;
            private bool drawAsSolidColor;
            private Vector2? scale;
            private Rectangle? relativePartialSource;
            private Rectangle? cropInLTRB;
            public bool BanFurtherEmission;
            public DrawData(SpriteFrame frame, Rectangle location, Color color, float rotation, Vector2 origin, SpriteEffects spriteEffect, Rectangle? relativePartialSource, bool relativePartialSourcePercent, Rectangle? cropInLTRB, bool drawAsSolidColor, Vector2? scale)
            {
                spriteFrame = frame;
                this.location = location;
                this.color = color;
                this.rotation = rotation;
                this.origin = origin;
                this.spriteEffect = spriteEffect;
                this.relativePartialSourcePercent = relativePartialSourcePercent;
                this.relativePartialSource = relativePartialSource;
                this.cropInLTRB = cropInLTRB;
                this.drawAsSolidColor = drawAsSolidColor;
                this.scale = scale;
                BanFurtherEmission = true;

                // The effect is captured now, so the replay uses the effect that was current when
                // the draw was queued, not the one current at replay time.
                effect = Renderer.CurrentEffect;
            }

            /// <summary>
            /// Turns the position into screen space by subtracting the camera's visible-area
            /// origin, unless subtractCameraPosition is false or the frame is marked
            /// DoNotTransform.
            /// </summary>
            public void Draw(bool subtractCameraPosition = true, bool banFurtherEmission = false)
            {
                if (subtractCameraPosition && !spriteFrame.DoNotTransform)
                    location.Location -= BaseGame.camera.GetVisibleArea().Location;

                bool pallete = false;

                // Dissolve and solid-colour drawing each need their own sprite batch setup. The
                // batch is restarted before the draw and restored to the plain setup afterwards,
                // so later draws in the same pass are unaffected.
                if (effect.Effect == Renderer.CurrentEffectData.Effects.Dissolve)
                {
                    Renderer.RestartSpriteBatch_PaletteSwap(null, !subtractCameraPosition && spriteFrame.AutoBlackEmission, null,
                        effect.DissolveOutline, effect.DissolveOutlineColor, effect.DissolveTextureSize, true, effect.DissolveValue, effect.DissolveId, effect.DissolveColorSet, effect.DissolveFrame);
                    pallete = true;
                }
                else if(drawAsSolidColor)
                {
                    Renderer.RestartSpriteBatch_SolidColor(!subtractCameraPosition, null, true);
                }

                // checkAlts is false, so no seasonal redirect happens during the replay.
                spriteFrame.Draw(location, color, rotation, origin, spriteEffect, false, relativePartialSource, relativePartialSourcePercent, cropInLTRB, scale, false, banFurtherEmission);
                
                if(drawAsSolidColor || pallete)
                {
                    Renderer.RestartSpriteBatch(!subtractCameraPosition, null, null, true);
                }
            }
        }

        /// <summary>
        /// JsonProperty lets the JSON reader fill these private fields; the public fields below are
        /// filled by their names.
        /// </summary>
        [JsonProperty]
        private Rect frame;       //within spritesheet relative position

        [JsonProperty]
        private Rect spriteSourceSize;        //offset position
        [JsonProperty]
        private Size sourceSize;              //offset texture

        public string filename;
        public string Name { get; private set; }
        public SpriteSheet Sheet { get; private set; }

        /// <summary>
        /// When set, it is drawn in place of the sheet texture with the same source rectangles.
        /// </summary>
        public Texture2D OverrideTexture;

        /// <summary>
        /// Pivot as a fraction of the frame size; Configure turns it into pixels in PivotPX.
        /// </summary>
        public TPVector pivot;

        /// <summary>
        /// Replacement frames indexed by season value; Draw uses the entry for the current season
        /// instead of this frame.
        /// </summary>
        public SpriteFrame[] Seasonals { get; private set; }

        public SpriteFrame Emission { get; private set; }
        /// <summary>
        /// When true and no Emission frame exists, world draws queue this frame in black as its
        /// emission sprite.
        /// </summary>
        public bool AutoBlackEmission { get; private set; }

        public bool DoNotTransform { get; private set; }
        public SpriteFrame LightingMask { get; private set; }

        public Vector2 Origin { get; set; }
        public Vector2 PivotPX { get; private set; }

        /// <summary>
        /// Must be called after deserialization; it sets the sheet, derives Name and folder from
        /// filename and registers the frame with SpriteSheets. For sheet/Player/run_0 the first
        /// part is dropped, leaving Player/run_0, and removing /run_0 leaves Player. Player/run_0
        /// gives the same folder, because only paths of three or more parts drop their first part.
        /// </summary>
        public void Configure(SpriteSheet sheet)
        {
            Sheet = sheet;
            AutoBlackEmission = true;

            string[] parts = filename.Split('/');
            Name = parts.Last();

            string folder = filename;
            if (parts.Length >= 3)
                folder = filename.Remove(0, parts[0].Length + 1);

            // A name with no folder has no slash before it and goes under the empty key.
            folder = folder.Remove(Math.Max(0, folder.Length - (Name.Length + 1)));
            SpriteSheets.AddToDictionary(this, folder, Name);

            // Example: a pivot of 0.5,1 on a 32x48 frame gives 16,48.
            PivotPX = new Vector2(pivot.x * frame.w, pivot.y * frame.h);
        }

        /// <summary>
        /// Turns off the black emission copy on this frame object, which affects every later draw
        /// of it.
        /// </summary>
        public void DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame()
        {
            AutoBlackEmission = false;
        }

        /// <summary>
        /// DrawData replays of this frame then keep their position instead of being shifted by the
        /// camera.
        /// </summary>
        public void DoNotTransform_ThisIsForAllUsesOfThisSpriteFrame()
        {
            DoNotTransform = true;
        }

        public void SetSeasonal(Seasons season, SpriteFrame frame)
        {
            // Five slots; Draw reads them only when the current season is at most 4.
            if (Seasonals == null)
                Seasonals = new SpriteFrame[5];

            Seasonals[(int)season] = frame;
        }

        /// <summary>
        /// Links the frames named Name_emission and Name_mask from the given lookup, then does the
        /// same for each seasonal variant. The self check stops a frame that is its own seasonal
        /// entry from recursing forever.
        /// </summary>
        public void SetEmissionIfExists(string group, Dictionary<string, SpriteFrame> frames)
        {
            string emission = Name + "_emission";
            if (frames.ContainsKey(emission))
                Emission = frames[emission];

            string mask = Name + "_mask";
            if (frames.ContainsKey(mask))
                LightingMask = frames[mask];

            if (Seasonals != null)
            {
                foreach (SpriteFrame seasonal in Seasonals)
                {
                    if(seasonal != this)
                        seasonal.SetEmissionIfExists(group, frames);
                }
            }
        }

        /// <summary>
        /// OverrideTexture wins; otherwise the sheet texture is used, loaded on first use.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                if (OverrideTexture != null)
                    return OverrideTexture;

                return AutoReloadTexture.Texture;
            }
        }

        public AutoReloadedTexture2D AutoReloadTexture
        {
            get
            {
                // Loads the sheet texture on the first request while it is null, after allowing
                // loading through CanLoad; later calls reuse it.
                if (Sheet.AutoReloadTexture.Texture == null)
                {
                    Sheet.AutoReloadTexture.CanLoad = true;
                    Sheet.AutoReloadTexture.Load(SpriteSheets.GraphicsDevice);
                }
                return Sheet.AutoReloadTexture;
            }
        }

        /// <summary>
        /// Makes this frame cover the whole texture with no trim, so offsets become zero and the
        /// source size equals the texture size. It reads Texture, which may load the sheet texture.
        /// </summary>
        public void SetFrameFullImage()
        {
            frame = new Rect { x = 0, y = 0, w = Texture.Width, h = Texture.Height };
            spriteSourceSize = frame;
            sourceSize = new Size { w = frame.w, h = frame.h };
        }

        /// <summary>
        /// Left and top trim: where the trimmed rectangle sat inside the untrimmed source image.
        /// </summary>
        public Vector2 Offset { get { return new Vector2(spriteSourceSize.x, spriteSourceSize.y); } }

        /// <summary>
        /// Trim measured from the right and bottom, used when the image is mirrored. Example:
        /// source width 64, frame width 40 and left offset 10 give 64-40-10 = 14.
        /// </summary>
        public Vector2 FlippedOffset { get { return new Vector2(sourceSize.w - frame.w - Offset.X, sourceSize.h - frame.h - Offset.Y); } }

        /// <summary>
        /// Each flipped axis takes its trim from the opposite edge; the default case covers both
        /// flips at once.
        /// </summary>
        public Vector2 GetOffset(SpriteEffects effect)
        {
            switch (effect)
            {
                case SpriteEffects.None: return Offset;
                case SpriteEffects.FlipHorizontally: return new Vector2(FlippedOffset.X, Offset.Y);
                case SpriteEffects.FlipVertically: return new Vector2(Offset.X, FlippedOffset.Y);
                default: return FlippedOffset;
            }
        }

        public Rectangle Frame
        {
            get { return new Rectangle(frame.x, frame.y, frame.w, frame.h); }
        }

        public Point SourcePos
        {
            get { return new Point(spriteSourceSize.x, spriteSourceSize.y); }
        }

        public Point SourceSize
        {
            get { return new Point(sourceSize.w, sourceSize.h); }
        }

        /// <summary>
        /// Draws to a destination rectangle covering the whole untrimmed source image, so location
        /// size divided by SourceSize gives the scale applied to the trimmed rectangle. In the
        /// World renderer state it also queues this frame's lighting mask and, unless banned, its
        /// emission sprite.
        /// </summary>
        public void Draw(Rectangle location, Color color, float rotation = 0, Vector2? origin = null, SpriteEffects spriteEffect = SpriteEffects.None, bool checkAlts = true, Rectangle? relativePartialSource = null, bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null, Vector2? forceScale = null, bool hasBordersRemoved = false, bool banFurtherEmission = false)
        {
            // checkAlts is false on the redirected call, so the seasonal frame does not redirect
            // again.
            if(Seasonals != null && SeasonSpriteManager.CURRENT_SEASON <= 4 && checkAlts)
            {
                Seasonals[SeasonSpriteManager.CURRENT_SEASON].Draw(location, color, rotation, origin, spriteEffect, false, relativePartialSource, false, null, null);
                return;
            }

            Rectangle source;
            // A partial source is relative to the frame's top-left; in percent mode each value is
            // a percentage of the frame size. Example: a 40x20 frame at 100,0 with 50,0,50,100 in
            // percent gives the source 120,0,20,20.
            if(relativePartialSource != null)
            {
                if (relativePartialSourcePercent)
                    source = new Rectangle(frame.x + (int)(relativePartialSource.Value.X / 100f * frame.w), frame.y + (int)(relativePartialSource.Value.Y / 100f * frame.h), (int)(relativePartialSource.Value.Width / 100f * frame.w), (int)(relativePartialSource.Value.Height / 100f * frame.h));
                else
                    source = new Rectangle(frame.x + relativePartialSource.Value.X, frame.y + relativePartialSource.Value.Y, relativePartialSource.Value.Width, relativePartialSource.Value.Height);
            }
            else
                source = Frame;

            // Example: a 64x64 location over a 32x32 source size gives scale 2, and a 20x30
            // trimmed frame is then drawn 40x60.
            Vector2 scale;
            if (forceScale != null)
                scale = forceScale.Value;
            else
                scale = location.Size.ToVector2() / SourceSize.ToVector2();

            // The trim offset is subtracted from the origin in source pixels. This shifts the
            // drawn image right and down by offset times scale, to where the trimmed pixels
            // belonged, while rotation still turns around the given origin.
            Vector2 off = origin == null ? Vector2.Zero : origin.Value;
            if (Offset != Vector2.Zero)
                off -= GetOffset(spriteEffect);

            Point p = Frame.Size;
            // Shrinks the destination by two source pixels in each dimension before scaling.
            if(hasBordersRemoved)
                p -= new Point(2);
            Rectangle loc = new Rectangle(location.Location, new Point((int)Math.Round(p.X * scale.X), (int)Math.Round(p.Y * scale.Y)));

            // cropInLTRB holds left, top, right and bottom amounts in its X, Y, Width and Height
            // fields, in source pixels. The source shrinks by them and the destination moves by
            // the scaled left and top.
            if (cropInLTRB != null)
            {
                source = new Rectangle(source.X + cropInLTRB.Value.X, source.Y + cropInLTRB.Value.Y,
                   source.Width - cropInLTRB.Value.X - cropInLTRB.Value.Width, source.Height - cropInLTRB.Value.Y - cropInLTRB.Value.Height);

                loc.X += (int)(cropInLTRB.Value.X * scale.X);
                loc.Y += (int)(cropInLTRB.Value.Y * scale.Y);
                loc.Width -= (int)(cropInLTRB.Value.Width * scale.X);
                loc.Height -= (int)(cropInLTRB.Value.Height * scale.Y);
            }

            SpriteSheets.SpriteBatch.Draw(Texture, loc, source, color, rotation, off, spriteEffect, 0f);

            // Only world drawing feeds the lighting-mask and emission passes; in other renderer
            // states only the frame itself is drawn.
            if (Renderer.State == Renderer.States.World)
            {
                if (LightingMask != null)
                {
                    // The mask gets the scaled destination when a partial source is used and the
                    // original location otherwise. It is drawn white, with the mask's own Origin
                    // when no origin was given.
                    if (relativePartialSource != null)
                        Renderer.Instance.LightingMaskSprites.Add(new DrawData(LightingMask, loc, Color.White, rotation, origin == null ? LightingMask.Origin : origin.Value, spriteEffect, relativePartialSource, relativePartialSourcePercent, cropInLTRB, false, forceScale)
                            { BanFurtherEmission = true});
                    else
                        Renderer.Instance.LightingMaskSprites.Add(new DrawData(LightingMask, location, Color.White, rotation, origin == null ? LightingMask.Origin : origin.Value, spriteEffect, relativePartialSource, relativePartialSourcePercent, cropInLTRB, false, forceScale)
                            { BanFurtherEmission = true});
                }

                // Emission is queued only when emission quality is above 0, a real emission frame
                // exists or the black copy is on, and the caller did not ban it.
                if (Renderer.EmissionQuality > 0 && (Emission != null || AutoBlackEmission) && !banFurtherEmission)
                {
                    SpriteFrame spr = Emission == null ? this : Emission;
                    Color c = color;
                    // A real emission frame raises a renderer flag. Without one, this frame is
                    // queued black with the original alpha, so an alpha of 128 becomes black at
                    // about half opacity.
                    if (Emission != null)
                        Renderer.Instance.HasAddedActualEmissionSprite = true;
                    else if (AutoBlackEmission)
                        c = Color.Black * (c.A / 255f);

                    if(relativePartialSource != null)
                        Renderer.Instance.EmissionSprites.Add(new DrawData(spr, loc, c, rotation, origin == null ? spr.Origin : origin.Value, spriteEffect, relativePartialSource, relativePartialSourcePercent, cropInLTRB, false, forceScale)
                        { BanFurtherEmission = true});
                    else
                    {
                        Rectangle emissionLoc;
                        // Without a forced scale the original location is passed, so the replay
                        // derives the same scale from it; with one, the location size is
                        // multiplied by that scale.
                        if (forceScale == null)
                            emissionLoc = location;
                        else
                            emissionLoc = new Rectangle(location.X, location.Y, (int)(location.Width * scale.X), (int)(location.Height * scale.Y));

                        Renderer.Instance.EmissionSprites.Add(new DrawData(spr, emissionLoc, c, rotation, origin == null ? Vector2.Zero : origin.Value, spriteEffect, relativePartialSource, relativePartialSourcePercent, cropInLTRB, false, forceScale)
                        { BanFurtherEmission = true});
                    }
                }
            }
        }

        /// <summary>
        /// Draws only part of the frame at its own pixel size times a scale, 2 when none is forced,
        /// so a 10x8 part becomes 20x16. Only the destination's position is used, not its size, and
        /// nothing is queued for lighting or emission.
        /// </summary>
        public void DrawPartial(Rectangle location, Color color, Rectangle relativePartialSource, float rotation = 0, Vector2? origin = null, SpriteEffects spriteEffect = SpriteEffects.None, bool checkAlts = true, bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null, Vector2? forceScale = null)
        {
            // Seasonal variants are drawn through the full Draw, with the partial source passed
            // on.
            if(Seasonals != null && SeasonSpriteManager.CURRENT_SEASON <= 4 && checkAlts)
            {
                Seasonals[SeasonSpriteManager.CURRENT_SEASON].Draw(location, color, rotation, origin, spriteEffect, false, relativePartialSource, relativePartialSourcePercent, null, null);
                return;
            }

            Rectangle source;
            if(relativePartialSourcePercent)
                source = new Rectangle(frame.x + (int)(relativePartialSource.X / 100f * frame.w), frame.y + (int)(relativePartialSource.Y / 100f * frame.h), (int)(relativePartialSource.Width / 100f * frame.w), (int)(relativePartialSource.Height / 100f * frame.h));
            else
                source = new Rectangle(frame.x + relativePartialSource.X, frame.y + relativePartialSource.Y, relativePartialSource.Width, relativePartialSource.Height);

            if (cropInLTRB != null)
                source = new Rectangle(source.X + cropInLTRB.Value.X, source.Y + cropInLTRB.Value.Y,
                    source.Width - cropInLTRB.Value.X - cropInLTRB.Value.Width, source.Height - cropInLTRB.Value.Y - cropInLTRB.Value.Height);

            Vector2 scale;
            if (forceScale != null)
                scale = forceScale.Value;
            else
            {
                scale = new Vector2(2);
            }

            Vector2 off = origin == null ? Vector2.Zero : origin.Value;
            if (Offset != Vector2.Zero)
                off -= GetOffset(spriteEffect);

            SpriteSheets.SpriteBatch.Draw(Texture, new Rectangle(location.Location, new Point((int)Math.Round(source.Size.X * scale.X), (int)Math.Round(source.Size.Y * scale.Y))), source, color, rotation, off, spriteEffect, 0f);
        }

        /// <summary>
        /// Places the frame at a point, using a destination as large as the trimmed frame; the
        /// rectangle overload then works out the scale and queues the extra passes.
        /// </summary>
        public void Draw(Vector2 location, Color color, float rotation = 0, Vector2? origin = null, SpriteEffects spriteEffect = SpriteEffects.None, bool checkAlts = true, Rectangle? relativePartialSource = null, bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null, Vector2? forceScale = null, bool hasBordersRemoved = false, bool banFurtherEmission = false)
        {
            if (forceScale != null)
                Draw(new Rectangle((int)location.X, (int)location.Y, frame.w, frame.h), color, rotation, origin, spriteEffect, checkAlts, relativePartialSource, relativePartialSourcePercent, cropInLTRB, forceScale, hasBordersRemoved, banFurtherEmission);
            else
                Draw(new Rectangle((int)location.X, (int)location.Y, frame.w, frame.h), color, rotation, origin, spriteEffect, checkAlts, relativePartialSource, relativePartialSourcePercent, cropInLTRB, null, hasBordersRemoved, banFurtherEmission);
        }

        /// <summary>
        /// Draws the whole frame rectangle into the given batch with no trim offset, seasonal
        /// choice, crop, or lighting and emission queueing.
        /// </summary>
        public void Draw(Vector2 position, SpriteBatch spriteBatch, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffect)
        {
            spriteBatch.Draw(Texture, position, Frame, color, rotation, origin, scale, spriteEffect, 0f);
        }

    }
}
