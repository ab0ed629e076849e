/*
 * Clickable button that shows a text label, a region of the GUI texture or an entry from the
 * game's sprite lists, framed by a coloured rectangle. Each frame, Update hit-tests the mouse
 * against controlRect, tracks hover transitions and raises click callbacks only while the button
 * is active. Draw then reads the same hover state to pick highlight colours. The constructors
 * choose a label mode: text placed inside the button by alignment, a hover label placed above it,
 * or no label. Position and size changes both recompute the label position, so namelocation
 * follows controlRect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace MonoProtoFramework.GUI
{
    [DebuggerDisplay("Button:{Name}")]
    public class GUIControlButton : GUIControlBase
    {
        public delegate void EventHandler(object sender);
        /// <summary>
        /// Plain callbacks, one per mouse button; LeftClicked runs just before the Clicked event on
        /// the same left click.
        /// </summary>
        public System.Action RightClicked, MiddleClicked, LeftClicked;
        /// <summary>
        /// Fired when clicked. DOES NOT fire when a button is disabled.
        /// </summary>
        public event EventHandler Clicked;
        /// <summary>
        /// Raised once when the mouse enters or leaves the button, whether or not the button is
        /// active.
        /// </summary>
        public event EventHandler OnHoverBegin;
        public event EventHandler OnHoverEnd;

        /// <summary>
        /// Counts only Clicked subscribers; actions added to LeftClicked, as the click-action
        /// constructor does, leave this false.
        /// </summary>
        public bool HasClickedEvent => Clicked != null;

        /// <summary>
        /// When false, Draw skips the filled background rectangle.
        /// </summary>
        bool ShowSurround = true;

        /// <summary>
        /// Default source region for plain text buttons; each new button copies it into sourcerect,
        /// since Rectangle is a value type.
        /// </summary>
        public static Rectangle buttonrect = new Rectangle(128, 0, 496, 64);

        private Rectangle sourcerect = buttonrect;
        private TextAlignment textLocation;
        /// <summary>
        /// Passed to DrawSmallString; set for the Centre, MiddleLeftJ and MiddleRightJ alignments,
        /// which all put the text at half height.
        /// </summary>
        private bool centre = false;
        /// <summary>
        /// When true, the name is a hover label drawn above the button on an orange strip, rather
        /// than text inside it.
        /// </summary>
        private bool tooltipText = false;
        /// <summary>
        /// Resting tint for the background and sprite when the button is active and not hovered;
        /// Draw overrides it with hover, press and disabled colours.
        /// </summary>
        private Color activeColor = Color.White;

        /// <summary>
        /// -1 draws sourcerect from the GUI texture, -2 draws a UI_Border, and other values index
        /// the sprite list chosen by expanded.
        /// </summary>
        public int sprite = -1;
        public bool expanded = true;

        /// <summary>
        /// Text button drawn from buttonrect, with its label placed inside according to textloc.
        /// </summary>
        public GUIControlButton(Rectangle loc, string text, TextAlignment textloc = TextAlignment.Centre) : base()
        {
            controlRect = loc;
            name = text;
            textLocation = textloc;
            if(textloc == TextAlignment.Centre || textloc == TextAlignment.MiddleLeftJ || textloc == TextAlignment.MiddleRightJ)
            {
                centre = true;
            }
            namelocation = new Vector2();
            UpdateLocation(loc.X, loc.Y);
        }

        /// <summary>
        /// The action is attached to LeftClicked, not Clicked, so HasClickedEvent stays false.
        /// </summary>
        public GUIControlButton(Rectangle loc, string text, System.Action clickAction) : this(loc, text, TextAlignment.Centre)
        {
            LeftClicked += clickAction;
        }

        /// <summary>
        /// Icon-only button; it has no name, so Draw shows no text.
        /// </summary>
        public GUIControlButton(Rectangle source, Rectangle loc) : base()
        {
            controlRect = loc;
            sourcerect = source;
            namelocation = new Vector2();
            UpdateLocation(loc.X, loc.Y);
        }

        /// <summary>
        /// Icon button whose text appears as a hover label above it.
        /// </summary>
        public GUIControlButton(Rectangle source, Rectangle loc, string text)
        {
            controlRect = loc;
            sourcerect = source;
            tooltipText = true;
            name = text;
            namelocation = new Vector2();
            UpdateLocation(loc.X, loc.Y);
        }

        /// <summary>
        /// Index -2 turns this into a bordered text button: no background fill, a centred label
        /// inside, and a SaddleBrown resting tint.
        /// </summary>
        public GUIControlButton(int spriteIdx, Rectangle loc, string text)
        {
            controlRect = loc;
            sprite = spriteIdx;
            tooltipText = true;
            name = text;
            namelocation = new Vector2();
            if (spriteIdx == -2)
            {
                ShowSurround = false;
                tooltipText = false;
                textLocation = TextAlignment.Centre;
                centre = true;
                activeColor = Color.SaddleBrown;
            }
            UpdateLocation(loc.X, loc.Y);
        }

        /// <summary>
        /// Same as the previous constructor, but it also picks the expanded or normal sprite list.
        /// Here the index 552, not -2, switches to the centred, unframed layout.
        /// </summary>
        public GUIControlButton(int spriteIdx, bool expanded, Rectangle loc, string text)
        {
            controlRect = loc;
            sprite = spriteIdx;
            this.expanded = expanded;
            tooltipText = true;
            name = text;
            namelocation = new Vector2();
            if (spriteIdx == 552)
            {
                ShowSurround = false;
                tooltipText = false;
                textLocation = TextAlignment.Centre;
                centre = true;
                activeColor = Color.SaddleBrown;
            }
            UpdateLocation(loc.X, loc.Y);
        }

        public GUIControlButton(Rectangle source, Rectangle loc, string text, TextAlignment textloc) : base()
        {
            controlRect = loc;
            sourcerect = source;
            name = text;
            namelocation = new Vector2();
            UpdateLocation(loc.X, loc.Y);
        }

        /// <summary>
        /// A button has no value to restore or record, so both default hooks do nothing.
        /// </summary>
        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        public void SetName(string inName)
        {
            name = inName;
        }

        /// <summary>
        /// Moves only the top-left corner and keeps the size.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            UpdateTextLocation();
        }

        private void UpdateTextLocation()
        {
            if (tooltipText)
            {
                // The hover label goes 20 pixels left of and 25 pixels above the button, is kept
                // at least 100 pixels from the window's right edge, and is clamped to the top. For
                // example, a button at (1000, 300) in a 1280-wide window gives (980, 275).
                namelocation.X = System.Math.Min(BaseGame.GameWindowWidth - 100, controlRect.X - 20);
                namelocation.Y = controlRect.Y - 25;
                if (namelocation.Y < 0)
                {
                    namelocation.Y = 0;
                }
            }
            else
            {
                // Inside labels are anchored at a fraction of the width: a fifth for MiddleLeftJ,
                // half for Centre and two thirds for MiddleRightJ, with Y at half height. Any
                // other alignment uses a third of the width and height. Integer division rounds
                // first, so a 100-by-40 button at (0, 0) with MiddleRightJ gives (66, 20), since
                // 100/3 is 33.
                if (textLocation == TextAlignment.MiddleLeftJ)
                {
                    namelocation.X = controlRect.X + (controlRect.Width / 5);
                    namelocation.Y = controlRect.Y + (controlRect.Height / 2);
                }
                else if (textLocation == TextAlignment.Centre)
                {
                    namelocation.X = controlRect.X + controlRect.Width / 2;
                    namelocation.Y = controlRect.Y + controlRect.Height / 2;
                }
                else if (textLocation == TextAlignment.MiddleRightJ)
                {
                    namelocation.X = controlRect.X + (controlRect.Width / 3 * 2);
                    namelocation.Y = controlRect.Y + (controlRect.Height / 2);
                }
                else
                {
                    namelocation.X = controlRect.X + (controlRect.Width / 3);
                    namelocation.Y = controlRect.Y + (controlRect.Height / 3);
                }
            }
        }

        /// <summary>
        /// The label is recomputed after resizing because every inside alignment depends on width
        /// and height.
        /// </summary>
        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            UpdateTextLocation();
        }

        /// <summary>
        /// Click flags from mouseInput are honoured only while the mouse is over controlRect. Each
        /// mouse button is checked separately, so several callbacks can fire in the same frame.
        /// </summary>
        public override void Update()
        {
            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                // The old hover state is tested before it is overwritten, so OnHoverBegin fires
                // only on the frame the mouse enters.
                if (!mouseover) OnHoverBegin?.Invoke(this);
                mouseover = true;
                if (BaseGame.mouseInput.mouseLeftClicked && active)
                {
                    LeftClicked?.Invoke();
                    Clicked?.Invoke(this);
                }

                if (BaseGame.mouseInput.mouseRightClicked && active)
                {
                    RightClicked?.Invoke();
                }

                if (BaseGame.mouseInput.mouseMiddleClicked && active)
                {
                    MiddleClicked?.Invoke();
                }
            }
            else
            {
                // In the same way, OnHoverEnd fires only on the first frame after the mouse
                // leaves.
                if (mouseover) OnHoverEnd?.Invoke(this);
                mouseover = false;
            }
        }

        /// <summary>
        /// Sets the color of the background (a bit misleading, but that's how I used it).
        /// </summary>
        /// <param name="newColor"></param>
        public void SetColor(Color newColor)
        {
            activeColor = newColor;
        }

        /// <summary>
        /// Sets the source rectangle of the button.
        /// </summary>
        public void SetSource(Rectangle newSourceRect)
        {
            sourcerect = newSourceRect;
        }

        /// <summary>
        /// Resizes the button to the chosen sprite's source rectangle and keeps its position; the
        /// index must exist in the list chosen by isExpanded.
        /// </summary>
        public void SetSprite(int newSprite, bool isExpanded)
        {
            sprite = newSprite;
            expanded = isExpanded;
            if (isExpanded)
                UpdateLocationSize(BaseGame.allSprites.expandedSprites[newSprite].sourcerect.Width, BaseGame.allSprites.expandedSprites[newSprite].sourcerect.Height);
            else
                UpdateLocationSize(BaseGame.allSprites.sprites[newSprite].sourcerect.Width, BaseGame.allSprites.sprites[newSprite].sourcerect.Height);
        }

        /// <summary>
        /// These locals shadow the activeColor field, which holds the resting tint.
        /// </summary>
        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            Color activeColor;
            Color spriteColor;

            // An active button shows DarkOrange while hovered and held by the left mouse button or
            // gamepad A, Orange while only hovered, and the resting tint otherwise. An inactive
            // button is Gray regardless of hover.
            if (active)
            {
                if (mouseover)
                {
                    if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                    {
                        activeColor = Color.DarkOrange;
                        spriteColor = Color.DarkOrange;
                    }
                    else
                    {
                        activeColor = Color.Orange;
                        spriteColor = Color.Orange;
                    }
                }
                else
                {
                    activeColor = this.activeColor;
                    spriteColor = this.activeColor;
                }
            }
            else
            {
                activeColor = Color.Gray;
                spriteColor = Color.Gray;
            }

            if (ShowSurround)
            {
                game.DrawColoredRectangle(controlRect, activeColor);
            }

            // -2 draws a border in place of an image, and -1 uses sourcerect from the GUI texture.
            if (sprite == -2)
            {
                UI_Border b = new UI_Border(controlRect, spriteColor);
                b.Draw(game);
            }
            else if (sprite == -1 || (!expanded && sprite >= BaseGame.allSprites.sprites.Count))
            {
                game.DrawGUITexture(sourcerect, controlRect, spriteColor);
            }
            else
            {
                if (expanded)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), controlRect, spriteColor);
                }
                else
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[sprite], controlRect, spriteColor);
                }
            }

            // Inside labels are always drawn; hover labels appear only while the mouse is over the
            // button.
            if (!string.IsNullOrEmpty(name) && (!tooltipText || mouseover))
            {
                if (tooltipText)
                {
                    //Draw background
                    game.DrawColoredRectangle(new Rectangle((int)namelocation.X - 5, (int)namelocation.Y - 5, 100, 20), Color.Orange);
                }
                // BODY style with no font uses the small font with the centre flag; any other
                // style or font goes through DrawStyledString, always centred.
                if(font == null && textStyle == TextStyleEnum.BODY)
                    game.DrawSmallString(name, namelocation, Color.Black, centre);
                else
                    game.DrawStyledString(name, namelocation, textStyle, TextAlignment.Centre, font, 0, 1.0f);
            }
        }
    }
}
