using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Runs the test game as Program.Main does, on a real window (under Xvfb): it shows the
        /// splash screen while its loading thread runs, then runs its menu state. The game is
        /// closed once it has drawn 60 frames after loading; any exception fails the test.
        /// </summary>
        [Fact]
        public void TestGameLoadsAndRunsItsMenu()
        {
            Games.ForgetEarlierGame();
            int framesWhenReady = -1;
            TestGame game = Games.Keep(new TestGame());
            Thread closer = new Thread(() =>
            {
                Stopwatch time = Stopwatch.StartNew();
                while (BaseGame.LoadStatus != BaseGame.LoadStatuses.Ready && time.Elapsed < TimeSpan.FromSeconds(60))
                    Thread.Sleep(20);
                framesWhenReady = Renderer.FramesDrawn;
                while (Renderer.FramesDrawn < framesWhenReady + 60 && time.Elapsed < TimeSpan.FromSeconds(90))
                    Thread.Sleep(20);
                game.Exit();
            });
            closer.Start();
            game.Run();
            closer.Join();

            Assert.Equal(BaseGame.LoadStatuses.Ready, BaseGame.LoadStatus);
            Assert.True(Renderer.FramesDrawn >= framesWhenReady + 60);
            Assert.IsType<TestGameStateMenu>(game.currentGameState);
            // The start loads the combo sprite data and sets the sprite list up over the loaded
            // textures.
            Assert.NotEmpty(BaseGame.comboSpriteData.comboSprites);
            Assert.Equal("UpriseTextures.png", BaseGame.allSprites.sprites[0].GetTextureName());
            // The test game has no lut_ver6 texture, so no LUT is chosen.
            Assert.Equal(-1, BaseGame.LUTID);
        }
    }
}
