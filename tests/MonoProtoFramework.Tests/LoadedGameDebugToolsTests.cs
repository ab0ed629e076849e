using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using WindowsSpecific;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The debug tools and editors of the test game once it has started (loaded as the program
    /// loads it), driven through the game's own Update where the keyboard is all they read.
    /// </summary>
    [Collection("Loaded test game")]
    public class LoadedGameDebugToolsTests
    {
        private static readonly MethodInfo GameUpdate = typeof(BaseGame).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly object Platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BaseGame.gameInstance);
        private static double seconds = 2000;

        /// <summary>Focuses or unfocuses the window, as the platform does when it is clicked away from.</summary>
        private static void SetWindowActive(bool active)
        {
            Platform.GetType().GetProperty("IsActive").SetValue(Platform, active);
        }

        /// <summary>One frame of the game's own Update with these keys held.</summary>
        private static void Frame(params Keys[] down)
        {
            Games.HoldKeys(down);
            GameUpdate.Invoke(BaseGame.gameInstance, new object[] { new GameTime(TimeSpan.FromSeconds(seconds += 1 / 60.0), TimeSpan.FromSeconds(1 / 60.0)) });
        }

        /// <summary>A press: a frame with the key and the modifiers down, one with the modifiers, one with none.</summary>
        private static void Press(Keys key, params Keys[] held)
        {
            Frame(new List<Keys>(held) { key }.ToArray());
            Frame(held);
            Frame();
        }

        /// <summary>
        /// F8 cycles the FPS overlay Off, Basic, Advanced and back to Off; from Advanced, Shift+F8
        /// goes to Performance, and again back to Off.
        /// </summary>
        [Fact]
        public void F8CyclesTheFpsOverlay()
        {
            SetWindowActive(true);
            Assert.Equal(DebugManager.FPSState.Off, DebugManager.showfps);
            Press(Keys.F8);
            Assert.Equal(DebugManager.FPSState.Basic, DebugManager.showfps);
            Press(Keys.F8);
            Assert.Equal(DebugManager.FPSState.Advanced, DebugManager.showfps);
            Press(Keys.F8);
            Assert.Equal(DebugManager.FPSState.Off, DebugManager.showfps);
            Press(Keys.F8);
            Press(Keys.F8);
            Press(Keys.F8, Keys.LeftShift);
            Assert.Equal(DebugManager.FPSState.Performance, DebugManager.showfps);
            Press(Keys.F8, Keys.LeftShift);
            Assert.Equal(DebugManager.FPSState.Off, DebugManager.showfps);
        }

        /// <summary>
        /// With F9's grid on, M puts the mouse's position in the game's coordinates on the system
        /// clipboard.
        /// </summary>
        [Fact]
        public void F9GridMCopiesTheMousePositionToTheClipboard()
        {
            SetWindowActive(true);
            // The window stands at (300, 50) and runs past the right of the 1280-wide screen, where
            // the pointer cannot go.
            BaseGame.mouseInput.SetMousePosition(new Point(600, 250));
            Press(Keys.F9);
            try
            {
                Press(Keys.M);
                Assert.Equal("600,250", new ClipboardWorkContainer().GetClipboardContents());
            }
            finally
            {
                Press(Keys.F9);
            }
        }

        /// <summary>
        /// P pauses: the update count stops while paused, and Esc starts it again.
        /// </summary>
        [Fact]
        public void PStopsTheUpdateCountAndEscStartsItAgain()
        {
            SetWindowActive(true);
            Frame();
            int frames = BaseGame.UpdateFrames;
            Frame();
            Assert.Equal(frames + 1, BaseGame.UpdateFrames);

            Press(Keys.P);
            Assert.True(BaseGame.IsPaused);
            frames = BaseGame.UpdateFrames;
            Frame();
            Frame();
            Assert.Equal(frames, BaseGame.UpdateFrames);

            Press(Keys.Escape);
            Assert.False(BaseGame.IsPaused);
            frames = BaseGame.UpdateFrames;
            Frame();
            Assert.Equal(frames + 1, BaseGame.UpdateFrames);
        }

        /// <summary>
        /// L in the sprite list editor (F11) jumps to the sprite it was last left on; in generated
        /// mode (F5), before the editor was ever left, it keeps the current sprite.
        /// </summary>
        [Fact]
        public void LInGeneratedModeBeforeTheEditorWasLeftKeepsTheSprite()
        {
            SpriteListEditor editor = BaseGame.spriteListEditor;
            typeof(SpriteListEditor).GetField("LastSelectedSprite", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, -1);
            SetWindowActive(true);
            Press(Keys.F11);
            try
            {
                Press(Keys.F5);
                int current = editor.CurrentGeneratedSpriteIndex;
                Press(Keys.L);
                Assert.Equal(current, editor.CurrentGeneratedSpriteIndex);
            }
            finally
            {
                Press(Keys.F5);
                Press(Keys.F11);
                BaseGame.camera.ResetToScreenSize();
            }
        }

        /// <summary>
        /// The sprite list editor's tag mode (T), on a sprite's tags and the list's tag names: a
        /// middle-click renames a tag and the sprite keeps the tags it had, and a click on the red
        /// box of the ninth assigned tag, the first of the second row, removes it.
        /// </summary>
        [Fact]
        public void TagModeRenamesATagInPlaceAndRemovesATagFromTheSecondRow()
        {
            SetWindowActive(true);
            List<string> names = Enumerable.Range(0, 9).Select(n => "Tag" + n).ToList();
            List<int> assigned = new List<int>() { 1, 5 };
            TagEditor editor = new TagEditor(assigned, names);
            try
            {
                // The first tag's box is drawn at (10, 150).
                BaseGame.mouseInput.SetMousePosition(new Point(20, 155));
                Frame();
                BaseGame.mouseInput.mouseMiddleClicked = true;
                editor.Update();
                BaseGame.mouseInput.mouseMiddleClicked = false;
                editor.NewTagName = "Renamed";
                Frame(Keys.Enter);
                Frame();
                editor.Update();
                Assert.Equal("Renamed", names[0]);
                Assert.Equal(new[] { "Tag1", "Tag5" }, assigned.Select(i => names[i]));

                assigned.Clear();
                assigned.AddRange(Enumerable.Range(0, 9));
                // Below the two rows of tag names and the heading, the second row of assigned tags
                // starts at x 50; each tag's red box follows its name.
                int rowY = 210 + names.Count / ((BaseGame.GameWindowWidth - 10) / 180) * 30 + 30;
                int length = (int)GlobalFonts.EditorFont.MeasureString(names[8]).X;
                BaseGame.mouseInput.SetMousePosition(new Point(50 + length + 7, rowY + 10));
                Frame();
                BaseGame.mouseInput.mouseLeftClicked = true;
                editor.Update();
                Assert.Equal(Enumerable.Range(0, 8), assigned);
            }
            finally
            {
                BaseGame.mouseInput.mouseLeftClicked = false;
            }
        }

        /// <summary>
        /// Temp text made to fade out is drawn at half its alpha halfway through its time.
        /// </summary>
        [Fact]
        public void FadingTextIsDrawnFainterAsItsTimeRunsOut()
        {
            GameTime gameTime = BaseGame.gametime;
            GraphicsDevice device = BaseGame.gameInstance.GraphicsDevice;
            SpriteBatch spriteBatch = BaseGame.gameInstance.renderer.SpriteBatch;
            using RenderTarget2D target = new RenderTarget2D(device, 400, 200);
            try
            {
                BaseGame.gametime = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.Zero);
                MovingText text = new MovingText("Sprite List file not found", new Vector2(200, 50), TextDirection.DOWN, 2, FadeSetting.FADE_OUT, TextStyleEnum.ERROR);
                Assert.True(text.Update(new GameTime(TimeSpan.FromSeconds(11), TimeSpan.Zero)));

                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                spriteBatch.Begin();
                text.Draw(BaseGame.gameInstance);
                spriteBatch.End();
                device.SetRenderTarget(null);
                Color[] drawn = new Color[400 * 200];
                target.GetData(drawn);
                Assert.InRange(drawn.Max(pixel => pixel.A), 1, 128);
            }
            finally
            {
                BaseGame.gametime = gameTime;
            }
        }

        /// <summary>
        /// The console's profiling commands, run before the game has stored a frame, and their
        /// views drawn as the game draws them.
        /// </summary>
        [Fact]
        public void ProfilingViewsDrawBeforeAFrameIsStored()
        {
            ProfilingAssistance assistance = BaseGame.profilingAssistance;
            GameTime gameTime = BaseGame.gametime;
            BaseGame.profilingAssistance = new ProfilingAssistance();
            BaseGame.gametime = new GameTime();
            try
            {
                Command.RunCommand("profilingclear");
                Command.RunCommand("profiling");
                Command.RunCommand("profilinghistory");
                BaseGame.gameInstance.DrawExtras(BaseGame.gametime);
                Assert.Empty(BaseGame.profilingAssistance.PastFrames);
            }
            finally
            {
                BaseGame.DrawProfilingInfo = false;
                BaseGame.DrawProfilingHistory = false;
                BaseGame.profilingAssistance = assistance;
                BaseGame.gametime = gameTime;
            }
        }

        /// <summary>
        /// The shipped Data/Config1.xml is the first config: after the start the index is 1 of 1,
        /// and Add New Config makes Config2.
        /// </summary>
        [Fact]
        public void AfterTheStartAddNewConfigMakesTheSecondConfig()
        {
            IntVariable index = (IntVariable)typeof(BaseGame).GetField("configIdx", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string added = Path.Combine(BaseGame.DataPath, "Config2.xml");
            try
            {
                Assert.Equal(1, index.MaxValue);
                BaseGame.gameInstance.AddNewConfig();
                Assert.Equal("Config2", BaseGame.GetConfigName());
                Assert.True(File.Exists(added));
            }
            finally
            {
                File.Delete(added);
                index.Value = 1;
                index.MaxValue = 1;
            }
        }

        /// <summary>
        /// In the timeline editor (F10) a right-click adds an event at the time under the mouse,
        /// and a left-click at that time puts the event's timing in the property window.
        /// </summary>
        [Fact]
        public void TimelineRightClickAddsAnEventAndLeftClickShowsItsTiming()
        {
            SetWindowActive(true);
            TimelineEditor editor = (TimelineEditor)typeof(BaseGame).GetField("timelineEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BaseGame.gameInstance);
            List<TimelineEvent> events = ((Timeline)typeof(TimelineEditor).GetField("timeline", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor)).Events;
            PropertyWindow window = (PropertyWindow)typeof(TimelineEditor).GetField("propertywindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            Press(Keys.F10);
            try
            {
                // The timeline starts at x 100 and, zoomed in, shows 40 pixels a unit: x 300 is time 5.
                BaseGame.mouseInput.SetMousePosition(new Point(300, 130));
                Frame();
                int count = events.Count;
                // The clicks the mouse's update reads from a released button, handed to the editor's
                // update as BaseGame.Update does.
                BaseGame.mouseInput.mouseRightClicked = true;
                editor.Update(BaseGame.gametime);
                Assert.Equal(count + 1, events.Count);
                Assert.Equal(5, events[count].timing.Value);

                BaseGame.mouseInput.mouseRightClicked = false;
                BaseGame.mouseInput.mouseLeftClicked = true;
                editor.Update(BaseGame.gametime);
                List<GUIControlBase> controls = (List<GUIControlBase>)typeof(PropertyWindow).GetField("controls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                Assert.Same(events[count].timing, ((GUIControlSlider)Assert.Single(controls)).GetVariable());
            }
            finally
            {
                BaseGame.mouseInput.mouseLeftClicked = false;
                Press(Keys.F10);
            }
        }

        /// <summary>
        /// A shipped PNG written anew while the window is inactive is loaded again when the window
        /// is activated.
        /// </summary>
        [Fact]
        public void APngWrittenWhileInactiveIsReloadedOnActivation()
        {
            AutoReloadedTexture2D asset = BaseGame.assetManager.Assets.OfType<AutoReloadedTexture2D>().First(a => a.FileName == "BackgroundTiles.png");
            string file = UtilityFunctions.PlatformPath(asset.FilePath);
            byte[] shipped = File.ReadAllBytes(file);
            SetWindowActive(false);
            try
            {
                using (Texture2D red = new Texture2D(BaseGame.gameInstance.GraphicsDevice, 2, 2))
                using (FileStream stream = File.Create(file))
                {
                    red.SetData(new[] { Color.Red, Color.Red, Color.Red, Color.Red });
                    red.SaveAsPng(stream, 2, 2);
                }
                File.SetLastWriteTime(file, asset.FileWriteDate.AddMinutes(1));
                SetWindowActive(true);

                Color[] pixels = new Color[4];
                asset.Texture.GetData(pixels);
                Assert.All(pixels, pixel => Assert.Equal(Color.Red, pixel));
            }
            finally
            {
                SetWindowActive(false);
                File.WriteAllBytes(file, shipped);
                File.SetLastWriteTime(file, asset.FileWriteDate.AddMinutes(1));
                SetWindowActive(true);
            }
        }
    }
}
