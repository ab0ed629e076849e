/*
 * Edits sprite lists: rectangles cut from loaded textures, placed by hand or expanded from grid
 * generators, plus brushes and stamps built from selections. Update reads input each frame and
 * hands control to one sub-mode. Draw paints the texture and outlines in world space, and
 * DrawOverlay paints panels and menus on screen. There are two current indices, one per list.
 * UpdateList mirrors the active one into listForInfo and spriteInfoIdx, so it must run after
 * either index or selectMode changes. The export code writes sprites as PNG files into folders
 * found under the Sprites tree. It shares static caches with the background check thread, so
 * exports join that thread first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Content;
using ImageMagick;
using TextAlignment = MonoProtoFramework.GUI.TextAlignment;
using System.Threading;
using System.Text;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework
{
    public class SpriteListEditor
	{
        /// <summary>
        /// Every list the editor can switch between with the 9 and 0 keys. CurrentSpriteList reads
        /// it at currentSpriteListIdx, so that property throws until AddSpriteList has added a
        /// list.
        /// </summary>
        List<SpriteList> targetLists;
        /// <summary>
        /// editMode picks which per-mode update runs in Update and what Draw and DrawOverlay show.
        /// lastEditMode keeps the mode that was in force when an image picker opened, so GOTOIMAGE
        /// can tell a generate session from a select one and SETIMAGE can return to it.
        /// </summary>
        private SpriteListEditMode editMode = SpriteListEditMode.SELECT;
        private SpriteListEditMode lastEditMode = SpriteListEditMode.SELECT;
        /// <summary>
        /// Set to MOVE or RESIZE during a mouse drag in EditModeMouseUpdate, so a drag that leaves
        /// the sprite rectangle keeps doing what it started. It goes back to NONE once the button
        /// is up.
        /// </summary>
        private LockMouseMode mouseMode;
        /// <summary>
        /// Render mode, cycled with M (Shift for reverse). MAX serves only as the wrap point of
        /// that cycle.
        /// </summary>
        private SpriteListRenderMode mode = SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY;
        /// <summary>
        /// HAND_CREATED works on CurrentSpriteList.sprites and GENERATED on expandedSprites.
        /// UpdateList, the draw code and most key handlers branch on it.
        /// </summary>
        private SpriteSelectionMode selectMode = SpriteSelectionMode.HAND_CREATED;

        /// <summary>
        /// enterNumber collects the typed index in GOTOSPRITE mode. imagePaletteSelector supplies
        /// the palette image and palette sprite used while editing tile rects.
        /// </summary>
        GameStateEnterNumber enterNumber = new GameStateEnterNumber();
        ImagePaletteSelector imagePaletteSelector = new ImagePaletteSelector();

        /// <summary>
        /// While true, Update hands input to MiddleClickMenuUpdate instead of the normal mode
        /// handlers, and DrawOverlay dims the screen under the menu.
        /// </summary>
        bool showingMiddleClickMenu = false;

        /// <summary>
        /// Toggled with F5 while in tile-rect mode. It is public and static, so readers need no
        /// editor instance.
        /// </summary>
        public static bool HighlightPlaceholder = true;

        /// <summary>
        /// When true, DrawAllSpritesForImage outlines hand-created sprites that have no tags in
        /// red, except the current sprite.
        /// </summary>
        bool highlightUntagged = true;

        /// <summary>
        /// Holds the same list object as either sprites or expandedSprites, as chosen by
        /// UpdateList, so edits made through it change the sprite list itself.
        /// </summary>
        List<Sprite> listForInfo;

	    /// <summary>
	    /// Starts at -1 and becomes 0 when AddSpriteList receives the first list. The early return
	    /// in Update checks for -1.
	    /// </summary>
	    int currentSpriteListIdx = -1;
        /// <summary>
        /// The two indices are kept apart so that switching between hand-created and generated
        /// sprites returns to where each list was left. spriteInfoIdx mirrors whichever one
        /// selectMode uses.
        /// </summary>
        public int CurrentSpriteIndex = -1;
        public int CurrentGeneratedSpriteIndex = -1;
		private int spriteInfoIdx;

        /// <summary>
        /// Horizontal step for a new sprite made with the plus key. A value of 0 means the step is
        /// the current sprite's width.
        /// </summary>
        public int NewSpriteXOffset = 0;

        /// <summary>
        /// The thread started by ThreadedSpriteCheck. The export keys join it first, because
        /// checking and exporting both clear and fill the static directoryCache.
        /// </summary>
        internal Thread checkspriteThread;

        /// <summary>
        /// Static and public. Editing steps in this class set it, SaveSpriteList clears it, and
        /// DrawOverlay shows it as a red warning.
        /// </summary>
        public static bool UnsavedChanges = false;

        /// <summary>
        /// Set by Enter when leaving the editor but not by Escape, so reading it tells the two
        /// exits apart.
        /// </summary>
        public bool AcceptedSprite = false;

        /// <summary>
        /// Stored on Escape or Enter from whichever index selectMode uses. In select mode, L jumps
        /// back to it through SetSelectedSpriteIndex.
        /// </summary>
        int LastSelectedSprite = -1;

        /// <summary>
        /// Recomputed at the start of SelectModeUpdate as the first live sprite on the current
        /// texture under the mouse, or -1 when there is none. Draw reads it to colour the hover
        /// outline and to decide whether to show the drag box.
        /// </summary>
        int mouseOverSpriteIndex = -1;

        /// <summary>
        /// Index into currentTileRectList, or -1 when no brush is open. Back-space in
        /// TileRectModeUpdate sets it to -1 once the list empties.
        /// </summary>
        int currentTileRectIndex = -1;

        /// <summary>
        /// Index into CurrentSpriteList.TileStamps. It stays -1 until GoToTileStampMode picks or
        /// creates a stamp.
        /// </summary>
        int currentStampIdx = -1;
        TileStampEditor tileStampEditor;

        /// <summary>
        /// The stamp last built from the selection in GoToTileStampMode. It is also added to the
        /// list, so currentStampIdx reaches it as well.
        /// </summary>
        public TileStamp newstamp;

        /// <summary>
        /// Indices into listForInfo, that is, into whichever list selectMode names. As a set it
        /// holds no repeats and keeps no order, which is why DuplicateSelectedSprites sorts a copy
        /// first.
        /// </summary>
        HashSet<int> selectedSprites = new HashSet<int>();
        /// <summary>
        /// Decided when the left button goes down. It is false after a Ctrl-click on an already
        /// selected sprite, so the held drag then removes hovered sprites instead of adding them.
        /// </summary>
        bool addingToSelection = true;

        /// <summary>
        /// The buttons share one column at x 80. Several reuse a y position (60, 90, 120) because
        /// the two menu methods show them in sets whose conditions exclude each other: a selection,
        /// no selection, or tile-stamp mode.
        /// </summary>
        GUIControlButton ConvertBrushButton = new GUIControlButton(new Rectangle(80, 60, 300, 30), "Convert to Brush", TextAlignment.Centre);
        GUIControlButton ConvertStampButton = new GUIControlButton(new Rectangle(80, 90, 300, 30), "Convert to Stamp", TextAlignment.Centre);
        GUIControlButton ClearSelectedButton = new GUIControlButton(new Rectangle(80, 120, 300, 30), "Clear Selected", TextAlignment.Centre);

        GUIControlButton TileRectModeButton = new GUIControlButton(new Rectangle(80, 60, 300, 30), "Enter Tilerect Mode", TextAlignment.Centre);
        GUIControlButton TileStampModeButton = new GUIControlButton(new Rectangle(80, 90, 300, 30), "Enter Tilestamp Mode", TextAlignment.Centre);

        GUIControlButton ToggleUpcomingOptional = new GUIControlButton(new Rectangle(80, 390, 300, 30), "Toggle Upcoming Optional", TextAlignment.Centre);

        GUIControlButton ToggleHandGeneratedButton = new GUIControlButton(new Rectangle(80, 180, 300, 30), "Toggle Manual/Generated Sprites", TextAlignment.Centre);
        GUIControlButton EditGenerateButton = new GUIControlButton(new Rectangle(80, 210, 300, 30), "Edit Generate Grid", TextAlignment.Centre);
        GUIControlButton EditManualButton = new GUIControlButton(new Rectangle(80, 240, 300, 30), "Edit Manual Sprites", TextAlignment.Centre);
        GUIControlButton GoToImageButton = new GUIControlButton(new Rectangle(80, 270, 300, 30), "Go to Image", TextAlignment.Centre);
        GUIControlButton SetImageButton = new GUIControlButton(new Rectangle(80, 300, 300, 30), "Set Image", TextAlignment.Centre);
        GUIControlButton DeprecateButton = new GUIControlButton(new Rectangle(80, 360, 300, 30), "Deprecate generated sprites", TextAlignment.Centre);

        GUIControlButton GenerateTilesButton = new GUIControlButton(new Rectangle(80, 120, 300, 30), "Generate Tiles", TextAlignment.Centre);

        GUIControlButton ConvertPaletteButton = new GUIControlButton(new Rectangle(80, 60, 300, 30), "Convert to Palette", TextAlignment.Centre);
        GUIControlButton OutOfTileStampModeButton = new GUIControlButton(new Rectangle(80, 90, 300, 30), "Out of Tilestamp Mode", TextAlignment.Centre);

        GUIControlButton SaveButton = new GUIControlButton(new Rectangle(80, 150, 300, 30), "Save Changes", TextAlignment.Centre);

        /// <summary>
        /// Starts with a single empty choice, and SetupImageChoice fills it before a picker opens.
        /// Its list height is capped at the window height less 100 until AdjustForScreensize sets
        /// it again.
        /// </summary>
        GUIControlDropdown ImageDropdown = new GUIControlDropdown(new Rectangle(100, 50, 400, 30), "Choose Image", new string[] {""}, 0, BaseGame.GameWindowHeight - 100);

        /// <summary>
        /// Cell size of the generate grid in pixels. GenerateModeKeysUpdate keeps it at 1 or more,
        /// and GenerateSprites passes it to the CompactSpriteGenerator.
        /// </summary>
        int GenerateWidth = 32;
        int GenerateHeight = 32;
        /// <summary>
        /// help and info toggle the F1 help box and the F6 info panel drawn by DrawOverlay.
        /// </summary>
        bool help = false;
        bool info = true;
        /// <summary>
        /// Texture index browsed in GENERATE mode. It stays -1 until ToggleGenerate first sets it
        /// from the current sprite's image or falls back to 0.
        /// </summary>
        int GenerateImageIndex = -1;
        /// <summary>
        /// showOutline (U key) switches the per-sprite outlines. showSourceOutline switches the
        /// green border that Draw puts around the whole texture.
        /// </summary>
        bool showOutline = true;
        bool showSourceOutline = true;

        /// <summary>
        /// Tags shared by every selected sprite. It is rebuilt when T opens tag mode with a
        /// selection and handed to the tag editor as its starting tags.
        /// </summary>
        List<int> tagListForSelectedSprites = new List<int>();
        /// <summary>
        /// Only one of these sub-modes is handled per frame. Update tests the middle-click menu,
        /// then tagMode, then tileRectMode, then tileStampMode, before the normal handlers.
        /// </summary>
        bool tagMode = false;
        bool tileRectMode = false;
        /// <summary>
        /// Chooses which list currentTileRectList returns: tileUIBoxes when true (entered with I),
        /// tileRects when false (entered with R).
        /// </summary>
        bool showtileUIboxes = false;
        bool tileStampMode = false;

        /// <summary>
        /// Pixels added or removed per numpad resize step. The Add and Subtract keys change it, and
        /// it is held at 1 or more.
        /// </summary>
        int ResizeSpeed = 1;

        /// <summary>
        /// Game time in seconds before which a held comma or period does not step again. Each step
        /// sets it 0.2 s ahead, so a held key moves about five times a second.
        /// </summary>
        double heldDelay = -1;
        double HELD_TIME_TILL_MOVE = 0.2;

        /// <summary>
        /// Frame throttle shared by GenerateModeKeysUpdate and EditModeKeysUpdate. On idle calls
        /// the counter climbs from 0 to 4, and when it equals 4 the held-key action runs and the
        /// counter resets. That gives one action per five calls.
        /// </summary>
        private int updateCounter = 0;
        private int updateFrequency = 4;

        /// <summary>
        /// Top y of the help boxes drawn by DrawOverlay.
        /// </summary>
        static int HELPSTRING_START_Y = 250;

        Rectangle centersprite = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// Set by SetPurpose and drawn at the top left when it is not empty.
        /// </summary>
        string Title = "";

        /// <summary>
        /// The background colour that the C key cycle returns to. DrawOverlay switches to black
        /// text when it is white.
        /// </summary>
        public Color Backcolor;
        /// <summary>
        /// Pixels between generate cells, kept at 0 or more. K lowers it and L raises it in
        /// generate mode.
        /// </summary>
        int GenerateGap = 0;

        //Context info
        Point selectionStartPoint = new Point(-1); //Left click and drag selection
        /// <summary>
        /// One-shot flag. When true, the next SetGeneratedSpriteIndex or
        /// SetHandCreatedCurrentSpriteIndex recentres the camera even if the sprite is already in
        /// view, and then clears the flag.
        /// </summary>
        bool forceCameraSnap = false;

        /// <summary>
        /// Created in AddSpriteList for the first list, so the code that uses it relies on a list
        /// having been added.
        /// </summary>
        TagEditor spriteTagEditor;

        /// <summary>
        /// Reused between ExportSprite calls and replaced only when a sprite's source size differs
        /// from the target's size.
        /// </summary>
        private static RenderTarget2D exportRenderTarget;

        /// <summary>
        /// Throws while currentSpriteListIdx is -1, since the List indexer rejects negative
        /// indices.
        /// </summary>
        private SpriteList CurrentSpriteList { get { return targetLists[currentSpriteListIdx]; } }

        /// <summary>
        /// Resolved on every access, so flipping showtileUIboxes switches the list used by
        /// TileRectModeUpdate, Draw and DrawOverlay at once.
        /// </summary>
        private List<TileRectSet> currentTileRectList { get { return showtileUIboxes ? CurrentSpriteList.tileUIBoxes : CurrentSpriteList.tileRects; } }

        /// <summary>
        /// Wires the buttons once. The tag editor is created later, in AddSpriteList, because it
        /// needs a list's tags.
        /// </summary>
        public SpriteListEditor()
		{
            targetLists = new List<SpriteList>();

            Backcolor = Color.CornflowerBlue;

            tileStampEditor = new TileStampEditor();

            SetupButtons();
        }

        /// <summary>
        /// Drops the selection only; indices, modes and the current list stay as they were.
        /// </summary>
        internal void Cleanup()
        {
            selectedSprites.Clear();
        }

        /// <summary>
        /// Subscribes each handler once. Calling this again would subscribe them a second time, and
        /// each click would then run its handler twice, as C# events keep every added handler.
        /// </summary>
        void SetupButtons()
        {
            ConvertBrushButton.Clicked += new GUIControlButton.EventHandler(ConvertBrushButton_Clicked);
            ConvertStampButton.Clicked += new GUIControlButton.EventHandler(ConvertStampButton_Clicked);
            ClearSelectedButton.Clicked += new GUIControlButton.EventHandler(ClearSelectedButton_Clicked);

            TileRectModeButton.Clicked += new GUIControlButton.EventHandler(TileRectModeButton_Clicked);
            TileStampModeButton.Clicked += new GUIControlButton.EventHandler(TileStampModeButton_Clicked);

            GoToImageButton.Clicked += new GUIControlButton.EventHandler(GoToImageButton_Clicked);
            SetImageButton.Clicked += new GUIControlButton.EventHandler(SetImageButton_Clicked);
            DeprecateButton.Clicked += new GUIControlButton.EventHandler(DeprecateButton_Clicked);

            ConvertPaletteButton.Clicked += new GUIControlButton.EventHandler(ConvertPaletteButton_Clicked);
            OutOfTileStampModeButton.Clicked += new GUIControlButton.EventHandler(OutOfTileStampModeButton_Clicked);

            SaveButton.Clicked += new GUIControlButton.EventHandler(SaveButton_Clicked);
            
            GenerateTilesButton.Clicked += new GUIControlButton.EventHandler(GenerateTilesButton_Clicked);

            ToggleUpcomingOptional.Clicked += new GUIControlButton.EventHandler(ToggleUpcomingOptional_Clicked);
            ToggleHandGeneratedButton.Clicked += new GUIControlButton.EventHandler(ToggleHandGeneratedButton_Clicked);
            EditGenerateButton.Clicked += new GUIControlButton.EventHandler(EditGenerateButton_Clicked);
            EditManualButton.Clicked += new GUIControlButton.EventHandler(EditManualButton_Clicked);
            
            ImageDropdown.ChangedIndex += SelectedImageDropdown_Changed;
        }

        void ToggleUpcomingOptional_Clicked(object sender)
        {
            ToggleUpcomingFlag();
        }

        /// <summary>
        /// Acts only in GENERATED mode. Each compact generator using the image of the current
        /// generated sprite has its sprite count stored in FakeSprites and is pointed at the filler
        /// image from GetFakeSpriteImage. With two generators on image 7, both move and the banner
        /// reads "Deprecated 2 compact sprites". With none, no banner appears and nothing is
        /// flagged unsaved.
        /// </summary>
        void DeprecateButton_Clicked(object sender)
        {
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                int Filler = CurrentSpriteList.GetFakeSpriteImage();
                int currentimage = CurrentSpriteList.expandedSprites[CurrentGeneratedSpriteIndex].OverallImageIndex;

                int x = BaseGame.GetBackgroundTexture(currentimage).Width;
                int y = BaseGame.GetBackgroundTexture(currentimage).Height;

                int count = 0;
                for (int idx = 0; idx < CurrentSpriteList.compactSprites.Count; idx++)
                {
                    if (CurrentSpriteList.compactSprites[idx].OverallImageIndex == currentimage)
                    {
                        CurrentSpriteList.compactSprites[idx].FakeSprites = CurrentSpriteList.compactSprites[idx].GetSpriteCount();
                        CurrentSpriteList.compactSprites[idx].OverallImageIndex = Filler;
                        count++;
                    }
                }

                if (count > 0)
                {
                    BaseGame.AddBanner("Deprecated " + count + " compact sprites");
                    UnsavedChanges = true;
                }
            }
        }

        /// <summary>
        /// Both picker buttons fill the dropdown, switch mode and close the menu. The choice itself
        /// is handled later, in SelectedImageDropdown_Changed.
        /// </summary>
        void SetImageButton_Clicked(object sender)
        {
            GoToImageMode(SpriteListEditMode.SETIMAGE);
            showingMiddleClickMenu = false;
        }

        void GoToImageButton_Clicked(object sender)
        {
            GoToImageMode(SpriteListEditMode.GOTOIMAGE);
            showingMiddleClickMenu = false;
        }

        /// <summary>
        /// In GOTOIMAGE entered from GENERATE, the pick sets the grid image and returns to
        /// GENERATE. From other modes it jumps to the first sprite on that image, or shows a
        /// banner, and returns to SELECT. In SETIMAGE with hand-created sprites, it reassigns the
        /// image of every selected sprite, or of the current one when one or none is selected, and
        /// returns to lastEditMode. With generated sprites, SETIMAGE changes nothing and stays open
        /// until Escape.
        /// </summary>
        void SelectedImageDropdown_Changed(int newvalue)
        {
            if (editMode == SpriteListEditMode.GOTOIMAGE)
            {
                if (lastEditMode == SpriteListEditMode.GENERATE)
                {
                    GenerateImageIndex = this.FindImageIndexForImage(ImageDropdown.CurrentOption);
                    editMode = SpriteListEditMode.GENERATE;
                }
                else
                {
                    int newIndex = FindSpriteForImage(ImageDropdown.CurrentOption);
                    if (newIndex != -1)
                    {
                        SetSelectedSpriteIndex(newIndex);
                    }
                    else
                    {
                        BaseGame.AddBanner("No sprites found for selected image", Color.Orange);
                    }

                    // Resets the cursor, which EditModeMouseUpdate may have left as Move or
                    // Resize.
                    BaseGame.mouseInput.ResetMouseCursorState();
                    editMode = SpriteListEditMode.SELECT;
                }
            }
            else if (editMode == SpriteListEditMode.SETIMAGE)
            { 
                if (selectMode == SpriteSelectionMode.HAND_CREATED)
                {
                    if (selectedSprites.Count > 1)
                    {
                        SetSelectedSpritesToImage(this.FindImageIndexForImage(ImageDropdown.CurrentOption));
                    }
                    else
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex = this.FindImageIndexForImage(ImageDropdown.CurrentOption);
                    }
                    editMode = lastEditMode;
                }
            }
        }

        /// <summary>
        /// Linear search over all textures by file path. A path with no match gives index 0, so a
        /// miss maps to the first texture.
        /// </summary>
        int FindImageIndexForImage(string currentOption)
        {
            for (int idx = 0; idx < BaseGame.TextureCount; idx++)
            {
                if (BaseGame.GetAutoReloadedTexture(idx).FilePath == currentOption)
                {
                    return idx;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first index in the active list whose texture has that path, dead sprites
        /// included, or -1 when none matches.
        /// </summary>
        int FindSpriteForImage(string image)
        {
            for (int idx = 0; idx < listForInfo.Count; idx++)
            {
                if (BaseGame.GetTexture(listForInfo[idx].OverallImageIndex).FilePath == image)
                {
                    return idx;
                }
            }
            return -1;
        }

        void EditManualButton_Clicked(object sender)
        {
            ToggleSelectMode();
        }

        void EditGenerateButton_Clicked(object sender)
        {
            ToggleGenerate();
        }

        void ToggleHandGeneratedButton_Clicked(object sender)
        {
            ToggleHandGenerated();
        }

        void GenerateTilesButton_Clicked(object sender)
        {
            GenerateSprites();
        }
        void SaveButton_Clicked(object sender)
        {
            SaveSpriteList();
            showingMiddleClickMenu = false;
        }
        void OutOfTileStampModeButton_Clicked(object sender)
        {
            tileStampMode = false;
            showingMiddleClickMenu = false;
        }
        void ConvertPaletteButton_Clicked(object sender)
        {
            CurrentSpriteList.TileStamps[currentStampIdx].ConvertToPalette();
            showingMiddleClickMenu = false;
        }
        void TileStampModeButton_Clicked(object sender)
        {
            GoToTileStampMode();
            showingMiddleClickMenu = false;
        }
        void TileRectModeButton_Clicked(object sender)
        {
            GoToTileRectMode();
            showingMiddleClickMenu = false;
        }
        void ClearSelectedButton_Clicked(object sender)
        {
            selectedSprites.Clear();
            showingMiddleClickMenu = false;
        }
        void ConvertStampButton_Clicked(object sender)
        {
            GoToTileStampMode();
            showingMiddleClickMenu = false;
        }
        void ConvertBrushButton_Clicked(object sender)
        {
            GoToTileRectMode();
            showingMiddleClickMenu = false;
        }

        /// <summary>
        /// Only the first list sets up state. It gets at least one sprite, CurrentSpriteIndex
        /// points at its last sprite, the tag editor is built on that sprite's tags and the list's
        /// tag names, and UpdateList binds listForInfo. Later lists are only appended and are
        /// reached with 9 and 0.
        /// </summary>
        public void AddSpriteList(SpriteList list)
        {
            targetLists.Add(list);
            if (targetLists.Count == 1)
            {
                currentSpriteListIdx = 0;
                // A blank sprite makes index 0 valid even for an empty list, since the edit and
                // draw code index the current sprite without checks.
                if (list.sprites.Count == 0)
                {
                    list.sprites.Add(new Sprite());
                }
                CurrentSpriteIndex = list.sprites.Count - 1;
                // The list must be set up (its generated sprites made) before it is added, or this
                // is -1 and the generated mode reads past the list.
                CurrentGeneratedSpriteIndex = list.expandedSprites.Count - 1;
                spriteTagEditor = new TagEditor(CurrentSpriteList.sprites[CurrentSpriteIndex].Tags, CurrentSpriteList.tagNames);
                UpdateList();
            }
        }

        public bool IsExpandedSpriteMode()
        {
            return selectMode == SpriteSelectionMode.GENERATED;
        }

        /// <summary>
        /// Keeps listForInfo and spriteInfoIdx in step with the active list. GENERATED uses the
        /// generated list and index, any other value the hand-made ones. Call it after changing
        /// either index.
        /// </summary>
        void UpdateList()
        {
            listForInfo = selectMode == SpriteSelectionMode.GENERATED ? CurrentSpriteList.expandedSprites : CurrentSpriteList.sprites;
            spriteInfoIdx = selectMode == SpriteSelectionMode.GENERATED ? CurrentGeneratedSpriteIndex : CurrentSpriteIndex;
        }

        /// <summary>
        /// Display name of the render mode for the info panel. MAX is only the wrap marker, so
        /// reaching it here shows a warning text.
        /// </summary>
        string GetEditorMode()
        {
            switch (mode)
            {
                case SpriteListRenderMode.WHOLE_TEXTURE:
                    return "Whole Texture";
                case SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY:
                    return "Whole Texture and any";
                case SpriteListRenderMode.JUST_CURRENT:
                    return "Just Current";
                case SpriteListRenderMode.ANY_ON_TEXTURE:
                    return "Any On Texture";
                case SpriteListRenderMode.MAX:
                    return "Shouldn't be in this mode...";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Per-frame input handler. While Command.Active is set nothing runs, and the image pickers
        /// run alone. Otherwise global keys come first (zoom, menu, export, help, colour readout).
        /// Then one of menu, tag, tile rect, tile stamp or the normal handlers runs, reading mode
        /// keys, index stepping and the exit keys.
        /// </summary>
        public void Update(GameTime gametime, BaseGame game)
        { 
            if (Command.Active)
            {

            }
            else if (editMode == SpriteListEditMode.GOTOIMAGE || editMode == SpriteListEditMode.SETIMAGE)
            {
                GoToImageUpdate();
            }
            else
            {
                BaseGame.CheckCameraZoomControls();
                BaseGame.CheckMouseWheelZoom();

                // Skipped in tag mode, so Y and a middle click do not open the menu over the tag
                // editor.
                if (!tagMode)
                {
                    if (BaseGame.mouseInput.mouseMiddleClicked || BaseGame.WasKeyPressed(Keys.Y))
                    {
                        showingMiddleClickMenu = !showingMiddleClickMenu;
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.Escape) && showingMiddleClickMenu)
                {
                    showingMiddleClickMenu = false;
                }

                // Ctrl+Shift+X exports generated and hand-created sprites to PNG files, and with
                // Alt held the seasonal variants follow. Each ExportSprites call clears
                // directoryCache, so afterwards the cache holds only what the last call found.
                if (BaseGame.IsKeyDown(Keys.LeftShift) && BaseGame.IsKeyDown(Keys.LeftControl))
                {
                    if (BaseGame.WasKeyPressed(Keys.X))
                    {
                        // The checker and the exporter both clear and fill the static
                        // directoryCache, so a running check is let finish before exporting.
                        if (checkspriteThread != null && checkspriteThread.IsAlive)
                        {
                            checkspriteThread.Join();
                        }

                        ExportSprites(false, SpriteSelectionMode.GENERATED);
                        ExportSprites(false, SpriteSelectionMode.HAND_CREATED);

                        if (BaseGame.IsAltDown())
                        {
                            ExportSprites(true, SpriteSelectionMode.GENERATED);
                            ExportSprites(true, SpriteSelectionMode.HAND_CREATED);
                        }

                        FullScreenTextOutput.RequestKeyPress();
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.F1))
                {
                    help = !help;
                }
                if (BaseGame.WasKeyPressed(Keys.F2))
                {
                    OpenImageFile();
                }
                if (BaseGame.WasKeyPressed(Keys.F6))
                {
                    info = !info;
                }

                if (BaseGame.WasKeyPressed(Keys.F7))
                {
                    // F7 works on one texture: the one browsed in GENERATE mode, or the current
                    // sprite's. Its sprites are exported with timestamps ignored, then the packer
                    // is started on its folder.
                    int currentImage = editMode == SpriteListEditMode.GENERATE ? GenerateImageIndex : listForInfo[spriteInfoIdx].OverallImageIndex;

                    string fileName = BaseGame.GetTexture(currentImage).FileName;
                    SpriteSelectionMode theMode = IsExpandedSpriteMode() ? SpriteSelectionMode.GENERATED : SpriteSelectionMode.HAND_CREATED;
                    // The checker and the exporter share the static caches, so a running check
                    // is let finish before exporting.
                    if (checkspriteThread != null && checkspriteThread.IsAlive)
                    {
                        checkspriteThread.Join();
                    }
                    // ForceProcess makes CheckFileNeedsProcessing answer true for files that
                    // already exist, so this texture's sprites are rewritten. Fully transparent
                    // generated frames are still skipped by ExportSprite.
                    ForceProcess = true;
                    ExportSprites(false, theMode, fileName);
                    ForceProcess = false;

                    // directoryCache.Count counts modes, so it is above 0 once
                    // CheckFileNeedsProcessing got past its zero-size test for some sprite of this
                    // texture. If the plain export found none, the seasonal export is tried and
                    // the packer is started from its folder.
                    if (directoryCache.Count > 0)
                    {
                        RunTexturePacker(fileName, theMode);
                    }
                    else
                    {
                        ExportSprites(true, theMode, fileName);
                        if (directoryCache.Count > 0)
                        {
                            RunTexturePacker(fileName, theMode);
                        }
                    }
                }

                // K prints the hex colour of the texel under the mouse, taken from the current
                // sprite's texture. The bounds test keeps the one-texel GetData read inside the
                // texture. In GENERATE mode the same key also lowers the grid gap in
                // GenerateModeKeysUpdate.
                if (BaseGame.WasKeyPressed(Keys.K))
                {
                    Rectangle mouserect = new Rectangle(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, 1, 1);
                    if (BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).Bounds.Intersects(mouserect))
                    {
                        Color[] colors = new Color[1];
                        BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).GetData(0, mouserect, colors, 0, 1);
                        Command.Print(UtilityFunctions.GetColorHexValue( colors[0] ));
                    }
                }

                if (showingMiddleClickMenu)
                {
                    MiddleClickMenuUpdate();
                }
                else if (tagMode)
                {
                    TagModeUpdate();
                }
                else if (tileRectMode)
                {
                    TileRectModeUpdate();
                }
                else if (tileStampMode)
                {
                    // The stamp editor signals completion with Finished. The flag is reset so the
                    // next session starts clear, its unsaved state is carried over, and the
                    // selection used to build the stamp is dropped.
                    tileStampEditor.Update();
                    if (tileStampEditor.Finished)
                    {
                        tileStampEditor.Finished = false;
                        if (tileStampEditor.UnsavedChanges)
                        {
                            UnsavedChanges = true;
                        }
                        tileStampMode = false;
                        selectedSprites.Clear();
                    }
                }
                else
                {
                    if (editMode == SpriteListEditMode.SELECT)
                    {
                        // Ctrl+A selects every live sprite in the active list that shares the
                        // current sprite's texture.
                        if (BaseGame.WasKeyPressed(Keys.A) && BaseGame.IsCtrlDown())
                        {
                            selectedSprites.Clear();
                            for (int idx = 0; idx < listForInfo.Count; idx++)
                            {
                                if (listForInfo[idx].Dead)
                                {
                                    continue;
                                }
                                if (listForInfo[idx].OverallImageIndex == listForInfo[spriteInfoIdx].OverallImageIndex)
                                {
                                    selectedSprites.Add(idx);
                                }
                            }
                        }
                    }

                    // Ctrl+C copies the current index as text. Plain C steps the background
                    // through Backcolor, White, DeepPink, LightBlue, LemonChiffon, DarkOrange and
                    // back, and leaves a background outside that cycle unchanged. When Backcolor
                    // is White the first test fails and the White branch takes over, so the cycle
                    // still closes.
                    if (BaseGame.WasKeyPressed(Keys.C))
                    {
                        if (BaseGame.IsCtrlDown())
                        {
                            GameStateEnterName.clipboard.PasteToClipboard(spriteInfoIdx.ToString());
                            BaseGame.AddBanner("Copied "+spriteInfoIdx.ToString()+" to clipboard");
                        }
                        else
                        {
                            if (BaseGame.BackgroundColor == Backcolor && BaseGame.BackgroundColor != Color.White)
                            {
                                BaseGame.BackgroundColor = Color.White;
                            }
                            else if (BaseGame.BackgroundColor == Color.White)
                            {
                                BaseGame.BackgroundColor = Color.DeepPink;
                            }
                            else if (BaseGame.BackgroundColor == Color.DeepPink)
                            {
                                BaseGame.BackgroundColor = Color.LightBlue;
                            }
                            else if (BaseGame.BackgroundColor == Color.LightBlue)
                            {
                                BaseGame.BackgroundColor = Color.LemonChiffon;
                            }
                            else if (BaseGame.BackgroundColor == Color.LemonChiffon)
                            {
                                BaseGame.BackgroundColor = Color.DarkOrange;
                            }
                            else if (BaseGame.BackgroundColor == Color.DarkOrange)
                            {
                                BaseGame.BackgroundColor = Backcolor;
                            }
                        }
                    }
                    // T opens tag mode for hand-created sprites. This block runs only while
                    // tagMode is false, so the toggle here turns it on; TagModeUpdate turns it
                    // off. With a selection, the editor starts from the tags all selected sprites
                    // share. Without one it edits the current sprite.
                    if (BaseGame.WasKeyPressed(Keys.T))
                    {
                        if (selectMode != SpriteSelectionMode.GENERATED)
                        {
                            tagMode = !tagMode;
                            if (selectedSprites.Count > 0)
                            {
                                tagListForSelectedSprites.Clear();
                                bool first = true;
                                foreach (int idx in selectedSprites)
                                {
                                    if (first)
                                    {
                                        tagListForSelectedSprites.AddRange(CurrentSpriteList.sprites[idx].Tags);
                                        first = false;
                                    }
                                    else
                                    {
                                        // Intersects the running list with this sprite's tags. It
                                        // walks backwards so RemoveAt does not shift entries still
                                        // to be checked; for example, tags {1,2} then {2,3} leave
                                        // {2}.
                                        for (int tagidx = tagListForSelectedSprites.Count - 1; tagidx >= 0; tagidx--)
                                        {
                                            if (!CurrentSpriteList.sprites[idx].Tags.Contains(tagListForSelectedSprites[tagidx]))
                                            {
                                                tagListForSelectedSprites.RemoveAt(tagidx);
                                            }
                                        }
                                    }
                                }

                                spriteTagEditor.AssignedTags = tagListForSelectedSprites;
                                spriteTagEditor.SetSprite(selectedSprites, selectedSprites.Count);
                            }
                            else
                            {
                                spriteTagEditor.SetSprite(new HashSet<int>() { CurrentSpriteIndex }, 1);
                            }
                        }
                    }

                    if (BaseGame.WasKeyPressed(Keys.Divide))
                    {
                        GoToTileStampMode();
                    }

                    // M steps the render mode forward and wraps from MAX to WHOLE_TEXTURE. Shift
                    // steps back and wraps from WHOLE_TEXTURE to JUST_CURRENT. The ++ and -- steps
                    // follow the declared order of SpriteListRenderMode.
                    if (BaseGame.WasKeyPressed(Keys.M))
                    {
                        if (BaseGame.IsShiftDown())
                        {
                            if (mode == SpriteListRenderMode.WHOLE_TEXTURE)
                                mode = SpriteListRenderMode.JUST_CURRENT;
                            else
                                --mode;
                        }
                        else
                        {
                            ++mode;
                            if (mode == SpriteListRenderMode.MAX)
                                mode = SpriteListRenderMode.WHOLE_TEXTURE;
                        }
                            
                    }

                    // Stops the frame when no list is loaded or the active index is past the end
                    // of its list, since every handler below indexes the current sprite without
                    // checks. The generated branch also rejects a negative index.
                    if (currentSpriteListIdx == -1 || (selectMode == SpriteSelectionMode.GENERATED ? (CurrentGeneratedSpriteIndex < 0 || CurrentSpriteList.expandedSprites.Count <= CurrentGeneratedSpriteIndex) : (CurrentSpriteList.sprites.Count <= CurrentSpriteIndex)))
                        return;

                    // Shift+7 (the & key) adds a sprite covering the bounding box of two or more
                    // selected sprites, placed on the current sprite's texture.
                    if (BaseGame.WasKeyPressed(Keys.D7))
                    {
                        if (BaseGame.IsShiftDown())
                        {
                            if (selectedSprites.Count > 1)
                            {
                                newSpriteSize = GetSelectedSpriteExtents();
                                AddSpriteToList(newSpriteSize);
                            }
                        }
                    }

                    // Ctrl+G switches to GOTOSPRITE. From the next frame on, GoToSpriteUpdate
                    // reads a typed index.
                    if (BaseGame.WasKeyPressed(Keys.G))
                    {
                        if (BaseGame.IsCtrlDown())
                        {
                            editMode = SpriteListEditMode.GOTOSPRITE;
                        }
                    }

                    if (selectMode == SpriteSelectionMode.HAND_CREATED)
                    {
                        // O centres the origin using integer halves, so a 33x20 source rect gets
                        // origin (16,10).
                        if (BaseGame.WasKeyPressed(Keys.O))
                        {
                            CurrentSpriteList.sprites[CurrentSpriteIndex].Origin.X = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width / 2;
                            CurrentSpriteList.sprites[CurrentSpriteIndex].Origin.Y = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height / 2;
                        }

                        if (BaseGame.WasKeyPressed(Keys.Back))
                        {
                        }

                        // Plus without Ctrl adds a hand-created sprite. Plain plus copies the
                        // current rect one step to the right. Shift+plus grows a new rect from the
                        // mouse position until it wraps the opaque shape under it.
                        if (BaseGame.WasKeyPressed(Keys.OemPlus) && !BaseGame.IsCtrlDown())
                        {
                            if (!BaseGame.IsShiftDown())
                            {
                                // Example: rect (10,0,32,32) with NewSpriteXOffset 0 gives a new
                                // sprite at (42,0,32,32). With an offset of 40 it lands at
                                // (50,0,32,32).
                                Rectangle newrect = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect;

                                if (NewSpriteXOffset == 0)
                                    newrect.X += newrect.Width;
                                else
                                    newrect.X += NewSpriteXOffset;

                                AddSpriteToList(newrect);
                            }
                            else
                            {
                                // A 4x4 seed centred on the mouse becomes the current sprite
                                // through AddSpriteToList, so the loop below grows the sprite at
                                // CurrentSpriteIndex.
                                Rectangle newrect = new Rectangle(BaseGame.MouseRelativePosition.Location - new Point(2), new Point(4));
                                AddSpriteToList(newrect);

                                //Now, let's stick the sides...
                                bool complete = false;
                                // Each pass tries all four sides and repeats while any side found
                                // colour. UP and LEFT results are negative, so they are negated,
                                // then applied by moving Y or X and growing the size. RIGHT and
                                // DOWN only grow the size. A found edge includes one transparent
                                // line, so growth on a side stops once two transparent lines
                                // follow the shape, and the first of them stays as a one-pixel
                                // margin.
                                while (complete == false)
                                {
                                    complete = true;
                                    bool HasFoundAnyColor;
                                    int change = -FindFirstClearSection(StickDirection.UP, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                                    if (HasFoundAnyColor)
                                    {
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y -= change;
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += change;
                                        complete = false;
                                    }
                                    change = FindFirstClearSection(StickDirection.RIGHT, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                                    if (HasFoundAnyColor)
                                    {
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += change;
                                        complete = false;
                                    }
                                    change = -FindFirstClearSection(StickDirection.LEFT, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                                    if (HasFoundAnyColor)
                                    {
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X -= change;
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += change;
                                        complete = false;
                                    }
                                    change = FindFirstClearSection(StickDirection.DOWN, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                                    if (HasFoundAnyColor)
                                    {
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += change;
                                        complete = false;
                                    }
                                }
                            }
                        }

                        // Outside EDIT mode, [ and ] (or the D-pad) move the current hand-created
                        // sprite to the previous or next background texture, wrapping at both
                        // ends. EDIT mode uses the D-pad to move the rect instead.
                        if (editMode != SpriteListEditMode.EDIT)
                        {
                            if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
                            {
                                if (CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex != 0)
                                    CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex--;
                                else
                                {
                                    if (BaseGame.BackgroundTextureCount > 0)
                                    {
                                        CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex = BaseGame.BackgroundTextureCount - 1;
                                    }
                                }
                            }
                            if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
                            {
                                if (CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex < BaseGame.BackgroundTextureCount - 1)
                                    CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex++;
                                else
                                {
                                    CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex = 0;
                                }
                            }
                        }

                        // 9 and 0 (without Ctrl) switch to the previous or next list.
                        // CurrentSpriteIndex is clamped to the new list's last index, and an empty
                        // list gets a blank sprite so that index 0 exists.
                        if (BaseGame.WasKeyPressed(Keys.D9))
                        {
                            if (currentSpriteListIdx != 0)
                            {
                                currentSpriteListIdx--;
                                if (CurrentSpriteIndex > CurrentSpriteList.sprites.Count - 1)
                                {
                                    if (CurrentSpriteList.sprites.Count == 0)
                                    {
                                        CurrentSpriteList.sprites.Add(new Sprite());
                                        CurrentSpriteIndex = 0;
                                    }
                                    else
                                        CurrentSpriteIndex = CurrentSpriteList.sprites.Count - 1;
                                }
                            }
                        }
                        if (BaseGame.WasKeyPressed(Keys.D0) && !BaseGame.IsCtrlDown())
                        {
                            if (currentSpriteListIdx < targetLists.Count - 1)
                            {
                                currentSpriteListIdx++;
                                if (CurrentSpriteIndex > CurrentSpriteList.sprites.Count - 1)
                                {
                                    if (CurrentSpriteList.sprites.Count == 0)
                                    {
                                        CurrentSpriteList.sprites.Add(new Sprite());
                                        CurrentSpriteIndex = 0;
                                    }
                                    else
                                        CurrentSpriteIndex = CurrentSpriteList.sprites.Count - 1;
                                }
                            }

                        }

                    }

                    // Ctrl+S saves. EditModeKeysUpdate ignores S while Ctrl is down, so saving
                    // does not also move the sprite down.
                    if (BaseGame.WasKeyPressed(Keys.S))
                    {
                        if (BaseGame.IsCtrlDown())
                        {
                            SaveSpriteList();
                        }
                    }

                    // Ctrl+Home jumps to the first generated sprite. Plain Home moves the camera
                    // to the fixed point set by SetHomePoint.
                    if (BaseGame.WasKeyPressed(Keys.Home))
                    {
                        if (BaseGame.IsCtrlDown())
                        {
                            if (selectMode == SpriteSelectionMode.GENERATED)
                            {
                                CurrentGeneratedSpriteIndex = 0;
                                SetGeneratedSpriteIndex();
                            }
                        }
                        else
                        {
                            SetHomePoint();
                        }
                    }

                    // This is the sprite for the current select mode. GENERATED uses the
                    // generated list.
                    Sprite currentspriteinfo = selectMode == SpriteSelectionMode.GENERATED ? CurrentSpriteList.expandedSprites[CurrentGeneratedSpriteIndex] : CurrentSpriteList.sprites[CurrentSpriteIndex];

                    // Ctrl+End jumps to the last generated sprite. Plain End passes the current
                    // texture's width and height to SetNewMidPoint.
                    if (BaseGame.WasKeyPressed(Keys.End))
                    {
                        if (BaseGame.IsCtrlDown() ) 
                        {
                            if (selectMode == SpriteSelectionMode.GENERATED)
                            {
                                CurrentGeneratedSpriteIndex = listForInfo.Count - 1;
                                SetGeneratedSpriteIndex();
                            }
                        }
                        else
                        {
                            int currentImageIdx = currentspriteinfo.OverallImageIndex;

                            int x = BaseGame.GetBackgroundTexture(currentImageIdx).Width;
                            int y = BaseGame.GetBackgroundTexture(currentImageIdx).Height;
                            BaseGame.camera.SetNewMidPoint(x, y);
                        }
                    }
                    // F3 toggles select and edit, F4 toggles generate mode, and F5 switches
                    // between the hand-created and generated lists.
                    if (BaseGame.WasKeyPressed(Keys.F3))
                    {
                        ToggleSelectMode();
                    }

                    if (BaseGame.WasKeyPressed(Keys.F4))
                    {
                        ToggleGenerate();
                    }

                    if (BaseGame.WasKeyPressed(Keys.F5))
                    {
                        ToggleHandGenerated();
                    }

                    BaseGame.CheckControllerCameraMove(Rectangle.Empty);

                    // Exactly one mode handler runs. GOTOSPRITE returns at once, so keys typed
                    // into the number entry do not reach the stepping and exit keys below.
                    if (editMode == SpriteListEditMode.EDIT)
                    {
                        EditModeUpdate(game);
                    }
                    else if (editMode == SpriteListEditMode.GENERATE)
                    {
                        GenerateModeKeysUpdate();
                    }
                    else if (editMode == SpriteListEditMode.GOTOSPRITE)
                    {
                        GoToSpriteUpdate();
                        return;
                    }
                    else
                    {
                        SelectModeUpdate();
                    }

                    // Held comma and period step the index once per 0.2 s, and Right Ctrl or the
                    // left trigger past 0.2 makes each step 100. MoveThroughSpriteIndexList wraps
                    // past either end.
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
                    {
                        if (BaseGame.IsKeyDown(Keys.OemComma) || BaseGame.currentGamePadState.IsButtonDown(Buttons.LeftShoulder))
                        {
                            MoveThroughSpriteIndexList(BaseGame.IsKeyDown(Keys.RightControl) || (BaseGame.currentGamePadState.Triggers.Left > 0.2) ? -100 : -1);
                            heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME_TILL_MOVE;
                        }
                        if (BaseGame.IsKeyDown(Keys.OemPeriod) || BaseGame.currentGamePadState.IsButtonDown(Buttons.RightShoulder))
                        {
                            MoveThroughSpriteIndexList(BaseGame.IsKeyDown(Keys.RightControl) || (BaseGame.currentGamePadState.Triggers.Left > 0.2) ? 100 : 1);
                            heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME_TILL_MOVE;
                        }
                    }

                    // Escape and Enter leave the editor through
                    // BaseGame.ToggleSpriteListEditorMode, after recording the index that L
                    // returns to. Holding Shift keeps either key from closing the editor.
                    if (BaseGame.WasKeyPressed(Keys.Escape) && !BaseGame.IsShiftDown())
                    {
                        LastSelectedSprite = selectMode == SpriteSelectionMode.GENERATED ? CurrentGeneratedSpriteIndex : CurrentSpriteIndex;
                        BaseGame.ToggleSpriteListEditorMode();
                    }

                    if (BaseGame.WasKeyPressed(Keys.Enter) && !BaseGame.IsShiftDown())
                    {
                        LastSelectedSprite = selectMode == SpriteSelectionMode.GENERATED ? CurrentGeneratedSpriteIndex : CurrentSpriteIndex;
                        AcceptedSprite = true;
                        BaseGame.ToggleSpriteListEditorMode();
                    }

                    if (BaseGame.WasKeyPressed(Keys.U))
                    {
                        showOutline = !showOutline;
                    }

                    if (BaseGame.WasKeyPressed(Keys.R))
                    {
                        GoToTileRectMode();
                    }

                    if (BaseGame.WasKeyPressed(Keys.I))
                    {
                        GoToTileUIRectMode();
                    }
                }
            }
        } 

        /// <summary>
        /// Starts a background thread running CheckAllSprites on BaseGame.spriteListEditor, unless
        /// the previous one is still alive. Being a background thread, it does not keep the process
        /// running at exit.
        /// </summary>
        public void ThreadedSpriteCheck()
        {
            if (checkspriteThread == null || !checkspriteThread.IsAlive)
            {
                checkspriteThread = new Thread(BaseGame.spriteListEditor.CheckAllSprites);
                checkspriteThread.IsBackground = true;
                checkspriteThread.Start();
            }
        }

	    /// <summary>
	    /// Looks up the export folder cached for the file under this mode. Folders whose path
	    /// contains \Lost\ are refused with a banner. Otherwise the external packer executable is
	    /// launched on a project named after the parent folder: for a cached folder
	    /// ...\Sprites\HandSprites\Trees\Oak, the quoted argument is
	    /// ...\Sprites\HandSprites\Trees\Trees.tps.
	    /// </summary>
	    private static void RunTexturePacker(string specificfile, SpriteSelectionMode mode)
        {
            if (directoryCache[mode].ContainsKey(specificfile) && !directoryCache[mode][specificfile].Contains("\\Lost\\"))
            {
                DirectoryInfo d = Directory.GetParent(directoryCache[mode][specificfile]);
                System.Diagnostics.Process.Start("C:\\Program Files\\CodeAndWeb\\TexturePacker\\bin\\Texturepacker.exe", "\"" + d + "\\" + d.Name + ".tps\"");
            }
            else
            {
                BaseGame.AddBanner("File not found in cache or currently in the lost section", Color.Red);
            }

        }


        /// <summary>
        /// Follows the same flow as GoToTileRectMode, but on tileUIBoxes. A selection of 2 to 13
        /// sprites is added as a UI box, or the index of a matching box is returned. Without such a
        /// selection the last box opens, if there is one. Entering loads the palette image from the
        /// box and resets the camera to screen size.
        /// </summary>
        void GoToTileUIRectMode()
        {
            showtileUIboxes = true;
            //If there's at least 2 sprites we should be able to make a brush out of it, but no more than 13
            if (selectedSprites.Count > 1 && selectedSprites.Count < 14)
            {
                currentTileRectIndex = CurrentSpriteList.AddTileUIBoxIfUniqueOrReturnIdx(selectedSprites);
                tileRectMode = true;
            }
            else
            {
                //Otherwise, go into rectmode with the current tilerect (if at least 1)
                if (currentTileRectList.Count > 0)
                {
                    currentTileRectIndex = currentTileRectList.Count - 1;
                    tileRectMode = true;
                }
            }

            if (tileRectMode)
            {
                imagePaletteSelector.paletteImage = currentTileRectList[currentTileRectIndex].GetFirstImageUsed();
                BaseGame.camera.ResetToScreenSize();
            }
        }

        /// <summary>
        /// Adds the current texture's file name to OptionalUpcomingImages, or removes it if
        /// present. In GENERATE mode the texture is the one being browsed.
        /// </summary>
        internal void ToggleUpcomingFlag()
        {
            int currentImage = editMode == SpriteListEditMode.GENERATE ? GenerateImageIndex : listForInfo[spriteInfoIdx].OverallImageIndex;
            string fileName = BaseGame.GetTexture(currentImage).FileName;
            if (CurrentSpriteList.OptionalUpcomingImages.Contains(fileName))
            {
                CurrentSpriteList.OptionalUpcomingImages.Remove(fileName);
            }
            else
            {
                CurrentSpriteList.OptionalUpcomingImages.Add(fileName);
            }
        }

        /// <summary>
        /// Works only on hand-created sprites. Copies are appended in ascending index order and
        /// built from source rect and texture alone. With 20 sprites and {7,3} selected, index 20
        /// copies 3, index 21 copies 7, and the selection becomes {20,21}. The new indices are
        /// computed from the count after appending, which matches because each selected index adds
        /// one sprite.
        /// </summary>
        internal void DuplicateSelectedSprites()
        {
            if (selectMode == SpriteSelectionMode.HAND_CREATED)
            {
                List<int> selectedSpriteOrdered = new List<int>();
                foreach (int idx in selectedSprites)
                {
                    selectedSpriteOrdered.Add(idx);
                }
                selectedSpriteOrdered.Sort();

                foreach (int idx in selectedSpriteOrdered)
                {
                    CurrentSpriteList.sprites.Add(new Sprite(CurrentSpriteList.sprites[idx].sourcerect, CurrentSpriteList.sprites[idx].OverallImageIndex));
                }

                List<int> newlyAddedSelectedSprites = new List<int>();

                for (int internalidx = 0; internalidx < selectedSprites.Count; internalidx++)
                {
                    newlyAddedSelectedSprites.Add(CurrentSpriteList.sprites.Count - selectedSprites.Count + internalidx);
                }

                selectedSprites.Clear();
                foreach (int newlyAddedIdx in newlyAddedSelectedSprites)
                {
                    selectedSprites.Add(newlyAddedIdx);
                }
            }
        }

        /// <summary>
        /// Shifts every selected hand-created rect. No clamping happens here; the clamp at the end
        /// of EditModeKeysUpdate covers only the current sprite.
        /// </summary>
        internal void MoveSelectedSprites(int x, int y)
        {
            foreach (int idx in selectedSprites)
            {
                CurrentSpriteList.sprites[idx].sourcerect.X += x;
                CurrentSpriteList.sprites[idx].sourcerect.Y += y;
            }
        }

        /// <summary>
        /// Indexes CurrentSpriteList.sprites, so the selection must refer to hand-created sprites.
        /// SelectedImageDropdown_Changed calls it only in that mode.
        /// </summary>
        internal void SetSelectedSpritesToImage(int newImage)
        {
            foreach (int idx in selectedSprites)
            {
                CurrentSpriteList.sprites[idx].OverallImageIndex = newImage;
            }
        }

        /// <summary>
        /// lastEditMode is saved before SetupImageChoice runs, and editMode changes only after it,
        /// because SetupImageChoice reads editMode to tell GENERATE from the other modes.
        /// </summary>
        private void GoToImageMode(SpriteListEditMode newmode)
        {
            lastEditMode = editMode;
            SetupImageChoice();
            editMode = newmode;
        }

        /// <summary>
        /// Opens the current sprite's image through the shell, so the system's default program for
        /// that file type handles it.
        /// </summary>
        private void OpenImageFile()
        {
            BaseGame.AddBanner("Trying to open image file....");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(UtilityFunctions.PlatformPath(BaseGame.GetTexture(listForInfo[spriteInfoIdx].OverallImageIndex).FilePath)) { UseShellExecute = true });
        }
        /// <summary>
        /// Static variant keyed by an index into BaseGame.allSprites; isExpanded chooses the
        /// expanded list.
        /// </summary>
        public static void OpenImageFile(int spriteIdx, bool isExpanded)
        {
            BaseGame.AddBanner("Trying to open image file....");
            if (isExpanded)
            {
                System.Diagnostics.Process.Start(BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(spriteIdx).OverallImageIndex).FilePath);
            }
            else
            {
                System.Diagnostics.Process.Start(BaseGame.GetTexture(BaseGame.allSprites.sprites[spriteIdx].OverallImageIndex).FilePath);
            }
        }

        /// <summary>
        /// Builds the dropdown choices. From GENERATE, it offers every loaded texture except those
        /// a compact generator already uses, so only images without a grid appear. In hand-created
        /// mode it offers every texture. When browsing generated sprites, it offers only textures
        /// that a sprite in the active list uses. The set drops repeated paths, and its order
        /// follows HashSet enumeration rather than sorting. The current sprite's image is
        /// preselected.
        /// </summary>
        private void SetupImageChoice()
        {
            HashSet<string> uniqueImages = new HashSet<string>();
            if (editMode == SpriteListEditMode.GENERATE)
            {
                for (int texidx = 0; texidx < BaseGame.TextureCount; texidx++)
                {
                    uniqueImages.Add(BaseGame.GetAutoReloadedTexture(texidx).FilePath);
                }
                for (int compactidx = 0; compactidx < CurrentSpriteList.compactSprites.Count; compactidx++)
                {
                    uniqueImages.Remove(BaseGame.GetAutoReloadedTexture(CurrentSpriteList.compactSprites[compactidx].OverallImageIndex).FilePath);
                }
            }
            else if (selectMode == SpriteSelectionMode.HAND_CREATED)
            {
                for (int texidx = 0; texidx < BaseGame.TextureCount; texidx++)
                {
                    uniqueImages.Add(BaseGame.GetAutoReloadedTexture(texidx).FilePath);
                }
            }
            else
            {
                foreach (Sprite sprite in listForInfo)
                {
                    uniqueImages.Add(BaseGame.GetTexture(sprite.OverallImageIndex).FilePath);
                }
            }

            string[] listBuild = new string[uniqueImages.Count];
            uniqueImages.CopyTo(listBuild);

            ImageDropdown.SetChoices(listBuild);
            ImageDropdown.SetCurrentOption(BaseGame.GetTexture(listForInfo[spriteInfoIdx].OverallImageIndex).FilePath);
        }

        /// <summary>
        /// Escape returns to SELECT, not to lastEditMode.
        /// </summary>
        private void GoToImageUpdate()
        {
            ImageDropdown.Update();

            if (BaseGame.WasKeyPressed(Keys.Escape))
            {
                editMode = SpriteListEditMode.SELECT;
            }
        }

		/// <summary>
		/// Sets the camera midpoint to half the camera window's width and height, each less 20
		/// pixels. Home and the generated [ and ] jumps use it.
		/// </summary>
		private static void SetHomePoint()
		{
            BaseGame.camera.SetNewMidPoint(BaseGame.CameraWindowRect.Width / 2 - 20, BaseGame.CameraWindowRect.Height / 2 - 20);
		}

		/// <summary>
		/// EDIT goes to SELECT and restores the pointer cursor. Any other mode, GENERATE included,
		/// goes to EDIT.
		/// </summary>
		private void ToggleSelectMode()
		{
            if (editMode == SpriteListEditMode.EDIT)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
                editMode = SpriteListEditMode.SELECT;
                BaseGame.AddBanner("SELECT MODE");
            }
            else
            {
                BaseGame.AddBanner("EDIT MODE");
                editMode = SpriteListEditMode.EDIT;
            }
		}
		
		/// <summary>
		/// Entering GENERATE takes the grid image from the current sprite, or keeps the previous
		/// grid image, or uses 0 if there was none. Leaving selects the first sprite of the active
		/// list on the grid image, when one exists, and returns to SELECT.
		/// </summary>
		private void ToggleGenerate()
		{
            if (editMode != SpriteListEditMode.GENERATE)
            {
                BaseGame.AddBanner("GENERATE MODE");
                if (spriteInfoIdx != -1 && listForInfo.Count > spriteInfoIdx)
                {
                    GenerateImageIndex = listForInfo[spriteInfoIdx].OverallImageIndex;
                }
                else
                {
                    if (GenerateImageIndex == -1)
                    {
                        GenerateImageIndex = 0;
                    }
                }
                editMode = SpriteListEditMode.GENERATE;
            }
            else
            {
                int findindex = FindSpriteForImage(BaseGame.GetAutoReloadedTexture(GenerateImageIndex).FilePath);
                if (findindex != -1)
                {
                    SetSelectedSpriteIndex(findindex);
                }

                BaseGame.AddBanner("SELECT MODE");
                editMode = SpriteListEditMode.SELECT;
            }
		}

        private void ToggleHandGenerated()
        {
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                BaseGame.AddBanner("HAND CREATED");
                ChangeSelectMode(SpriteSelectionMode.HAND_CREATED, false);
            }
            else
            {
                BaseGame.AddBanner("GENERATED");
                ChangeSelectMode(SpriteSelectionMode.GENERATED, false);
            }
        }

		/// <summary>
		/// Feeds input to the number entry. When it reports ready, a non-empty entry is parsed and
		/// selected, with too-large values clamped by SetSelectedSpriteIndex; an empty entry just
		/// returns to SELECT. Escape clears the entry and leaves.
		/// </summary>
		private void GoToSpriteUpdate()
		{
            enterNumber.Update();
            if (enterNumber.ReadyToGo)
            {
                if (!string.IsNullOrEmpty(enterNumber.currentName))
                {
                    SetSelectedSpriteIndex(UtilityFunctions.ParseInt(enterNumber.currentName));
                    enterNumber.Reset("");
                }
                editMode = SpriteListEditMode.SELECT;
            }

            if (BaseGame.WasKeyPressed(Keys.Escape))
            {
                enterNumber.Reset("");
                editMode = SpriteListEditMode.SELECT;
            }
		}

        /// <summary>
        /// Clearing CheckedSprites lets the next CheckAllSprites run all four passes again against
        /// the saved data.
        /// </summary>
        private void SaveSpriteList()
        {
            CurrentSpriteList.SaveList();
            BaseGame.AddBanner("Saving Sprite List");
            UnsavedChanges = false;
            CheckedSprites = false;
        }

        /// <summary>
        /// With a selection, a new stamp is built from those indices, added, made current and
        /// flagged unsaved; a null result keeps the previous stamp index. Without a selection, the
        /// first stamp opens if none was chosen yet. The stamp editor receives the current
        /// UnsavedChanges value. With no stamp available, a red banner shows and the mode is not
        /// entered.
        /// </summary>
        private void GoToTileStampMode()
        {
            if (selectedSprites.Count > 0)
            {
                newstamp = TileStamp.CreateTileStampFromSingleSourceImage(selectedSprites);
                if (newstamp != null)
                {
                    CurrentSpriteList.AddTileStamp(newstamp);
                    currentStampIdx = CurrentSpriteList.TileStamps.Count - 1;
                    UnsavedChanges = true;
                }
            }
            else if (currentStampIdx == -1 && CurrentSpriteList.TileStamps.Count > 0)
            {
                currentStampIdx = 0;
            }

            if (currentStampIdx != -1)
            {
                tileStampEditor.Setup(CurrentSpriteList, currentStampIdx, UnsavedChanges);
                tileStampMode = true;
            }
            else
            {
                BaseGame.AddBanner("No tile stamps found", Color.Red);
            }

        }

        /// <summary>
        /// A selection of 2 to 13 sprites becomes a brush: AddTileRectIfUniqueOrReturnIdx adds it
        /// or returns the index of a matching one. Otherwise the last brush opens, if there is one.
        /// tileRects is used directly, which equals currentTileRectList because showtileUIboxes was
        /// just cleared.
        /// </summary>
        private void GoToTileRectMode()
        {
            showtileUIboxes = false;
            //If there are sprites selected (at least 2, no more than 13), convert this collection into a tilerect
            if (selectedSprites.Count > 1 && selectedSprites.Count < 14)
            {
                currentTileRectIndex = CurrentSpriteList.AddTileRectIfUniqueOrReturnIdx(selectedSprites);
                tileRectMode = true;
            }
            else
            {
                //Otherwise, go into rectmode with the current tilerect (if at least 1)
                if (CurrentSpriteList.tileRects.Count > 0)
                {
                    currentTileRectIndex = CurrentSpriteList.tileRects.Count - 1;
                    tileRectMode = true;
                }
            }

            if (tileRectMode)
            {
                imagePaletteSelector.paletteImage = CurrentSpriteList.tileRects[currentTileRectIndex].GetFirstImageUsed();
                BaseGame.camera.ResetToScreenSize();
            }
        }

        /// <summary>
        /// Public entry for opening the editor. It picks the list, optionally forces SELECT,
        /// selects an index when one other than -1 is given, and sets the title. The list is chosen
        /// first because SetSelectedSpriteIndex reads selectMode.
        /// </summary>
        public void Setup(SpriteSelectionMode mode, bool isSelecting, int spriteIdx, string purpose)
        {
            ChangeSelectMode(mode, isSelecting);

            if (spriteIdx != -1)
            {
                SetSelectedSpriteIndex(spriteIdx);
            }

            SetPurpose(purpose);
        }
        #region Draw & Update

        /// <summary>
        /// Must mirror DrawMiddleClickMenuOptions. Both use the same button sets under the same
        /// conditions, so that clicks match what is drawn. Several buttons share positions across
        /// the two sets.
        /// </summary>
        private void MiddleClickMenuUpdate()
        {
            if (!tileRectMode && !tileStampMode)
            {
                if (selectedSprites.Count > 0)
                {
                    ConvertBrushButton.Update();
                    ConvertStampButton.Update();
                    ClearSelectedButton.Update();
                }
                else
                {
                    TileRectModeButton.Update();
                    TileStampModeButton.Update();
                    GenerateTilesButton.Update();
                    ToggleHandGeneratedButton.Update();
                    EditGenerateButton.Update();

                    if (selectMode == SpriteSelectionMode.HAND_CREATED)
                    {
                        EditManualButton.Update();
                    }
                }
            }
            else if (tileStampMode)
            {
                ConvertPaletteButton.Update();
                OutOfTileStampModeButton.Update();
            }

            // Deprecate in GENERATED mode and the last four buttons are live in every state of the
            // menu.
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                DeprecateButton.Update();
            }
            ToggleUpcomingOptional.Update();
            GoToImageButton.Update();
            SetImageButton.Update();
            SaveButton.Update();
        }

        public void SetPurpose(string purpose)
        {
            Title = purpose;
        }

        /// <summary>
        /// Switches the active list and rebinds listForInfo, and isSelecting also forces SELECT.
        /// selectedSprites is left unchanged.
        /// </summary>
        public void ChangeSelectMode(SpriteSelectionMode newmode, bool isSelecting)
        {
            selectMode = newmode;

            if (isSelecting)
            {
                editMode = SpriteListEditMode.SELECT;
            }

            UpdateList();
        }

        /// <summary>
        /// Clamps only from above: with 3 sprites, 10 becomes 2. Negative values pass through, and
        /// for hand-created sprites SetHandCreatedCurrentSpriteIndex then wraps them to the last
        /// index, so L with LastSelectedSprite at -1 lands on the last sprite. Afterwards the list
        /// is rebound, the camera follows, and the dropdown shows the new sprite's image.
        /// </summary>
        public void SetSelectedSpriteIndex(int idx)
        {
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                if (idx < CurrentSpriteList.expandedSprites.Count)
                {
                    CurrentGeneratedSpriteIndex = idx;
                }
                else
                {
                    CurrentGeneratedSpriteIndex = CurrentSpriteList.expandedSprites.Count - 1;
                }
            }
            else
            {
                if (idx < CurrentSpriteList.sprites.Count)
                {
                    CurrentSpriteIndex = idx;
                }
                else
                {
                    CurrentSpriteIndex = CurrentSpriteList.sprites.Count - 1;
                }
            }

            UpdateList();
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                SetGeneratedSpriteIndex();
            }
            else
            {
                SetHandCreatedCurrentSpriteIndex(CurrentSpriteIndex);
            }
            ImageDropdown.SetCurrentOption(BaseGame.GetTexture(listForInfo[spriteInfoIdx].OverallImageIndex).FilePath);
        }

        public int GetSelectedSpriteIndex()
        {
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                return CurrentGeneratedSpriteIndex;
            }
            else
            {
                return CurrentSpriteIndex;
            }
        }

        /// <summary>
        /// Select-mode input: camera moves, hover detection, press, hold and click handling for the
        /// selection, generated texture jumps and the L key.
        /// </summary>
        private void SelectModeUpdate()
        {
            BaseGame.CheckKeyCameraMove(Rectangle.Empty);
            BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);

            int currentimage = listForInfo[spriteInfoIdx].OverallImageIndex;

            //We need to find a sprite that we're mousing over if at all
            mouseOverSpriteIndex = -1;

            // The first live sprite on the current texture under the mouse wins, so where sprites
            // overlap the lowest index is the one hovered.
            for (int idx = 0; idx < listForInfo.Count; idx++)
            {
                if (listForInfo[idx].Dead)
                {
                    continue;
                }
                if (listForInfo[idx].OverallImageIndex == currentimage)
                {
                    if (listForInfo[idx].sourcerect.Intersects(BaseGame.MouseRelativePosition))
                    {
                        mouseOverSpriteIndex = idx;
                        break;
                    }
                }
            }

            // The press decides what the drag does. Ctrl keeps the selection and sets add or
            // remove depending on whether the hovered sprite is already selected. Shift clears the
            // selection and anchors a box at the mouse. A plain press clears the selection. A
            // press off every sprite changes nothing.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (mouseOverSpriteIndex != -1)
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        addingToSelection = !selectedSprites.Contains(mouseOverSpriteIndex);
                        selectionStartPoint = new Point(-1);
                    }
                    else if (BaseGame.IsShiftDown())
                    {
                        selectedSprites.Clear();
                        addingToSelection = true;
                        selectionStartPoint = BaseGame.MouseRelativePosition.Location;
                    }
                    else
                    {
                        selectedSprites.Clear();
                        addingToSelection = true;
                        selectionStartPoint = new Point(-1);
                    }
                }
            }

            // While the button is held over a sprite, the drag adds the hovered sprite, removes
            // it, or with a box anchor reselects whatever the box touches. The box spans from the
            // smaller corner with an absolute size: anchor (50,40) and mouse (20,60) give
            // (20,40,30,20). Updates pause while the mouse is off every sprite.
            if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
            {
                if (mouseOverSpriteIndex != -1)
                {
                    if (addingToSelection)
                    {
                        if (selectionStartPoint.X != -1 && selectionStartPoint.Y != -1)
                        {
                            Rectangle mouseRectangleExtents = new Rectangle();
                            mouseRectangleExtents.X = BaseGame.MouseRelativePosition.Location.X < selectionStartPoint.X ? BaseGame.MouseRelativePosition.Location.X : selectionStartPoint.X;
                            mouseRectangleExtents.Y = BaseGame.MouseRelativePosition.Location.Y < selectionStartPoint.Y ? BaseGame.MouseRelativePosition.Location.Y : selectionStartPoint.Y;
                            mouseRectangleExtents.Width = Math.Abs(BaseGame.MouseRelativePosition.Location.X - selectionStartPoint.X);
                            mouseRectangleExtents.Height = Math.Abs(BaseGame.MouseRelativePosition.Location.Y - selectionStartPoint.Y);

                            GetSpritesWithinExtent(mouseRectangleExtents, selectedSprites);
                        }
                        else
                        {
                            selectedSprites.Add(mouseOverSpriteIndex);
                        }
                    }
                    else
                    {
                        selectedSprites.Remove(mouseOverSpriteIndex);
                    }
                }
            }

            // On release, if the clicked sprite is the only one selected, it becomes the current
            // sprite and the selection is cleared. So a plain click picks the current sprite,
            // while a drag over several keeps them selected.
            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                if (mouseOverSpriteIndex != -1)
                {
                    if (selectedSprites.Count == 1 && selectedSprites.Contains(mouseOverSpriteIndex))
                    {
                        if (selectMode == SpriteSelectionMode.HAND_CREATED)
                        {
                            SetHandCreatedCurrentSpriteIndex(mouseOverSpriteIndex);
                        }
                        else
                        {
                            CurrentGeneratedSpriteIndex = mouseOverSpriteIndex;
                            SetGeneratedSpriteIndex();
                        }
                        selectedSprites.Clear();
                    }
                }
            }

            // In GENERATED mode, [ and ] jump to the neighbouring run of another texture. With
            // sprites 0-4 on texture A and 5-9 on B and current 7, [ walks 6, 5, 4 and stops on 4,
            // the last sprite of A. ] walks 8, 9, 10 and stops on 10. Running off either end wraps
            // to the other end and stops there.
            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                if (BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
                {
                    int startimage = listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex;

                    while (listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex == startimage)
                    {
                        CurrentGeneratedSpriteIndex--;
                        if (CurrentGeneratedSpriteIndex < 0)
                        {
                            CurrentGeneratedSpriteIndex = listForInfo.Count - 1;
                            break;
                        }
                    }

                    SetGeneratedSpriteIndex();
                    SetHomePoint();
                }
                else if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
                {
                    int startimage = listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex;

                    while (listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex == startimage)
                    {
                        CurrentGeneratedSpriteIndex++;
                        if (CurrentGeneratedSpriteIndex > listForInfo.Count - 1)
                        {
                            CurrentGeneratedSpriteIndex = 0;
                            break;
                        }

                    }

                    SetGeneratedSpriteIndex();
                    SetHomePoint();
                }
            }

            // L returns to the index recorded on exit and forces a camera snap. Generated mode
            // needs a recorded index; hand-created mode also accepts -1.
            if (BaseGame.WasKeyPressed(Keys.L) && (LastSelectedSprite != -1 || selectMode == SpriteSelectionMode.HAND_CREATED))
            {
                forceCameraSnap = true;
                SetSelectedSpriteIndex(LastSelectedSprite);
            }
        }

        /// <summary>
        /// The parameter shadows the field. The set passed in is cleared and refilled, so shrinking
        /// the box deselects sprites it no longer touches.
        /// </summary>
        private void GetSpritesWithinExtent(Rectangle mouseRectangleExtents, HashSet<int> selectedSprites)
        {
            selectedSprites.Clear();
            int currentimage = listForInfo[spriteInfoIdx].OverallImageIndex;

            for (int idx = 0; idx < listForInfo.Count; idx++)
            {
                if (listForInfo[idx].Dead)
                {
                    continue;
                }
                if (listForInfo[idx].OverallImageIndex == currentimage)
                {
                    if (listForInfo[idx].sourcerect.Intersects(mouseRectangleExtents))
                    {
                        selectedSprites.Add(idx);
                    }
                }
            }
        }

        /// <summary>
        /// UpdateList runs first so that listForInfo is the generated list when indexed. The camera
        /// recentres when the rect is not wholly in view or a snap is forced, and the selection is
        /// cleared.
        /// </summary>
        private void SetGeneratedSpriteIndex()
        {
            UpdateList();
            if (!BaseGame.CameraWindowRect.Contains(listForInfo[CurrentGeneratedSpriteIndex].sourcerect) || forceCameraSnap)
            {
                forceCameraSnap = false;
                BaseGame.camera.SetNewMidPoint(listForInfo[CurrentGeneratedSpriteIndex].sourcerect.Center.X, listForInfo[CurrentGeneratedSpriteIndex].sourcerect.Center.Y);
            }

            selectedSprites.Clear();
        }

        /// <summary>
        /// Keys run before the mouse, so keyboard moves and resizes from this frame are applied
        /// before a mouse drag adds its delta.
        /// </summary>
        private void EditModeUpdate(BaseGame game)
        {
            BaseGame.CheckKeyCameraMove(Rectangle.Empty);
            BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);

            EditModeKeysUpdate(game);
            EditModeMouseUpdate();
        }

        /// <summary>
        /// For hand-created sprites, Shift skips to the next or previous sprite with another
        /// SourceImageID, wrapping to the other end. Otherwise the index moves by change and jumps
        /// to the other end instead of taking a remainder: with 5 sprites, 3 + 100 gives 0 and 1 -
        /// 100 gives 4. A dead landing sprite is passed in the same direction until a live one or
        /// the list end. Generated sprites use the same wrap without the dead check.
        /// </summary>
        private void MoveThroughSpriteIndexList(int change)
        {
            if (selectMode == SpriteSelectionMode.HAND_CREATED)
            {
                if (BaseGame.IsShiftDown())
                {
                    int startingTexture = CurrentSpriteList.sprites[CurrentSpriteIndex].SourceImageID;
                    while (startingTexture == CurrentSpriteList.sprites[CurrentSpriteIndex].SourceImageID)
                    {
                        if (change > 0)
                        {
                            CurrentSpriteIndex++;
                        }
                        else
                        {
                            CurrentSpriteIndex--;
                        }
                        if (CurrentSpriteIndex < 0)
                        {
                            CurrentSpriteIndex = CurrentSpriteList.sprites.Count - 1;
                            break;
                        }

                        if (CurrentSpriteIndex > CurrentSpriteList.sprites.Count - 1)
                        {
                            CurrentSpriteIndex = 0;
                            break;
                        }
                    }
                }
                else
                {
                    if (CurrentSpriteIndex + change < 0)
                    {
                        CurrentSpriteIndex = CurrentSpriteList.sprites.Count - 1;
                    }
                    else if (CurrentSpriteIndex + change > CurrentSpriteList.sprites.Count - 1)
                    {
                        CurrentSpriteIndex = 0;
                    }
                    else
                    {
                        CurrentSpriteIndex += change;
                    }
                }

                if (CurrentSpriteList.sprites[CurrentSpriteIndex].Dead)
                {
                    if (change > 0)
                    {
                        while (CurrentSpriteIndex < CurrentSpriteList.sprites.Count - 1)
                        {
                            CurrentSpriteIndex++;
                            if (CurrentSpriteList.sprites[CurrentSpriteIndex].Dead == false)
                            {
                                break;
                            }
                        }

                    }
                    else
                    {
                        while (CurrentSpriteIndex > 0)
                        {
                            CurrentSpriteIndex--;
                            if (CurrentSpriteList.sprites[CurrentSpriteIndex].Dead == false)
                            {
                                break;
                            }

                        }
                    }
                }
                SetHandCreatedCurrentSpriteIndex(CurrentSpriteIndex);
            }
            else
            {
                if (CurrentGeneratedSpriteIndex + change < 0)
                {
                    CurrentGeneratedSpriteIndex = CurrentSpriteList.expandedSprites.Count - 1;
                }
                else if (CurrentGeneratedSpriteIndex + change > CurrentSpriteList.expandedSprites.Count - 1)
                {
                    CurrentGeneratedSpriteIndex = 0;
                }
                else
                {
                    CurrentGeneratedSpriteIndex += change;
                }
                SetGeneratedSpriteIndex();
            }

            UpdateList();
        }

        /// <summary>
        /// Fits the dropdown list between its top and the window bottom with a 10-pixel margin. A
        /// window height of 720 and a top of 50 give 660.
        /// </summary>
        internal void AdjustForScreensize()
        {
            ImageDropdown.OverrideHeight = BaseGame.GameWindowHeight - ImageDropdown.Location.Y - 10;
        }

        /// <summary>
        /// Adds a sprite with zero origin on the active sprite's texture, marks the list unsaved,
        /// makes the last hand-created sprite current and points the tag editor at its tags. The
        /// new sprite is taken to be the last entry after SetupNewSprite.
        /// </summary>
        private void AddSpriteToList(Rectangle matchcurrentsize)
        {
            int currentimage = listForInfo[spriteInfoIdx].OverallImageIndex;
            UnsavedChanges = true;
            CurrentSpriteList.SetupNewSprite(new Sprite(matchcurrentsize, currentimage, Vector2.Zero));

            CurrentSpriteIndex = CurrentSpriteList.sprites.Count - 1;
            UpdateList();
            spriteTagEditor.AssignedTags = CurrentSpriteList.sprites[CurrentSpriteIndex].Tags;
        }

        /// <summary>
        /// Bounding box last built by the Shift+7 key.
        /// </summary>
        Rectangle newSpriteSize;
        
        /// <summary>
        /// Returns the bounding box of all selected sprites. The indices are read from
        /// the list currently shown. The -1 X marks "not yet seeded" for
        /// the first sprite, and an empty selection returns (-1,-1,0,0).
        /// </summary>
        private Rectangle GetSelectedSpriteExtents()
        {
            Rectangle extents = new Rectangle(-1, -1, 0, 0);

            foreach (int idx in selectedSprites)
            {
                if (extents.X == -1)
                {
                    // The first sprite seeds the box with its own rect, so the growth checks below
                    // find nothing to widen for it.
                    extents = new Rectangle(listForInfo[idx].sourcerect.X,
                        listForInfo[idx].sourcerect.Y,
                        listForInfo[idx].sourcerect.Width,
                        listForInfo[idx].sourcerect.Height);
                }

                // Example: (10,10,20,20) seeds the box. Then (40,5,10,10) lowers Y to 5 and adds 5
                // to the height, and its right edge 50 passes 30, adding 20 to the width. Result:
                // (10,5,40,25).
                if (listForInfo[idx].sourcerect.X < extents.X)
                {
                    extents.Width += extents.X - listForInfo[idx].sourcerect.X;
                    extents.X = listForInfo[idx].sourcerect.X;
                }
                if (listForInfo[idx].sourcerect.Y < extents.Y)
                {
                    extents.Height += extents.Y - listForInfo[idx].sourcerect.Y;
                    extents.Y = listForInfo[idx].sourcerect.Y;
                }
                if (listForInfo[idx].sourcerect.X + listForInfo[idx].sourcerect.Width > extents.X + extents.Width)
                {
                    extents.Width += (listForInfo[idx].sourcerect.X + listForInfo[idx].sourcerect.Width) - (extents.X + extents.Width);
                }
                if (listForInfo[idx].sourcerect.Y + listForInfo[idx].sourcerect.Height > extents.Y + extents.Height)
                {
                    extents.Height += (listForInfo[idx].sourcerect.Y + listForInfo[idx].sourcerect.Height) - (extents.Y + extents.Height);
                }
            }
            return extents;
        }
        
        /// <summary>
        /// Returns the live set rather than a copy, so a caller that changes it changes the
        /// editor's selection.
        /// </summary>
        public HashSet<int> GetSelectedSprites()
        {
            return selectedSprites;
        }

        /// <summary>
        /// When the tag editor finishes, each selected sprite's tags are replaced by the editor's
        /// assigned list, with a null tag list created first, and the list is flagged unsaved.
        /// Without a selection, nothing is copied here and no unsaved flag is set.
        /// </summary>
        private void TagModeUpdate()
        {
            spriteTagEditor.Update();
            if (spriteTagEditor.IsFinished)
            {
                tagMode = false;
                spriteTagEditor.IsFinished = false;
                if (selectedSprites.Count > 0)
                {
                    foreach (int idx in selectedSprites)
                    {
                        if (CurrentSpriteList.sprites[idx].Tags == null)
                        {
                            CurrentSpriteList.sprites[idx].Tags = new List<int>();
                        }
                        CurrentSpriteList.sprites[idx].Tags.Clear();
                        CurrentSpriteList.sprites[idx].Tags.AddRange(spriteTagEditor.AssignedTags);
                    }
                    UnsavedChanges = true;
                }

            }
        }

        /// <summary>
        /// Forces a recentre on the current sprite of the active list.
        /// </summary>
        internal void MoveCameraToCurrentSprite()
        {
            forceCameraSnap = true;
            if (selectMode == SpriteSelectionMode.HAND_CREATED)
            {
                SetHandCreatedCurrentSpriteIndex(CurrentSpriteIndex);
            }
            else
            {
                SetGeneratedSpriteIndex();
            }
        }

        /// <summary>
        /// Tile-rect input. R, gamepad Y or Escape leave the mode; Escape is consumed here because
        /// Update runs only this branch. Comma and period cycle brushes with wrap and reload the
        /// palette image. Back-space deletes the current brush. The current brush then updates with
        /// the palette sprite.
        /// </summary>
        private void TileRectModeUpdate()
        {
            BaseGame.CheckKeyCameraMove(Rectangle.Empty);
            BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);

            if (BaseGame.WasKeyPressed(Keys.F5))
            {
                HighlightPlaceholder = !HighlightPlaceholder;
            }

            if (BaseGame.WasKeyPressed(Keys.R) || BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.Escape))
            {
                selectedSprites.Clear();
                tileRectMode = false;
            }
            if (BaseGame.WasKeyPressed(Keys.OemComma))
            {
                currentTileRectIndex--;
                if (currentTileRectIndex < 0)
                {
                    currentTileRectIndex = currentTileRectList.Count - 1;
                }
                imagePaletteSelector.paletteImage = currentTileRectList[currentTileRectIndex].GetFirstImageUsed();
            }
            if (BaseGame.WasKeyPressed(Keys.OemPeriod))
            {
                currentTileRectIndex++;
                if (currentTileRectIndex >= currentTileRectList.Count)
                {
                    currentTileRectIndex = 0;
                }
                imagePaletteSelector.paletteImage = currentTileRectList[currentTileRectIndex].GetFirstImageUsed();
            }

            if (BaseGame.WasKeyPressed(Keys.Back))
            {
                // With 3 brushes and index 2, a removal leaves 2 brushes and the index drops to 1.
                // Removing the last brush leaves tile-rect mode with index -1.
                if (currentTileRectList.Count > 0)
                {
                    currentTileRectList.RemoveAt(currentTileRectIndex);
                    if (currentTileRectList.Count == 0)
                    {
                        tileRectMode = false;
                        currentTileRectIndex = -1;
                    }
                    else if (currentTileRectIndex >= currentTileRectList.Count)
                    {
                        currentTileRectIndex = currentTileRectList.Count - 1;
                    }

                    UnsavedChanges = true;
                }
            }

            if (currentTileRectIndex != -1)
            {
                currentTileRectList[currentTileRectIndex].Update(imagePaletteSelector.paletteSprite);
            }
        }


        /// <summary>
        /// Generate-mode keys. Held arrows resize the grid cell once per five calls, by 8 pixels
        /// with Shift, and Down and Left stop at 1. K and L change the gap. [ and ] step the
        /// browsed texture with wrap.
        /// </summary>
        private void GenerateModeKeysUpdate()
        {
            BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);

            int speed = BaseGame.IsShiftDown() ? 8 : 1;

            if (updateCounter == updateFrequency)
            {
                updateCounter = 0;

                if (BaseGame.IsKeyDown(Keys.Up))
                {
                    GenerateHeight += speed;
                }
                if (BaseGame.IsKeyDown(Keys.Down))
                {
                    GenerateHeight -= speed;
                    if (GenerateHeight <= 0)
                    {
                        GenerateHeight = 1;
                    }
                }
                if (BaseGame.IsKeyDown(Keys.Right))
                {
                    GenerateWidth += speed;
                }
                if (BaseGame.IsKeyDown(Keys.Left))
                {
                    GenerateWidth -= speed;
                    if (GenerateWidth <= 0)
                    {
                        GenerateWidth = 1;
                    }
                }
            }
            else
            {
                updateCounter++;
            }

            if (BaseGame.WasKeyPressed(Keys.K))
            {
                GenerateGap--;
                if (GenerateGap < 0)
                {
                    GenerateGap = 0;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.L))
            {
                GenerateGap++;
            }

            if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
            {
                if (GenerateImageIndex != 0)
                    GenerateImageIndex--;
                else
                {
                    if (BaseGame.BackgroundTextureCount > 0)
                    {
                        GenerateImageIndex = BaseGame.BackgroundTextureCount - 1;
                    }
                }
            }
            if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
            {
                if (GenerateImageIndex < BaseGame.BackgroundTextureCount - 1)
                    GenerateImageIndex++;
                else
                {
                    GenerateImageIndex = 0;
                }
            }
        }

        /// <summary>
        /// Opens tile-rect mode on a given brush. Unlike GoToTileRectMode, it leaves the palette
        /// image, the camera and showtileUIboxes as they are.
        /// </summary>
        public void SwitchToEditBrush(int inSelectedBrushIdx)
        {
            currentTileRectIndex = inSelectedBrushIdx;
            tileRectMode = true;
        }

        /// <summary>
        /// Edit-mode keys for the current hand-created sprite. Add and Subtract change ResizeSpeed.
        /// Inside the throttle, numpad keys resize and WASD or the D-pad move. The origin keys and
        /// the final clamp run on every call.
        /// </summary>
        private void EditModeKeysUpdate(BaseGame game)
        {
            int movmentchange = 1;

            if (BaseGame.IsKeyDown(Keys.RightControl))
            {
                movmentchange = 8;
            }

            if (BaseGame.WasKeyPressed(Keys.Add))
            {
                ResizeSpeed++;
            }
            if (BaseGame.WasKeyPressed(Keys.Subtract))
            {
                ResizeSpeed--;
                if (ResizeSpeed < 1)
                {
                    ResizeSpeed = 1;
                }
            }

            if (updateCounter == updateFrequency)
            {
                updateCounter = 0;

                // Numpad keys resize from the top-left corner: 4, 6, 8 and 2 change one side, and
                // 1, 3, 7 and 9 change both. With Ctrl, 4 and 8 extend left or up to the shape
                // edge by moving X or Y, and 6 and 2 extend right or down. These apply the result
                // even when no colour was found, so a transparent neighbouring line adds one pixel
                // per throttled step.
                if (BaseGame.IsKeyDown(Keys.NumPad1))
                {
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width -= ResizeSpeed;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += ResizeSpeed;
                }

                if (BaseGame.IsKeyDown(Keys.NumPad4))
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        int change;
                        bool HasFoundAnyColor;
                        change = -FindFirstClearSection(StickDirection.LEFT, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X -= change;
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += change;
                    }
                    else
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width -= ResizeSpeed;
                    }
                }

                if (BaseGame.IsKeyDown(Keys.NumPad7))
                {
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width -= ResizeSpeed;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height -= ResizeSpeed;
                }

                if (BaseGame.IsKeyDown(Keys.NumPad9))
                {
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += ResizeSpeed;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height -= ResizeSpeed;
                }

                if (BaseGame.IsKeyDown(Keys.NumPad6))
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        bool HasFoundAnyColor;
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += FindFirstClearSection(StickDirection.RIGHT, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                    }
                    else
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += ResizeSpeed;
                    }
                }

                if (BaseGame.IsKeyDown(Keys.NumPad3))
                {
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += ResizeSpeed;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += ResizeSpeed;
                }

                if (BaseGame.IsKeyDown(Keys.NumPad8))
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        int change;
                        bool HasFoundAnyColor;
                        change = -FindFirstClearSection(StickDirection.UP, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y -= change;
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += change;
                    }
                    else
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height -= ResizeSpeed;
                    }
                }

                if (BaseGame.IsKeyDown(Keys.NumPad2))
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        bool HasFoundAnyColor;
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += FindFirstClearSection(StickDirection.DOWN, CurrentSpriteList.sprites[CurrentSpriteIndex], out HasFoundAnyColor);
                    }
                    else
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += ResizeSpeed;
                    }
                }
                
                // The step is 1, or 8 with Right Ctrl or Shift. With Ctrl or Alt it is the
                // sprite's width for horizontal moves and its height for vertical ones. Ctrl or
                // Alt is read again before the vertical moves, so with Ctrl+Shift on a 32x16
                // sprite, A moves 8 and W moves 16.
                if (BaseGame.IsCtrlDown() || BaseGame.IsAltDown())
                {
                    movmentchange = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width;
                }

                if (BaseGame.IsShiftDown())
                {
                    movmentchange = 8;
                }


                if (BaseGame.IsKeyDown(Keys.A) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    // With two or more sprites selected, the whole selection moves instead of the
                    // current sprite.
                    if (selectedSprites.Count <= 1)
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X -= movmentchange;
                    }
                    else
                    {
                        MoveSelectedSprites(-movmentchange, 0);
                    }
                }

                if (BaseGame.IsKeyDown(Keys.D) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (selectedSprites.Count <= 1)
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X += movmentchange;
                    }
                    else
                    {
                        MoveSelectedSprites(movmentchange, 0);
                    }
                }

                if (BaseGame.IsCtrlDown() || BaseGame.IsAltDown())
                {
                    movmentchange = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height;
                }

                if (BaseGame.IsKeyDown(Keys.W) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (selectedSprites.Count <= 1)
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y -= movmentchange;
                    }
                    else
                    {
                        MoveSelectedSprites(0, -movmentchange);
                    }
                }

                if ((BaseGame.IsKeyDown(Keys.S) && !BaseGame.IsCtrlDown()) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (selectedSprites.Count <= 1)
                    {
                        CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y += movmentchange;
                    }
                    else
                    {
                        MoveSelectedSprites(0, movmentchange);
                    }
                }


            }
            else
            {
                updateCounter++;
            }


            // NumPad5 centres the origin the same way as O, and NumPad0 sets it to (0,0).
            if (BaseGame.WasKeyPressed(Keys.NumPad5))
            {
                CurrentSpriteList.sprites[CurrentSpriteIndex].Origin.X = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width / 2;
                CurrentSpriteList.sprites[CurrentSpriteIndex].Origin.Y = CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height / 2;
            }

            if (BaseGame.WasKeyPressed(Keys.NumPad0))
            {
                CurrentSpriteList.sprites[CurrentSpriteIndex].Origin = Vector2.Zero;
            }

            // Keeps the current sprite's position between 0 and the texture's width and height.
            // Size is not clamped, so a rect can still reach past the right or bottom edge.
            if (CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X < 0)
            {
                CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X = 0;
            }
            if (CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y < 0)
            {
                CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y = 0;
            }
            if (CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X > BaseGame.GetBackgroundTexture(CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex).Width)
            {
                CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X = BaseGame.GetBackgroundTexture(CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex).Width;
            }
            if (CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y > BaseGame.GetBackgroundTexture(CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex).Height)
            {
                CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y = BaseGame.GetBackgroundTexture(CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex).Height;
            }
        }

        /// <summary>
        /// Transparent black. FindFirstClearSection compares by exact equality, so a texel with
        /// alpha 0 but a non-zero colour counts as colour.
        /// </summary>
        Color clear = new Color(0, 0, 0, 0);

        /// <summary>
        /// Measures how far the sprite can grow on one side. It reads the strip between that side
        /// and the texture edge, starts at the line touching the sprite, and steps outward while
        /// the line holds any non-clear texel. The result is signed: negative for LEFT and UP,
        /// positive for RIGHT and DOWN. HasFoundAnyColor reports whether any coloured line was met.
        /// </summary>
        private int FindFirstClearSection(StickDirection direction, Sprite sprite, out bool HasFoundAnyColor)
        {
            Rectangle absoluteRect = Rectangle.Empty;
            Point startingPoint = Point.Zero;
            Point stepping = Point.Zero;

            HasFoundAnyColor = false;
            
            switch (direction)
            {
                // LEFT strip: columns 0 to X-1 across the sprite's rows, scanned from column X-1
                // toward 0.
                case StickDirection.LEFT:
                    absoluteRect.X = 0;
                    absoluteRect.Y = sprite.sourcerect.Y;
                    absoluteRect.Width = sprite.sourcerect.X;
                    absoluteRect.Height = sprite.sourcerect.Height;

                    startingPoint.X = absoluteRect.Width - 1;
                    startingPoint.Y = 0;

                    stepping.X = -1;
                    
                    break;

                // RIGHT strip: from the sprite's right edge to the texture width, scanned from its
                // first column outward.
                case StickDirection.RIGHT:
                    absoluteRect.X = sprite.sourcerect.Right;
                    absoluteRect.Y = sprite.sourcerect.Y;
                    absoluteRect.Width = BaseGame.GetBackgroundTexture(sprite.OverallImageIndex).Width - absoluteRect.X;
                    absoluteRect.Height = sprite.sourcerect.Height;

                    startingPoint.X = 0;
                    startingPoint.Y = 0;

                    stepping.X = 1;
                    break;
                // UP strip: rows 0 to Y-1 across the sprite's columns, scanned from row Y-1
                // upward.
                case StickDirection.UP:
                    absoluteRect.X = sprite.sourcerect.X;
                    absoluteRect.Y = 0;
                    absoluteRect.Width = sprite.sourcerect.Width;
                    absoluteRect.Height = sprite.sourcerect.Y;

                    startingPoint.X = 0;
                    startingPoint.Y = absoluteRect.Height - 1;

                    stepping.Y = -1;

                    break;
                // DOWN strip: from the sprite's bottom edge to the texture height, scanned from
                // its first row downward.
                case StickDirection.DOWN:
                    absoluteRect.X = sprite.sourcerect.X;
                    absoluteRect.Y = sprite.sourcerect.Bottom;
                    absoluteRect.Width = sprite.sourcerect.Width;
                    absoluteRect.Height = BaseGame.GetBackgroundTexture(sprite.OverallImageIndex).Height - absoluteRect.Y;

                    startingPoint.X = 0;
                    startingPoint.Y = 0;

                    stepping.Y = 1;
                    break;
            }

            // A sprite touching the texture edge leaves an empty strip, so 0 is returned and
            // HasFoundAnyColor stays false.
            if (absoluteRect.Width <= 0 || absoluteRect.Height <= 0)
            {
                return 0;
            }

            // The strip is read into a row-major array, so strip texel (x,y) sits at y * Width +
            // x.
            Color[] amounttocheck = new Color[absoluteRect.Width * absoluteRect.Height];
            BaseGame.GetBackgroundTexture(sprite.OverallImageIndex).GetData<Color>(0, absoluteRect, amounttocheck, 0, amounttocheck.Length);

            bool hascolor = true;

            while (hascolor)
            {
                hascolor = false;
                // UP and DOWN step in Y, so they test a whole row; LEFT and RIGHT test a whole
                // column.
                if (stepping.X == 0)
                {
                    //Check horizontal line across startingPoint to startingPoint+width-1
                    for (int x = 0; x < absoluteRect.Width; x++)
                    {
                        if (amounttocheck.Length > (startingPoint.Y * absoluteRect.Width) + startingPoint.X + x && amounttocheck[(startingPoint.Y * absoluteRect.Width) + startingPoint.X + x] != clear)
                        {
                            hascolor = true;
                            HasFoundAnyColor = true;
                            break;
                        }
                    }
                }
                else
                {
                    //Check vertical line at startingPoint.X
                    for (int y = 0; y < absoluteRect.Height; y++)
                    {
                        if (amounttocheck[(y * absoluteRect.Width) + startingPoint.X] != clear)
                        {
                            hascolor = true;
                            HasFoundAnyColor = true;
                            break;
                        }
                    }
                }
                // Only a coloured line advances the scan, so after a clear line startingPoint
                // stays on it.
                if (hascolor)
                {
                    startingPoint += stepping;
                }
                // The stop test compares against the strip's size.
                if ((startingPoint.X < 0 || startingPoint.X >= absoluteRect.Width || startingPoint.Y < 0 || startingPoint.Y >= absoluteRect.Height))
                {
                    break;
                }
            }


            // Colour was still found when the scan left the strip, meaning the shape runs to the
            // texture edge, so the whole strip size is returned.
            if (hascolor)
            {
                switch (direction)
                {
                    case StickDirection.LEFT:
                        return -absoluteRect.Width;
                    case StickDirection.RIGHT:
                        return absoluteRect.Width;
                    case StickDirection.UP:
                        return -absoluteRect.Height;
                    case StickDirection.DOWN:
                        return absoluteRect.Height;
                }
                return 0;
            }
            else
            {
                // A clear line was found, and the distance counts up to and including it. For
                // RIGHT, columns 0 and 1 coloured and column 2 clear give 3. For LEFT with a
                // 10-wide strip, columns 9 and 8 coloured and column 7 clear give 7 - 10 = -3. A
                // clear neighbouring line gives 1 or -1.
                switch (direction)
                {
                    case StickDirection.LEFT:
                        return startingPoint.X - absoluteRect.Width;
                    case StickDirection.RIGHT:
                        return startingPoint.X + 1;
                    case StickDirection.UP:
                        return startingPoint.Y - absoluteRect.Height;
                    case StickDirection.DOWN:
                        return startingPoint.Y + 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Mouse editing of the current hand-created sprite. The test reads as (over the rect and
        /// not resizing) or moving. Hovering shows the move cursor and a drag shifts the rect by
        /// the mouse delta; elsewhere a drag resizes it. The lock keeps a drag in one mode until
        /// the release resets it to NONE.
        /// </summary>
        private void EditModeMouseUpdate()
        {
            if (CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Intersects(BaseGame.MouseRelativePosition) && mouseMode != LockMouseMode.RESIZE || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    Vector2 change = BaseGame.mouseInput.GetPositionChange();

                    // Shift scales the delta by 0.3 and the int cast truncates it. A frame with 3
                    // pixels of motion moves nothing (0.9 becomes 0), while 4 pixels move 1.
                    if (BaseGame.IsShiftDown())
                    {
                        change *= new Vector2(0.3f);
                    }

                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X += (int)change.X;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y += (int)change.Y;

                    UnsavedChanges = true;
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }
            else if (mouseMode != LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.RESIZE;
                    Vector2 change = BaseGame.mouseInput.GetPositionChange();

                    if (BaseGame.IsShiftDown())
                    {
                        change *= new Vector2(0.3f);
                    }

                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += (int)change.X;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += (int)change.Y;

                    UnsavedChanges = true;
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }
        }

        /// <summary>
        /// Wraps out-of-range indices to the other end: with 5 sprites, -1 becomes 4 and 5 becomes
        /// 0. It then rebinds listForInfo and points the tag editor at the list's tag names and the
        /// sprite's tags. The camera recentres when the sprite is out of view or a snap is forced.
        /// </summary>
        private void SetHandCreatedCurrentSpriteIndex(int newindex)
        {
            if (newindex < 0)
            {
                newindex = CurrentSpriteList.sprites.Count - 1;
            }
            if (newindex > CurrentSpriteList.sprites.Count - 1)
            {
                newindex = 0;
            }

            CurrentSpriteIndex = newindex;
            UpdateList();

            spriteTagEditor.AllTags = CurrentSpriteList.tagNames;
            spriteTagEditor.AssignedTags = CurrentSpriteList.sprites[CurrentSpriteIndex].Tags;

            if (!BaseGame.CameraWindowRect.Contains(CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect) || forceCameraSnap)
            {
                forceCameraSnap = false;
                BaseGame.camera.SetNewMidPoint(CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Center.X, CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Center.Y);
            }
        }

        /// <summary>
        /// Adds one compact generator covering the whole texture from (0,0) with the current cell
        /// size and gap. It uses the browsed texture in GENERATE mode, otherwise the current
        /// hand-created sprite's texture.
        /// </summary>
        private void GenerateSprites()
        {
            //Create a sprite for that image that has width and height GenerateWidth & GenerateHeight
            int CurrentImage = editMode == SpriteListEditMode.GENERATE ? GenerateImageIndex : CurrentSpriteList.sprites[CurrentSpriteIndex].OverallImageIndex;
            int width = BaseGame.GetBackgroundTexture(CurrentImage).Width;
            int height = BaseGame.GetBackgroundTexture(CurrentImage).Height;

            CurrentSpriteList.AddCompactSprite(new CompactSpriteGenerator(0, 0, width, height, CurrentImage, GenerateWidth, GenerateHeight, GenerateGap));
            UnsavedChanges = true;
        }

        /// <summary>
        /// World-space drawing. It paints the background, then either the active sub-editor or the
        /// texture view with its sprites, the EDIT preview, the texture border and the drag box.
        /// </summary>
        public void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.CameraWindowRect, BaseGame.BackgroundColor);

            if (tagMode || tileRectMode || tileStampMode)
            {
                if (tileStampMode)
                {
                    tileStampEditor.Draw(game);
                }
                if (tileRectMode)
                {
                    imagePaletteSelector.Draw(game);
                    currentTileRectList[currentTileRectIndex].DrawSpritesAndTest(game, CurrentSpriteList);

                    if (currentTileRectList[currentTileRectIndex].ContainsPlaceholder())
                    {
                        game.DrawStyledString("PLACEHOLDER FOUND!", BaseGame.GameWindowRect.Center.ToVector2(), TextStyleEnum.ERROR, TextAlignment.Centre);
                    }
                    
                }
            }
            else
            {
                // Nothing more is drawn until the active index is valid for listForInfo.
                if (spriteInfoIdx == -1 || !(listForInfo.Count > spriteInfoIdx))
                    return;
                

                int currentimage = listForInfo[spriteInfoIdx].OverallImageIndex;
                int ideximage = spriteInfoIdx;

                int width = BaseGame.GetBackgroundTexture(currentimage).Width;
                int height = BaseGame.GetBackgroundTexture(currentimage).Height;

                if (editMode == SpriteListEditMode.GENERATE)
                {
                    currentimage = GenerateImageIndex;
                    ideximage = GenerateImageIndex;

                    width = BaseGame.GetBackgroundTexture(currentimage).Width;
                    height = BaseGame.GetBackgroundTexture(currentimage).Height;

                    // The grid preview counts whole cells: a texture 100 wide with cells of 32 and
                    // a gap of 2 gives 100 / 34 = 2 columns, at x 2 and 36. The texture is then
                    // drawn at 40% opacity over the outlines.
                    for (int xidx = 0; xidx < width / (GenerateWidth + GenerateGap); xidx++)
                    {
                        for (int yidx = 0; yidx < height / (GenerateHeight + GenerateGap); yidx++)
                        {
                            game.DrawRectOutline(Color.White, new Rectangle((xidx * (GenerateWidth + GenerateGap)) + GenerateGap, (yidx * (GenerateHeight + GenerateGap)) + GenerateGap,
                                GenerateWidth, GenerateHeight));
                        }
                    }
                    SpriteSheets.Draw(BaseGame.backgroundtextures[GenerateImageIndex], Vector2.Zero, Color.White * 0.4f);
                }

                if (targetLists.Count == 0)
                {
                    game.DrawStyledString("No sprite lists found!", new Vector2(BaseGame.GameWindowWidth / 2, 400), TextStyleEnum.ERROR, TextAlignment.Centre);
                }
                
                if (editMode == SpriteListEditMode.GENERATE)
                    DrawCurrentImageSpritesBasedOnMode(game, currentimage, GenerateImageIndex, SpriteTypes.Auto);
                else
                    DrawCurrentImageSpritesBasedOnMode(game, currentimage, spriteInfoIdx, selectMode == SpriteSelectionMode.GENERATED ? SpriteTypes.Auto : SpriteTypes.Custom);

                // EDIT mode shows the current sprite at double size in a pink box to the left of
                // the texture. When the camera's left edge lies right of minus the preview width,
                // the box moves to 10 pixels past the texture's right edge. For a 16x16 sprite the
                // box is 32x32 at x -52.
                if (selectMode == SpriteSelectionMode.HAND_CREATED && editMode == SpriteListEditMode.EDIT)
                {
                    Rectangle newposition = new Rectangle(-listForInfo[spriteInfoIdx].sourcerect.Width * 2 - 20, BaseGame.CameraWindowRect.Center.Y - listForInfo[spriteInfoIdx].sourcerect.Height,
                        listForInfo[spriteInfoIdx].sourcerect.Width * 2, listForInfo[spriteInfoIdx].sourcerect.Height * 2);

                    if (BaseGame.CameraWindowRect.X > -newposition.Width)
                    {
                        newposition.X = BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).Width + 10;
                    }
                    game.DrawColoredRectangle(newposition, Color.Pink);
                    game.renderer.SpriteBatch.Draw(BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex), newposition, listForInfo[spriteInfoIdx].sourcerect, Color.White);
                }
                // Green frame 2 pixels outside the texture bounds.
                if (showSourceOutline)
                {
                    game.DrawRectOutline(Color.Green, new Rectangle(-2, -2, width + 4, height + 4));
                }

                // Draws the box-selection rectangle with the same corner arithmetic as
                // SelectModeUpdate.
                if (editMode == SpriteListEditMode.SELECT)
                {
                    if ((BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A)) && mouseOverSpriteIndex != -1)
                    {
                        if (addingToSelection)
                        {
                            if (selectionStartPoint.X != -1 && selectionStartPoint.Y != -1)
                            {
                                Rectangle mouseRectangleExtents = new Rectangle();
                                mouseRectangleExtents.X = BaseGame.MouseRelativePosition.Location.X < selectionStartPoint.X ? BaseGame.MouseRelativePosition.Location.X : selectionStartPoint.X;
                                mouseRectangleExtents.Y = BaseGame.MouseRelativePosition.Location.Y < selectionStartPoint.Y ? BaseGame.MouseRelativePosition.Location.Y : selectionStartPoint.Y;
                                mouseRectangleExtents.Width = Math.Abs(BaseGame.MouseRelativePosition.Location.X - selectionStartPoint.X);
                                mouseRectangleExtents.Height = Math.Abs(BaseGame.MouseRelativePosition.Location.Y - selectionStartPoint.Y);
                                game.DrawRectOutline(Color.Black, mouseRectangleExtents);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tag totals for the texture on screen. DrawCurrentImageSpritesBasedOnMode clears it,
        /// DrawAllSpritesForImage fills it, and DrawOverlay reads it, so the overlay shows the
        /// counts from the last Draw. In WHOLE_TEXTURE and JUST_CURRENT modes it stays empty.
        /// </summary>
        Dictionary<int, int> displayedImageTagCount = new Dictionary<int, int>();

        /// <summary>
        /// The first switch runs only when the current sprite lies on the drawn texture, which is
        /// not the case while browsing another texture in GENERATE mode. WHOLE_TEXTURE shows the
        /// current frame on a white backing plus a faint copy at the origin. WHOLE_TEXTURE_AND_ANY
        /// shows the faint whole texture, and JUST_CURRENT a faint current frame. The two ANY modes
        /// then hand the texture's sprites to DrawAllSpritesForImage.
        /// </summary>
        private void DrawCurrentImageSpritesBasedOnMode(BaseGame game, int currentimage, int spriteId, SpriteTypes type)
        {
            displayedImageTagCount.Clear();
            if (listForInfo[spriteInfoIdx].OverallImageIndex == currentimage)
            {
                switch (mode)
                {
                    case SpriteListRenderMode.WHOLE_TEXTURE:
                        if (editMode != SpriteListEditMode.EDIT)
                        {
                            game.DrawColoredRectangle(listForInfo[spriteInfoIdx].sourcerect, Color.White);
                        }

                        SpriteSheets.DrawFrame(spriteInfoIdx, type, Vector2.Zero, Color.White * 0.4f);
                        SpriteSheets.DrawFrame(spriteInfoIdx, type, listForInfo[spriteInfoIdx].sourcerect, Color.White);
                        if (showOutline)
                        {
                            game.DrawRectOutline(Color.Black, listForInfo[spriteInfoIdx].sourcerect);
                        }
                        break;
                    case SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY:
                        SpriteSheets.Draw(BaseGame.backgroundtextures[currentimage], Vector2.Zero, Color.White * 0.4f);
                        break;
                    case SpriteListRenderMode.JUST_CURRENT:
                        SpriteSheets.DrawFrame(spriteInfoIdx, SpriteTypes.Auto, listForInfo[spriteInfoIdx].sourcerect, Color.White * 0.4f);
                        break;
                }
            }
            if (mode == SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY || mode == SpriteListRenderMode.ANY_ON_TEXTURE)
            {
                if (editMode != SpriteListEditMode.EDIT && editMode != SpriteListEditMode.GENERATE)
                {
                    game.DrawColoredRectangle(listForInfo[spriteInfoIdx].sourcerect, Color.White);
                }

                DrawAllSpritesForImage(game, currentimage, listForInfo, type);
            }
        }

        /// <summary>
        /// Layout twin of MiddleClickMenuUpdate, so a change to a button set must be made in both.
        /// </summary>
        private void DrawMiddleClickMenuOptions(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(50, 50, 500, 100), Color.White);

            if (!tileRectMode && !tileStampMode)
            {
                if (selectedSprites.Count > 0)
                {
                    ConvertBrushButton.Draw(game, TextStyleEnum.BODY);
                    ConvertStampButton.Draw(game, TextStyleEnum.BODY);
                    ClearSelectedButton.Draw(game, TextStyleEnum.BODY);
                }
                else
                {
                    TileRectModeButton.Draw(game, TextStyleEnum.BODY);
                    TileStampModeButton.Draw(game, TextStyleEnum.BODY);
                    GenerateTilesButton.Draw(game, TextStyleEnum.BODY);
                    ToggleHandGeneratedButton.Draw(game, TextStyleEnum.BODY);
                    EditGenerateButton.Draw(game, TextStyleEnum.BODY);
                    if (selectMode == SpriteSelectionMode.HAND_CREATED)
                    {
                        EditManualButton.Draw(game, TextStyleEnum.BODY);
                    }
                }
            }
            else if (tileStampMode)
            {
                ConvertPaletteButton.Draw(game, TextStyleEnum.BODY);
                OutOfTileStampModeButton.Draw(game, TextStyleEnum.BODY);
            }

            if (selectMode == SpriteSelectionMode.GENERATED)
            {
                DeprecateButton.Draw(game, TextStyleEnum.BODY);
            }
            ToggleUpcomingOptional.Draw(game, TextStyleEnum.BODY);
            GoToImageButton.Draw(game, TextStyleEnum.BODY);
            SetImageButton.Draw(game, TextStyleEnum.BODY);
            SaveButton.Draw(game, TextStyleEnum.BODY);
        }

        /// <summary>
        /// Tags are counted for every live sprite on the texture, visible or not, but only sprites
        /// in the camera view are drawn. Outline colour is chosen in layers: yellow for the current
        /// sprite, otherwise black; red for untagged hand-created ones; turquoise for selected
        /// ones; and in SELECT, yellow-green for the hovered sprite when adding or red when
        /// removing. Selected outlines are 2 pixels wide.
        /// </summary>
        private void DrawAllSpritesForImage(BaseGame game, int currentimage, List<Sprite> sprites, SpriteTypes type)
        {
            for (int spriteidx = 0; spriteidx < sprites.Count; spriteidx++)
            {
                if (sprites[spriteidx].Dead)
                {
                    continue;
                }
                if (sprites[spriteidx].OverallImageIndex == currentimage)
                {
                    if (sprites[spriteidx].Tags.Count > 0)
                    {
                        for (int tagidx = 0; tagidx < sprites[spriteidx].Tags.Count; tagidx++)
                        {
                            if (!displayedImageTagCount.ContainsKey(sprites[spriteidx].Tags[tagidx]))
                            {
                                displayedImageTagCount.Add(sprites[spriteidx].Tags[tagidx], 0);
                            }
                            displayedImageTagCount[sprites[spriteidx].Tags[tagidx]]++;
                        }
                    }
                    if (sprites[spriteidx].sourcerect.Intersects(BaseGame.CameraWindowRect))
                    {
                        SpriteSheets.DrawFrame(spriteidx, type, sprites[spriteidx].sourcerect, Color.White);
                        if (showOutline)
                        {
                            Color outlinecolor = spriteidx == spriteInfoIdx ? Color.Yellow : Color.Black;
                            if (selectMode == SpriteSelectionMode.HAND_CREATED)
                            {
                                outlinecolor = spriteidx != spriteInfoIdx && highlightUntagged && sprites[spriteidx].Tags.Count == 0 ? Color.Red : outlinecolor;
                            }
                            outlinecolor = selectedSprites.Contains(spriteidx) ? Color.Turquoise : outlinecolor;
                            if (editMode == SpriteListEditMode.SELECT)
                            {
                                outlinecolor = spriteidx == mouseOverSpriteIndex ? addingToSelection ? Color.YellowGreen : Color.Red : outlinecolor;
                            }
                            game.DrawRectOutline(outlinecolor, sprites[spriteidx].sourcerect, selectedSprites.Contains(spriteidx) ? 2 : 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Screen-space overlay. The title, the unsaved warning and the resize speed share position
        /// (10,10). One panel is chosen: number entry, image dropdown, tag editor, stamp editor, or
        /// the help and info panels for tile rects, stamps or sprites. The normal branch ends with
        /// the tag buttons, the texel colour readout and the menu.
        /// </summary>
        public void DrawOverlay(BaseGame game)
        {
            if (UnsavedChanges)
            {
                game.DrawString("UNSAVED CHANGES", new Vector2(10, 10), Color.Red);
            }
            if (Title != "")
            {
                game.DrawStyledString(Title, new Vector2(10, 10), TextStyleEnum.EDITOR_BODY);
            }
            if (editMode == SpriteListEditMode.EDIT)
            {
                game.DrawStyledString("Resize speed " + ResizeSpeed, new Vector2(10, 10), TextStyleEnum.EDITOR_BODY_CONTRAST);
            }

            if (editMode == SpriteListEditMode.GOTOSPRITE)
            {
                enterNumber.Draw(game);
            }
            else if ( editMode == SpriteListEditMode.GOTOIMAGE || editMode == SpriteListEditMode.SETIMAGE )
            {
                DrawGoToImage(game);
            }
            else if (tagMode)
            {
                spriteTagEditor.Draw(game);
            }
            else if (!tileRectMode && tileStampMode)
            {
                tileStampEditor.DrawOverlay(game);

                if (showingMiddleClickMenu)
                {
                    game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.Black * 0.4f);
                    DrawMiddleClickMenuOptions(game);
                }

            }
            else
            {
                TextStyleEnum textStyle = TextStyleEnum.EDITOR_BODY_CONTRAST;
                Color textColor = Color.White;
                // Compares against Backcolor rather than the current BaseGame.BackgroundColor.
                if (Backcolor == textColor)
                {
                    textColor = Color.Black;
                    textStyle = TextStyleEnum.EDITOR_BODY;
                }

                // The right column runs from 430 pixels left of the window edge to 10 pixels from
                // it, and right-aligned text is anchored at xmax.
                int x = BaseGame.GameWindowWidth - 430;
                int xmax = BaseGame.GameWindowWidth - 10;

                int yLine = 70;

                if (tileRectMode)
                {
                    if (help)
                    {
                        int hx = x + 90;
                        
                        game.DrawColoredRectangle(new Rectangle(hx - 20, HELPSTRING_START_Y - 10, 400, 100), Color.Black);
                        game.DrawString("Help (F1)", new Vector2(hx, HELPSTRING_START_Y), textColor);
                        game.DrawString("< or > to change brush", new Vector2(hx, HELPSTRING_START_Y + 20), textColor);
                        game.DrawString("C to change the backcolor", new Vector2(hx, HELPSTRING_START_Y + 40), textColor);
                        game.DrawString("Backspace to remove current brush", new Vector2(x, HELPSTRING_START_Y + 60), textColor);
                    }

                    if (info)
                    {
                        game.DrawString("(F6) Info", new Vector2(xmax, 10), textColor, TextAlignment.BottomRightJ);
                        game.DrawString("SpriteList: " + CurrentSpriteList.filename, new Vector2(xmax, 30), textColor, TextAlignment.BottomRightJ);
                        game.DrawString("Current brush: " + (currentTileRectIndex + 1) + " of " + currentTileRectList.Count, new Vector2(xmax, 50), textColor, TextAlignment.BottomRightJ);

                        foreach (string image in currentTileRectList[currentTileRectIndex].GetImages())
                        {
                            game.DrawString(image, new Vector2(xmax, yLine), textColor, TextAlignment.BottomRightJ);
                            yLine += 15;
                        }

                    }
                }
                else if (tileStampMode)
                {
                    if (help)
                    {
                        int hx = x + 90;
                        
                        game.DrawColoredRectangle(new Rectangle(hx - 20, HELPSTRING_START_Y - 10, 400, 100), Color.Black);
                        game.DrawString("Help (F1)", new Vector2(hx, HELPSTRING_START_Y), textColor);
                        game.DrawString("< or > to change current stamp", new Vector2(hx, HELPSTRING_START_Y + 20), textColor);
                        game.DrawString("C to change the backcolor", new Vector2(hx, HELPSTRING_START_Y + 40), textColor);
                        game.DrawString("Backspace to remove current stamp", new Vector2(x, HELPSTRING_START_Y + 60), textColor);
                        
                        
                    }
                    
                    if (info)
                    {
                        game.DrawString("(F6) Info", new Vector2(xmax, 10), textColor, TextAlignment.BottomRightJ);
                        game.DrawString("SpriteList: " + CurrentSpriteList.filename, new Vector2(xmax, 30), textColor, TextAlignment.BottomRightJ);
                        game.DrawString("Current stamp: " + (currentStampIdx + 1) + " of " + CurrentSpriteList.TileStamps.Count, new Vector2(xmax, 50), textColor, TextAlignment.BottomRightJ);
                        
                    }
                }
                else
                {
                    if (help)
                    {
                        int starthelp = HELPSTRING_START_Y + 50;
                        game.DrawColoredRectangle(new Rectangle(x - 20, starthelp, 450, 400), Color.Black);
                        game.DrawString("Help (F1)", new Vector2(x, starthelp + 10), textColor);
                        game.DrawString("Change origin with arrow keys", new Vector2(x, starthelp + 30), textColor);
                        game.DrawString("Change size with numpad", new Vector2(x, starthelp + 50), textColor);
                        game.DrawString("< or > to change current sprite", new Vector2(x, starthelp + 70), textColor);
                        game.DrawString("{ or } to change source image for current sprite", new Vector2(x, starthelp + 90), textColor);
                        game.DrawString("+ or - to add a sprite or remove current sprite", new Vector2(x, starthelp + 110), textColor);
                        game.DrawString("( or ) to change sprite list", new Vector2(x, starthelp + 130), textColor);
                        game.DrawString("S to save the sprite list", new Vector2(x, starthelp + 150), textColor);
                        game.DrawString("C to change the backcolor", new Vector2(x, starthelp + 170), textColor);
                        game.DrawString("M to change the sprite list mode", new Vector2(x, starthelp + 190), textColor);
                        game.DrawString("Y to toggle current sprite rotating midscreen", new Vector2(x, starthelp + 210), textColor);
                        game.DrawString("O to center current sprite origin", new Vector2(x, starthelp + 230), textColor);
                        game.DrawString("G to generate sprites to size of texture", new Vector2(x, starthelp + 250), textColor);
                        game.DrawString("L to show/hide outline around current sprite", new Vector2(x, starthelp + 270), textColor);
                        game.DrawString("T to tag the current sprite", new Vector2(x, starthelp + 290), textColor);
                        game.DrawString("R to create rect from current sprites", new Vector2(x, starthelp + 310), textColor);
                        game.DrawString("Backspace to remove current sprite", new Vector2(x, starthelp + 330), textColor);
                        game.DrawString("& to create a sprite from the selected ones (rectangle using extents)", new Vector2(x, starthelp + 350), textColor);
                        game.DrawString("L go to last sprite selected", new Vector2(x, starthelp + 370), textColor);
                    }
                    if (info)
                    {
                        // yLine is incremented inside each call, so rows fall 20 pixels apart
                        // starting at y 20.
                        game.DrawColoredRectangle(new Rectangle(xmax - 400, 0, 410, 290), Color.Black);
                        yLine = 0;
                        game.DrawString("(F6) Info", new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                        game.DrawString("SpriteList: " + CurrentSpriteList.filename, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                        // A dead sprite turns the rest of the info text red.
                        if (listForInfo[spriteInfoIdx].Dead)
                        {
                            textColor = Color.Red;
                            game.DrawString("Sprite is Deactive/Dead", new Vector2(xmax, 250), Color.Red, TextAlignment.BottomRightJ);
                        }
                        if (editMode != SpriteListEditMode.GENERATE)
                        {
                            game.DrawString("Current sprite: " + spriteInfoIdx + " of " + (listForInfo.Count - 1), new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                            game.DrawString("Current sprite position: " + listForInfo[spriteInfoIdx].sourcerect.Location, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                            game.DrawString("Current sprite origin: " + listForInfo[spriteInfoIdx].Origin, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                            game.DrawString("Current sprite size: " + listForInfo[spriteInfoIdx].sourcerect.Width + "," + listForInfo[spriteInfoIdx].sourcerect.Height, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                            if (listForInfo[spriteInfoIdx].Tags.Count > 0)
                            {
                                game.DrawString("Current sprite tag: " + listForInfo[spriteInfoIdx].Tags[0], new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                            }
                        }

                        int currentimage = editMode == SpriteListEditMode.GENERATE ? GenerateImageIndex : listForInfo[spriteInfoIdx].OverallImageIndex;
                        game.DrawStyledString("Image name: " + BaseGame.GetTexture(currentimage).FilePath.Replace("Graphics\\", ""), new Vector2(BaseGame.GameWindowWidth / 2, 12), textStyle, TextAlignment.Centre);
                        game.DrawString("Current overall image: " + listForInfo[spriteInfoIdx].OverallImageIndex, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                        game.DrawString("Source image index: " + currentimage + " of " + BaseGame.BackgroundTextureCount, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);

                        int width = BaseGame.GetBackgroundTexture(currentimage).Width;
                        int height = BaseGame.GetBackgroundTexture(currentimage).Height;

                        // Estimated size at 4 bytes per texel: 2048x2048 gives 16.00 Mb.
                        game.DrawString("Current image size: " + width + "x" + height + " [" + (width * height * 4 / 1024 / 1024d).ToString("N2") + " Mb]", new Vector2(xmax, yLine += 25), textColor, TextAlignment.BottomRightJ);

                        game.DrawString("Selected count:" + selectedSprites.Count, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);

                        game.DrawString("Mode " + GetEditorMode(), new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                        game.DrawString(CurrentSpriteList.OptionalUpcomingImages.Contains(Path.GetFileName(UtilityFunctions.PlatformPath(BaseGame.GetTexture(currentimage).FilePath))) ? "OPTIONAL" : "", new Vector2(xmax, yLine += 20), Color.HotPink, TextAlignment.BottomRightJ);
                        game.DrawString("Unused space " + GetUnusedSpace(), new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                        if (editMode == SpriteListEditMode.GENERATE)
                        {
                            game.DrawString(GenerateWidth + "," + GenerateHeight + " GAP:" + GenerateGap, new Vector2(xmax, yLine += 20), textColor, TextAlignment.BottomRightJ);
                        }
                    }
                }

                // Tag buttons stack upward 35 pixels apart from the window bottom. Gold marks tags
                // of the current sprite, and a click selects the sprites on this texture that
                // carry the tag.
                yLine = BaseGame.GameWindowHeight - 20;

                if (!tileRectMode && !tileStampMode)
                {
                    foreach (KeyValuePair<int, int> kvp in displayedImageTagCount)
                    {
                        Color tagBoxColor = listForInfo[spriteInfoIdx].Tags.Contains(kvp.Key) ? Color.Gold : Backcolor;
                        if (game.DrawStringInBoxRJ("Tag " + CurrentSpriteList.tagNames[kvp.Key] + " has count " + kvp.Value, new Vector2(xmax, yLine -= 35), textColor, tagBoxColor, 5, null))
                        {
                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                            {
                                SelectSpritesOnImageWithTag(kvp.Key);
                            }
                        }
                    }

                    // Shows the RGB values of the texel under the mouse with a colour swatch,
                    // using the same bounds test as the K key.
                    Rectangle mouserect = new Rectangle(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, 1, 1);
                    if (BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).Bounds.Intersects(mouserect))
                    {
                        Color[] colors = new Color[1];
                        BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).GetData(0, mouserect, colors, 0, 1);
                        game.DrawString("Mousepos color is " + colors[0].R + "|" + colors[0].G + "|" + colors[0].B, new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 20), textColor);
                        game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth / 2 - 16, BaseGame.GameWindowHeight - 20, 16, 16), colors[0]);
                    }
                }
                if (showingMiddleClickMenu)
                {
                    game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.Black * 0.4f);
                    DrawMiddleClickMenuOptions(game);
                }
            }
        }

        /// <summary>
        /// Texture area minus the source areas of hand-created sprites on it, reported at 4 bytes
        /// per texel. A 512x512 texture with 196608 texels covered leaves 65536, shown as "0.25 Mb
        /// (25.00%)". It is empty in GENERATE mode and shows "0 Mb" at or below zero.
        /// </summary>
        private string GetUnusedSpace()
        {
            if (editMode == SpriteListEditMode.GENERATE)
            {
                return "";
            }
            else
            {
                int CurrentImage = listForInfo[spriteInfoIdx].OverallImageIndex;
                int width = BaseGame.GetBackgroundTexture(CurrentImage).Width;
                int height = BaseGame.GetBackgroundTexture(CurrentImage).Height;
                double totalarea = (double)(width * height);
                double unsegarea = totalarea;
                for (int idx = 0; idx < CurrentSpriteList.sprites.Count; idx++)
                {
                    if (CurrentSpriteList.sprites[idx].OverallImageIndex == CurrentImage)
                    {
                        unsegarea -= (double)(CurrentSpriteList.sprites[idx].sourceSize.X * CurrentSpriteList.sprites[idx].sourceSize.Y);
                    }
                }

                if (unsegarea <= 0)
                {
                    return "0 Mb";
                }
                else
                    return (unsegarea * 4 / 1024 / 1024).ToString("N2") + " Mb (" + (unsegarea / totalarea * 100).ToString("N2") + "%)";
            }
        }

        /// <summary>
        /// Replaces the selection with the live sprites of the active list on the current texture
        /// that carry the tag.
        /// </summary>
        private void SelectSpritesOnImageWithTag(int key)
        {
            selectedSprites.Clear();
            for (int idx = 0; idx < listForInfo.Count; idx++)
            {
                if (listForInfo[idx].Dead)
                {
                    continue;
                }
                if (listForInfo[idx].OverallImageIndex == listForInfo[spriteInfoIdx].OverallImageIndex)
                {
                    if (listForInfo[idx].Tags.Contains(key))
                        selectedSprites.Add(idx);
                }
            }
        }

        private void DrawGoToImage(BaseGame game)
        {
            ImageDropdown.Draw(game, TextStyleEnum.BODY);
        }
        #endregion

        #region Sprite checking and Image Checking
        /// <summary>
        /// Set once CheckAllSprites has run its four passes and cleared by SaveSpriteList, so the
        /// checks run again after a save.
        /// </summary>
        bool CheckedSprites = false;

        /// <summary>
        /// Runs only when the Sprites folder two levels up exists, and each of the four passes
        /// reports its own banner.
        /// </summary>
        public void CheckAllSprites()
        {
            // CheckedSprites is set only after all four checks finish.
            if (Directory.Exists(UtilityFunctions.PlatformPath("..\\..\\Sprites\\")) && CheckedSprites == false)
            {
                CheckSprites(false, SpriteSelectionMode.GENERATED);
                CheckSprites(false, SpriteSelectionMode.HAND_CREATED);
                CheckSprites(true, SpriteSelectionMode.GENERATED);
                CheckSprites(true, SpriteSelectionMode.HAND_CREATED);
                CheckedSprites = true;
            }
        }

        /// <summary>
        /// Checks one pass without writing files. It clears directoryCache, then asks
        /// CheckFileNeedsProcessing whether each sprite needs export. Once one sprite of a texture
        /// is up to date, later sprites of that texture are skipped and it is dropped from the
        /// report. So a texture is reported only if each of its checked sprites needs export.
        /// Results go to a banner and one error record per texture.
        /// </summary>
        private void CheckSprites(bool seasonalVariants, SpriteSelectionMode mode)
        {
            directoryCache.Clear();
            List<Sprite> spritelist = mode == SpriteSelectionMode.GENERATED ? CurrentSpriteList.expandedSprites : CurrentSpriteList.sprites;
            
            HashSet<string> needsProcessing = new HashSet<string>();
            HashSet<string> exemptDuplicates = new HashSet<string>();
            for (int i = 0; i < spritelist.Count; i++)
            {
                Sprite sprite = spritelist[i];
                if (seasonalVariants == false)
                {
                    if (exemptDuplicates.Contains(sprite.GetTextureName()))
                    {
                        continue;
                    }
                    string fullFileName;
                    if (CheckFileNeedsProcessing(sprite, i, mode, null, null, out fullFileName))
                    {
                        if (!needsProcessing.Contains(sprite.GetTextureName()))
                        {
                            needsProcessing.Add(sprite.GetTextureName());
                        }
                    }
                    else
                    {
                        exemptDuplicates.Add(sprite.GetTextureName());
                    }
                }
                else
                {
                    // Seasonal pass. For season ids 1 to 4, sprites with a season mapping are
                    // checked against their seasonal texture. A texture is skipped when it is the
                    // base texture, lies under a SpriteSheets path, or is already known to be up
                    // to date.
                    for (int seasonTextureID = 1; seasonTextureID <= 4; seasonTextureID++)
                    {
                        if (mode == SpriteSelectionMode.HAND_CREATED)
                        {
                            if (SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(i))
                            {
                                int actualsprite = SeasonSpriteManager.GetSeasonTextureForSprite(i, seasonTextureID);
                                string backimagefile = BaseGame.backgroundtextures[actualsprite].FileName;
                                if (backimagefile != sprite.GetTextureName() && !BaseGame.backgroundtextures[actualsprite].FilePath.Contains("SpriteSheets") && !exemptDuplicates.Contains(backimagefile))
                                {
                                    string fullFileName;
                                    if (CheckFileNeedsProcessing(sprite, i, mode, actualsprite, backimagefile, out fullFileName))
                                    {
                                        if (!needsProcessing.Contains(backimagefile))
                                        {
                                            needsProcessing.Add(backimagefile);
                                        }
                                    }
                                    else
                                    {
                                        exemptDuplicates.Add(backimagefile);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (SeasonSpriteManager.ExpandedSpritesToSeasonTexture.ContainsKey(i))
                            {
                                int actualsprite = SeasonSpriteManager.GetSeasonTextureForExpandedSprite(i, seasonTextureID);
                                string backimagefile = BaseGame.backgroundtextures[actualsprite].FileName;
                                if (backimagefile != sprite.GetTextureName() && !BaseGame.backgroundtextures[actualsprite].FilePath.Contains("SpriteSheets") && !exemptDuplicates.Contains(backimagefile))
                                {
                                    string fullFileName;
                                    if (CheckFileNeedsProcessing(sprite, i, mode, actualsprite, backimagefile, out fullFileName))
                                    {
                                        if (!needsProcessing.Contains(backimagefile))
                                        {
                                            needsProcessing.Add(backimagefile);
                                        }
                                    }
                                    else
                                    {
                                        exemptDuplicates.Add(backimagefile);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            //Strip out anything (like duplicates) that have more than one entry (a spritebatch shares textures between two sprites...)
            foreach (string fileName in exemptDuplicates)
            {
                needsProcessing.Remove(fileName);
            }

            if (needsProcessing.Count > 0)
            {
                BaseGame.AddBanner("Detected " + needsProcessing.Count + " textures that need processing, ", Color.Red);
                foreach (string fileName in needsProcessing)
                {
                    BaseGame.RecordError("Texture file needs processing to be added/up-to-date: " + fileName);
                }
            }
            else
            {
                BaseGame.AddBanner("Detected no "+mode+" "+(seasonalVariants ? "season" : "")+" textures that need processing");
            }
        }

        /// <summary>
        /// Writes PNG files for one pass. directoryCache is cleared first, and specificFile limits
        /// the pass to sprites of one texture name. Seasonal passes export each mapped season
        /// texture except the base one and SpriteSheets paths. The progress line is replaced after
        /// every 50 sprites.
        /// </summary>
        private void ExportSprites(bool seasonalVariants, SpriteSelectionMode mode, string specificFile = null)
        {
            FullScreenTextOutput.AddLine("");
            StringBuilder renderLine = new StringBuilder();
            int total = 0;
            int exported = 0;
            int total_potential = 0;
            directoryCache.Clear();

            // GENERATED selects expandedSprites, and any other value selects the hand-made
            // sprites list.
            List<Sprite> spritelist = mode == SpriteSelectionMode.GENERATED ? CurrentSpriteList.expandedSprites : CurrentSpriteList.sprites;
            FullScreenTextOutput.AddLine(String.Format("Exporting {0} {1}", mode, (seasonalVariants ? "seasonal " : "")));
            FullScreenTextOutput.AddLine("");
            //Render textures to the ..\..\Sprites\ folders
            for (int i = 0; i < spritelist.Count; i++)
            {
                Sprite sprite = spritelist[i];
                if (specificFile != null && specificFile != sprite.GetTextureName())
                {
                    continue;
                }

                if (seasonalVariants == false)
                {
                    if (ExportSprite(sprite, i, mode))
                        exported++;
                    total_potential++;
                }
                else
                {
                    for (int seasonTextureID = 1; seasonTextureID <= 4; seasonTextureID++)
                    {
                        if (mode == SpriteSelectionMode.HAND_CREATED)
                        {
                            if (SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(i))
                            {
                                if (specificFile != null && specificFile != sprite.GetTextureName())
                                {
                                    continue;
                                }
                                total_potential++;
                                int actualsprite = SeasonSpriteManager.GetSeasonTextureForSprite(i, seasonTextureID);
                                string backimagefile = BaseGame.backgroundtextures[actualsprite].FileName;
                                if (backimagefile != sprite.GetTextureName() && !BaseGame.backgroundtextures[actualsprite].FilePath.Contains("SpriteSheets"))
                                    if (ExportSprite(sprite, i, mode, actualsprite, backimagefile))
                                        exported++;
                            }
                        }
                        else
                        {
                            if (SeasonSpriteManager.ExpandedSpritesToSeasonTexture.ContainsKey(i))
                            {
                                total_potential++;
                                int actualsprite = SeasonSpriteManager.GetSeasonTextureForExpandedSprite(i, seasonTextureID);
                                string backimagefile = BaseGame.backgroundtextures[actualsprite].FileName;
                                if (backimagefile != sprite.GetTextureName() && !BaseGame.backgroundtextures[actualsprite].FilePath.Contains("SpriteSheets"))
                                    if (ExportSprite(sprite, i, mode, actualsprite, backimagefile))
                                        exported++;
                            }
                        }
                    }
                }
                total++;
                // The bar has 20 cells filled by the share of the list passed. After 100 of 400
                // sprites it shows 5 stars and then 15 underscores.
                if ((total % 50) == 0)
                {
                    for (int idx = 0; idx < 20; idx++)
                    {
                        if (idx < ((float)total / (float)spritelist.Count * 20))
                            renderLine.Append("*");
                        else
                            renderLine.Append("_");
                    }
                    renderLine.Append(String.Format(" Exported {0} of {1}", exported, spritelist.Count));
                    FullScreenTextOutput.ReplaceLine(renderLine.ToString());
                    renderLine.Clear();
                }
            }
        }

        private static void RenderProgress(int percent)
        {
        }
        /// <summary>
        /// When true, CheckFileNeedsProcessing treats existing files as stale. The F7 path sets it
        /// around a single ExportSprites call.
        /// </summary>
        private static bool ForceProcess = false;
        /// <summary>
        /// Exports one sprite and returns true when a file was written. It skips sprites that
        /// CheckFileNeedsProcessing rejects. It draws the source rect into a render target sized to
        /// the sprite's sourceSize, reads the texels back, and writes them through Magick.NET.
        /// Fully transparent generated frames are not written.
        /// </summary>
        public static bool ExportSprite(Sprite sprite, int filenameID, SpriteSelectionMode mode, int? overrideTexture = null, string overrideFileName = null)
        {
            //Make sure the directory we need exists
            string fullFileName;
            if (CheckFileNeedsProcessing(sprite, filenameID, mode, overrideTexture, overrideFileName, out fullFileName) == false)
                return false;

            //Change the rendertarget to be a render target the size we need
            GraphicsDevice device = BaseGame.gameInstance.GraphicsDevice;
            SpriteBatch spriteBatch = Renderer.StaticSpriteBatch;
            // The target is rebuilt only on a size change, after disposing the old one. Same-size
            // sprites reuse it, and the Clear below wipes the previous frame.
            if (exportRenderTarget == null || exportRenderTarget.Width != sprite.sourceSize.X || exportRenderTarget.Height != sprite.sourceSize.Y)
            {
                exportRenderTarget?.Dispose();
                exportRenderTarget = new RenderTarget2D(device, sprite.sourceSize.X, sprite.sourceSize.Y);
            }

            device.SetRenderTarget(exportRenderTarget);
            device.Clear(Color.Transparent);

            //Now, we'll render the sprite to the rendertarget with a 0,0,w,h destination
            BaseGame.gameInstance.renderer.SpriteBatch.Begin();
            // A seasonal export draws from the override texture using the base sprite's source
            // rect.
            if (overrideTexture != null)
                SpriteSheets.Draw(BaseGame.GetBackgroundTexture(overrideTexture.Value), new Rectangle(0, 0, exportRenderTarget.Width, exportRenderTarget.Height), sprite.sourcerect, Color.White);
            else
                SpriteSheets.Draw(BaseGame.GetBackgroundTexture(sprite.OverallImageIndex), new Rectangle(0, 0, exportRenderTarget.Width, exportRenderTarget.Height), sprite.sourcerect, Color.White);
            BaseGame.gameInstance.renderer.SpriteBatch.End();

            Color[] colors = new Color[exportRenderTarget.Width * exportRenderTarget.Height];
            exportRenderTarget.GetData(colors);

            // A generated frame with no texel of alpha above 0 is skipped and reports false.
            if (mode == SpriteSelectionMode.GENERATED)
            {
                bool SomethingNotTransparent = false;
                for (int idx = 0; idx < colors.Length; idx++)
                {
                    if (colors[idx].A > 0)
                    {
                        SomethingNotTransparent = true;
                        break;
                    }
                }

                if (SomethingNotTransparent == false)
                    return false;
            }

            //Now we need to copy to the file we are creating...
            using (MagickImage image = new MagickImage(new MagickColor(0, 0, 0, 0), (uint)exportRenderTarget.Width, (uint)exportRenderTarget.Height))
            {
                // The pixel collection is 8 bits per channel, like the colours.
                IPixelCollection<byte> pixels = image.GetPixels();
                // colors is row-major, so texel (x,y) is at x + y * width.
                for (int x = 0; x < exportRenderTarget.Width; x++)
                {
                    for (int y = 0; y < exportRenderTarget.Height; y++)
                    {
                        Color color = colors[x + (y * exportRenderTarget.Width)];
                        pixels.SetPixel(x, y, new byte[]
                        {
                            color.R, 
                            color.G, 
                            color.B, 
                            color.A 
                        });
                    }
                }
                // File.Create overwrites an earlier export with the same name.
                using (Stream file = File.Create(UtilityFunctions.PlatformPath(fullFileName)))
                {
                    image.Write(file, MagickFormat.Png32);
                }
            }

            return true;
        }

        /// <summary>
        /// Maps each mode to a table from texture or seasonal file name to the folder its PNG files
        /// go to. It is static and shared by the check thread and the export keys. CheckSprites and
        /// ExportSprites clear it at their start, and RunTexturePacker reads it after F7.
        /// </summary>
        static Dictionary<SpriteSelectionMode, Dictionary<string, string>> directoryCache = new Dictionary<SpriteSelectionMode, Dictionary<string, string>>();

        /// <summary>
        /// Maps each search root's full path to a table from image name to found folder. It is not
        /// cleared by the check or export code, so found folders are remembered across passes while
        /// misses are searched again.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> exportDirCache = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Decides whether a sprite's PNG must be written and returns its path. Zero-size sprites
        /// return false with an empty path. The folder is found once per name and mode and then
        /// cached, and unfound names get a folder under Sprites\Lost. An existing file counts as up
        /// to date when the source texture is older, or when it falls within the two-minute window
        /// below.
        /// </summary>
        private static bool CheckFileNeedsProcessing(Sprite sprite, int filenameID, SpriteSelectionMode mode, int? overrideTexture, string overrideFileName, out string fullFileName)
        {
            //Check if the source has changed, based on the exported file being older than the source image
            if (sprite.sourceSize.X == 0 || sprite.sourceSize.Y == 0)
            {
                fullFileName = "";
                return false;
            }

            string specificSubDir = sprite.GetTextureName();
            string imageDirectory = null;

            string subdir = null;
            DirectoryInfo d = null;

            if (!directoryCache.ContainsKey(mode))
                directoryCache[mode] = new Dictionary<string, string>();

            // The cache is looked up by the sprite's texture name. Only on a miss does a seasonal
            // call switch the key to overrideFileName and search the Seasonal tree.
            if (!directoryCache[mode].ContainsKey(specificSubDir))
            {
                if (overrideTexture != null)
                {
                    specificSubDir = overrideFileName;
                    if (mode == SpriteSelectionMode.HAND_CREATED)
                        subdir = "HandSpritesSeasonal";
                    else
                        subdir = "GeneratedSpritesSeasonal";
                }
                else
                {
                    if (mode == SpriteSelectionMode.HAND_CREATED)
                        subdir = "HandSprites";
                    else
                        subdir = "GeneratedSprites";
                }
                d = new DirectoryInfo(UtilityFunctions.PlatformPath("..\\..\\Sprites\\" + subdir + "\\"));
                directoryCache[mode][specificSubDir] = FindExportDir(specificSubDir, d, d);
            }
            imageDirectory = directoryCache[mode][specificSubDir];

            // With no matching folder, a Lost folder is created and cached, so the banner shows
            // once per name per pass.
            if (imageDirectory == null)
            {
                BaseGame.AddBanner("No folder prepared in "+mode+" for "+sprite.GetTextureName()+". Placed in Lost.", Color.Red);
                imageDirectory = "..\\..\\Sprites\\Lost\\"+subdir+"\\" + specificSubDir;
                Directory.CreateDirectory(UtilityFunctions.PlatformPath(imageDirectory));
                directoryCache[mode][specificSubDir] = imageDirectory;
            }

            // Files are named by sprite index, so sprite 12 goes to <folder>\12.png.
            fullFileName = String.Format("{0}\\{1}.png", imageDirectory, filenameID);
            if (File.Exists(UtilityFunctions.PlatformPath(fullFileName)))
            {
                DateTime lastProcessed = File.GetLastWriteTime(UtilityFunctions.PlatformPath(fullFileName));
                DateTime lastChanged = File.GetLastWriteTime( UtilityFunctions.PlatformPath(sprite.GetTexturePath()) );
                if (overrideTexture != null)
                {
                    lastChanged = File.GetLastWriteTime(UtilityFunctions.PlatformPath(BaseGame.backgroundtextures[overrideTexture.Value].FilePath));
                }
                if (lastChanged < lastProcessed && ForceProcess == false)
                {
                    return false;
                }
                else
                {
                    //We should err on the side of caution sometimes... like 2 minutes to make sure we see any file date differences
                    int minutediff = 2;
                    // A source time equal to or newer than the export still skips when both fall
                    // in the same hour and their minutes differ by less than 2. An export at 10:15
                    // with a source at 10:16 is skipped, while a source at 10:17 is exported.
                    // Across an hour boundary, such as 10:59 and 11:00, the window does not apply.
                    if (ForceProcess == false && lastChanged.Year == lastProcessed.Year && lastChanged.Month == lastProcessed.Month && lastChanged.Day == lastProcessed.Day && lastChanged.Hour == lastProcessed.Hour &&
                        Math.Abs(lastChanged.Minute - lastProcessed.Minute) < minutediff)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Depth-first search below dir for a folder named imageName, testing each child's name
        /// before descending into it. The first match in GetDirectories order wins and is cached
        /// under topDir. A missing dir returns null.
        /// </summary>
        private static string FindExportDir(string imageName, DirectoryInfo dir, DirectoryInfo topDir)
        {
            if (!dir.Exists)
                return null;

            if (!exportDirCache.ContainsKey(topDir.FullName))
                exportDirCache[topDir.FullName] = new Dictionary<string, string>();

            if (exportDirCache[topDir.FullName].ContainsKey(imageName))
                return exportDirCache[topDir.FullName][imageName];

            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                if (subdir.Name == imageName)
                {
                    exportDirCache[topDir.FullName][imageName] = subdir.FullName;
                    return subdir.FullName;
                }
                string subDirInfo = FindExportDir(imageName, subdir, topDir);
                if (subDirInfo != null)
                    return subDirInfo;
            }
            return null;
        }
        #endregion
    }

}
