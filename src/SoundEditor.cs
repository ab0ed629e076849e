using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    /// <summary>
    /// In-game editor for the sound events of Data\AllSounds.txt: lists every event with its
    /// volume and whether its wavs are loaded, plays the selected event, changes its volume,
    /// creates its missing wavs from Audio\PLACEHOLDER.wav and saves the file. It edits
    /// SoundManager.eventsAndSounds in place, so changes are heard in game before they are saved.
    /// </summary>
    public class SoundEditor
    {
        /// <summary>
        /// Display only; SoundManager keeps the real name in its private SoundFileName.
        /// </summary>
        private const string SOUND_FILE_NAME = "AllSounds.txt";
        private const string PLACEHOLDER_NAME = "PLACEHOLDER.wav";

        private const float VOLUME_STEP = 0.05f;
        private const float VOLUME_STEP_FINE = 0.01f;

        private const int LINE_HEIGHT = 30;
        private const int LIST_START_Y = 50;
        private const int LIST_BOTTOM_MARGIN = 20;
        private const int DETAILS_START_Y = 120;

        /// <summary>
        /// SoundManager.DrawOverview draws up to 13 lines, 30 pixels apart.
        /// </summary>
        private const int OVERVIEW_LINES = 13;

        public bool UnsavedChanges = false;

        /// <summary>
        /// Event names in file order, taken from SoundManager.eventsAndSounds whenever the events
        /// are loaded.
        /// </summary>
        private List<string> eventNames = new List<string>();
        private int selectedIdx = 0;
        /// <summary>
        /// First event shown in the list; the mouse wheel moves it without changing the
        /// selection.
        /// </summary>
        private int scrollOffset = 0;
        private bool showHelp = false;

        /// <summary>
        /// Esc or R pressed once with unsaved changes; pressing the same key again discards them.
        /// </summary>
        private Keys pendingConfirmKey = Keys.None;

        public SoundEditor()
        {
        }

        /// <summary>
        /// Called each time the editor is opened, so it always starts from the file on disk.
        /// </summary>
        public void Setup()
        {
            showHelp = false;
            LoadEvents();
        }

        private static string SoundFilePath
        {
            get { return Path.Combine(BaseGame.DataPath, SOUND_FILE_NAME); }
        }

        private string SelectedEvent
        {
            get
            {
                if (selectedIdx >= 0 && selectedIdx < eventNames.Count)
                {
                    return eventNames[selectedIdx];
                }
                return null;
            }
        }

        /// <summary>
        /// LoadEvents clears the dictionary first and throws on a repeated event name or a bad
        /// volume, so after a failure the list holds the events read up to that line.
        /// </summary>
        private void LoadEvents()
        {
            try
            {
                SoundManager.LoadEvents();
            }
            catch (Exception e)
            {
                BaseGame.AddBanner("Could not load " + SoundFilePath + ": " + e.Message, Color.Red);
            }

            eventNames = new List<string>(SoundManager.eventsAndSounds.Keys);
            UnsavedChanges = false;
            pendingConfirmKey = Keys.None;
            scrollOffset = 0;
            SetSelected(0);
        }

        private void Save()
        {
            try
            {
                SoundManager.SaveEvents();
                UnsavedChanges = false;
                pendingConfirmKey = Keys.None;
                BaseGame.AddBanner("Saved " + SoundManager.eventsAndSounds.Count + " sound events to " + SoundFilePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                BaseGame.AddBanner("Could not save " + SoundFilePath + ": " + e.Message, Color.Red);
            }
        }

        private void Close()
        {
            pendingConfirmKey = Keys.None;
            showHelp = false;
            // Keeps the debug menu's "Sound Editor" toggle in step when closing from here.
            BaseGame.debugmenu.ToggleOffOption("Sound Editor");
            BaseGame.ToggleSoundEditor();
        }

        /// <summary>
        /// With no unsaved changes this is always true. Otherwise the first press only arms the
        /// key, and a second press of the same key goes ahead.
        /// </summary>
        private bool ConfirmDiscard(Keys key)
        {
            if (!UnsavedChanges || pendingConfirmKey == key)
            {
                pendingConfirmKey = Keys.None;
                return true;
            }
            pendingConfirmKey = key;
            return false;
        }

        public void Update()
        {
            if (BaseGame.WasKeyPressed(Keys.F1))
            {
                showHelp = !showHelp;
            }

            //EXIT OUT!
            if (BaseGame.WasKeyPressed(Keys.Escape))
            {
                if (ConfirmDiscard(Keys.Escape))
                {
                    Close();
                    return;
                }
            }

            if (BaseGame.WasKeyPressed(Keys.R))
            {
                if (ConfirmDiscard(Keys.R))
                {
                    LoadEvents();
                }
            }

            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                Save();
            }

            if (eventNames.Count == 0)
            {
                return;
            }

            UpdateSelection();

            string selected = SelectedEvent;
            if (selected == null || !SoundManager.eventsAndSounds.ContainsKey(selected))
            {
                return;
            }

            if (BaseGame.WasKeyPressed(Keys.Space) || BaseGame.WasKeyPressed(Keys.Enter))
            {
                // Plays at the event's own volume, picking a different variant from the last one
                // so repeated presses go through an event's wavs; the sound log shows each play.
                SoundManager.PlaySound(selected, shouldBeDifferentFromLast: true);
            }

            if (BaseGame.WasKeyPressed(Keys.Left))
            {
                ChangeVolume(selected, -GetVolumeStep());
            }
            if (BaseGame.WasKeyPressed(Keys.Right))
            {
                ChangeVolume(selected, GetVolumeStep());
            }

            if (BaseGame.WasKeyPressed(Keys.C))
            {
                CreateMissingWavs(selected);
            }
        }

        private void UpdateSelection()
        {
            int visibleRows = GetVisibleRows();

            if (BaseGame.WasKeyPressed(Keys.Up))
            {
                SetSelected(selectedIdx - 1);
            }
            if (BaseGame.WasKeyPressed(Keys.Down))
            {
                SetSelected(selectedIdx + 1);
            }
            if (BaseGame.WasKeyPressed(Keys.PageUp))
            {
                SetSelected(Math.Max(0, selectedIdx - visibleRows));
            }
            if (BaseGame.WasKeyPressed(Keys.PageDown))
            {
                SetSelected(Math.Min(eventNames.Count - 1, selectedIdx + visibleRows));
            }
            if (BaseGame.WasKeyPressed(Keys.Home))
            {
                SetSelected(0);
            }
            if (BaseGame.WasKeyPressed(Keys.End))
            {
                SetSelected(eventNames.Count - 1);
            }

            // Wheel up gives a positive difference, which scrolls towards the top of the list.
            int wheel = BaseGame.mouseInput.GetScrollWheelDifference();
            if (wheel != 0)
            {
                scrollOffset = MathHelper.Clamp(scrollOffset - wheel * 3, 0, Math.Max(0, eventNames.Count - visibleRows));
            }

            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                int idx = FindEventAtMousePos();
                if (idx != -1)
                {
                    selectedIdx = idx;
                }
            }
        }

        /// <summary>
        /// Wraps around both ends, so Up on the first event goes to the last, and keeps the
        /// selection inside the visible part of the list.
        /// </summary>
        private void SetSelected(int idx)
        {
            if (eventNames.Count == 0)
            {
                selectedIdx = 0;
                return;
            }
            if (idx < 0)
            {
                idx = eventNames.Count - 1;
            }
            else if (idx >= eventNames.Count)
            {
                idx = 0;
            }
            selectedIdx = idx;

            int visibleRows = GetVisibleRows();
            if (selectedIdx < scrollOffset)
            {
                scrollOffset = selectedIdx;
            }
            else if (selectedIdx >= scrollOffset + visibleRows)
            {
                scrollOffset = selectedIdx - visibleRows + 1;
            }
        }

        private static float GetVolumeStep()
        {
            return BaseGame.IsShiftDown() ? VOLUME_STEP_FINE : VOLUME_STEP;
        }

        /// <summary>
        /// Rounds to two decimals so the saved file holds "0.85" rather than float noise. Raising
        /// stops at 1, the most an instance can play at; a volume already above 1 in the file is
        /// kept until it is lowered.
        /// </summary>
        private void ChangeVolume(string eventName, float delta)
        {
            EventSoundDefinition definition = SoundManager.eventsAndSounds[eventName];
            float volume = (float)Math.Round(definition.Volume + delta, 2);
            if (delta > 0)
            {
                volume = Math.Min(volume, Math.Max(1f, definition.Volume));
            }
            volume = Math.Max(0f, volume);

            if (volume != definition.Volume)
            {
                definition.Volume = volume;
                UnsavedChanges = true;
                pendingConfirmKey = Keys.None;
            }
        }

        /// <summary>
        /// Copies the placeholder under each missing wav's name. File.Copy throws when the
        /// placeholder is missing, or when a wav file exists on disk but was never loaded.
        /// </summary>
        private void CreateMissingWavs(string eventName)
        {
            if (SoundManager.eventsAndSounds[eventName].HasSounds)
            {
                BaseGame.AddBanner("All wavs of " + eventName + " are already loaded");
                return;
            }

            try
            {
                SoundManager.CreateMissingWavs(eventName);
                BaseGame.AddBanner("Created missing wavs for " + eventName + " from " + PLACEHOLDER_NAME);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                BaseGame.AddBanner("Could not create wavs for " + eventName + ": " + e.Message, Color.Red);
            }
        }

        private static int ListX
        {
            get { return BaseGame.GameWindowWidth / 2; }
        }

        private static int ListWidth
        {
            get { return BaseGame.GameWindowWidth - ListX - 10; }
        }

        private static int GetVisibleRows()
        {
            return Math.Max(1, (BaseGame.GameWindowHeight - LIST_START_Y - LIST_BOTTOM_MARGIN) / LINE_HEIGHT);
        }

        private static Rectangle GetRowRect(int row)
        {
            return new Rectangle(ListX, LIST_START_Y + row * LINE_HEIGHT, ListWidth, LINE_HEIGHT - 4);
        }

        /// <summary>
        /// Returns an index into eventNames, or -1 when no listed event is under the mouse. The
        /// geometry has to match DrawEventList.
        /// </summary>
        private int FindEventAtMousePos()
        {
            int visibleRows = GetVisibleRows();
            for (int row = 0; row < visibleRows && scrollOffset + row < eventNames.Count; row++)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(GetRowRect(row)))
                {
                    return scrollOffset + row;
                }
            }
            return -1;
        }

        public void Draw(BaseGame game)
        {
            game.DrawStyledString("SOUND EDITOR", new Vector2(10, 10), TextStyleEnum.EDITOR_HIGHLIGHT);
            game.DrawStyledString(eventNames.Count + " sound events from " + SoundFilePath, new Vector2(10, 40), TextStyleEnum.EDITOR_BODY);

            if (pendingConfirmKey == Keys.Escape)
            {
                game.DrawString("UNSAVED CHANGES - Esc again to close without saving, Ctrl+S to save", new Vector2(10, 70), Color.Red);
            }
            else if (pendingConfirmKey == Keys.R)
            {
                game.DrawString("UNSAVED CHANGES - R again to reload and lose them, Ctrl+S to save", new Vector2(10, 70), Color.Red);
            }
            else if (UnsavedChanges)
            {
                game.DrawString("UNSAVED CHANGES (Ctrl+S to save)", new Vector2(10, 70), Color.Red);
            }
            else
            {
                game.DrawStyledString("F1 for help, Esc to close", new Vector2(10, 70), TextStyleEnum.EDITOR_BODY);
            }

            int overviewY = BaseGame.GameWindowHeight - OVERVIEW_LINES * LINE_HEIGHT - 10;

            if (showHelp)
            {
                DrawHelp(game);
            }
            else
            {
                DrawSelectedEvent(game, overviewY - LINE_HEIGHT);
            }

            DrawEventList(game);

            game.DrawStyledString("Sound log", new Vector2(10, overviewY - LINE_HEIGHT), TextStyleEnum.EDITOR_HIGHLIGHT);
            SoundManager.DrawOverview(game, overviewY);
        }

        private void DrawHelp(BaseGame game)
        {
            int x = 10;
            int y = DETAILS_START_Y;
            game.DrawColoredRectangle(new Rectangle(x - 5, y - 5, ListX - 20, 9 * LINE_HEIGHT + 10), Color.Black);
            game.DrawStyledString("Help (F1)", new Vector2(x, y), TextStyleEnum.EDITOR_HIGHLIGHT);
            game.DrawStyledString("Up / Down, PgUp / PgDn, Home / End: select event", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("Click an event to select, wheel to scroll", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("Space or Enter: play selected event", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("Left / Right: volume -/+ 0.05 (Shift: 0.01)", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("C: create missing wavs from " + PLACEHOLDER_NAME, new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("Ctrl+S: save " + SOUND_FILE_NAME, new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("R: reload " + SOUND_FILE_NAME, new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            game.DrawStyledString("Esc: close the sound editor", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
        }

        /// <summary>
        /// Wav lines stop above maxY so they never run into the sound log.
        /// </summary>
        private void DrawSelectedEvent(BaseGame game, int maxY)
        {
            string selected = SelectedEvent;
            int x = 10;
            int y = DETAILS_START_Y;

            if (selected == null || !SoundManager.eventsAndSounds.ContainsKey(selected))
            {
                game.DrawStyledString("No sound events loaded", new Vector2(x, y), TextStyleEnum.EDITOR_BODY);
                return;
            }

            EventSoundDefinition definition = SoundManager.eventsAndSounds[selected];
            game.DrawStyledString("Event: " + selected, new Vector2(x, y), TextStyleEnum.EDITOR_HIGHLIGHT);
            game.DrawStyledString("Volume: " + FormatVolume(definition.Volume), new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            if (definition.HasSounds)
            {
                game.DrawStyledString("Wavs: all loaded", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.EDITOR_BODY);
            }
            else
            {
                game.DrawStyledString("Wavs: some MISSING (C to create from " + PLACEHOLDER_NAME + ")", new Vector2(x, y += LINE_HEIGHT), TextStyleEnum.ERROR);
            }

            foreach (string wav in definition.GetSounds())
            {
                y += LINE_HEIGHT;
                if (y + LINE_HEIGHT > maxY)
                {
                    game.DrawStyledString("  ...", new Vector2(x, y), TextStyleEnum.EDITOR_BODY);
                    break;
                }
                game.DrawStyledString("  " + wav, new Vector2(x, y), TextStyleEnum.EDITOR_BODY);
            }
        }

        private void DrawEventList(BaseGame game)
        {
            int visibleRows = GetVisibleRows();
            string heading = "Events";
            if (eventNames.Count > 0)
            {
                heading += " (" + (selectedIdx + 1) + " of " + eventNames.Count + ")";
            }
            game.DrawStyledString(heading, new Vector2(ListX, 10), TextStyleEnum.EDITOR_HIGHLIGHT);

            for (int row = 0; row < visibleRows && scrollOffset + row < eventNames.Count; row++)
            {
                int idx = scrollOffset + row;
                string name = eventNames[idx];
                EventSoundDefinition definition;
                if (!SoundManager.eventsAndSounds.TryGetValue(name, out definition))
                {
                    continue;
                }

                Rectangle rect = GetRowRect(row);
                TextStyleEnum style;
                if (idx == selectedIdx)
                {
                    game.DrawColoredRectangle(rect, Color.Navy);
                    style = TextStyleEnum.EDITOR_HIGHLIGHT;
                }
                else
                {
                    if (BaseGame.mouseInput.MousePosition.Intersects(rect))
                    {
                        game.DrawColoredRectangle(rect, Color.Navy * 0.5f);
                    }
                    style = definition.HasSounds ? TextStyleEnum.EDITOR_BODY : TextStyleEnum.ERROR;
                }

                string line = name + "   vol " + FormatVolume(definition.Volume) + "   " + (definition.HasSounds ? "loaded" : "MISSING WAVS");
                game.DrawStyledString(line, new Vector2(rect.X + 5, rect.Y), style);
            }
        }

        private static string FormatVolume(float volume)
        {
            return volume.ToString("0.00", BaseGame.parsingCulture);
        }
    }
}
