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
                try
                {
                    game.Run();
                }
                catch (System.Exception e)
                {
                    // The error screen is a game of its own, opened while the failed game still
                    // exists: opened after its disposal, the GL driver crashed.
                    using (MyErrorHandler errorHandler = new MyErrorHandler(e))
                    {
                        errorHandler.ErrorText = e.Message;
                        errorHandler.StackTrace = e.StackTrace;
                        errorHandler.InnerErrorText = e.InnerException?.Message ?? "";
                        errorHandler.InnerStackTrace = e.InnerException?.StackTrace ?? "";
                        errorHandler.Version = typeof(Program).Assembly.GetName().Version.ToString();
                        errorHandler.Run();
                    }
                }
            }
        }
    }
}
