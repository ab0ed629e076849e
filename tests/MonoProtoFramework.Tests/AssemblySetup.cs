using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

// The framework keeps its state in statics (paths, the game instance), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("MonoProtoFramework.Tests.ErrorScreenLast", "MonoProtoFramework.Tests")]

namespace MonoProtoFramework.Tests
{
    static class Games
    {
        /// <summary>
        /// Games made by tests are kept, never disposed: a game disposed in this process leaves the
        /// GL driver unable to open the next game's window (it crashes the test host).
        /// </summary>
        static readonly List<Game> made = new List<Game>();

        public static T Keep<T>(T game) where T : Game
        {
            made.Add(game);
            return game;
        }

        /// <summary>
        /// Holds these keys down on the keyboard MonoGame reads, in place of the list its SDL
        /// platform fills from key events. Each call hands over a new list, so a game running on
        /// another thread reads the old keys or the new ones, never a list being changed.
        /// </summary>
        public static void HoldKeys(params Keys[] down)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(down) });
        }

        /// <summary>
        /// Renderer keeps the content manager of its effects in a static made from the first game's
        /// services; a game made by an earlier test would leave it on that game's device. A loaded
        /// game also leaves its texture names (adding the textures again would throw) and its load
        /// status (a new game would skip its load).
        /// </summary>
        public static void ForgetEarlierGame()
        {
            typeof(Renderer).GetField("effectsContent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ((HashSet<string>)typeof(BaseGame).GetField("textureNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(BaseGame).GetProperty("LoadStatus").SetValue(null, BaseGame.LoadStatuses.AwaitingSplashScreen);
        }
    }

    /// <summary>
    /// Program.Main disposes its game, and no game opens a window in the process after that, so
    /// the error screen's test, which runs Program.Main, runs last.
    /// </summary>
    public class ErrorScreenLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(collection => collection.DisplayName == "Error screen");
        }
    }
}
