using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using MonoProtoFramework.Debug;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The debug tools of the test game once it has started (loaded as the program loads it).
    /// </summary>
    [Collection("Loaded test game")]
    public class LoadedGameDebugToolsTests
    {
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
    }
}
