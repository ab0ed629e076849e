using System;
using System.Collections.Generic;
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
        private const float VOLUME_STEP = 0.05f;
        private const int LINE_HEIGHT = 30;
        private const int LIST_START_Y = 50;

        /// <summary>
        /// SoundManager.DrawOverview draws up to 13 lines, 30 pixels apart.
        /// </summary>
        private const int OVERVIEW_LINES = 13;

        public bool UnsavedChanges = false;

        /// <summary>
        /// Event names in file order, taken from SoundManager.eventsAndSounds when the events are
        /// loaded.
        /// </summary>
        private List<string> eventNames = new List<string>();
        private int selectedIdx = 0;

        /// <summary>
        /// Called each time the editor is opened, so it always starts from the file on disk.
        /// </summary>
        public void Setup()
        {
            SoundManager.LoadEvents();
            eventNames = new List<string>(SoundManager.eventsAndSounds.Keys);
            selectedIdx = 0;
            UnsavedChanges = false;
        }

        public void Update()
        {
            //EXIT OUT!
            if (BaseGame.WasKeyPressed(Keys.Escape))
            {
                // Keeps the debug menu's "Sound Editor" toggle in step when closing from here.
                BaseGame.debugmenu.ToggleOffOption("Sound Editor");
                BaseGame.ToggleSoundEditor();
                return;
            }

            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                SoundManager.SaveEvents();
                UnsavedChanges = false;
            }

            if (eventNames.Count == 0)
            {
                return;
            }

            if (BaseGame.WasKeyPressed(Keys.OemComma))
            {
                SetSelected(selectedIdx - 1);
            }
            if (BaseGame.WasKeyPressed(Keys.OemPeriod))
            {
                SetSelected(selectedIdx + 1);
            }

            string selected = eventNames[selectedIdx];

            if (BaseGame.WasKeyPressed(Keys.Enter))
            {
                // Plays at the event's own volume; the sound log shows each play.
                SoundManager.PlaySound(selected);
            }

            // Up and Down, as in the debug menu; the Right that opens this editor from the debug
            // menu also reaches it on its first frame.
            if (BaseGame.WasKeyPressed(Keys.Down))
            {
                ChangeVolume(selected, -VOLUME_STEP);
            }
            if (BaseGame.WasKeyPressed(Keys.Up))
            {
                ChangeVolume(selected, VOLUME_STEP);
            }

            if (BaseGame.WasKeyPressed(Keys.C))
            {
                SoundManager.CreateMissingWavs(selected);
            }
        }

        /// <summary>
        /// Wraps around both ends: -1 goes to the last event and Count goes to 0.
        /// </summary>
        private void SetSelected(int idx)
        {
            if (idx < 0)
            {
                idx = eventNames.Count - 1;
            }
            else if (idx >= eventNames.Count)
            {
                idx = 0;
            }
            selectedIdx = idx;
        }

        /// <summary>
        /// Rounds to two decimals so the saved file holds "0.85" rather than float noise.
        /// </summary>
        private void ChangeVolume(string eventName, float delta)
        {
            EventSoundDefinition definition = SoundManager.eventsAndSounds[eventName];
            definition.Volume = Math.Max(0f, (float)Math.Round(definition.Volume + delta, 2));
            UnsavedChanges = true;
        }

        public void Draw(BaseGame game)
        {
            game.DrawString("SOUND EDITOR - " + eventNames.Count + " events" + (UnsavedChanges ? " (unsaved changes)" : ""), new Vector2(10, 20), Color.White, GlobalFonts.EditorFont);
            game.DrawString(", and . to select, Enter to play, Up/Down for volume", new Vector2(10, 50), Color.White, GlobalFonts.EditorFont);
            game.DrawString("C to create missing wavs, Ctrl+S to save, Esc to close", new Vector2(10, 80), Color.White, GlobalFonts.EditorFont);

            int listX = BaseGame.GameWindowWidth / 2;
            int visibleRows = (BaseGame.GameWindowHeight - LIST_START_Y) / LINE_HEIGHT;
            // The list starts low enough for the selected event to stay on screen.
            int first = Math.Max(0, selectedIdx - visibleRows + 1);
            for (int i = first; i < eventNames.Count && i < first + visibleRows; i++)
            {
                EventSoundDefinition definition = SoundManager.eventsAndSounds[eventNames[i]];
                Rectangle rect = new Rectangle(listX, LIST_START_Y + (i - first) * LINE_HEIGHT, BaseGame.GameWindowWidth - listX - 10, LINE_HEIGHT - 4);
                if (i == selectedIdx)
                {
                    game.DrawColoredRectangle(rect, Color.Navy);
                }
                string line = eventNames[i] + "   vol " + definition.Volume.ToString("0.00", BaseGame.parsingCulture) + "   " + (definition.HasSounds ? "loaded" : "MISSING WAVS");
                game.DrawString(line, new Vector2(rect.X + 5, rect.Y), definition.HasSounds ? Color.White : Color.Red, GlobalFonts.EditorFont);
            }

            if (eventNames.Count > 0)
            {
                game.DrawString("Wavs: " + string.Join(", ", SoundManager.eventsAndSounds[eventNames[selectedIdx]].GetSounds()), new Vector2(10, 130), Color.White, GlobalFonts.EditorFont);
            }

            int overviewY = BaseGame.GameWindowHeight - OVERVIEW_LINES * LINE_HEIGHT - 10;
            game.DrawString("Sound log", new Vector2(10, overviewY - LINE_HEIGHT), Color.White, GlobalFonts.EditorFont);
            SoundManager.DrawOverview(game, overviewY);
        }
    }
}
