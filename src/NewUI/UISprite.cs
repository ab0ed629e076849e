/*
 * Wraps a NewSprite in a UI element and keeps the element's size in step with the sprite. Unless
 * SetWidth or SetHeight has fixed the size, UpdateAutoSize copies the slice size (for sliced
 * sprites) or the frame's source size into Offset and repositions the element. It runs after each
 * sprite change here and on every update. Update and Draw pass the sprite bounds in doubled units
 * of Position. Drawing happens in either the normal or the late pass, with tinting, optional
 * scaling about the alignment edge, and flash outlines applied on the way.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI
{
    public class UISprite : UIElementBase
    {
        public NewSprite Sprite { get; private set; }
        /// <summary>
        /// sizeOveridden is set by SetWidth or SetHeight and is not reset in this class, so
        /// auto-sizing stops permanently. colorOverridden makes Draw use Color instead of the
        /// passed tint alone.
        /// </summary>
        bool sizeOveridden = false, colorOverridden = false;
        public Color Color { get; private set; }
        public bool TutorialFlash { get; set; }
        public bool GeneralFlash { get; set; }
        public bool OverrideOutline { get; set; }
        public bool OverrideDrawPosition { get; set; }
        public bool DrawLate { get; set; }
        public bool NeverDim { get; set; }
        /// <summary>
        /// Write-only pass-through to the wrapped sprite.
        /// </summary>
        public SpriteEffects SpriteEffect { set { Sprite.SpriteEffect = value; } }
        public float Rotation { get; set; }
        /// <summary>
        /// Values above 1 grow the drawn rect toward the alignment edge; values below 1 shrink it
        /// about its centre (see Draw).
        /// </summary>
        public Vector2 SpriteScale = Vector2.One;
        /// <summary>
        /// Used as the drawn location, in screen units, while OverrideDrawPosition is set.
        /// </summary>
        public Vector2 OverridenPosition;


        /// <summary>
        /// Starts at zero size with no auto-size pass, unlike the other constructors.
        /// </summary>
        public UISprite(UIElementBase parent)
            : base(parent, new Rectangle(Point.Zero, Point.Zero), false)
        {
            Sprite = new NewSprite();
        }

        public UISprite(UIElementBase parent, string group, string name)
            : base(parent, new Rectangle(Point.Zero, Point.Zero), false)
        {
            Sprite = new NewSprite(group, name);
            UpdateAutoSize();
        }

        public UISprite(UIElementBase parent, Point position)
            : base(parent, new Rectangle(position, Point.Zero), false)
        {
            Sprite = new NewSprite();
            UpdateAutoSize();
        }

        /// <summary>
        /// With a null group or name an empty sprite is created here, as in the constructors
        /// without a sprite name.
        /// </summary>
        public UISprite(UIElementBase parent, string group, string name, Point position)
            : base(parent, new Rectangle(position, Point.Zero), false)
        {
            if (group != null && name != null)
                Sprite = new NewSprite(group, name);
            else
                Sprite = new NewSprite();
            UpdateAutoSize();
        }

        public UISprite(UIElementBase parent, SpriteFrame spriteFrame, Point position)
            : base(parent, new Rectangle(position, Point.Zero), false)
        {
            Sprite = new NewSprite(spriteFrame);
            UpdateAutoSize();
        }

        public UISprite(UIElementBase parent, int spriteId, Point position, SpriteTypes type = SpriteTypes.Custom)
            : base(parent, new Rectangle(position, Point.Zero), false)
        {
            Sprite = new NewSprite(spriteId, type);
            UpdateAutoSize();
        }

        public UISprite SetWidth(int width)
        {
            // For a sliced sprite the other axis is reset to the slice size, so SetWidth followed
            // by SetHeight leaves the width at SliceSize.X.
            if (Sprite.Sliced)
                Offset.Size = new Point(width, Sprite.SliceSize.Y);
            else
                Offset.Size = new Point(width, Offset.Size.Y);
            sizeOveridden = true;
            return this;
        }
        public UISprite SetHeight(int height)
        {
            if (Sprite.Sliced)
                Offset.Size = new Point(Sprite.SliceSize.X, height);
            else
                Offset.Size = new Point(Offset.Size.X, height);
            sizeOveridden = true;
            return this;
        }
        public UISprite SetColor(Color color)
        {
            colorOverridden = true;
            Color = color;
            return this;
        }
        public void UpdateAutoSize()
        {
            // An overridden size also skips the Sprite.SetSize call at the end.
            if (sizeOveridden)
                return;
            if (Sprite.Sliced)
            {
                // The position is recomputed only when the size actually changes, not on every
                // frame.
                if (Offset.Size != Sprite.SliceSize)
                {
                    Offset.Size = Sprite.SliceSize;
                    UpdatePosition(true);
                }
            }
            else
            {
                // With no frame, the element keeps its current size.
                if (Sprite.SpriteFrame != null && Offset.Size != Sprite.SpriteFrame.SourceSize)
                {
                    Offset.Size = Sprite.SpriteFrame.SourceSize;
                    UpdatePosition(true);
                }
            }
            // Sprite size is in doubled units, e.g. a 16x8 element gives a 32x16 sprite.
            Sprite.SetSize(Position.Size * new Point(2));
        }
        public void ClearSprite()
        {
            Sprite.ClearSprite();
        }
        public void SetSprite(SpriteFrame frame)
        {
            Sprite.SpriteFrame = frame;
            UpdateAutoSize();
        }
        public void SetSprite(int autoId, SpriteTypes type)
        {
            Sprite.SetSprite(autoId, type);
            UpdateAutoSize();
        }
        public void SetSprite(string group, string name)
        {
            Sprite.SetSprite(group, name, false);
            UpdateAutoSize();
        }
        public void SetAnimation(string animation, bool loop = false, int? defaultFrameLength = null)
        {
            Sprite.SetAnimation(animation, loop, false, defaultFrameLength);
            UpdateAutoSize();
        }
        public void SetAnimation(string group, string animation, bool loop = false, int? defaultFrameLength = null, bool forceRestart = false)
        {
            Sprite.SetAnimation(group, animation, loop, forceRestart, defaultFrameLength);
            UpdateAutoSize();
        }
        /// <summary>
        /// DrawUnique and LateDraw test DrawLate in opposite ways, so the sprite draws in exactly
        /// one of the two passes.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
            if(!DrawLate)
                Draw(color);
        }
        protected override void LateDraw(BaseGame game, Color color)
        {
            if (DrawLate)
                Draw(color);
        }
        protected override void Update()
        {
            UpdateFlash();
            UpdateAutoSize();
            Sprite.Update(new Rectangle(Position.Location * new Point(2), Position.Size * new Point(2)), null, null, rotation: Rotation);
        }
        /// <summary>
        /// A disabled sprite keeps its outline state current but is not resized or updated.
        /// </summary>
        protected override void DisabledUpdate()
        {
            UpdateFlash();
        }
        /// <summary>
        /// Order matters: the general flash is set or cleared first, then a tutorial flash replaces
        /// it while a tutorial is active. With TutorialFlash on and no tutorial running, the
        /// outline is cleared even when GeneralFlash is set. OverrideOutline leaves the outline to
        /// the caller.
        /// </summary>
        void UpdateFlash()
        {
            if (OverrideOutline)
                return;
            if (GeneralFlash)
                Sprite.SetOutline(Color.White, Manager.GeneralFlasher, false);
            else
                Sprite?.ClearOutline();
            if (TutorialFlash)
            {
                if (Manager.TutorialActive)
                    Sprite.SetOutline(Color.White, Manager.TutorialFlasher, true);
                else
                    Sprite.ClearOutline();
            }
        }
        void Draw(Color color)
        {
            // Culls sprites lying entirely above -32 or starting below 360 in element units. With
            // no frame, the first comparison is false, so only the lower bound applies.
            if (Position.Y + Sprite.SpriteFrame?.Frame.Height < -32 || Position.Y > 360)
                return;
            // NeverDim ignores the passed tint and uses Color if one was set, else white.
            // Otherwise the tint multiplies Color per channel, e.g. Color (255,128,0) under a
            // half-grey tint gives about (128,64,0).
            Sprite.Color = NeverDim ? (colorOverridden ? Color : Color.White) : (colorOverridden ? new Color(Color.ToVector4() * color.ToVector4()) : color);
            Rectangle rect = new Rectangle(Position.Location * new Point(2), Position.Size * new Point(2));
            if (OverrideDrawPosition)
            {
                rect.Location = OverridenPosition.ToPoint();
            }
            // Each side grows by width*(X-1), e.g. width 40 at 1.5 adds 20 per side and becomes
            // 80. Left alignment then shifts the rect right by 20 to keep the left edge fixed, and
            // right alignment shifts it left by 20.
            if (SpriteScale.X > 1)
            {
                int add = (int)(rect.Width * (SpriteScale.X - 1));
                rect.Inflate(add, 0);
                if (HAlign == HAligns.Left)
                    rect.X += add;
                if (HAlign == HAligns.Right)
                    rect.X -= add;
            }
            if (SpriteScale.Y > 1)
            {
                int add = (int)(rect.Height * (SpriteScale.Y - 1));
                rect.Inflate(0, add);
                if (VAlign == VAligns.Top)
                    rect.Y += add;
                if (VAlign == VAligns.Bottom)
                    rect.Y -= add;
            }
            // Shrinking keeps the rect centred on its original size, e.g. width 40 at 0.5 becomes
            // 20 and moves right by 10.
            var originalSize = rect.Size;
            if (SpriteScale.X < 1)
            {
                rect.Width = (int)(rect.Width * SpriteScale.X);
                rect.X += (originalSize.X - rect.Width) / 2;
            }
            if (SpriteScale.Y < 1)
            {
                rect.Height = (int)(rect.Height * SpriteScale.Y);
                rect.Y += (originalSize.Y - rect.Height) / 2;
            }
            // The sprite batch is restarted with true before this one draw and with false after
            // it, so only this sprite uses that batch state.
            if (OverrideDrawPosition)
                Renderer.RestartSpriteBatch(true);
            Sprite.Draw(null, rect);
            if (OverrideDrawPosition)
                Renderer.RestartSpriteBatch(false);
        }
        /// <summary>
        /// Looks up the button currently mapped to the action, then that button's sprite name.
        /// </summary>
        public static string GetButtonSpriteName(UIManagerBase.Actions action)
        {
            return GetButtonSpriteName(UIManagerBase.Instance.ButtonMapping(action));
        }
        public static string GetButtonSpriteName(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return "A";
                case Buttons.B: return "B";
                case Buttons.X: return "X";
                case Buttons.Y: return "Y";
                case Buttons.LeftStick: return "l3";
                case Buttons.RightStick: return "r3";
                case Buttons.DPadDown: return "dpad_down";
                case Buttons.DPadUp: return "dpad_up";
                case Buttons.DPadRight: return "dpad_right";
                case Buttons.DPadLeft: return "dpad_left";
                case Buttons.RightShoulder: return "rb";
                case Buttons.LeftShoulder: return "lb";
                case Buttons.RightTrigger: return "rt";
                case Buttons.LeftTrigger: return "lt";
            }
            // Buttons not listed above, such as Start or Back, fall back to this name.
            return "AGrey";
        }
    }
}
