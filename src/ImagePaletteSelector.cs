/*
 * Draws a picker for choosing one sprite from one sprite-sheet image. Draw shows the current
 * image's sprites through DrawPalette, along with the image's file name. Its "<" and ">" buttons
 * step paletteImage to the previous or next compact sprite that passes the 32-pixel tile check,
 * wrapping around the list. DrawPalette lays out each live expanded sprite from that image at its
 * source-rectangle position and sets paletteSprite when one is clicked. Both methods read and
 * write the two public fields each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    public class ImagePaletteSelector
    {
        /// <summary>
        /// Index into BaseGame.allSprites.expandedSprites of the clicked sprite; -1 until
        /// DrawPalette records a click.
        /// </summary>
        public int paletteSprite = -1;


        /// <summary>
        /// OverallImageIndex of the sheet being shown; -1 hides both the palette and the file name.
        /// </summary>
        public int paletteImage = -1;

        /// <summary>
        /// A compact sprite qualifies only when it has a positive SpriteGap, is exactly 32 by 32
        /// and has FakeSprites equal to -1.
        /// </summary>
        static bool IsCompactSpriteTileStampCompatible(int i)
        {
            return BaseGame.allSprites.compactSprites[i].SpriteGap > 0 && BaseGame.allSprites.compactSprites[i].SpriteWidth == 32 && BaseGame.allSprites.compactSprites[i].SpriteHeight == 32 
                && BaseGame.allSprites.compactSprites[i].FakeSprites == -1;
        }

        /// <summary>
        /// Linear search for the first compact sprite whose OverallImageIndex matches. It returns 0
        /// both for a match at index 0 and for no match, so the callers treat the two the same.
        /// </summary>
        private int GetCompactSpriteThatUsesImage(int paletteImage)
        {
            for (int i = 0; i < BaseGame.allSprites.compactSprites.Count; i++)
            {
                if (BaseGame.allSprites.compactSprites[i].OverallImageIndex == paletteImage)
                {
                    return i;
                }
            }
            return 0;
        }

        public void Draw(BaseGame game)
        {
            if (paletteImage != -1)
            {
                DrawPalette(game);
                game.DrawString(BaseGame.GetAutoReloadedTexture(paletteImage).FileName, new Vector2(-80, -30), Color.White, TextAlignment.MiddleRightJ, null);
            }

            if (game.DrawStringInBoxRelative("<", new Vector2(-60, -30), Color.White, Color.Black, 2, null) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                int start = GetCompactSpriteThatUsesImage(paletteImage);
                // When the current sheet is at index 0, or none matched, the search restarts from
                // the end of the list.
                if(start == 0)
                {
                    start = BaseGame.allSprites.compactSprites.Count - 1;
                }
                // Scans backwards for the previous compatible sheet; tries caps the loop at Count
                // + 1 steps. Example with 4 sheets and the current one at 2: indexes 1 and 0 are
                // tried, then the wrap moves on to 3.
                for (int i = start - 1, tries = 0; i >= 0 && tries <= BaseGame.allSprites.compactSprites.Count; i--, tries++)
                {
                    if (IsCompactSpriteTileStampCompatible(i))
                    {
                        paletteImage = BaseGame.allSprites.compactSprites[i].OverallImageIndex;
                        break;
                    }
                    else if(i == 0)
                    {
                        // Setting i to Count makes the loop's decrement restart at the last index,
                        // so the search wraps. If no sheet is compatible, the try count ends it.
                        i = BaseGame.allSprites.compactSprites.Count;
                    }
                }
            }
            // Mirror of the "<" button, scanning forwards for the next compatible sheet.
            if (game.DrawStringInBoxRelative(">", new Vector2(-30, -30), Color.White, Color.Black, 2, null) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                int start = GetCompactSpriteThatUsesImage(paletteImage);
                // When the current sheet is the last one, the search starts again from the
                // beginning. The scan begins at start + 1, so index 0 is tried.
                if (start == BaseGame.allSprites.compactSprites.Count - 1)
                {
                    start = -1;
                }
                // Example with 4 sheets and the current one at 3: start becomes -1, so indexes 0,
                // 1, 2 and 3 are tried in turn until one qualifies.
                for (int i = start + 1, tries = 0; i < BaseGame.allSprites.compactSprites.Count && tries <= BaseGame.allSprites.compactSprites.Count; i++, tries++)
                {
                    if (IsCompactSpriteTileStampCompatible(i))
                    {
                        paletteImage = BaseGame.allSprites.compactSprites[i].OverallImageIndex;
                        break;
                    }
                    else if (i == BaseGame.allSprites.compactSprites.Count-1)
                    {
                        // Setting i to -1 makes the increment restart at index 0, so the search
                        // wraps. If no sheet is compatible, the try count ends it.
                        i = -1;
                    }
                }
            }
        }

        public void DrawPalette(BaseGame game)
        {

            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                // Sprites are placed at their source-rectangle offsets shifted left by the
                // background texture's width plus 30, so the sheet appears left of the origin in
                // the same layout as the image.
                Point startPoint = new Point(-30 - BaseGame.GetBackgroundTexture(paletteImage).Width, 0);//palette displayed on the left side
                // Dead sprites are skipped.
                if (BaseGame.allSprites.expandedSprites[i].Dead)
                {
                }
                else if (BaseGame.allSprites.expandedSprites[i].OverallImageIndex == paletteImage)
                {
                    Rectangle dest = new Rectangle(BaseGame.allSprites.expandedSprites[i].sourcerect.Location + startPoint, BaseGame.allSprites.expandedSprites[i].sourcerect.Size);
                    
                    game.DrawSprite(BaseGame.allSprites.expandedSprites[i], dest, Color.White);


                    // The selected sprite gets a yellow outline. Hovering an unselected one adds a
                    // white outline, and a left click selects it.
                    Color outline = i == paletteSprite ? Color.Yellow : Color.Black;
                    game.DrawRectOutline(outline, dest, 1f);
                    if (BaseGame.MouseRelativePosition.Intersects(dest))
                    {
                        if (i != paletteSprite)
                        {
                            game.DrawRectOutline(Color.White, dest, 1f);
                        }
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                        {
                            paletteSprite = i;
                        }

                    }
                }
            }
        }
    }
}
