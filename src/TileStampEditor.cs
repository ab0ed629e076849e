/*
 * Edits the tile stamps of one sprite list, one stamp at a time. Setup binds the list and picks a
 * starting index. Each frame, Update sends input either to a tag editor (in tag mode) or to the
 * stamp itself, a resize grid widget or an image palette, and Draw and DrawOverlay render that
 * same state. SetCurrentStamp is the main place that moves the index: it wraps it, hands the
 * stamp's tags to the tag editor, sizes the resize widget to the stamp and resets the camera. The
 * caller reads Finished to know when to leave and UnsavedChanges to know whether to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace MonoProtoFramework
{
    public class TileStampEditor
    {
        SpriteList CurrentSpriteList;
        TagEditor tilestampTagEditor;
        
        /// <summary>
        /// Index of the stamp being edited; only SetCurrentStamp and the delete path in Update
        /// change it.
        /// </summary>
        private int currentStampIdx = 0;
        private ResizeGridWidget resizeWidget = new ResizeGridWidget();
        private ImagePaletteSelector imagePaletteSelector = new ImagePaletteSelector();

        public bool UnsavedChanges = false;
        public bool Finished = false;
        bool editSize = false;
        bool usePalette = false;
        bool outlineMouseOnly = true;
        bool showPlaceholder = true;
        bool tagMode = false;

        
        /// <summary>
        /// World position the stamp is drawn at and updated with; it stays at the origin, since
        /// nothing in this class reassigns it.
        /// </summary>
        Point drawLocation = new Point(0, 0);
        /// <summary>
        /// Bounds handed to CheckRightMouseCameraMove each frame outside tag mode; AdjustExtents
        /// rebuilds them.
        /// </summary>
        Rectangle midpointExtents;


        public void Setup(SpriteList CurrentSpriteList, int idx, bool unsaved)
        {
            this.CurrentSpriteList = CurrentSpriteList;
            this.UnsavedChanges = unsaved;

            // Starts with an empty tag list; SetCurrentStamp on the next line replaces it with the
            // chosen stamp's tags.
            this.tilestampTagEditor = new TagEditor(new List<int>(), CurrentSpriteList.TileStampTagNames);

            this.SetCurrentStamp(idx);
            // SetCurrentStamp has already called AdjustExtents, so this repeats the same camera
            // reset.
            AdjustExtents();
        }
        private void AdjustExtents()
        {
            //LOCK CAMERA SO YOU DONT GO BEHIND MENU.
            BaseGame.camera.SetNewMidPoint(0, 200, false);

            // The extents are centred horizontally on zero and run 2048 down from the top, so a
            // 1280-wide window gives X from -640 to 640.
            midpointExtents.X = -BaseGame.GameWindowWidth / 2;
            midpointExtents.Y = 0;
            midpointExtents.Width = BaseGame.GameWindowWidth;
            midpointExtents.Height = 2048;

        }
        public void Update()
        {
            // In tag mode only the tag editor and stamp cycling respond; camera panning, the
            // function keys and Escape are ignored until the tag editor reports it is finished.
            if (tagMode) {
                TagModeUpdate();

                if (BaseGame.WasKeyPressed_Old(Keys.OemComma) || BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder))
                {
                    this.SetCurrentStamp(currentStampIdx - 1);
                }
                if (BaseGame.WasKeyPressed_Old(Keys.OemPeriod) || BaseGame.WasButtonPressed_Old(Buttons.RightShoulder))
                {
                    this.SetCurrentStamp(currentStampIdx + 1);
                }
                
            }
            else {

                BaseGame.CheckRightMouseCameraMove(midpointExtents);

                //EXIT OUT!
                if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasKeyPressed_Old(Keys.Divide))
                {
                    Finished = true;
                }
                //tag them.
                if (BaseGame.WasKeyPressed_Old(Keys.T))
                {
                    tagMode = true;
                }
                //RESIZE SWITCHCASE
                if (BaseGame.WasKeyPressed_Old(Keys.F3))
                {
                    editSize = !editSize;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F4))
                {
                    usePalette = !usePalette;
                    // The palette image is read from the current stamp only when palette mode is
                    // switched on, not when stamps are cycled afterwards.
                    if (usePalette)
                        imagePaletteSelector.paletteImage = CurrentSpriteList.TileStamps[this.currentStampIdx].GetImageInTileStamp();
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F5))
                {
                    outlineMouseOnly = !outlineMouseOnly;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F6))
                {
                    showPlaceholder = !showPlaceholder;
                }

                // While resizing, the stamp's own Update, stamp cycling and Backspace deletion are
                // all skipped.
                if (editSize)
                {
                    resizeWidget.Update();
                    if (BaseGame.WasKeyPressed_Old(Keys.Enter))
                    {
                        //set the dimensions of the current tilestamp and finish
                        this.CurrentSpriteList.TileStamps[currentStampIdx].AlterDimensions(resizeWidget.GetAdjustedSize());
                        // Selecting the same index again resizes the widget to the stamp's new
                        // Width and Height and resets the camera.
                        this.SetCurrentStamp(this.currentStampIdx);
                    }
                }
                else
                {
                    // In palette mode the sprite chosen in the palette selector is passed;
                    // otherwise -1 is passed.
                    this.CurrentSpriteList.TileStamps[currentStampIdx].Update(drawLocation.X, drawLocation.Y, usePalette ? imagePaletteSelector.paletteSprite : -1, false);

                    if (BaseGame.WasKeyPressed_Old(Keys.OemComma) || BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder))
                    {
                        this.SetCurrentStamp(currentStampIdx - 1);
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.OemPeriod) || BaseGame.WasButtonPressed_Old(Buttons.RightShoulder))
                    {
                        this.SetCurrentStamp(currentStampIdx + 1);
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.Back))
                    {
                        // After removing the last stamp the index becomes -1 and Finished is set;
                        // Draw and DrawOverlay both guard against this.
                        if (this.CurrentSpriteList.TileStamps.Count > 0)
                        {
                            this.UnsavedChanges = true;
                            this.CurrentSpriteList.TileStamps.RemoveAt(currentStampIdx);
                            // Example with three stamps at index 2: after RemoveAt the count is 2,
                            // so the index steps back to 1. At index 0 it stays 0, and
                            // SetCurrentStamp refreshes tags and size for the stamp that moved
                            // into that slot.
                            if (this.CurrentSpriteList.TileStamps.Count == 0)
                            {
                                this.Finished = true;
                                this.currentStampIdx = -1;
                            }
                            else if (this.currentStampIdx >= this.CurrentSpriteList.TileStamps.Count)
                            {
                                this.SetCurrentStamp(this.currentStampIdx - 1);
                            }
                            else
                            {
                                this.SetCurrentStamp(this.currentStampIdx);
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Runs the tag editor each frame. When the editor signals completion, this leaves tag
        /// mode, clears the editor's flag so the next T press starts fresh, and marks the list as
        /// changed whether or not a tag was altered.
        /// </summary>
        private void TagModeUpdate()
        {
            this.tilestampTagEditor.Update();

            if (this.tilestampTagEditor.IsFinished)
            {
                this.tagMode = false;
                this.tilestampTagEditor.IsFinished = false;
                this.UnsavedChanges = true;
            }
        }
        /// <summary>
        /// Wraps out-of-range indices by one step only: with 3 stamps, -1 becomes 2 and 3 becomes
        /// 0, any other negative also becomes 2, and anything larger becomes 0. The list must hold
        /// at least one stamp, because the chosen entry is indexed right after.
        /// </summary>
        private void SetCurrentStamp(int newstamp)
        {
            if (newstamp < 0)
            {
                newstamp = this.CurrentSpriteList.TileStamps.Count - 1;
            }
            else if (newstamp >= this.CurrentSpriteList.TileStamps.Count)
            {
                newstamp = 0;
            }

            this.currentStampIdx = newstamp;
            this.tilestampTagEditor.AssignedTags = this.CurrentSpriteList.TileStamps[this.currentStampIdx].Tags;

            // The resize grid starts at 0,0 with the stamp's Width and Height together with
            // TILE_SIZE.
            this.resizeWidget.SetDimensions(0, 0, this.CurrentSpriteList.TileStamps[currentStampIdx].Width, this.CurrentSpriteList.TileStamps[currentStampIdx].Height, TileStamp.TILE_SIZE);

            //RESET THE CAMERA
            AdjustExtents();
        }
        /// <summary>
        /// Draws the stamp, then the resize widget and palette over it when those modes are on;
        /// nothing is drawn while the index is out of range.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (currentStampIdx >= 0 && this.CurrentSpriteList.TileStamps.Count > currentStampIdx)
            {
                this.CurrentSpriteList.TileStamps[currentStampIdx].Draw(game, drawLocation, Color.White, outlineMouseOnly, TileStamp.TILE_SIZE, false, showPlaceholder, false);

                if (editSize)
                {
                    resizeWidget.Draw(game);
                }
                if (usePalette)
                {
                    imagePaletteSelector.Draw(game);
                }
            }

        }
        /// <summary>
        /// Labels and other graphics that should be placed when things change.
        /// </summary>
        public void DrawOverlay(BaseGame game)
        {
            if (currentStampIdx < 0 || currentStampIdx >= this.CurrentSpriteList.TileStamps.Count)
                return;
            // The file name of the current stamp's source texture shows at the bottom left in
            // every mode.
            game.DrawString(BaseGame.GetAutoReloadedTexture(CurrentSpriteList.TileStamps[currentStampIdx].GetImageInTileStamp()).FileName, new Vector2(10, BaseGame.GameWindowHeight - 40), Color.White);
            if (tagMode)
            {
                this.tilestampTagEditor.Draw(game);
            }
            else
            {
                if (editSize)
                {
                    game.DrawString("Editing Tilestamp Size (enter to accept, F3 to toggle mode)", new Vector2(10, 40), Color.White);
                    resizeWidget.DrawOverlay(game);
                }
                else
                {
                    // The index is shown one-based, so index 0 of 4 reads "1 of 4".
                    game.DrawString("Viewing tilestamp " + (currentStampIdx + 1) + " of " + this.CurrentSpriteList.TileStamps.Count, new Vector2(10, 20), Color.White);
                    game.DrawString("F3 to edit tilestamp size", new Vector2(10, 40), Color.White);
                }
                // Tag labels stack upward from 40 px above the bottom. The pre-decrement places
                // the first at height minus 75, so a 720 window puts labels at 645, 610 and so on,
                // right-aligned 10 px from the right edge.
                int stampy = BaseGame.GameWindowHeight - 40;
                foreach (int tag in this.CurrentSpriteList.TileStamps[currentStampIdx].Tags)
                {
                    game.DrawStringInBoxRJ("Tag " + this.CurrentSpriteList.TileStampTagNames[tag], new Vector2(BaseGame.GameWindowWidth - 10, stampy -= 35), Color.White, Color.CornflowerBlue, 5);
                }
            }
        }
    }
}
