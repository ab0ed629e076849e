using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// MonoGame queues a disposed device's GL context for the next device to delete, which it does
    /// after the first game's window is gone: a game run later in the same process (StartTests)
    /// then crashes natively. A test that made a device disposes its game through this, which
    /// deletes the context while the window still exists.
    /// </summary>
    internal static class GameDisposal
    {
        internal static void DisposeWithItsContext(Game game)
        {
            List<IntPtr> contexts = (List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int queued = contexts.Count;
            game.GraphicsDevice.Dispose();
            Delegate deleteContext = (Delegate)typeof(GraphicsDevice).Assembly.GetType("Sdl+GL").GetField("DeleteContext").GetValue(null);
            for (int i = queued; i < contexts.Count; i++)
                deleteContext.DynamicInvoke(contexts[i]);
            contexts.RemoveRange(queued, contexts.Count - queued);
            game.Dispose();
        }
    }
}
