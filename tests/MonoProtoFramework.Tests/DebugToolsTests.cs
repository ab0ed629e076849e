using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The console commands and the debug overlays' helpers, run as a user runs them: a command
    /// line through Command, its output read back from the lines the console draws.
    /// </summary>
    public class DebugToolsTests
    {
        private sealed class ScreenshotTestGame : BaseGame
        {
            // The default loads the test game's sprite list; none is needed here.
            protected override void GameSpecificInit() { }
        }

        /// <summary>The console's output lines, as Command.Draw draws them; Command has no public reader.</summary>
        private static List<string> ConsoleOutput =>
            (List<string>)typeof(Command).GetField("s_output", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        private static List<string> CommandHistory =>
            (List<string>)typeof(Command).GetField("s_commandHistory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>Registers the built-in commands, runs the test, then drops the lines and history it added.</summary>
        private static void WithConsole(Action<int> test)
        {
            Command.Initialise();
            int outputBefore = ConsoleOutput.Count;
            int historyBefore = CommandHistory.Count;
            try
            {
                test(outputBefore);
            }
            finally
            {
                ConsoleOutput.RemoveRange(outputBefore, ConsoleOutput.Count - outputBefore);
                CommandHistory.RemoveRange(historyBefore, CommandHistory.Count - historyBefore);
            }
        }

        [Fact]
        public void FindcommandPrintsTheCommandsWhoseNamesHoldTheText()
        {
            WithConsole(before =>
            {
                Command.RunCommand("findcommand garb");
                Assert.Equal(new[] { "> findcommand garb", "collectgarbage" }, ConsoleOutput.Skip(before));
            });
        }

        [Fact]
        public void ACommandThatThrowsIsCaughtAndItsHelpAndErrorPrinted()
        {
            WithConsole(before =>
            {
                Command.RunCommand("forceCrash");
                List<string> printed = ConsoleOutput.Skip(before).ToList();
                Assert.Equal("> forceCrash", printed[0]);
                Assert.Equal("Command failed, check you are passing in the right parameters\nForces a crash for testing.", printed[1]);
                Assert.Equal(new Exception().Message, printed[2]);
            });
        }

        /// <summary>
        /// A part of a command's name given to RunCommand runs the command it starts, whatever the
        /// prompt holds.
        /// </summary>
        [Fact]
        public void RunCommandCompletesThePartNameItIsGiven()
        {
            WithConsole(before =>
            {
                Command.RunCommand("forcecr");
                Assert.Equal("> forcecrash", ConsoleOutput[before]);
            });
        }

        [Fact]
        public void ScreenshotCommandSavesTheFrameDrawnToTheScreenAsAPng()
        {
            string screenshotPath = ScreenShotter.ScreenshotPath;
            ScreenShotter.ScreenshotPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Screenshots");
            try
            {
                Games.ForgetEarlierGame();
                ScreenshotTestGame game = Games.Keep(new ScreenshotTestGame());
                // The window keeps its first size until its events are handled, which this test
                // does not do, so the back buffer is made that size.
                BaseGame.graphics.PreferredBackBufferWidth = game.Window.ClientBounds.Width;
                BaseGame.graphics.PreferredBackBufferHeight = game.Window.ClientBounds.Height;
                ((IGraphicsDeviceManager)BaseGame.graphics).CreateDevice();
                GraphicsDevice device = game.GraphicsDevice;
                WithConsole(before =>
                {
                    ScreenShotter.Configure(game);
                    device.SetRenderTarget(null);
                    device.Clear(Color.CornflowerBlue);

                    // The renderer calls this every frame; nothing is written until the command runs.
                    ScreenShotter.TakeScreenshotIfQueued(null);
                    Assert.False(Directory.Exists(ScreenShotter.ScreenshotPath));

                    Command.RunCommand("screenshot");
                    ScreenShotter.TakeScreenshotIfQueued(null);
                    string file = Assert.Single(Directory.GetFiles(ScreenShotter.ScreenshotPath));
                    Assert.Equal("Screenshot saved to " + file, ConsoleOutput.Last());

                    using FileStream stream = File.OpenRead(file);
                    using Texture2D shot = Texture2D.FromStream(device, stream);
                    Assert.Equal(device.PresentationParameters.BackBufferWidth, shot.Width);
                    Assert.Equal(device.PresentationParameters.BackBufferHeight, shot.Height);
                    Color[] pixels = new Color[shot.Width * shot.Height];
                    shot.GetData(pixels);
                    Assert.True(pixels.All(pixel => pixel == Color.CornflowerBlue));

                    // The screenshot is taken once per command.
                    ScreenShotter.TakeScreenshotIfQueued(null);
                    Assert.Single(Directory.GetFiles(ScreenShotter.ScreenshotPath));
                });
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(ScreenShotter.ScreenshotPath), true);
                ScreenShotter.ScreenshotPath = screenshotPath;
            }
        }

        /// <summary>
        /// A config change clears the debug variables before its subscribers add theirs again, so
        /// each variable has one slider, the one for the variable added last.
        /// </summary>
        [Fact]
        public void VariablesAddedAgainAfterAClearHaveOneSliderEach()
        {
            DebugManager manager = new DebugManager();
            manager.AddVariable("Speed", new IntVariable(50, 1, 10000, 10, "Speed:{0}"));
            manager.ClearVariables();
            manager.AddVariable("Speed", new IntVariable(5, 1, 10000, 10, "Speed:{0}"));
            Assert.Single((IList)typeof(DebugManager).GetField("variable_sliders", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager));
            Assert.Single((IList)typeof(DebugManager).GetField("variableslist", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager));
        }

        [Fact]
        public void AddBannerQueuesABannerOncePerText()
        {
            IList banners = (IList)typeof(BaseGame).GetField("Banners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int before = banners.Count;
            try
            {
                BaseGame.AddBanner("Config 1 is saved");
                BaseGame.AddBanner("Config 1 is saved");
                Assert.Equal(before + 1, banners.Count);
            }
            finally
            {
                while (banners.Count > before)
                    banners.RemoveAt(banners.Count - 1);
            }
        }
    }
}
