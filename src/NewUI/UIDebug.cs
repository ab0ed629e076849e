/*
 * Draws the linked manager's current UI tree as indented text, one line per element, and lets the
 * mouse wheel and Home key scroll the listing; SetManager must be called before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// Displays diagnostic information of UI elements
    /// </summary>
    public class UIDebug {

        private UIManagerBase linkedManager;

        internal void Draw(BaseGame baseGame) {
            if (linkedManager.CurrentRoot != null) {
                Vector2 startPos = new Vector2(10, 10 + yoffset);
                DrawInfoAboutUIElement(baseGame, startPos, linkedManager.CurrentRoot);
            }
            // Wheel up moves the listing down by 50 until it is back at the top (yoffset 0); wheel
            // down has no lower limit.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0) {
                yoffset += 50;
                if (yoffset > 0) {
                    yoffset = 0;
                }
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0) {
                yoffset -= 50;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Home, false))
                yoffset = 0;
        }

        /// <summary>
        /// Draws each child at 20 units per line, with 20 more indent per depth, and recurses
        /// before the next sibling. It returns the Y below the subtree so siblings continue there;
        /// the element passed in is not drawn itself.
        /// </summary>
        private int DrawInfoAboutUIElement(BaseGame game, Vector2 pos, UIElementBase uielement) {
            foreach (UIElementBase child in uielement.children) {
                game.DrawStyledString(child.ToString(), pos, TextStyleEnum.OUTLINED);
                pos.Y += 20;
                pos.Y = DrawInfoAboutUIElement(game, new Vector2(pos.X + 20, pos.Y), child);
            }
            return (int)pos.Y;
        }

        private int yoffset = 0;

        public void SetManager(UIManagerBase uiManager) {
            linkedManager = uiManager;
        }
    }
}
