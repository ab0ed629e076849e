using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

// The framework keeps its state in statics (paths, the game instance), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
        /// Renderer keeps the content manager of its effects in a static made from the first game's
        /// services; a game made by an earlier test would leave it on that game's device.
        /// </summary>
        public static void ForgetEarlierGame()
        {
            typeof(Renderer).GetField("effectsContent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
