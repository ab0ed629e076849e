namespace MonoProtoFramework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework.GUI;

    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, when the game exits.
            using (TestGame game = new TestGame())
            {
                game.Run();
            }
        }
    }
}
