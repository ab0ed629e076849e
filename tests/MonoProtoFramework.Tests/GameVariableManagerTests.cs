/*
 * Checks that a config saved by one GameVariableManager loads back, with the same count and
 * values, in a fresh manager, all inside a temporary data folder.
 */
using System.IO;
using MonoProtoFramework;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class GameVariableManagerTests
    {
        [Fact]
        public void SavedConfigLoadsBackWithItsSettings()
        {
            string dataPath = BaseGame.DataPath;
            // Pointing the data path at a new empty folder means Config7 does not exist yet and
            // the saved file lands outside the shipped data; the finally block puts the old path
            // back.
            BaseGame.DataPath = Directory.CreateTempSubdirectory().FullName;
            try
            {
                GameVariableManager saver = new GameVariableManager();
                saver.LoadConfig("Config7");
                Assert.Empty(saver.currentSettings.settings);
                saver.currentSettings.settings.Add("Speed", "12");
                // Angle brackets and an ampersand check that characters that are special in markup
                // survive the save and load unchanged.
                saver.currentSettings.settings.Add("Name", "a <b> & c");
                saver.SaveConfig("Config7");

                GameVariableManager loader = new GameVariableManager();
                loader.LoadConfig("Config7");
                Assert.Equal(2, loader.currentSettings.settings.Count);
                Assert.Equal("12", loader.currentSettings.settings["Speed"]);
                Assert.Equal("a <b> & c", loader.currentSettings.settings["Name"]);
            }
            finally
            {
                BaseGame.DataPath = dataPath;
            }
        }
    }
}
