using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The console commands and the debug overlays' helpers, run as a user runs them: a command
    /// line through Command, its output read back from the lines the console draws.
    /// </summary>
    public class DebugToolsTests
    {
        /// <summary>The console's output lines, as Command.Draw draws them; Command has no public reader.</summary>
        private static List<string> ConsoleOutput =>
            (List<string>)typeof(Command).GetField("s_output", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        private static List<string> CommandHistory =>
            (List<string>)typeof(Command).GetField("s_commandHistory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>Registers the built-in commands, runs the test, then drops the lines and history it added.</summary>
        private static void WithConsole(Action<int> test)
        {
            Command.Initialise();
            int outputBefore = ConsoleOutput.Count;
            int historyBefore = CommandHistory.Count;
            try
            {
                test(outputBefore);
            }
            finally
            {
                ConsoleOutput.RemoveRange(outputBefore, ConsoleOutput.Count - outputBefore);
                CommandHistory.RemoveRange(historyBefore, CommandHistory.Count - historyBefore);
            }
        }

        [Fact]
        public void FindcommandPrintsTheCommandsWhoseNamesHoldTheText()
        {
            WithConsole(before =>
            {
                Command.RunCommand("findcommand garb");
                Assert.Equal(new[] { "> findcommand garb", "collectgarbage" }, ConsoleOutput.Skip(before));
            });
        }

        [Fact]
        public void ACommandThatThrowsIsCaughtAndItsHelpAndErrorPrinted()
        {
            WithConsole(before =>
            {
                Command.RunCommand("forceCrash");
                List<string> printed = ConsoleOutput.Skip(before).ToList();
                Assert.Equal("> forceCrash", printed[0]);
                Assert.Equal("Command failed, check you are passing in the right parameters\nForces a crash for testing.", printed[1]);
                Assert.Equal(new Exception().Message, printed[2]);
            });
        }
    }
}
