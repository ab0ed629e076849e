/*
 * Abstract base for mouse-driven GUI controls that holds each control's screen rectangle, label
 * position and tooltip state, and leaves placement, per-frame input, drawing and default-value
 * handling to subclasses. Subclasses write controlRect through UpdateLocation and
 * UpdateLocationSize, set mouseover in their Update, and read both back in Draw. DrawTooltip is
 * shared by every control and tests the mouse against controlRect itself. The class also publishes
 * named fixed source rectangles that controls can draw from.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.GUI
{
    public abstract class GUIControlBase
    {
        /// <summary>
        /// Set by each subclass's Update while the mouse is over its hit area, and read back by its
        /// Draw.
        /// </summary>
        public bool mouseover = false;
        protected bool active = true;
        protected string name;
        /// <summary>
        /// When this is null or empty, no tooltip is drawn.
        /// </summary>
        protected string Tooltip = null;

        /// <summary>
        /// Free slot where a caller can attach any object to a control; nothing in this code reads
        /// it.
        /// </summary>
        public object AssociatedObject;

        /// <summary>
        /// Where the control's label is drawn; each subclass recomputes it from controlRect
        /// whenever position or size changes.
        /// </summary>
        protected Vector2 namelocation;
        /// <summary>
        /// Vector2.Zero, the default, makes DrawTooltip place the tooltip itself next to
        /// controlRect.
        /// </summary>
        protected Vector2 tipLocation;

        /// <summary>
        /// Screen-space bounds used for hit testing, drawing and tooltip placement.
        /// </summary>
        protected Rectangle controlRect;

        public abstract void UpdateLocation(int x, int y);
        public abstract void Update();
        /// <summary>
        /// textStyle and font choose how labels are drawn; in the subclasses shown, BODY with a
        /// null font selects the small-string path.
        /// </summary>
        public abstract void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, Microsoft.Xna.Framework.Graphics.SpriteFont font = null);
        /// <summary>
        /// ResetToDefault restores the stored default value and SetNewDefault records the current
        /// value as that default; controls with no value implement both as no-ops.
        /// </summary>
        public abstract void ResetToDefault();
        public abstract void SetNewDefault();

        public string Name { get => name; set => name = value; }
        /// <summary>
        /// Controls that take keyboard focus override this; the base never reports focus.
        /// </summary>
        public virtual bool IsFocused { get => false; }

        public virtual void PrintPosition()
        {
            Command.Print($"{name} {Location.ToString()}");
        }

        /// <summary>
        /// Turning off Active disables clicking.
        /// </summary>
        public bool Active { get => active; set => active = value; }
        
        /// <summary>
        /// Returns a copy of controlRect, because Rectangle is a struct, so changing the returned
        /// value does not move the control.
        /// </summary>
        public Rectangle Location { get => controlRect; } 

        /// <summary>
        /// Named source regions laid out as 64-by-64 cells in rows at y 0, 64, 128 and 192.
        /// </summary>
        public static Rectangle LAYERS = new Rectangle(640, 0, 64, 64);
        public static Rectangle ZOOM = new Rectangle(704, 0, 64, 64);
        public static Rectangle GRID = new Rectangle(768, 0, 64, 64);
        public static Rectangle COMMENT = new Rectangle(832, 0, 64, 64);
        public static Rectangle AUDIO = new Rectangle(896, 0, 64, 64);
        public static Rectangle BOOKMARK = new Rectangle(960, 0, 64, 64);
        public static Rectangle HOME = new Rectangle(1024, 0, 64, 64);
        public static Rectangle REFRESH = new Rectangle(1088, 0, 64, 64);
        public static Rectangle UP_CIRCLE = new Rectangle(1152, 0, 64, 64);
        public static Rectangle RECTANGLE = new Rectangle(1216, 0, 64, 64);
        public static Rectangle BLANK_TEXT = new Rectangle(1280, 0, 64, 64);
        public static Rectangle TARGET = new Rectangle(1344, 0, 64, 64);
        public static Rectangle LOCKED = new Rectangle(1408, 0, 64, 64);
        public static Rectangle FILTER = new Rectangle(1472, 0, 64, 64);
        public static Rectangle HUMAN = new Rectangle(1538, 0, 64, 64);

        public static Rectangle CANCEL = new Rectangle(576, 64, 64, 64);
        public static Rectangle BIN = new Rectangle(640, 64, 64, 64);
        public static Rectangle SAVE = new Rectangle(704, 64, 64, 64);
        public static Rectangle LAYERS_2 = new Rectangle(768, 64, 64, 64);
        public static Rectangle BRUSH = new Rectangle(832, 64, 64, 64);
        public static Rectangle HAND_GRAB = new Rectangle(896, 64, 64, 64);
        public static Rectangle HAND_OPEN = new Rectangle(960, 64, 64, 64);
        public static Rectangle INFO_SIGN = new Rectangle(1024, 64, 64, 64);
        public static Rectangle DOWN_CIRCLE = new Rectangle(1088, 64, 64, 64);
        public static Rectangle PLUS_SIGN = new Rectangle(1152, 64, 64, 64);
        public static Rectangle LOOP = new Rectangle(1216, 64, 64, 64);
        public static Rectangle DOWN_STAIRS = new Rectangle(1280, 64, 64, 64);
        public static Rectangle TAG = new Rectangle(1344, 64, 64, 64);
        public static Rectangle UNDO = new Rectangle(1408, 64, 64, 64);
        public static Rectangle GAMEPAD = new Rectangle(1472, 64, 64, 64);
        
        public static Rectangle REMOVE = new Rectangle(576, 128, 64, 64);
        public static Rectangle NOTES = new Rectangle(640, 128, 64, 64);
        public static Rectangle HOURGLASS = new Rectangle(704, 128, 64, 64);
        public static Rectangle CHECK = new Rectangle(768, 128, 64, 64);
        public static Rectangle UNLOCK = new Rectangle(832, 128, 64, 64);
        public static Rectangle UP_ARROW = new Rectangle(896, 128, 64, 64);
        public static Rectangle RIGHT_ARROW = new Rectangle(960, 128, 64, 64);
        public static Rectangle NOT_VISIBLE = new Rectangle(1024, 128, 64, 64);
        public static Rectangle RIGHT_CIRCLE = new Rectangle(1088, 128, 64, 64);
        public static Rectangle CIRCLE = new Rectangle(1152, 128, 64, 64);
        public static Rectangle SHIELD = new Rectangle(1216, 128, 64, 64);
        public static Rectangle UP_STAIRS = new Rectangle(1280, 128, 64, 64);
        public static Rectangle TIMER = new Rectangle(1344, 128, 64, 64);
        public static Rectangle TOOLS = new Rectangle(1408, 128, 64, 64);
        public static Rectangle PIPETTE = new Rectangle(1472, 128, 64, 64);

        public static Rectangle HALT = new Rectangle(576, 192, 64, 64);
        public static Rectangle WORLD = new Rectangle(640, 192, 64, 64);
        public static Rectangle VISIBLE = new Rectangle(704, 192, 64, 64);
        public static Rectangle INVISIBLE = new Rectangle(768, 192, 64, 64);
        public static Rectangle SETTINGS = new Rectangle(832, 192, 64, 64);
        public static Rectangle LEFT_ARROW = new Rectangle(896, 192, 64, 64);
        public static Rectangle DOWN_ARROW = new Rectangle(960, 192, 64, 64);
        public static Rectangle PENCIL = new Rectangle(1024, 192, 64, 64);
        public static Rectangle LEFT_CIRCLE = new Rectangle(1088, 192, 64, 64);
        public static Rectangle MINUS_SIGN = new Rectangle(1152, 192, 64, 64);
        public static Rectangle SHOPPING = new Rectangle(1216, 192, 64, 64);
        public static Rectangle STAR = new Rectangle(1280, 192, 64, 64);
        public static Rectangle EMPTY_STAR = new Rectangle(1344, 192, 64, 64);
        public static Rectangle FILL_BUCKET = new Rectangle(1408, 192, 64, 64);
        public static Rectangle COLLISION = new Rectangle(1472, 192, 64, 64);

        /// <summary>
        /// Smaller regions of their own size that lie outside the 64-pixel grid.
        /// </summary>
        public static Rectangle UI_CIRCLE = new Rectangle(293, 78, 14, 14);

        public static Rectangle DROPDOWN = new Rectangle(624, 0, 13, 18);

        protected GUIControlBase()
        {
        }

        public virtual int GetHeight() => controlRect.Height;
        public virtual int GetWidth() => controlRect.Width;

        /// <summary>
        /// Changes only width and height; subclasses override it to also rebuild label and hit
        /// positions that depend on size.
        /// </summary>
        public virtual void UpdateLocationSize(int width, int height)
        {
            controlRect.Width = width;
            controlRect.Height = height;
        }

        /// <summary>
        /// Size is applied before position, so an override of UpdateLocation that rebuilds geometry
        /// from controlRect already sees the new size (the checkbox rebuilds its square from the
        /// height).
        /// </summary>
        public void UpdatePosition(Rectangle newPosition)
        {
            UpdateLocationSize(newPosition.Width, newPosition.Height);
            UpdateLocation(newPosition.X, newPosition.Y);
        }

        public void SetTooltip(string intooltip, Vector2 location)
        {
            Tooltip = intooltip;
            tipLocation = location;
        }

        /// <summary>
        /// With no explicit tipLocation, the tooltip is placed relative to the control. When the
        /// control's right edge is within 200 pixels of the window's right edge, the box is
        /// right-justified against the window edge at the control's bottom. Otherwise it goes 30
        /// pixels above the control's top, or at the top itself when that value would not be
        /// positive. For example, a control at Y 100 puts the tooltip at 70, and one at Y 20 puts
        /// it at 20.
        /// </summary>
        public void DrawTooltip(BaseGame game)
        {
            if (ShouldShowTooltip())
            {
                if (tipLocation == Vector2.Zero)
                {
                    if (controlRect.Right > BaseGame.GameWindowWidth - 200)
                        game.DrawStringInBoxRJ(Tooltip, new Vector2(BaseGame.GameWindowWidth, controlRect.Bottom), Color.White, Color.Gray * 0.5f, 2);
                    else
                        game.DrawStringInBox(Tooltip, new Vector2(controlRect.X, controlRect.Y - 30 > 0 ? controlRect.Y - 30 : controlRect.Y), Color.White, Color.Gray * 0.5f, 2);
                }
                else
                    game.DrawStringInBox(Tooltip, tipLocation, Color.White, Color.Gray * 0.5f, 2);
            }
        }
        
        /// <summary>
        /// True only when a non-empty tooltip is set and the mouse position overlaps controlRect,
        /// so a hovered control with no tooltip draws nothing.
        /// </summary>
        internal bool ShouldShowTooltip()
        {
            return !string.IsNullOrEmpty(Tooltip) && BaseGame.mouseInput.MousePosition.Intersects(controlRect);
        }
    }
}
