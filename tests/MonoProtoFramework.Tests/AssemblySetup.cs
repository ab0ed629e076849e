using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The framework keeps its state in statics (paths, the game instance), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonoProtoFramework.Tests
{
    internal static class GameDevice
    {
        /// <summary>
        /// A disposed game's device leaves its GL context in a static list that the next running game
        /// deletes, but disposing the game has already quit SDL, so deleting that context crashes the
        /// test run. A test that makes a game calls this first to drop those contexts.
        /// </summary>
        internal static void ForgetContextsOfDisposedGames()
        {
            ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }
    }
}
