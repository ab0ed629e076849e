/*
 * Draws a clickable control hint: a description label next to either a gamepad button icon or a
 * keyboard key built from three key-background pieces, framed by a stretchable middle panel, a
 * right cap and, in the BottomMiddle layout, a mirrored left cap. The constructor creates every
 * child sprite and label once and wires a pressable feature to the given action, plus Cancel when
 * defaultCancel is set. After that, UpdateSprites runs every frame to redo the widths and pick the
 * normal, hover, press or disabled frames. With requiresHold, a click does nothing and Update
 * counts held frames instead, activating on release, while LateDraw draws a ring that shows hold
 * progress.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework.NewUI
{
    public abstract class UIControlHintBase : UIElementBase
    {
        public enum ButtonPosition { Left, BottomMiddle }
        public enum Modes { Normal, Paper }

        private ButtonPosition buttonPosition;
        private Modes mode;
        /// <summary>
        /// Frames a press must last before release triggers Activate under requiresHold; LateDraw
        /// draws two dots per held frame up to 120, so the ring closes exactly when this count is
        /// reached.
        /// </summary>
        const int HoldFramesMax = 60;

        const string SpriteGroupNormal = "UI/ControlHint";
        const string SpriteGroupPaper = "UI/ControlHint/Paper";
        /// <summary>
        /// Evaluated on every access, so each SetSprite call in UpdateSprites picks the group for
        /// the current mode.
        /// </summary>
        string SpriteGroup => mode == Modes.Normal ? SpriteGroupNormal : SpriteGroupPaper;

        UILabel labelDescription;
        public UILabel Label => labelDescription;
        /// <summary>
        /// Optional; when set, UpdateSprites nudges it down together with the description while the
        /// hint is pressed.
        /// </summary>
        public UIElementBase miniIcon;
        protected UILabel labelKey;

        UISprite spriteButton;
        UISprite spriteKeyBackL, spriteKeyBackM, spriteKeyBackR;
        UISprite spriteButtonBack;
        UISprite spriteMiddle, spriteRight, spriteLeft;

        protected UIFeature_Pressable pressable;
        public UIFeature_Pressable Pressable => pressable;
        public void NullMethod() { }
        int heldFrames;
        protected bool gamepadOnly;
        protected bool requiresHold;
        protected List<UIManagerBase.Actions> mappings;

        /// <summary>
        /// Measured from this element's left edge to the right edge of the right cap, so it is only
        /// correct after UpdateSprites has placed spriteRight.
        /// </summary>
        public int Width { get { return spriteRight.Position.Right - Position.X; } }
        int minimumTextWidth;
        public int TextWidth { get { return labelDescription.RenderedWidth;  } }
        /// <summary>
        /// Values below 24 are raised to 24, and the result says whether the stored value changed:
        /// passing 10 stores 24, and a later call with 20 also maps to 24 and returns false. No
        /// relayout happens here; the new minimum applies on the next UpdateSprites.
        /// </summary>
        public bool SetMinimumTextWidth(int value)
        {
            int saveValue = Math.Max(24, value);
            if (saveValue == minimumTextWidth)
                return false;
            minimumTextWidth = saveValue;
            return true;
        }

        /// <summary>
        /// The element starts at 26x26 and UpdateSprites sets the real width. Order matters:
        /// pressable must exist before SetText or UpdateSprites read its State, and for
        /// BottomMiddle spriteLeft must exist before UpdateSprites reads its width.
        /// </summary>
        public UIControlHintBase(UIElementBase parent, Point location, string text, UIManagerBase.Actions mapping, ButtonPosition buttonPosition, Buttons? specificButton, bool defaultCancel, bool requiresHold, bool gamepadOnly, Modes mode = Modes.Normal, Keys? specificKey = null) : base(parent, new Rectangle(location, new Point(26)), false)
        {
            this.mode = mode;
            this.buttonPosition = buttonPosition;
            // Holds the given action, plus Cancel when defaultCancel is set, so both actions press
            // the hint.
            mappings = new List<UIManagerBase.Actions>(1);
            mappings.Add(mapping);
            if (defaultCancel)
                mappings.Add(UIManagerBase.Actions.Cancel);
            // With requiresHold the click callback is NullMethod, so activation can only come from
            // UpdateRequiresHold.
            pressable = AddFeature(new UIFeature_Pressable(this, mappings, specificButton, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Always, false, requiresHold ? new Action(NullMethod) : new Action(Activate), false, specificKey), true) as UIFeature_Pressable;
            // Any state change refreshes the sprites and may play the down sound; a completed
            // click plays the up sound.
            pressable.StateChanged += UpdateSprites;
            pressable.StateChanged += TestDownSound;
            pressable.Clicked += PlayUpClickSound;

            labelDescription = new UILabel(this, "", new Point(28, 5), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.InstantTypeWriter, TextStyleEnum.ON_PAPER);
            labelKey = new UILabel(this, "", new Point(4, 4), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.OUTLINED);

            // Key Background in different sizes
            spriteKeyBackL = new UISprite(this, SpriteGroup, "left_key_left", Point.Zero) { NeverDim = mode == Modes.Paper };
            spriteKeyBackM = new UISprite(this, SpriteGroup, "left_key_middle", Point.Zero) { NeverDim = mode == Modes.Paper };
            // In the Left layout the right key piece has its own sprite; otherwise the left-end
            // sprite is mirrored, so both ends of the key match.
            if (buttonPosition == ButtonPosition.Left)
                spriteKeyBackR = new UISprite(this, SpriteGroup, "left_key_right", Point.Zero) { NeverDim = mode == Modes.Paper };
            else
                spriteKeyBackR = new UISprite(this, SpriteGroup, "left_key_left", Point.Zero) { NeverDim = mode == Modes.Paper, SpriteEffect = SpriteEffects.FlipHorizontally };

            // Button circle
            spriteButtonBack = new UISprite(this, SpriteGroup, "left_button", Point.Zero) { Visible = false, NeverDim = mode == Modes.Paper };

            spriteMiddle = new UISprite(this, SpriteGroup, "middle", Point.Zero) { NeverDim = mode == Modes.Paper};
            spriteRight = new UISprite(this, SpriteGroup, "right", Point.Zero) { NeverDim = mode == Modes.Paper };

            // The sprite on top
            if (specificButton != null)
                spriteButton = new UISprite(this, "UI/Buttons", UISprite.GetButtonSpriteName(specificButton.Value), new Point(0, 2)) { Visible = false };
            else
                spriteButton = new UISprite(this, "UI/Buttons", UISprite.GetButtonSpriteName(mapping), new Point(0, 2)) { Visible = false };

            // BottomMiddle places the key top-centred, 18 px down (its label 22 px down), and
            // raises the key pieces in draw order so they draw above the panel sprites.
            if (buttonPosition == ButtonPosition.BottomMiddle)
            {
                spriteLeft = new UISprite(this, SpriteGroup, "right", Point.Zero) { NeverDim = mode == Modes.Paper, SpriteEffect = SpriteEffects.FlipHorizontally };
                // Move everything down
                spriteButton.Align(Aligns.TM);
                spriteButton.Offset.Y = 18;
                spriteKeyBackL.Offset.Y = 18;
                spriteKeyBackM.Offset.Y = 18;
                spriteKeyBackR.Offset.Y = 18;
                spriteButtonBack.Offset.Y = 18;

                labelKey.Offset.Y = 22;

                spriteKeyBackL.Align(Aligns.TM);
                spriteKeyBackM.Align(Aligns.TM);
                spriteKeyBackR.Align(Aligns.TM);
                spriteButtonBack.Align(Aligns.TM);
                labelKey.Align(Aligns.TM);
                labelKey.TextHAlignment = UILabel.TextHAlignments.Centre;

                // Move key to top
                BringChildToTop(spriteKeyBackL);
                BringChildToTop(spriteKeyBackM);
                BringChildToTop(spriteKeyBackR);
                BringChildToTop(spriteButtonBack);

                // Move text
                labelDescription.Offset.X = 0;
                labelDescription.Align(Aligns.TM);
                labelDescription.TextHAlignment = UILabel.TextHAlignments.Centre;
            }

            SetText(text);
            UpdateControls();
            UpdateSprites();
            // Neither flag is read by SetText, UpdateControls or UpdateSprites, so assigning them
            // after those calls has no effect on the initial layout.
            this.gamepadOnly = gamepadOnly;
            this.requiresHold = requiresHold;
            IgnoreParentPosition = true;
            OnlyDrawIfCurrentRoot = true;
        }

        /// <summary>
        /// Relayout happens only when the label reports that its text actually changed.
        /// </summary>
        public void SetText(string text)
        {
            if (labelDescription.SetText(text))
            {
                UpdateSprites();
            }
        }

        /// <summary>
        /// Subscribed to every state change; it plays the down sound only when the new state is
        /// Press.
        /// </summary>
        void TestDownSound()
        {
            if (pressable.State != UIFeature_Pressable.States.Press)
                return;
            PlayDownClickSound();
        }
        protected abstract void PlayDownClickSound();
        protected abstract void PlayUpClickSound();
        protected abstract void UpdateControls();

        /// <summary>
        /// A gamepadOnly hint is hidden and cannot be pressed outside gamepad display mode; in
        /// every case pressing is blocked while Animating.
        /// </summary>
        protected override void Update()
        {
            // Only active if we're showing gamepad buttons.
            if (gamepadOnly)
            {
                pressable.Enabled = UIManagerBase.GamepadDisplayMode && !Animating;
                Visible = UIManagerBase.GamepadDisplayMode;
            }
            else
                pressable.Enabled = !Animating;
            UpdateSprites();

            if (requiresHold)
                UpdateRequiresHold();
        }

        void SetButtonVisibility()
        {
            
        }

        /// <summary>
        /// Keeps the layout and frames current while disabled, for example the paper disabled look.
        /// </summary>
        protected override void DisabledUpdate()
        {
            UpdateSprites();
        }

        /// <summary>
        /// Counts consecutive Press frames. On the first frame in any other state it activates if
        /// the count reached HoldFramesMax, then resets it, so releasing after 45 frames just
        /// resets to 0.
        /// </summary>
        void UpdateRequiresHold()
        {
            if (pressable.State == UIFeature_Pressable.States.Press)
            {
                heldFrames++;
            }
            else
            {
                if (heldFrames >= HoldFramesMax)
                    Activate();
                heldFrames = 0;
            }
        }

        /// <summary>
        /// Lays the pieces out left to right by accumulating totalWidth, then picks frames from the
        /// press state. Offset and nudge are saved first so that UpdatePosition runs only when
        /// something moved.
        /// </summary>
        public void UpdateSprites()
        {
            Rectangle saveOffset = Offset;
            Point saveNudge = labelDescription.NudgeOffset;
            int labelWidth = labelKey.RenderedWidth;
            int nudge = 0;

            int totalWidth = 0;
            // Gamepad mode shows the button icon and hides all key pieces; the width starts at the
            // button circle in Left or the key's left piece in BottomMiddle.
            if (UIManagerBase.GamepadDisplayMode)
            {
                if (buttonPosition != ButtonPosition.BottomMiddle)
                    totalWidth = spriteButtonBack.Offset.Width;
                else
                    totalWidth = spriteKeyBackL.Offset.Width;

                spriteButton.Visible = true;
                spriteButtonBack.Visible = buttonPosition != ButtonPosition.BottomMiddle;
                spriteKeyBackL.Visible = false;
                spriteKeyBackM.Visible = false;
                spriteKeyBackR.Visible = false;
                labelKey.Visible = false;
                labelDescription.Offset.Y = labelDescription.OriginalOffset.Y + (buttonPosition == ButtonPosition.BottomMiddle ? -1 : 0);
            }
            else
            {
                // Keyboard mode stretches the middle key piece to 10 px less than the key label,
                // minimum 2: a 20 px label gives keyWidth 10, and with 6 px end pieces
                // totalKeyWidth is 22.
                int keyWidth = Math.Max(2, labelWidth - 10);
                int totalKeyWidth = keyWidth + spriteKeyBackL.Offset.Width + spriteKeyBackR.Offset.Width;
                if (buttonPosition == ButtonPosition.BottomMiddle)
                {
                    // Centres the key pieces, which are top-middle aligned, around x = 0: with
                    // totalKeyWidth 22 and 6 px ends, the left piece goes to -11 + 3 = -8 and the
                    // right piece to 11 - 3 = 8.
                    spriteKeyBackL.Offset.X = totalKeyWidth / -2 + spriteKeyBackL.Offset.Width / 2;
                    spriteKeyBackM.Offset.X = 0;
                    spriteKeyBackR.Offset.X = totalKeyWidth / 2 - spriteKeyBackR.Offset.Width / 2;
                    labelKey.Offset.X = 0;
                }

                totalWidth = spriteKeyBackL.Offset.Width;
                spriteKeyBackM.SetWidth(keyWidth + 1);
                // Left layout places the key pieces end to end, centres the key label over the
                // middle piece and adds each width to totalWidth.
                if (buttonPosition == ButtonPosition.Left)
                {
                    spriteKeyBackM.Offset.X = totalWidth;
                    labelKey.Offset.X = spriteKeyBackM.Offset.X + (spriteKeyBackM.Offset.Width / 2) - (labelKey.RenderedWidth / 2);
                    totalWidth += spriteKeyBackM.Offset.Width;
                    spriteKeyBackR.Offset.X = totalWidth;
                    totalWidth += spriteKeyBackR.Offset.Width;
                }

                spriteButton.Visible = false;
                spriteButtonBack.Visible = false;
                // In BottomMiddle the key is hidden while the mouse is in use; in Left it always
                // shows in keyboard mode.
                spriteKeyBackL.Visible = buttonPosition != ButtonPosition.BottomMiddle || !Manager.UsingMouse;
                spriteKeyBackM.Visible = buttonPosition != ButtonPosition.BottomMiddle || !Manager.UsingMouse;
                spriteKeyBackR.Visible = buttonPosition != ButtonPosition.BottomMiddle || !Manager.UsingMouse;
                labelKey.Visible = buttonPosition != ButtonPosition.BottomMiddle || !Manager.UsingMouse;
                labelDescription.Offset.Y = labelDescription.OriginalOffset.Y;
            }

            // The middle panel is at least minimumTextWidth wide. In Left it follows the key;
            // otherwise it follows the mirrored left cap.
            if (buttonPosition == ButtonPosition.Left)
            {
                spriteMiddle.SetWidth(Math.Max(minimumTextWidth, labelDescription.RenderedWidth));
                spriteMiddle.Offset.X = totalWidth;
            }
            else
            {
                spriteMiddle.SetWidth(Math.Max(minimumTextWidth, labelDescription.RenderedWidth));
                spriteMiddle.Offset.X = spriteLeft.Offset.Width;
            }

            // Only the Left layout moves the description; BottomMiddle keeps it centred.
            if (buttonPosition == ButtonPosition.Left)
                labelDescription.Offset.X = totalWidth;
            totalWidth += spriteMiddle.Offset.Width;

            spriteRight.Offset.X = totalWidth;
            totalWidth += spriteRight.Offset.Width;

            // The accumulated width becomes the element width, which Width and the pressable area
            // depend on.
            Offset.Width = totalWidth;

            // Hover counts only when the mouse is in use. Press also sets nudge to 1, shifting the
            // description and any miniIcon down one pixel.
            bool hover = false, press = false;
            switch (pressable.State)
            {
                case UIFeature_Pressable.States.Hover:
                    hover = Manager.UsingMouse;
                    break;
                case UIFeature_Pressable.States.Press:
                    press = true;
                    nudge = 1;
                    break;
                default:
                    break;
            }


            // Paper mode restores the key pieces and label colour on each call, so the disabled
            // look set below is undone once the hint is no longer dimmed.
            if (mode == Modes.Paper)
            {
                spriteKeyBackL.SetSprite(SpriteGroup, "left_key_left");
                spriteKeyBackM.SetSprite(SpriteGroup, "left_key_middle");
                labelDescription.OverrideInnerColor = null;
            }

            // The paper disabled look overrides press and hover, uses a fixed inner label colour
            // and hides the key label.
            if (mode == Modes.Paper && Disabled == DisabledValues.DisabledAndDimmed)
            {
                spriteKeyBackR.SetSprite(SpriteGroup, buttonPosition == ButtonPosition.Left ? "left_key_right_disabled" : "left_key_left_disabled");
                spriteKeyBackL.SetSprite(SpriteGroup, "left_key_left_disabled");
                spriteKeyBackM.SetSprite(SpriteGroup, "left_key_middle_disabled");
                spriteMiddle.SetSprite(SpriteGroup, "middle_disabled");
                spriteRight.SetSprite(SpriteGroup, "right_disabled");
                spriteButtonBack.SetSprite(SpriteGroup, "left_button_disabled");
                labelDescription.OverrideInnerColor = new Color(209, 168, 116);
                labelDescription.NeverDim = true;
                labelKey.Visible = false;
            }
            else if (press)
            {
                // Non-Left layouts keep the mirrored left-end sprite for the right key piece in
                // every state.
                spriteKeyBackR.SetSprite(SpriteGroup, buttonPosition == ButtonPosition.Left ? "left_key_right_press" : "left_key_left");
                spriteMiddle.SetSprite(SpriteGroup, "middle_press");
                spriteRight.SetSprite(SpriteGroup, "right_press");
                spriteButtonBack.SetSprite(SpriteGroup, "left_button_press");
            }
            else if (hover)
            {
                spriteKeyBackR.SetSprite(SpriteGroup, buttonPosition == ButtonPosition.Left ? "left_key_right_hover" : "left_key_left");
                spriteMiddle.SetSprite(SpriteGroup, "middle_hover");
                spriteRight.SetSprite(SpriteGroup, "right_hover");
                spriteButtonBack.SetSprite(SpriteGroup, "left_button_hover");
            }
            else
            {
                spriteKeyBackR.SetSprite(SpriteGroup, buttonPosition == ButtonPosition.Left ? "left_key_right" : "left_key_left");
                spriteMiddle.SetSprite(SpriteGroup, "middle");
                spriteRight.SetSprite(SpriteGroup, "right");
                spriteButtonBack.SetSprite(SpriteGroup, "left_button");
            }

            // The mirrored left cap copies whatever frame was just chosen for the right cap; it is
            // null in the Left layout, so nothing happens there.
            spriteLeft?.SetSprite(SpriteGroup, spriteRight.Sprite.SpriteFrame.Name);
            labelDescription.NudgeOffset.Y = nudge;
            if (miniIcon != null)
                miniIcon.NudgeOffset.Y = nudge;

            // Children are repositioned only when the size or the press nudge changed since the
            // start of this call.
            if (Offset != saveOffset || saveNudge != labelDescription.NudgeOffset)
                UpdatePosition(true);

        }

        /// <summary>
        /// While a hold is in progress, draws dots on a radius-10 circle around the button centre,
        /// first as large black dots and then as small white ones on top to form an outline. Dot n
        /// sits at n/120 of a full turn starting from -PiOver2, so 30 held frames (60 dots) draw
        /// half the ring. Coordinates are doubled before drawing.
        /// </summary>
        protected override void LateDraw(BaseGame game, Color color)
        {
            if (requiresHold && pressable.State == UIFeature_Pressable.States.Press)
            {
                var pixel = SpriteSheets.GetSpriteFrame("Pixel", "Pixel");
                Vector2 center = spriteButton.Position.Center.ToVector2() + new Vector2(2, 1);
                // The (2, 1) offset added above is cancelled when the last input came from a
                // controller.
                if (BaseGame.LastUsedController)
                    center += new Vector2(-2, -1);
                for (int i = 0; i < 2; i++)
                {
                    for (int n = 0; n < Math.Min(heldFrames * 2, 120); n++)
                    {
                        var crd = (center + VectorMath.Move((float)n / 120f * MathHelper.TwoPi - MathHelper.PiOver2, 10f)) * 2f;
                        pixel.Draw(crd, Renderer.StaticSpriteBatch, i == 0 ? Color.Black : Color.White, 0f, new Vector2(0.5f), new Vector2(i == 0 ? 6 : 2), SpriteEffects.None);
                    }
                }
            }
        }
    }
}
