using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class CameraPlaybackTests
    {
        private sealed class CameraTestGame : BaseGame
        {
            // The default loads the test game's sprite list; none is needed here.
            protected override void GameSpecificInit() { }
        }

        private static List<CameraPlaybackBase> Cameras(CameraPlaybackManager manager)
        {
            return (List<CameraPlaybackBase>)typeof(CameraPlaybackManager).GetField("CamerasToPlayback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        }

        /// <summary>
        /// Save Data writes the cameras to ..\PlaybackCameras.xml, one folder above the working
        /// directory, and the next manager (the next start) reads them back with their own types.
        /// </summary>
        [Fact]
        public void SavedCamerasLoadBackOnTheNextStart()
        {
            string workingDirectory = Directory.GetCurrentDirectory();
            DirectoryInfo folder = Directory.CreateTempSubdirectory();
            Directory.SetCurrentDirectory(folder.CreateSubdirectory("run").FullName);
            try
            {
                // With no file the manager starts with a recorded and a path camera.
                CameraPlaybackManager saver = new CameraPlaybackManager();
                List<CameraPlaybackBase> saved = Cameras(saver);
                saved[1].Name = "Renamed";
                saver.SaveData();
                Assert.True(File.Exists(Path.Combine(folder.FullName, "PlaybackCameras.xml")));

                List<CameraPlaybackBase> loaded = Cameras(new CameraPlaybackManager());
                Assert.Equal(2, loaded.Count);
                CameraPlaybackRecord record = Assert.IsType<CameraPlaybackRecord>(loaded[0]);
                Assert.Equal("Recorded", record.Name);
                Assert.Equal(((CameraPlaybackRecord)saved[0]).recordedPoints, record.recordedPoints);
                CameraPlaybackPath path = Assert.IsType<CameraPlaybackPath>(loaded[1]);
                Assert.Equal("Renamed", path.Name);
                Assert.Equal(2, path.path.Count);
                Assert.Equal(new Vector2(4040, 4040), path.path[1].CameraPos);
                Assert.Equal(2.0, path.path[1].Duration);
            }
            finally
            {
                Directory.SetCurrentDirectory(workingDirectory);
                folder.Delete(true);
            }
        }

        /// <summary>
        /// Played in reverse, a recording starts at its last point and walks back to its first,
        /// also when it does not loop.
        /// </summary>
        [Fact]
        public void ReversePlaybackStartsAtTheLastPoint()
        {
            GameTime gameTime = BaseGame.gametime;
            BaseGame.gametime = new GameTime();
            try
            {
                CameraTestGame game = Games.Keep(new CameraTestGame());
                CameraPlaybackRecord record = new CameraPlaybackRecord() { recordedPoints = new List<Point>() { new Point(10, 10), new Point(20, 20), new Point(30, 30) } };
                record.PrepForPlayback(true);
                record.Update(CameraPlaybackMode.REVERSE);
                Assert.Equal(new Vector2(30, 30), BaseGame.camera.MidPoint);
                record.Update(CameraPlaybackMode.REVERSE);
                Assert.Equal(new Vector2(20, 20), BaseGame.camera.MidPoint);
                // The first recorded point is the last one shown.
                record.Update(CameraPlaybackMode.REVERSE);
                Assert.Equal(new Vector2(10, 10), BaseGame.camera.MidPoint);

                // A path camera left with no points plays in reverse without reading a point.
                CameraPlaybackPath empty = new CameraPlaybackPath() { path = new List<PathPoint>() };
                empty.PrepForPlayback(true);
                empty.Update(CameraPlaybackMode.REVERSE);
            }
            finally
            {
                BaseGame.gametime = gameTime;
            }
        }
    }
}
