/*
 * Draws the game's pixel-art interface pieces and reports where they landed, so callers can place
 * the next piece and test the mouse against it. Sizes come from BaseGame.allSprites and are
 * doubled unless a scale is passed. Most draws go through SeasonSpriteManager instead when the
 * static UseSeasonUI flag is on and that manager maps the sprite id. Boxes, headings and control
 * indicators are built from consecutive sprite ids: a first piece, a middle piece tiled to fit the
 * text, and an end piece, with DrawBoxCommon and DrawSpriteAndGetDrawnSize as the shared core. The
 * IsMouseOver variants draw a normal version, test the returned rectangle against the mouse and,
 * when the mouse rather than a controller was used last, draw a highlighted version on top. Text
 * boxes wrap their text first and size a UI_TileBox around it, and the brass counter keeps one
 * static frame index that SetBrassHighlight starts and each draw advances.
 */
namespace MonoProtoFramework
{
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// Every member is static, and the only state is the static fields, shared by all callers. Changing
/// UseSeasonUI or starting the brass animation therefore affects all UI drawn afterwards, whichever
/// screen triggered it.
/// </summary>
public class UI_Helpers
{
    public static int SCROLLBAR_SPRITE = 3520;
    public static int THIN_HORIZONTAL_BORDER = 4677;

    /// <summary>
    /// When true, a sprite id that SeasonSpriteManager.SpritesToSeasonTexture contains is drawn
    /// through SeasonSpriteManager. When false, the helpers draw the plain BaseGame sprite even for
    /// mapped ids. The rotated-sprite helpers and DrawPartialSprite do not consult this flag.
    /// </summary>
    public static bool UseSeasonUI = true;

    /// <summary>
    /// Opacity that DrawCenteredSpriteIsMouseOver uses while the mouse is not over the sprite or a
    /// controller was used last, so hovering shows as the sprite rising to full opacity.
    /// </summary>
    private static float MOUSE_NOT_OVER_ALPHA = 0.6f;

    /// <summary>
    /// Default text position for headings passed to DrawBoxCommon. X is added after the middle
    /// piece's drawn width, not the first piece's, and Y is measured from the box top.
    /// DrawHeading's sprite overload can replace it.
    /// </summary>
    private static readonly Point defaultTextOffset = new Point( 1, 19);
    /// <summary>
    /// Measures a key-and-text indicator without drawing it, following DrawControlIndicator's
    /// layout: the first piece's doubled width, plus the middle piece tiled over the text width
    /// plus 10, plus the end piece's width. The height is the end piece's doubled height. There is
    /// no minWidth here, so the result equals DrawControlIndicator's rectangle only when that
    /// call's minWidth is 0 or smaller than the width the text needs.
    /// </summary>
    public static Point GetControlIndicatorSize(string Key, string Text, bool highlight)
    {
        Point result = Point.Zero;
        // highlight only chooses which set of three pieces is measured: 3171, 3172 and 3173
        // without it, 3308, 3309 and 3310 with it.
        Point sourceSize = ((!highlight) ? BaseGame.allSprites.sprites[3171] : BaseGame.allSprites.sprites[3308]).sourceSize * new Point( 2);
        int remainingWidth = BaseGame.GetStringWidth(Text) + 10;
        int totalWidth = sourceSize.X;
        sourceSize = ((!highlight) ? BaseGame.allSprites.sprites[3172] : BaseGame.allSprites.sprites[3309]).sourceSize * new Point( 2);
        // Example: with a middle piece 20 pixels wide and remainingWidth 55, the loop adds 20, 20
        // and then the 15-pixel remainder, so the tiled span is exactly 55. It never overshoots
        // the text width by a whole piece.
        while (remainingWidth > 0)
        {
            if (remainingWidth < sourceSize.X)
            {
                totalWidth += remainingWidth;
            }
            else
            {
                totalWidth += sourceSize.X;
            }
            remainingWidth -= sourceSize.X;
        }
        result.X += totalWidth;
        sourceSize = ((!highlight) ? BaseGame.allSprites.sprites[3173] : BaseGame.allSprites.sprites[3310]).sourceSize * new Point( 2);
        result.X += sourceSize.X;
        result.Y = sourceSize.Y;
        return result;
    }

    //Used for control indicator
    public static bool DrawControlIndicatorIsMouseOver(BaseGame game, string Key, string Text, Point location, int minWidth = 0,float imageAlpha=1f)
    {
        // The first call both draws the normal indicator and returns its rectangle. Only when the
        // mouse is inside it and a controller was not the last input is the highlighted version
        // drawn over it at the same spot. A hovered indicator is therefore drawn twice in one
        // call.
        if (DrawControlIndicator(game, Key, Text, location, false, minWidth,imageAlpha).Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawControlIndicator(game, Key, Text, location, true, minWidth,imageAlpha);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Draws the key over the first piece, tiles the middle piece to fit the text or minWidth,
    /// writes the text over it and closes with the end piece. The returned rectangle starts at
    /// location. Its width is the sum of every drawn piece and its height is the end piece's, and
    /// the mouse-over wrapper uses it for hit tests.
    /// </summary>
    public static Rectangle DrawControlIndicator(BaseGame game, string Key, string Text, Point location, bool highlight, int minWidth = 0,float imageAlpha=1f)
    {
        Rectangle result = new Rectangle(location, Point.Zero);
        Point dimensions = DrawSpriteAndGetDrawnSize(game, (!highlight) ? 3171 : 3308, location,imageAlpha);
        // The key is centred on the first piece's midpoint, shifted 6 pixels left and 2 down.
        game.DrawStyledString(Key, new Vector2(location.X + dimensions.X / 2 - 6, location.Y + dimensions.Y / 2 + 2),TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Centre);
        int remainingWidth = BaseGame.GetStringWidth(Text) + 10;
        // minWidth 0 means no minimum. Otherwise the middle span is at least minWidth minus twice
        // the first piece's width. For example, minWidth 200 with a 40-pixel first piece asks for
        // 120 pixels, and a wider text still wins.
        if (minWidth != 0)
        {
            remainingWidth = Math.Max(minWidth - dimensions.X * 2, remainingWidth);
        }
        // drawX tracks the right edge of everything drawn so far. From here on dimensions holds
        // the middle piece's doubled size, and the text offset below also reads it.
        int drawX = location.X + dimensions.X;
        dimensions = ((!highlight) ? BaseGame.allSprites.sprites[3172] : BaseGame.allSprites.sprites[3309]).sourceSize * new Point( 2);
        while (remainingWidth > 0)
        {
            if (remainingWidth < dimensions.X)
            {
                // A remainder narrower than one middle piece is drawn into a destination only
                // remainingWidth wide, still tinted by imageAlpha. drawX then moves by exactly
                // that amount, so the end piece butts against it.
                SpriteSheets.DrawFrame
                (
                    highlight ? 3309 : 3172,
                    0,
                    new Rectangle(new Point(drawX, location.Y), new Point(remainingWidth, dimensions.Y)),
                    Color.White*imageAlpha
                );
                drawX += remainingWidth;
            }
            else
            {
                drawX += DrawSpriteAndGetDrawnSize(game, (!highlight) ? 3172 : 3309, new Point(drawX, location.Y),imageAlpha).X;
            }
            remainingWidth -= dimensions.X;
        }
        // At this point the width covers the first piece and the tiled middle; the end piece is
        // added below.
        result.Width += drawX - location.X;
            // The text starts one middle-piece width plus 20 pixels right of location, because
            // dimensions now holds the middle size rather than the first piece's.
            game.DrawStyledString(Text, new Vector2(location.X + dimensions.X + 20, location.Y + 19), TextStyleEnum.BODY_CONTRAST);
        // location is a Point value, so moving it here only positions the end piece and leaves the
        // caller's point unchanged.
        location.X = drawX;
        dimensions = DrawSpriteAndGetDrawnSize(game, (!highlight) ? 3173 : 3310, location , imageAlpha);
        result.Width += dimensions.X;
        result.Height = dimensions.Y;
        return result;
    }

    /// <summary>
    /// Draws a horizontal meter: a black frame, a white interior inset by 2 pixels on every side, a
    /// green fill for friendshipLevel and a 2-pixel gold mark for requiredLevel. maxLevel must be
    /// positive for the per-level width to be a finite number.
    /// </summary>
    public static void DrawMeter(BaseGame game, Rectangle meterLocation, int friendshipLevel, int requiredLevel,int maxLevel)
    {
        game.DrawColoredRectangle(meterLocation, Color.Black);
        game.DrawColoredRectangle(new Rectangle(meterLocation.Location + new Point(2), meterLocation.Size - new Point(4)), Color.White);
        // Pixels per level across the inner width. For a 104-pixel meter and maxLevel 10 this is
        // 10, so friendshipLevel 7 fills 70 pixels.
        float level = ( meterLocation.Size.X - 4 )/(float)maxLevel;
        // Above maxLevel the fill is clamped to the whole interior so it cannot spill past the
        // frame. Exactly maxLevel fills it through the proportional branch.
        if (friendshipLevel > maxLevel)
        {
            game.DrawColoredRectangle(new Rectangle(meterLocation.Location + new Point(2), meterLocation.Size - new Point(4)), Color.Green);
        }
        else
        {
            game.DrawColoredRectangle(new Rectangle(meterLocation.Location + new Point(2), new Point((int)(level * friendshipLevel), meterLocation.Size.Y - 4)), Color.Green);

        }
        // The gold mark is measured from the outer left edge rather than the 2-pixel inset, and it
        // spans the full outer height. With 10 pixels per level, requiredLevel 5 sits 50 pixels
        // right of meterLocation.X.
        game.DrawLine(Color.Gold, new Vector2(meterLocation.X + level * requiredLevel, meterLocation.Y), new Vector2(meterLocation.X + level * requiredLevel, meterLocation.Bottom), 2);
    }

    /// <summary>
    /// Draws the number as text at centerPosition, then expanded sprite 25087 after it. The
    /// sprite's x is the GUIFont width of the number minus 14 and its y is 26 pixels higher, so it
    /// follows the number as the digit count changes. onpaper switches the text to the paper style.
    /// </summary>
    public static void DrawBrassAmount(BaseGame game, int brassAmount, Vector2 centerPosition ,bool onpaper=false)
    {
        game.DrawStyledString(brassAmount.ToString(), centerPosition, onpaper? TextStyleEnum.ON_PAPER:TextStyleEnum.BODY_CONTRAST);
        DrawExpandedSpriteAndGetDrawnSize(game, 25087, new Point((int)centerPosition.X + BaseGame.GetStringWidth(brassAmount.ToString(), GlobalFonts.GUIFont)-14 ,(int)centerPosition.Y-26));
    }

    /// <summary>
    /// Same draw-then-redraw hover pattern as the key overload, but for an indicator whose first
    /// piece shows a sprite instead of key text.
    /// </summary>
    public static bool DrawControlIndicatorIsMouseOver(BaseGame game, Sprite sprite, string Text, Point location, int minWidth = 0)
    {
        if (DrawControlIndicator(game, sprite, Text, location, false, minWidth).Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawControlIndicator(game, sprite, Text, location, true, minWidth);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Bobs everything by up to 4 pixels with sin(game time × 5), draws sprite 6183 centred there,
    /// shades part of it with 60 % black, and draws resultsprite centred 6 pixels higher.
    /// percentdone is expected between 0 and 1.
    /// </summary>
    public static void DrawItemBeingMade(BaseGame game, Point location, int resultsprite, double percentdone)
    {
        Point newLoc = new Point(location.X, location.Y + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5d) * 4.0));
        Point cookingDim = DrawCenteredSpriteAndGetDrawnSize(game, 6183, newLoc); //cooking pot size
        // Only the size of this rectangle is used below. Its width is the source width and its
        // height is the source height times (1 − percentdone), integer-truncated. A 16-pixel
        // source at percentdone 0.25 gives 12.
        Rectangle cookingRect = new Rectangle(BaseGame.allSprites.sprites[6183].sourcerect.X, BaseGame.allSprites.sprites[6183].sourcerect.Y + (int)(percentdone * cookingDim.Y / 2), BaseGame.allSprites.sprites[6183].sourcerect.Width, cookingDim.Y / 2 - (int)(percentdone * cookingDim.Y / 2));
        Rectangle srcrect = SpriteSheets.GetSource(6183, 0);
        // The shade starts percentdone of the drawn height below the sprite's top and reaches its
        // bottom, cropped from source row percentdone × source height. With a 16-pixel source
        // drawn 32 high and percentdone 0.25, source rows 4 to 15 are drawn 8 pixels down and 24
        // high. The shade covers the whole sprite at 0 and vanishes at 1.
        SpriteSheets.DrawFrame(6183, 0, new Rectangle(newLoc - cookingDim / new Point(2) + new Point(0, (int)(percentdone * cookingDim.Y)), cookingRect.Size * new Point(2)), Color.Black * 0.6f, 0f, null, SpriteEffects.None, SeasonEnum.NONE, true, new Rectangle(0, (int)(percentdone * ((double)cookingDim.Y) / 2.0), srcrect.Width, cookingDim.Y / 2 - (int)(percentdone * ((double)cookingDim.Y) / 2.0)));
        // resultsprite is drawn after the shade, so it is never darkened.
        DrawCenteredExpandedSpriteAndGetDrawnSize(game, resultsprite, newLoc - new Point(0, 6));
    }

    //Used for control indicator accepting expanded sprite
    public static Rectangle DrawControlIndicator(BaseGame game, Sprite sprite, string Text, Point location, bool highlight, int minWidth = 0)
    {
        Rectangle result = new Rectangle(location, Point.Zero);
        Point dimensions = DrawSpriteAndGetDrawnSize(game, (!highlight) ? 3171 : 3308, location);
        // Placed at location plus (42, 45) minus the sprite's source size, so a larger sprite
        // moves up and to the left.
        game.DrawSprite(sprite, new Vector2(location.X + 42, location.Y + 45) - sprite.sourceSize.ToVector2(), Color.White);

        int remainingWidth = BaseGame.GetStringWidth(Text) + 10;
        // Same minimum rule as the key overload: 0 means none, otherwise the middle is at least
        // minWidth minus twice the first piece's width.
        if (minWidth != 0)
        {
            remainingWidth = Math.Max(minWidth - dimensions.X * 2, remainingWidth);
        }

        int drawX = location.X + dimensions.X;
        dimensions = ((!highlight) ? BaseGame.allSprites.sprites[3172] : BaseGame.allSprites.sprites[3309]).sourceSize * new Point( 2);
        while (remainingWidth > 0)
        {
            if (remainingWidth < dimensions.X)
            {
                // The remainder is cropped. The source width is remainingWidth/2 because the frame is drawn
                // at double scale.
                int sprite_id = (!highlight) ? 3172 : 3309;
                Rectangle srcRectangle = SpriteSheets.GetSource(sprite_id, 0);
                SpriteSheets.DrawFrame(sprite_id, 
                    0,
                    new Rectangle(new Point(drawX, location.Y), new Point(remainingWidth, dimensions.Y)),
                    Color.White,
                    0,
                    null,
                    SpriteEffects.None,
                    SeasonEnum.NONE,
                    true,
                    new Rectangle(0, 0, remainingWidth / 2, srcRectangle.Height));
                // drawX moves by the cropped remainder, so the end piece sits flush after it.
                drawX += remainingWidth;
            }
            else
            {
                drawX += DrawSpriteAndGetDrawnSize(game, (!highlight) ? 3172 : 3309, new Point(drawX, location.Y)).X;
            }
            remainingWidth -= dimensions.X;
        }
        result.Width += drawX - location.X;
        // As in the key overload, the text x comes from the middle piece's width plus 20, because
        // dimensions was reassigned.
        game.DrawStyledString(Text, new Vector2(location.X + dimensions.X + 20, location.Y + 19), TextStyleEnum.BODY_CONTRAST);
        location.X = drawX;
        // The end piece starts at drawX, and its size sets the last width addition and the
        // returned height.
        dimensions = DrawSpriteAndGetDrawnSize(game, (!highlight) ? 3173 : 3310, location);
        result.Width += dimensions.X;
        result.Height = dimensions.Y;

        return result;
    }

    /// <summary>
    /// Shared builder for headings and mini boxes. It draws sprite, tiles sprite + 1 under the text
    /// and closes with sprite + 2, so callers pass the id of the first of three consecutive
    /// sprites. The returned rectangle starts at location, covers all three parts and takes the
    /// height of the last piece. firstspriteOffset moves only the first piece's drawing; the layout
    /// and the returned rectangle still start at location.
    /// </summary>
    public static Rectangle DrawBoxCommon(BaseGame game, string Text, Point location, int sprite, Point textOffset ,TextStyleEnum textStyle, Point? firstspriteOffset = null)
    {
        Rectangle resultRect = new Rectangle(location, Point.Zero);
        Point dimensions = DrawSpriteAndGetDrawnSize(game, sprite, location + (firstspriteOffset.HasValue ? firstspriteOffset.Value : Point.Zero));

        // The middle span is the text width plus 4. An empty string still gives 4, so a sliver of
        // middle is always drawn.
        int stringWidth = BaseGame.GetStringWidth(Text) + 4;
        // Despite its name, boxWidth is an x coordinate: the right edge of what has been drawn so
        // far.
        int boxWidth = location.X + dimensions.X;
        dimensions = BaseGame.allSprites.sprites[sprite + 1].sourceSize * new Point(2);
        // Example: a 16-pixel middle piece and 40-pixel text give 44, drawn as 16, 16 and a
        // 12-pixel remainder, so the end piece starts 44 pixels after the first piece.
        while (stringWidth > 0)
        {
            if (stringWidth < dimensions.X)
            {
                SpriteSheets.DrawFrame(sprite + 1, 0, new Rectangle(new Point(boxWidth, location.Y), new Point(stringWidth, dimensions.Y)), Color.White);
                boxWidth += stringWidth;
            }
            else
            {
                boxWidth += DrawSpriteAndGetDrawnSize(game, sprite + 1, new Point(boxWidth, location.Y)).X;
            }

            stringWidth -= dimensions.X;
        }

        resultRect.Width += boxWidth - location.X;
        // Text x is location plus the middle piece's width plus textOffset.X, and y is location
        // plus textOffset.Y, because dimensions now holds the middle size.
        game.DrawStyledString(Text, new Vector2(location.X + dimensions.X + textOffset.X, location.Y + textOffset.Y), textStyle);
        location.X = boxWidth;
        dimensions = DrawSpriteAndGetDrawnSize(game, sprite + 2, location);
        resultRect.Width += dimensions.X;
        resultRect.Height = dimensions.Y;

        return resultRect;
    }

    /// <summary>
    /// Vertical counterpart of DrawBoxCommon: sprite on top, sprite + 1 tiled downward for height
    /// pixels, and sprite + 2 at the bottom. The returned height covers all three parts; the width
    /// is the bottom piece's. A height of 0 or less draws just the two ends.
    /// </summary>
    public static Rectangle DrawVerticalBox(BaseGame game, Point location, int sprite, int height)
    {
        Rectangle result = new Rectangle(location, Point.Zero);
        Point pieceSize = DrawSpriteAndGetDrawnSize(game, sprite, location);
        int nextY = location.Y + pieceSize.Y;
        pieceSize = BaseGame.allSprites.sprites[sprite + 1].sourceSize * new Point( 2);
        while (height > 0)
        {
            // A remainder shorter than one middle piece is cropped to height / 2 source rows to
            // match double-scale drawing. nextY then advances by exactly height.
            if (height < pieceSize.Y)
            {
                int sprite_id = (sprite + 1);
                Rectangle srcRectangle = SpriteSheets.GetSource(sprite_id, 0);
                SpriteSheets.DrawFrame(sprite_id,
                    0,
                    new Rectangle(new Point(location.X, nextY), new Point(pieceSize.X, height)),
                    Color.White,
                    0,
                    null,
                    SpriteEffects.None,
                    SeasonEnum.NONE,
                    true,
                    new Rectangle(0, 0, srcRectangle.Width, height / 2));
                nextY += height;
            }
            else
            {
                nextY += DrawSpriteAndGetDrawnSize(game, sprite + 1, new Point(location.X, nextY)).Y;
            }
            height -= pieceSize.Y;
        }
        result.Height += nextY - location.Y;
        location.Y = nextY;
        // The bottom piece is drawn at the final nextY, and its width becomes the returned width.
        pieceSize = DrawSpriteAndGetDrawnSize(game, sprite + 2, location);
        result.Width = pieceSize.X;
        result.Height += pieceSize.Y;

        return result;
    }

    /// <summary>
    /// Returns the doubled GetSize of a sprite, or Point.Zero when spriteidx is at or past the end
    /// of the sprite list, so callers can probe high ids without indexing past the list.
    /// </summary>
    public static Point GetSpriteSize(int spriteidx)
    {
        if (BaseGame.allSprites.sprites.Count>spriteidx)
            return BaseGame.allSprites.sprites[spriteidx].GetSize() * new Point( 2);
        else 
            return Point.Zero;
    }

    /// <summary>
    /// Draws background sprite 6551, discarding its hover result, then the left part of typesprite.
    /// The part is the expanded sprite's source width scaled by min(current, max) / max. The double
    /// casts avoid integer division: barWidth 50, current 30 and max 120 give 12 source columns,
    /// drawn 24 pixels wide. max must be positive.
    /// </summary>
    public static void DrawBar(BaseGame game, int current, int max, int typesprite, Point location)
    {
        DrawSpriteIsMouseOver(game, 6551, location);
        int barWidth = BaseGame.allSprites.GetExpandedSprite(typesprite).sourceSize.X;
        DrawPartialSprite(game, typesprite, location, new Rectangle(0, 0, (int)(((double)Math.Min(max,current) / (double)max) * barWidth), -1));
    }

    /// <summary>
    /// Same clamped fill for fractional values. A current above max fills the whole bar.
    /// </summary>
    public static void DrawBar(BaseGame game, double current, double max, int typesprite, Point location)
    {
        DrawSpriteIsMouseOver(game, 6551, location);
        int barWidth = BaseGame.allSprites.GetExpandedSprite(typesprite).sourceSize.X;
        DrawPartialSprite(game, typesprite, location, new Rectangle(0, 0, (int)((Math.Min(max,current) / max) * barWidth), -1));
    }

    /// <summary>
    /// Stretches one sprite horizontally by cutting it into three vertical slices: leftrightchunks
    /// source columns at each side, with the columns between them tiled to fill widthToDraw screen
    /// pixels. Each slice is passed the sprite's source size, which DrawPartialSprite doubles to
    /// the full on-screen size. Returns whether the mouse is over the drawn area and a controller
    /// was not used last.
    /// </summary>
    public static bool DrawSingleSpriteStretched(BaseGame game, int sprite, Point location, int leftrightchunks, int widthToDraw)
    {
        Rectangle onScreenRect = new Rectangle(location, Point.Zero);
        Point sourceSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2);
        DrawPartialSprite(game, sprite, location, new Rectangle(0, 0, leftrightchunks, -1), sourceSize/ new Point(2));
        // chunkSize is the middle slice width in source columns. widthToDraw then loses both caps
        // at 2 screen pixels per column. Example: a 32-column sprite with leftrightchunks 4 and
        // widthToDraw 120 gives chunkSize 24 (48 on screen) and 104 pixels to tile: 48, 48, then
        // an 8-pixel remainder taken from 4 source columns.
        int chunkSize = sourceSize.X/2 - leftrightchunks * 2;
        widthToDraw -= leftrightchunks * 4;
        int drawX = location.X + leftrightchunks * 2;
        
        while (widthToDraw > 0)
        {
            if (widthToDraw < chunkSize * 2)
            {
                DrawPartialSprite(game, sprite, new Point(drawX, location.Y), new Rectangle(leftrightchunks, 0, widthToDraw / 2, -1), sourceSize / new Point(2));
                drawX += widthToDraw;
            }
            else
            {
                DrawPartialSprite(game, sprite, new Point(drawX, location.Y), new Rectangle(leftrightchunks, 0, chunkSize, -1), sourceSize / new Point(2));
                drawX += chunkSize * 2;
            }
            widthToDraw -= chunkSize * 2;
        }

        location.X = drawX;
        // The right cap takes the last leftrightchunks source columns, starting at source width
        // minus leftrightchunks.
        DrawPartialSprite(game, sprite, location, new Rectangle(sourceSize.X / 2 - leftrightchunks, 0, leftrightchunks, -1), sourceSize / new Point(2));
        onScreenRect.Height = sourceSize.Y;
        // The hit area runs from the start to drawX plus the full doubled sprite width, not just
        // the right cap's width.
        onScreenRect.Width = (location.X + sourceSize.X) - onScreenRect.X;
        return !BaseGame.LastUsedController && onScreenRect.Intersects(BaseGame.mouseInput.MousePosition);
    }

    /// <summary>
    /// Like DrawBoxCommon but without text and with an explicit width. sprite is drawn immediately
    /// left of location, sprite + 1 fills exactly widthToDraw pixels starting at location, and
    /// sprite + 2 follows. The hover rectangle starts at location, so it excludes the left piece.
    /// </summary>
    public static bool DrawStretchedElement(BaseGame game, int sprite, Point location, int widthToDraw)
    {
        Rectangle onScreenRect = new Rectangle(location, Point.Zero);
        Point dimensions = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        // Subtracting the left piece's own doubled width makes the middle section begin exactly at
        // location.
        DrawSpriteAndGetDrawnSize(game, sprite, location - new Point(dimensions.X, 0));
        int drawX = location.X;
        dimensions = BaseGame.allSprites.sprites[sprite + 1].sourceSize * new Point( 2);
        while (widthToDraw > 0)
        {
            if (widthToDraw < dimensions.X)
            {
                // A remainder narrower than one middle piece is drawn into a destination exactly
                // widthToDraw wide, so the end piece lands at location.X + widthToDraw.
                SpriteSheets.DrawFrame(sprite + 1, 0, new Rectangle(new Point(drawX, location.Y), new Point(widthToDraw, dimensions.Y)), Color.White);
                drawX += widthToDraw;
            }
            else
            {
                DrawSpriteAndGetDrawnSize(game, sprite + 1, new Point(drawX, location.Y));
                drawX += dimensions.X;
            }
            widthToDraw -= dimensions.X;
        }
        location.X = drawX;
        dimensions = DrawSpriteAndGetDrawnSize(game, sprite + 2, location);
        onScreenRect.Height = dimensions.Y;
        onScreenRect.Width = (location.X + dimensions.X) - onScreenRect.X;
        return !BaseGame.LastUsedController && onScreenRect.Intersects(BaseGame.mouseInput.MousePosition);
    }

    /// <summary>
    /// Centres an expanded sprite on location: the top-left is location minus the source size,
    /// which is half the doubled drawn size. Returns the on-screen rectangle, so callers can
    /// hit-test or place around it.
    /// </summary>
    public static Rectangle DrawCenteredExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location)
    {
        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point( 2));
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, Color.White);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, Color.White);
            }
        return onScreenRect;
    }

    /// <summary>
    /// Centred expanded draw with a flip value for the plain path.
    /// </summary>
    public static Rectangle DrawCenteredExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location, byte flip)
    {
        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point( 2));
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, Color.White);
            }
            else
            {
                // flip reaches only this plain draw; the season branch above draws without it.
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, Color.White,flip);
            }
        return onScreenRect;
    }
    /// <summary>
    /// Tinted version of the centred expanded draw; color is applied on both paths.
    /// </summary>
    public static Rectangle DrawCenteredExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location, Color color)
    {
        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point( 2));
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, color);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, color);
        }
        return onScreenRect;
    }

    /// <summary>
    /// Alpha version: Color.White scaled by alpha, on both paths.
    /// </summary>
    public static Rectangle DrawCenteredExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location, float alpha)
    {
        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point(2));
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, Color.White * alpha);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, Color.White * alpha);
            }
        return onScreenRect;
    }

    /// <summary>
    /// Draws an expanded sprite with its top-left at location and returns the doubled size. The
    /// size is computed before drawing, so it does not depend on which path drew it.
    /// </summary>
    public static Point DrawExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location)
    {
        Point size = BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point(2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawExpandedSprite(game, sprite, new Rectangle(location, size), Color.White);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), new Rectangle(location, size), Color.White);
        }
        return size;

    }

    /// <summary>
    /// Unlike GetSpriteSize, this returns the raw source size, with no doubling and no range check.
    /// </summary>
    public static Point GetSpriteSourceSize(int spriteID)
    {
        return BaseGame.allSprites.sprites[spriteID].sourceSize;
    }

    /// <summary>
    /// Centred regular sprite that returns only the doubled size, not the rectangle. The
    /// item-being-made display uses it to size its shade.
    /// </summary>
    public static Point DrawCenteredSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, sprt2xSize), Color.White);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, sprt2xSize), Color.White);
        }
        return sprt2xSize;
    }

    /// <summary>
    /// Same centring, tinted by color on both paths.
    /// </summary>
    public static Point DrawCenteredSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location,Color color)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, sprt2xSize), color);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, sprt2xSize), color);
        }
        return sprt2xSize;
    }

    /// <summary>
    /// Draws the sprite centred and dims it to MOUSE_NOT_OVER_ALPHA unless the mouse is over it and
    /// was the last input. The return value is the raw intersection, so it can be true while the
    /// sprite is drawn dimmed after controller input.
    /// </summary>
    public static bool DrawCenteredSpriteIsMouseOver(BaseGame game, int sprite, Point location)
    {

        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2));
        float alphaToUse = (!onScreenRect.Intersects(BaseGame.mouseInput.MousePosition) || BaseGame.LastUsedController) ? MOUSE_NOT_OVER_ALPHA : 1;
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, onScreenRect, Color.White*alphaToUse);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], onScreenRect,Color.White*alphaToUse);
        }

        return onScreenRect.Intersects(BaseGame.mouseInput.MousePosition);
    }

    /// <summary>
    /// Centred, tinted draw with no size or hover result.
    /// </summary>
    public static void DrawCenteredSprite(BaseGame game, int sprite, Point location,Color color)
    {
        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2));

        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, onScreenRect,color);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], onScreenRect,color);
        }
    }

    /// <summary>
    /// Same hit test as DrawCenteredSpriteIsMouseOver without the dimming; the return value also
    /// ignores which input was used last.
    /// </summary>
    public static bool DrawCenteredSpriteIsMouseOverNoAlpha(BaseGame game, int sprite, Point location)
    {

        Rectangle onScreenRect = new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2));

        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, onScreenRect, Color.White);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], onScreenRect, Color.White);
        }

        return onScreenRect.Intersects(BaseGame.mouseInput.MousePosition);
    }

    /// <summary>
    /// Centred draw with Color.White scaled by alpha; returns the doubled size.
    /// </summary>
    public static Point DrawCenteredSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location, float alpha)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2);
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, sprt2xSize), Color.White * alpha);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location - BaseGame.allSprites.sprites[sprite].sourceSize, sprt2xSize), Color.White * alpha);
            }
        return sprt2xSize;
    }

    /// <summary>
    /// Top-left anchored regular sprite. It returns false whenever a controller was used last, even
    /// if the cursor is inside. DrawBar uses it only to draw its background.
    /// </summary>
    public static bool DrawSpriteIsMouseOver(BaseGame game, int sprite, Point location)
    {
        Rectangle onScreenRect = new Rectangle(location, BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2));
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, onScreenRect, Color.White);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], onScreenRect, Color.White);
        }
        return onScreenRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController;
    }

    /// <summary>
    /// Tinted version of the top-left draw-and-hit-test, with the same controller rule.
    /// </summary>
    public static bool DrawSpriteIsMouseOver(BaseGame game, int sprite, Point location,Color color)
    {
        Rectangle onScreenRect = new Rectangle(location, BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2));
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, onScreenRect,color);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], onScreenRect,color);
        }
        return onScreenRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController;
    }

    /// <summary>
    /// Hit test only, with no drawing: the area is the expanded sprite's doubled size from point,
    /// with the same controller rule.
    /// </summary>
    public static bool IsMouseOverExpandedSpriteArea(int sprite, Point point)
    {
        Rectangle onScreenRect = new Rectangle(point, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point( 2));
        return onScreenRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController;
    }

    /// <summary>
    /// Draws an expanded sprite top-left at location and hit-tests the same rectangle.
    /// </summary>
    public static bool DrawExpandedSpriteIsMouseOver(BaseGame game, int sprite, Point location)
    {
            Rectangle onScreenRect = new Rectangle(location, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point( 2));
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, Color.White);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, Color.White);
            }
        return onScreenRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController;
    }

    /// <summary>
    /// A sprite id of -1 means nothing to draw and returns before any lookup.
    /// </summary>
    public static void DrawExpandedSprite(BaseGame game, int sprite, Point location, Color color)
    {
        if (sprite == -1)
            return;
            Rectangle onScreenRect = new Rectangle(location, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point( 2));
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, color);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, color);
            }
    }

    /// <summary>
    /// scale replaces the usual factor of 2, so scale 1 draws at source size. This overload has no
    /// -1 guard.
    /// </summary>
    public static void DrawExpandedSprite(BaseGame game, int sprite, Point location, Color color,int scale)
    {
        Rectangle onScreenRect = new Rectangle(location, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point(scale));
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, color);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, color);
            }
    }

    /// <summary>
    /// Scaled expanded draw; unlike the byte flip overloads, horiflip is forwarded to both the
    /// season and the plain path.
    /// </summary>
    public static void DrawExpandedSprite(BaseGame game, int sprite, Point location, Color color, int scale,bool horiflip)
    {
        Rectangle onScreenRect = new Rectangle(location, BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point(scale));
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawExpandedSprite(game, sprite, onScreenRect, color, horiflip);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), onScreenRect, color, horiflip);
        }
    }

    /// <summary>
    /// Core draw used by the box and indicator builders: top-left anchored, white, and
    /// season-aware. It returns the doubled size whichever path drew, which lets callers chain
    /// pieces edge to edge.
    /// </summary>
    public static Point DrawSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location, sprt2xSize), Color.White);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), Color.White);
            }
        return sprt2xSize;
    }

    /// <summary>
    /// Draws five slots 20 pixels apart, each centred on startloc plus i × 20. The first itemrating
    /// slots use sprite 7101 and the rest use 7525. Rating 3 gives three of the first kind and two
    /// of the second; 5 or more fills all, 0 or less none.
    /// </summary>
    public static void DrawStarRating(BaseGame game ,int itemrating, Point startloc)
    {
        for(int i = 0; i < 5; i++)
        {
            if (i < itemrating)
                DrawCenteredSprite(game, 7101, startloc + new Point(i * 20, 0),Color.White);
            else DrawCenteredSprite(game, 7525, startloc + new Point(i * 20, 0), Color.White);
        }
    }

    /// <summary>
    /// The season argument is used only on the season path. An unmapped sprite, or UseSeasonUI off,
    /// draws plain white and ignores season.
    /// </summary>
    public static Point DrawSeasonSprite(BaseGame game, int sprite, Point location, int season)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSpriteForSeason(game, sprite, new Rectangle(location, sprt2xSize), season);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), Color.White);
        }
        return sprt2xSize;
    }

    /// <summary>
    /// Same behaviour as DrawSpriteAndGetDrawnSize: top-left at location, white, returns the
    /// doubled size.
    /// </summary>
    public static Point DrawSprite(BaseGame game, int sprite, Point location)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location, sprt2xSize), Color.White);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), Color.White);
        }
        return sprt2xSize;
    }

    /// <summary>
    /// Tinted top-left draw; color applies on both paths.
    /// </summary>
    public static Point DrawSprite(BaseGame game, int sprite, Point location, Color color)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location, sprt2xSize),color);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), color);
        }
        return sprt2xSize;
    }

    /// <summary>
    /// flip is forwarded on both the season and the plain path.
    /// </summary>
    public static Point DrawSprite(BaseGame game, int sprite, Point location, byte flip)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
        {
            SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location, sprt2xSize), Color.White, flip);
        }
        else
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), Color.White,flip);
        }
        return sprt2xSize;
    }

    /// <summary>
    /// Partial sprite is drawn at twice the partial source size if size is null
    /// </summary>
    /// <param name="game"></param>
    /// <param name="sprite"></param>
    /// <param name="location"></param>
    /// <param name="partialOffset"></param>
    /// <param name="size"></param>
    public static void DrawPartialSprite(BaseGame game, int sprite, Point location, Rectangle partialOffset, Point? size = null)
    {
        // A width or height of -1 means the sprite's full sourcerect extent. For example, (0, 0,
        // 10, -1) on a 16 × 16 sourcerect becomes (0, 0, 10, 16), drawn 20 × 32 when size is null.
        Rectangle temp = new Rectangle(partialOffset.X, partialOffset.Y, partialOffset.Width == -1 ? BaseGame.allSprites.sprites[sprite].sourcerect.Width : partialOffset.Width, partialOffset.Height == -1 ? BaseGame.allSprites.sprites[sprite].sourcerect.Height : partialOffset.Height);

        // If the sheet has an entry for this sprite under the Old type, its frame size replaces
        // the sourcerect size for any -1 dimension. An explicit width or height is kept either
        // way.
        if (SpriteSheets.SpritesById.ContainsKey(SpriteTypes.Old) && SpriteSheets.SpritesById[SpriteTypes.Old][sprite] != null)
        {
            temp.Width = partialOffset.Width == -1 ? SpriteSheets.SpritesById[SpriteTypes.Old][sprite].Frame.Width : partialOffset.Width;
            temp.Height = partialOffset.Height == -1 ? SpriteSheets.SpritesById[SpriteTypes.Old][sprite].Frame.Height : partialOffset.Height;
        }

        // With size, the destination is size × 2 whatever the crop. DrawSingleSpriteStretched
        // passes the source size here, so each of its slices is given the full doubled sprite
        // size.
        if (size.HasValue)
            SpriteSheets.DrawPartialFrame
            (
                sprite,
                0,
                new Rectangle(location, size.Value * new Point(2)),
                Color.White,
                temp);
        else
            SpriteSheets.DrawPartialFrame
            (
                sprite,
                0,
                new Rectangle(location, temp.Size * new Point(2)),
                Color.White,
                temp
            );
    }

    /// <summary>
    /// Expanded-sprite version of DrawPartialSprite. The -1 sentinels resolve from the expanded
    /// sprite's sourcerect, the drawn size is always double the crop, and the crop goes to
    /// DrawFrame as its source rectangle.
    /// </summary>
    public static void DrawPartialExpandedSprite(BaseGame game, int sprite, Point location, Rectangle partialOffset)
    {
        Rectangle temp = new Rectangle(partialOffset.X, partialOffset.Y, partialOffset.Width == -1 ? BaseGame.allSprites.GetExpandedSprite(sprite).sourcerect.Width : partialOffset.Width, partialOffset.Height == -1 ? BaseGame.allSprites.GetExpandedSprite(sprite).sourcerect.Height : partialOffset.Height);
        
        SpriteSheets.DrawFrame
        (
            sprite, 
            SpriteTypes.Auto,
            new Rectangle(location, temp.Size * new Point(2)),
            Color.White,
            0,
            null,
            SpriteEffects.None,
            SeasonEnum.NONE ,
            true,
            temp);
    }

    #region UI_Rotated_Sprits

    /// <summary>
    /// Top-left draw with Color.White scaled by alpha; returns the doubled size.
    /// </summary>
    public static Point DrawSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location, float alpha)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2);

            if (UseSeasonUI && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawSprite(game, sprite, new Rectangle(location, sprt2xSize), Color.White*alpha);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), Color.White*alpha);
            }
        return sprt2xSize;
    }

    /// <summary>
    /// Rotates by angle about an origin of a quarter of the doubled size, which is half the source
    /// size. This path ignores UseSeasonUI and always draws the plain sprite.
    /// </summary>
    public static Point DrawSpriteRotatedAndGetDrawnSize(BaseGame game, int sprite, Point location, float angle)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), Color.White, angle, (sprt2xSize / new Point( 4)).ToVector2());
        return sprt2xSize;
    }

    /// <summary>
    /// Same rotation about the same origin, tinted by color.
    /// </summary>
    public static Point DrawSpriteRotatedAndGetDrawnSize(BaseGame game, int sprite, Point location, float angle, Color color)
    {
        Point sprt2xSize = BaseGame.allSprites.sprites[sprite].sourceSize * new Point( 2);
        game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(location, sprt2xSize), color, angle, (sprt2xSize / new Point( 4)).ToVector2());
        return sprt2xSize;
    }

    #endregion
    #region UI_Boxes_Sprites

    /// <summary>
    /// Centres by moving left by half the string width plus the doubled width of sprite 3184, even
    /// when 3311 is drawn. Example: text 60 wide and a 3184 source width of 8 give a shift of 30 +
    /// 16 = 46.
    /// </summary>
    public static Rectangle DrawCenteredMiniBox(BaseGame game, string Text, Point location, bool highlight)
    {
        int stringWidth = BaseGame.GetStringWidth(Text);
        return DrawBoxCommon(game, Text, location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3184].sourceSize.X * 2, 0), highlight ? 3184 : 3311, new Point(0, 14),TextStyleEnum.BODY_CONTRAST);
    }

    /// <summary>
    /// Same centring with a caller-chosen text style.
    /// </summary>
    public static Rectangle DrawCenteredMiniBox(BaseGame game, string Text, Point location, bool highlight,TextStyleEnum textStyle)
    {
        int stringWidth = BaseGame.GetStringWidth(Text);
        return DrawBoxCommon(game, Text, location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3184].sourceSize.X * 2, 0), highlight ? 3184 : 3311, new Point(0, 14),textStyle);
    }

    /// <summary>
    /// Draws the normal centred box with 3311. When the mouse is over it and was the last input, it
    /// redraws at the same offset with 3184 and returns true.
    /// </summary>
    public static bool DrawCenteredMiniBoxIsMouseOver(BaseGame game, string Text, Point location)
    {
        int stringWidth = BaseGame.GetStringWidth(Text);
        Rectangle boxloc = DrawBoxCommon(game, Text, location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3184].sourceSize.X * 2, 0), 3311, new Point(0, 14),TextStyleEnum.BODY_CONTRAST);
        
        if (boxloc.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawBoxCommon(game, Text, location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3184].sourceSize.X * 2, 0), 3184, new Point(0, 14),TextStyleEnum.BODY_CONTRAST);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inactive box using sprite set 3314, centred like the other mini boxes.
    /// </summary>
    public static Rectangle DrawInactiveCenteredMiniBox(BaseGame game, string Text, Point location)
    {
        int stringWidth = BaseGame.GetStringWidth(Text);
        return DrawBoxCommon(game, Text,location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3184].sourceSize.X * 2, 0),3314,new Point(0,14),TextStyleEnum.BODY_CONTRAST);
    }
    /// <summary>
    /// Draws the inactive box and returns the raw intersection, without the controller check and
    /// without any highlight redraw.
    /// </summary>
    public static bool DrawInactiveCenteredMiniBoxIsMouseOver(BaseGame game, string Text, Point location)
    {
        int stringWidth = BaseGame.GetStringWidth(Text);
        Rectangle boxloc = DrawBoxCommon(game, Text, location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3184].sourceSize.X * 2, 0), 3314, new Point(0, 14),TextStyleEnum.BODY_CONTRAST);
        
        return boxloc.Intersects(BaseGame.mouseInput.MousePosition);
    }

    /// <summary>
    /// Left-anchored mini box; highlight picks 3184, otherwise 3311.
    /// </summary>
    public static Rectangle DrawMiniBox(BaseGame game, string Text, Point location, bool highlight)
    {
        return DrawBoxCommon(game, Text, location, highlight ? 3184 : 3311, new Point(0,14), TextStyleEnum.BODY_CONTRAST);
    }

    /// <summary>
    /// onScreenRect.Width is the middle span only. DrawStretchedElement places the left piece
    /// before onScreenRect.X and the end piece after its right edge. The text is centred on the
    /// rectangle's centre, and the hover result is discarded.
    /// </summary>
    public static void DrawFixedBoxsizeTextElement(BaseGame game,string text, Rectangle onScreenRect, int startSprite = 3311, TextStyleEnum style = TextStyleEnum.BODY_CONTRAST)
    {
        UI_Helpers.DrawStretchedElement(game, startSprite, onScreenRect.Location, onScreenRect.Width);
        game.DrawStyledString(text, onScreenRect.Center.ToVector2(), style, TextAlignment.Centre);
    }

    /// <summary>
    /// Left-anchored mini box: draws 3311, and redraws with 3184 when the mouse is over it and was
    /// the last input.
    /// </summary>
    public static bool DrawMiniBoxIsMouseOver(BaseGame game, string Text, Point location)
    {
        Rectangle boxloc = DrawBoxCommon(game, Text, location,3311,new Point(0,14), TextStyleEnum.BODY_CONTRAST);
        if (boxloc.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawBoxCommon(game, Text, location, 3184,new Point(0,14), TextStyleEnum.BODY_CONTRAST);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Left-anchored inactive mini box using 3314.
    /// </summary>
    public static Rectangle DrawInactiveMiniBox(BaseGame game, string Text, Point location)
    {
        return DrawBoxCommon(game, Text, location, 3314,new Point(0,14), TextStyleEnum.BODY_CONTRAST);
    }
    /// <summary>
    /// The inactive 3314 box is replaced by the 3184 version while hovered with the mouse.
    /// </summary>
    public static bool DrawInactiveMiniBoxIsMouseOver(BaseGame game, string Text, Point location)
    {
        Rectangle boxloc = DrawBoxCommon(game, Text, location, 3314,new Point(0,14), TextStyleEnum.BODY_CONTRAST);
        if (boxloc.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawBoxCommon(game, Text, location, 3184,new Point(0,14), TextStyleEnum.BODY_CONTRAST);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Centres with sprite 3177's width, even when highlight picks 3174, and uses the default
    /// heading text offset.
    /// </summary>
    public static Rectangle DrawHeadingCentered(BaseGame game, string Text, Point location, bool highlight)
    {
        int stringWidth = BaseGame.GetStringWidth(Text);
        return DrawBoxCommon(game, Text, location - new Point(stringWidth / 2 + BaseGame.allSprites.sprites[3177].sourceSize.X * 2, 0), highlight ? 3174 : 3177, defaultTextOffset ,TextStyleEnum.BODY_CONTRAST);
    }

    /// <summary>
    /// Left-anchored heading using 3177 and the default text offset.
    /// </summary>
    public static Rectangle DrawHeading(BaseGame game,string Text,Point location)
    {
        return DrawBoxCommon(game, Text, location, 3177, defaultTextOffset, TextStyleEnum.BODY_CONTRAST);
    }
    /// <summary>
    /// Heading with any three-piece sprite set; a null textoffset falls back to defaultTextOffset.
    /// </summary>
    public static Rectangle DrawHeading(BaseGame game, string Text, Point location,int sprite,Point? textoffset = null)
    {
        return DrawBoxCommon(game, Text, location, sprite, textoffset.HasValue ? textoffset.Value : defaultTextOffset, TextStyleEnum.BODY_CONTRAST);
    }

    /// <summary>
    /// buttonDown picks between 7715 and 7601 and raises only the first piece by 2 pixels. The
    /// button sprite is drawn after the box so it sits on top, at location plus (2, 4).
    /// </summary>
    public static void DrawNewControlIndicator(BaseGame game,string Text,int buttonSprite,Point location,bool buttonDown)
    {
        DrawBoxCommon(game, Text, location, buttonDown ? 7715 : 7601, new Point(1, 17), TextStyleEnum.OUTLINED, new Point(0, buttonDown ? -2 : 0));
        DrawSprite(game, buttonSprite, location + new Point(2, 4));
    }

    /// <summary>
    /// Draws box 7592 with Key centred 23 pixels right and 29 down. When the mouse is over it and
    /// was the last input, the box is redrawn with 7598 while the left button is pressed, otherwise
    /// 7595. Key is drawn again after the redraw because the new box covers it.
    /// </summary>
    public static bool DrawNewControlIndicatorIsMouseOver(BaseGame game, string Text, string Key, Point location)
    {

        Rectangle boxloc = DrawBoxCommon(game, Text, location,7592, new Point(1, 17), TextStyleEnum.ON_PAPER);
        game.DrawStyledString(Key, new Vector2(location.X + 23, location.Y + 29), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Centre);
        if (boxloc.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawBoxCommon(game, Text, location, BaseGame.mouseInput.mouseLeftPressed? 7598:7595,new Point(1,17), TextStyleEnum.ON_PAPER);
            game.DrawStyledString(Key, new Vector2(location.X + 23, location.Y + 29), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Centre);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Heading 3177 is redrawn as 3411 while the mouse hovers and was the last input.
    /// </summary>
    public static bool DrawHeadingIsMouseOver(BaseGame game, string Text, Point location)
    {
        Rectangle boxloc = DrawBoxCommon(game, Text, location, 3177, defaultTextOffset, TextStyleEnum.BODY_CONTRAST);
        if (boxloc.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
            DrawBoxCommon(game, Text, location, 3411, defaultTextOffset, TextStyleEnum.BODY_CONTRAST);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Always draws the 3411 version of the heading.
    /// </summary>
    public static Rectangle DrawHighlightedHeading(BaseGame game, string Text, Point location)
    {
        return DrawBoxCommon(game, Text, location, 3411, defaultTextOffset, TextStyleEnum.BODY_CONTRAST);
    }

    /// <summary>
    /// Always draws the 3174 version of the heading.
    /// </summary>
    public static Rectangle DrawSelectedHeading(BaseGame game, string Text, Point location)
    {
        return DrawBoxCommon(game, Text, location, 3174, defaultTextOffset, TextStyleEnum.BODY_CONTRAST);
    }

    /// <summary>
    /// Draws four corner sprites, sprite to sprite + 3, around center at the given radius. Every
    /// offset uses the first corner's doubled size, so all four corners should match it.
    /// </summary>
    public static void DrawItemSelectHighlight(BaseGame game, Point center, Point radius,bool usepulse = true,int sprite = 3426)
    {
        if (usepulse)
        {
            // pulse is 4 plus the truncated value of sin(time × 6) × 3, so it swings between 1 and
            // 7 pixels and is added to both radius axes.
            int pulse = 4 + (int)((float)System.Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 6.0) * 3f);
            radius += new Point(pulse);
        }
        Point sprt2xSize = DrawSpriteAndGetDrawnSize(game, sprite, center - radius);
        // Top-right corner: its right edge sits at center.X + radius.X and its top at center.Y −
        // radius.Y.
        DrawSpriteAndGetDrawnSize(game, sprite + 1, center + new Point(radius.X - sprt2xSize.X, -radius.Y));
        // Bottom-left corner: its left edge sits at center.X − radius.X and its bottom at center.Y
        // + radius.Y.
        DrawSpriteAndGetDrawnSize(game, sprite + 2, center + new Point(-radius.X, radius.Y - sprt2xSize.Y));
        // Bottom-right corner: placed so its bottom-right is at center plus radius.
        DrawSpriteAndGetDrawnSize(game, sprite + 3, center + radius - sprt2xSize);
    }

    public static void DrawBoxWithText(BaseGame game, string somethingToSay, Point Offset, UI_TileBoxSourceData tilebox)
    {
        // Wraps to half the window width to learn the text height; the box height is that height
        // plus 90.
        string text = BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, somethingToSay, BaseGame.GameWindowWidth / 2, out Vector2 size);
        int boxHeight = (int)size.Y + 30 + 60;
        // The box is half the window plus 100 wide, centred horizontally and then shifted by
        // Offset.X, with its top at Offset.Y. A 1280-pixel window gives a 740-wide box at x 270 +
        // Offset.X.
        Rectangle onScreenRect = new Rectangle((BaseGame.GameWindowWidth - (BaseGame.GameWindowWidth / 2 + 100)) / 2 + Offset.X, Offset.Y, BaseGame.GameWindowWidth / 2 + 100, boxHeight);
        UI_TileBox box = new UI_TileBox(onScreenRect, tilebox);
        box.Draw(game);

        // The unwrapped message is drawn centred in the box with the same half-window wrap width
        // used for measuring.
        game.DrawStyledString(somethingToSay, new Vector2(onScreenRect.Center.X, onScreenRect.Center.Y), TextStyleEnum.OUTLINED, TextAlignment.Centre, null, BaseGame.GameWindowWidth / 2);
    }

    public static void DrawWordsInBox(BaseGame game, string message, Point boxStart, TextStyleEnum style, UI_TileBoxSourceData tilebox)
    {
        // The box spans from boxStart.X to the same margin from the right edge. The text is
        // wrapped 100 pixels narrower than the box, and its height plus 100 gives the box height.
        string text = BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, message, BaseGame.GameWindowWidth - boxStart.X * 2 - 100, out Vector2 size);
        UI_TileBox box = new UI_TileBox(new Rectangle(boxStart, new Point(BaseGame.GameWindowWidth - boxStart.X * 2, (int)size.Y + 100)), tilebox);
        box.Draw(game);

        // Drawn 10 pixels above the box centre, wrapped at the box width minus 100.
        game.DrawStyledString(message, new Vector2(box.Location.Center.X, box.Location.Center.Y - 10), style , TextAlignment.Centre, null, box.Location.Width - 100);
    }

    /// <summary>
    /// The caller supplies the box; margin only narrows the wrap width. Nothing is measured, so a
    /// long message can exceed the box.
    /// </summary>
    public static void DrawWordsInBox(BaseGame game, string message, Rectangle boxStart, TextStyleEnum style, UI_TileBoxSourceData source, int margin = 100)
    {
        UI_TileBox box = new UI_TileBox(boxStart, source);
        box.Draw(game); 
        game.DrawStyledString(message, new Vector2(box.Location.Center.X, box.Location.Center.Y), style, TextAlignment.Centre, null, box.Location.Width - margin);
    }

    public static void DrawWordsInFittedBox(BaseGame game, string message, Point centralLoc,TextStyleEnum style,UI_TileBoxSourceData source, int textwidth , int boxmargin)
    {
        // Wraps at textwidth, then measures each wrapped line with GUIFont to find the widest one.
        // An empty message gives width 0 and a box only boxmargin wide.
        string text = BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, message,  textwidth, out Vector2 size);
        string[] lines = text.Split('\n');
        int width = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            int width2 = (int)GlobalFonts.GUIFont.MeasureString(lines[i]).X;
            if (width2 > width)
            {
                width = width2;
            }
        }
        // The box is centred horizontally on centralLoc.X with its top at centralLoc.Y. Its width
        // is the widest line plus boxmargin and its height is the wrapped height plus boxmargin.
        Rectangle boxloc = new Rectangle(centralLoc.X - (width + boxmargin) / 2, centralLoc.Y, width + boxmargin, (int)size.Y + boxmargin);
        UI_TileBox box = new UI_TileBox(boxloc, source);
        box.Draw(game);

        // The text wraps at textwidth rather than at the box width, so it lines up with the lines
        // measured above.
        game.DrawStyledString(message, new Vector2(box.Location.Center.X, box.Location.Center.Y), style, TextAlignment.Centre, null, textwidth);
    }

    /// <summary>
    /// Box is 100 pixels wider than the text width and 90 pixels plus marginHeight taller than the wrapped text
    /// </summary>
    /// <param name="game"></param>
    /// <param name="message"></param>
    /// <param name="boxCenter"></param>
    /// <param name="textStyle"></param>
    /// <param name="source"></param>
    /// <param name="textWidth"></param>
    /// <param name="marginHeight"></param>
	public static Rectangle DrawWordsInAdjustedBoxSize(BaseGame game, string message, Point boxCenter, TextStyleEnum textStyle, UI_TileBoxSourceData source,int textWidth,int marginHeight)
	{
		string text = BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, message, textWidth, out Vector2 size);
		// A fixed 30 + 60 pixels of padding plus marginHeight is added to the wrapped text height.
		int boxHeight = (int)size.Y + 30 + 60 + marginHeight;
		// Centred on boxCenter on both axes. For textWidth 400, boxCenter (640, 360), wrapped
		// height 60 and marginHeight 0, the box is 150 high at (390, 285), 500 wide.
		UI_TileBox box = new UI_TileBox
		(
			new Rectangle
			(
				boxCenter.X - textWidth / 2 - 50, 
				boxCenter.Y - boxHeight / 2, 
				textWidth + 100, 
				boxHeight
			), source
		);
        box.Draw(game);

		// The text is centred in the box and wrapped at textWidth, the same width used for
		// measuring.
		game.DrawStyledString(message, new Vector2(box.Location.Center.X, box.Location.Center.Y), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Centre, null, textWidth);
        
        // Returns the box rectangle so callers can hit-test or place content below it.
        return box.Location;
	}
	#endregion
	#region Brass_Counter

    /// <summary>
    /// -1 means the brass counter is idle and shows background 4680. Any other value is the
    /// animation frame id to show next.
    /// </summary>
    private static int brassCountFrame = -1;

    /// <summary>
    /// First animation frame id; SetBrassHighlight starts here.
    /// </summary>
    private static int BRASS_FRAME = 5094;

    /// <summary>
    /// Last animation frame id, inclusive, so the animation runs through 14 frames.
    /// </summary>
    private static int BRASS_FRAME_END = 5107;

    /// <summary>
    /// Draws the brass counter background, or the current animation frame, with the amount written
    /// over it. Each call advances the animation by one frame.
    /// </summary>
    public static void DrawBrassCounter(BaseGame game, Point locationOverride,int amount)
    {
        int brassBack = brassCountFrame == -1 ? 4680 : brassCountFrame;
        Point sprt2xSize = BaseGame.allSprites.sprites[brassBack].sourceSize * new Point( 2);
        // Point.Zero means use the position from UIPositionManager.BrassCounterBox, so an explicit
        // (0, 0) cannot be requested.
        Point loc = (locationOverride != Point.Zero) ? locationOverride : UIPositionManager.BrassCounterBox.OnScreenRect.Location;
        game.DrawSprite(BaseGame.allSprites.sprites[brassBack], new Rectangle(loc, sprt2xSize), Color.White);
        // For amounts above 9999, the background's source columns from 30 to its right edge are
        // drawn again 80 pixels to the right, lengthening the box for the wider number.
        if (amount > 9999)
        {
            DrawPartialSprite(game, brassBack, loc + new Point(80, 0), new Rectangle(30, 0, sprt2xSize.X / 2 - 30, -1));
        }
        // The amount is drawn 48 pixels right and 12 down from the counter's top-left.
        game.DrawStyledString(StringCache.Get(amount), new Vector2(loc.X + 48, loc.Y + 12), TextStyleEnum.BODY_CONTRAST);

        // The frame advances once per call, so the animation lasts 14 calls. After frame 5107 is
        // drawn the index passes the end and resets to -1.
        if (brassCountFrame != -1)
        {
            brassCountFrame++;
            if (brassCountFrame > BRASS_FRAME_END)
            {
                brassCountFrame = -1;
            }
        }

    }

    /// <summary>
    /// Starts the highlight animation from its first frame, restarting it if one is already
    /// running.
    /// </summary>
    public static void SetBrassHighlight()
    {
        brassCountFrame = BRASS_FRAME;
    }

    #endregion
}
}
