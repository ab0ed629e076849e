using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MonoProtoFramework.Tests
{
    [Collection("Error screen")]
    public class ErrorScreenTests
    {
        /// <summary>
        /// Runs the program's Main. Once the test game is running, the console's forcecrash is
        /// retried with retrylastcommandnodebugcatch, which lets its exception out of the game; Main
        /// hands it to the error screen, which is closed once it stands.
        /// </summary>
        [Fact]
        public void AnExceptionThrownByTheGameReachesTheErrorScreen()
        {
            Games.ForgetEarlierGame();
            BaseGame earlier = BaseGame.gameInstance;
            MyErrorHandler handler = null;
            Thread user = new Thread(() =>
            {
                Stopwatch time = Stopwatch.StartNew();
                while ((BaseGame.gameInstance == earlier || BaseGame.LoadStatus != BaseGame.LoadStatuses.Ready) && time.Elapsed < TimeSpan.FromSeconds(60))
                    Thread.Sleep(20);
                // The console's line is set as typed.
                FieldInfo line = typeof(Command).GetField("s_currentCommandLine", BindingFlags.NonPublic | BindingFlags.Static);
                foreach (string typed in new[] { null, "forcecrash", "retrylastcommandnodebugcatch" })
                {
                    if (typed != null)
                        line.SetValue(null, typed);
                    Games.HoldKeys(typed == null ? Keys.F1 : Keys.Enter);
                    Thread.Sleep(300);
                    Games.HoldKeys();
                    Thread.Sleep(300);
                }
                PropertyInfo running = typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static);
                while (!(running.GetValue(null) is MyErrorHandler) && time.Elapsed < TimeSpan.FromSeconds(90))
                    Thread.Sleep(20);
                handler = running.GetValue(null) as MyErrorHandler;
                ((Game)handler ?? BaseGame.gameInstance).Exit();
            });
            user.Start();
            typeof(BaseGame).Assembly.GetType("MonoProtoFramework.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            user.Join();

            Assert.NotNull(handler);
            Assert.Equal(new Exception().Message, handler.ErrorText);
            Assert.Contains("Command.ForceCrash", handler.StackTrace);
        }
    }
}
