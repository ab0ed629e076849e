/*
 * Holds a tile set as thirteen sprite indices, with -1 marking an empty slot, and provides an
 * editor for it in which slots can be reordered by dragging or overwritten with shift-click.
 * Update drives the editing: a press on a slot selects it, and while the button is held the
 * previewSprites list holds the order with the hovered and selected slots swapped. Releasing the
 * button copies that preview into sprites. DrawSpritesAndTest draws the slot editor and a composed
 * sample built from the preview if one exists, so Update should run before drawing each frame. The
 * remaining members answer lookups over the stored indices, such as which image files the slots
 * use and whether any is a placeholder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    /// <summary>
    /// Only sprites is public state for XML serialization; the selection, hover and preview fields
    /// are per-session editor state.
    /// </summary>
    public class TileRectSet
    {
        /// <summary>
        /// Slot count that the constructor pads up to; the fixed indices in DrawSpritesAndTest
        /// reach slot 12, so a list shorter than this would fail there.
        /// </summary>
        const int LIST_SIZE = 13;

        /// <summary>
        /// Screen coordinate of the top-left slot in the editor layout, used for both X and Y.
        /// </summary>
        private const int LIST_EDITOR_ORIGIN = 100;

        /// <summary>
        /// Serialized under the element name "Sprites"; each value is a sprite index passed to
        /// GetExpandedSprite, or -1 for empty.
        /// </summary>
        [XmlElement("Sprites")]
        public List<int> sprites = new List<int>(); // 13 elements, all -1 are empty

        /// <summary>
        /// Empty until the first drag, then rebuilt every frame in which a slot is both selected
        /// and hovered.
        /// </summary>
        private List<int> previewSprites = new List<int>(); // 13 elements, all -1 are empty

        /// <summary>
        /// Slot index pressed on and held, or -1 when no drag is in progress.
        /// </summary>
        int selectedSpriteIdx = -1;
        /// <summary>
        /// Slot under the mouse this frame, or -1; recomputed at the start of each Update.
        /// </summary>
        int mouseOverIdx = -1;

        /// <summary>
        /// Pitch between slot rectangles; with 32-pixel sprites this leaves a 3-pixel gap.
        /// </summary>
        int SPRITE_TEST_DISTANCE = 35;

        public int Count => sprites.Count(p => p != -1);

        /// <summary>
        /// Also true for an empty list, since All over no elements returns true.
        /// </summary>
        public bool Complete => sprites.All(p => p != -1);


        /// <summary>
        /// Parameterless constructor required by XmlSerializer, which then fills sprites from the
        /// "Sprites" elements.
        /// </summary>
        public TileRectSet()
        {
        }

        /// <summary>
        /// Takes the selected sprites in the set's enumeration order and fills the remaining slots
        /// with -1, so a set of 4 gives 4 indices followed by 9 empty slots.
        /// </summary>
        public TileRectSet(HashSet<int> allSelectedSprites)
        {
            foreach (var a in allSelectedSprites)
            {
                sprites.Add(a);
            }

            while (sprites.Count < LIST_SIZE)
            {
                sprites.Add(-1);
            }
        }

        internal bool Contains(int item)
        {
            return sprites.Contains(item);
        }

        public void Update(int spriteToReplace)
        {
            // Runs only when neither the left mouse button nor the X button is held this frame.
            if (!BaseGame.mouseInput.mouseLeftPressed && !BaseGame.currentGamePadState.IsButtonDown(Buttons.X))
            {
                // A release this frame commits the preview; the count check skips the commit when
                // no drag ever filled the preview, which would otherwise clear sprites.
                if ((BaseGame.mouseInput.mouseLeftPressedLastFrame || BaseGame.oldGamePadState.IsButtonDown(Buttons.X))
                    && sprites.Count == previewSprites.Count)
                {
                    // commit switched sprites into the list, change order
                    sprites.Clear();
                    for (int i = 0; i < previewSprites.Count; i++)
                    {
                        sprites.Add(previewSprites[i]);
                    }
                }
                // Ends any drag, so the next preview needs a fresh press on a slot.
                selectedSpriteIdx = -1;
            }

            mouseOverIdx = -1;
            for (int i = 0; i < sprites.Count; i++)
            {
                var rect = GetSpriteRect(i);
                if (BaseGame.MouseRelativePosition.Intersects(rect))
                {
                    mouseOverIdx = i;

                    // A fresh press selects the hovered slot, which starts a drag.
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.X))
                    {
                        selectedSpriteIdx = i;
                    }

                    // shift + left click? replace with even that is on list
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen && BaseGame.IsShiftDown(false))
                    {
                        // replace with sprite
                        sprites[i] = spriteToReplace;
                        // Keeps an existing preview in step with the replacement, so a later
                        // commit does not put back the old sprite.
                        if (i < previewSprites.Count)
                        {
                            previewSprites[i] = spriteToReplace;
                        }
                    }
                }
            }

            // Builds the preview by swapping the selected and hovered slots; for example, with
            // slot 0 selected and slot 2 hovered, [a,b,c,...] becomes [c,b,a,...], and hovering
            // the selected slot itself yields an unchanged copy.
            if (mouseOverIdx != -1 && selectedSpriteIdx != -1)
            {
                // fill preview list with existing spres and change order
                previewSprites.Clear();
                for (int i = 0; i < sprites.Count; i++)
                {
                    // True when i is the hovered or the selected slot; these two positions take
                    // each other's sprite.
                    if (!(i != mouseOverIdx && i != selectedSpriteIdx))
                    {
                        if (i == mouseOverIdx)
                        {
                            previewSprites.Add(sprites[selectedSpriteIdx]);
                        }
                        else
                        {
                            previewSprites.Add(sprites[mouseOverIdx]);
                        }
                    }
                    else
                    {
                        previewSprites.Add(sprites[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Draws only slots 0 to 8 as a 3×3 grid at a 32-pixel pitch, passing -1 as the position so
        /// no hover or selection outlines appear.
        /// </summary>
        public void Draw(BaseGame game, int xOffset, int yOffset)
        {
            DrawSprite(game, sprites[0], -1, xOffset + 0 * 32, yOffset + 0 * 32);
            DrawSprite(game, sprites[1], -1, xOffset + 1 * 32, yOffset + 0 * 32);
            DrawSprite(game, sprites[2], -1, xOffset + 2 * 32, yOffset + 0 * 32);

            DrawSprite(game, sprites[3], -1, xOffset + 0 * 32, yOffset + 1 * 32);
            DrawSprite(game, sprites[4], -1, xOffset + 1 * 32, yOffset + 1 * 32);
            DrawSprite(game, sprites[5], -1, xOffset + 2 * 32, yOffset + 1 * 32);

            DrawSprite(game, sprites[6], -1, xOffset + 0 * 32, yOffset + 2 * 32);
            DrawSprite(game, sprites[7], -1, xOffset + 1 * 32, yOffset + 2 * 32);
            DrawSprite(game, sprites[8], -1, xOffset + 2 * 32, yOffset + 2 * 32);
        }

        /// <summary>
        /// posIdx ties the drawn cell to a slot; when it matches the hover or selection index, the
        /// cell gets a white or yellow outline, with yellow drawn last so it sits on top.
        /// </summary>
        private void DrawSprite(BaseGame game, int spriteIdx, int posIdx, int xOffset, int yOffset)
        {
            if (spriteIdx != -1)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), new Rectangle(xOffset, yOffset, 32, 32), Color.White);
                if (posIdx != -1)
                {
                    if (mouseOverIdx == posIdx)
                    {
                        game.DrawRectOutline(Color.White, new Rectangle(xOffset, yOffset, 32, 32), 1f);
                    }
                    if (selectedSpriteIdx == posIdx)
                    {
                        game.DrawRectOutline(Color.Yellow, new Rectangle(xOffset, yOffset, 32, 32), 1f);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the sprite and, when the editor's highlight flag is on and the sprite's texture is
        /// a placeholder, covers it with red at 40% opacity.
        /// </summary>
        private void DrawSpriteHighlightingPlaceholder(BaseGame game, int spriteIdx, int posIdx, int xOffset, int yOffset)
        {
            if (spriteIdx != -1)
            {
                DrawSprite(game, spriteIdx, posIdx, xOffset, yOffset);
                if (IsPlaceholder(spriteIdx) && SpriteListEditor.HighlightPlaceholder)
                {
                    game.DrawColoredRectangle(new Rectangle(xOffset, yOffset, 32, 32), Color.Red * 0.4f);
                }
            }
        }

        /// <summary>
        /// Decides by whether the texture's file path contains the text "Placeholder".
        /// </summary>
        private bool IsPlaceholder(int sprite)
        {
            return BaseGame.GetAutoReloadedTexture(BaseGame.allSprites.GetExpandedSprite(sprite).OverallImageIndex).FilePath.Contains("Placeholder");
        }

        /// <summary>
        /// The first loop draws the editor slots, and outlines the hovered and selected ones by
        /// rectangle test rather than through posIdx.
        /// </summary>
        internal void DrawSpritesAndTest(BaseGame game, SpriteList relatedList)
        {
            // draw list
            for (int i = 0; i < sprites.Count; i++)
            {
                var rect = GetSpriteRect(i);
                DrawSpriteHighlightingPlaceholder(game, sprites[i], -1, rect.X, rect.Y);
                if (BaseGame.MouseRelativePosition.Intersects(rect))
                {
                    game.DrawRectOutline(Color.White, rect, 1f);
                }
                if (selectedSpriteIdx == i)
                {
                    game.DrawRectOutline(Color.Yellow, rect, 1f);
                }
            }

            int startX = 400, startY = 100;
            // preview list order for 3x3 combination
            var listToUse = previewSprites.Count > 0 ? previewSprites : sprites;

            // The sample is skipped when slots 9 to 12 are all empty.
            if (listToUse[11] == -1 && listToUse[12] == -1 && listToUse[9] == -1 && listToUse[10] == -1)
            {
                // Test tiles are all empty
            }
            else
            {
                // The sample is a 5×5 grid at 32 pixels with its four corner cells left out; slot
                // 4 fills the middle cross, and slots 9 to 12 sit on the inner diagonal cells
                // beside each missing corner.
                DrawSpriteHighlightingPlaceholder(game, listToUse[0], 0, startX + 32, startY);
                DrawSpriteHighlightingPlaceholder(game, listToUse[1], 1, startX + 64, startY);
                DrawSpriteHighlightingPlaceholder(game, listToUse[2], 2, startX + 96, startY);

                DrawSpriteHighlightingPlaceholder(game, listToUse[0], 0, startX + 0, startY + 32);
                DrawSpriteHighlightingPlaceholder(game, listToUse[9], 9, startX + 32, startY + 32);
                DrawSpriteHighlightingPlaceholder(game, listToUse[4], 4, startX + 64, startY + 32);
                DrawSpriteHighlightingPlaceholder(game, listToUse[10], 10, startX + 96, startY + 32);
                DrawSpriteHighlightingPlaceholder(game, listToUse[2], 2, startX + 128, startY + 32);

                DrawSpriteHighlightingPlaceholder(game, listToUse[3], 3, startX + 0, startY + 64);
                DrawSpriteHighlightingPlaceholder(game, listToUse[4], 4, startX + 32, startY + 64);
                DrawSpriteHighlightingPlaceholder(game, listToUse[4], 4, startX + 64, startY + 64);
                DrawSpriteHighlightingPlaceholder(game, listToUse[4], 4, startX + 96, startY + 64);
                DrawSpriteHighlightingPlaceholder(game, listToUse[5], 5, startX + 128, startY + 64);

                DrawSpriteHighlightingPlaceholder(game, listToUse[6], 6, startX + 0, startY + 96);
                DrawSpriteHighlightingPlaceholder(game, listToUse[11], 11, startX + 32, startY + 96);
                DrawSpriteHighlightingPlaceholder(game, listToUse[4], 4, startX + 64, startY + 96);
                DrawSpriteHighlightingPlaceholder(game, listToUse[12], 12, startX + 96, startY + 96);
                DrawSpriteHighlightingPlaceholder(game, listToUse[8], 8, startX + 128, startY + 96);

                DrawSpriteHighlightingPlaceholder(game, listToUse[6], 6, startX + 32, startY + 128);
                DrawSpriteHighlightingPlaceholder(game, listToUse[7], 7, startX + 64, startY + 128);
                DrawSpriteHighlightingPlaceholder(game, listToUse[8], 8, startX + 96, startY + 128);
            }
        }

        /// <summary>
        /// Slots 0 to 8 map to a 3×3 grid and slots 9 to 12 to a 2×2 grid starting at Y 240; for
        /// example, slot 5 gives (170,135) and slot 12 gives (135,275).
        /// </summary>
        private Rectangle GetSpriteRect(int i)
        {
            if (i < 9)
            {
                return new Rectangle(LIST_EDITOR_ORIGIN + i % 3 * SPRITE_TEST_DISTANCE, LIST_EDITOR_ORIGIN + i / 3 * SPRITE_TEST_DISTANCE, 32, 32);
            }
            else
            {
                i -= 9;
                return new Rectangle(LIST_EDITOR_ORIGIN + i % 2 * SPRITE_TEST_DISTANCE, 240 + i / 2 * SPRITE_TEST_DISTANCE, 32, 32);
            }
        }

        /// <summary>
        /// Uses the enum's numeric value directly as the slot index, and returns -1 if that slot is
        /// empty.
        /// </summary>
        public int GetTile(TilePosition tilePos)
        {
            return sprites[(int)tilePos];
        }

        public bool IsTileIn(int tileID)
        {
            return sprites.Contains(tileID);
        }

        /// <summary>
        /// Returns each distinct texture file path used by a non-empty slot.
        /// </summary>
        internal IEnumerable<string> GetImages()
        {
            HashSet<string> usedImages = new HashSet<string>();
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i] != -1)
                {
                    usedImages.Add(BaseGame.GetAutoReloadedTexture(BaseGame.allSprites.GetExpandedSprite(sprites[i]).OverallImageIndex).FilePath);
                }
            }
            return usedImages;
        }

        internal bool ContainsPlaceholder()
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i] != -1 && IsPlaceholder(sprites[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the image index of the first non-empty slot, or 0 when every slot is empty.
        /// </summary>
        internal int GetFirstImageUsed()
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i] != -1)
                {
                    return BaseGame.allSprites.GetExpandedSprite(sprites[i]).OverallImageIndex;
                }
            }
            return 0;
        }
    }
}
