/*
 * Drives BaseGame's config debug-menu methods against config files in a temporary folder, then
 * reads the files back. ConfigIndex reaches BaseGame's private static configIdx through
 * reflection, because the tests choose which config is current. WithConfigGame saves the data
 * path, the current settings and the index's value and maximum, points the data path at a new
 * folder and starts on config 1. It then runs the test, puts everything back and deletes the
 * folder. The first test saves, adds and switches configs; the second checks that one save reaches
 * every existing config file.
 */
using System;
using System.IO;
using System.Reflection;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The debug menu's "Config ->" items: configs are Data/Config1.xml to Config&lt;N&gt;.xml, chosen
    /// by the Current Config index.
    /// </summary>
    public class ConfigMenuTests
    {
        private sealed class ConfigTestGame : BaseGame
        {
            // The default loads the test game's sprite list; none is needed here.
            protected override void GameSpecificInit() { }
        }

        private static IntVariable ConfigIndex
        {
            // If configIdx is renamed, GetField returns null and GetValue then throws, so the test
            // fails at once.
            get { return (IntVariable)typeof(BaseGame).GetField("configIdx", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        /// <summary>Runs the test on a game with an empty data folder, then restores the statics the config items change.</summary>
        private static void WithConfigGame(Action<ConfigTestGame> test)
        {
            string dataPath = BaseGame.DataPath;
            ConfigSettings settings = BaseGame.configManager.currentSettings;
            int index = ConfigIndex.Value;
            int maxIndex = ConfigIndex.MaxValue;
            string folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                ConfigTestGame game = Games.Keep(new ConfigTestGame());
                BaseGame.DataPath = folder;
                // Index 1 selects Config1, so settings saved before any config is added go to
                // Config1.xml in the new folder.
                ConfigIndex.Value = 1;
                test(game);
            }
            finally
            {
                BaseGame.DataPath = dataPath;
                BaseGame.configManager.currentSettings = settings;
                ConfigIndex.Value = index;
                ConfigIndex.MaxValue = maxIndex;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AddedConfigIsWrittenAndEachConfigReadsBackWhenChosen()
        {
            WithConfigGame(game =>
            {
                BaseGame.GetGameVarSettings().settings.Add("Speed", "3");
                game.SaveGameVarSettings();
                MenuCallbackHandler reload = delegate () { BaseGame.GetGameVarSettings(); };
                game.SetupConfigDebugMenuItems(reload);
                // configChanged is static, so the handler is unsubscribed here and does not
                // outlive this test.
                BaseGame.configChanged -= reload;
                Assert.Equal("3", BaseGame.configManager.currentSettings.settings["Speed"]);

                BaseGame.configManager.currentSettings.settings["Speed"] = "7";
                // The new config is written from the current settings, where Speed is now 7, and
                // it becomes current as Config2.
                game.AddNewConfig();
                Assert.Equal("Config2", BaseGame.GetConfigName());
                Assert.True(File.Exists(Path.Combine(BaseGame.DataPath, "Config2.xml")));

                // Each index change must make GetGameVarSettings read that config's own file: 3
                // from Config1 and 7 from Config2.
                ConfigIndex.Value = 1;
                Assert.Equal("3", BaseGame.GetGameVarSettings().settings["Speed"]);
                ConfigIndex.Value = 2;
                Assert.Equal("7", BaseGame.GetGameVarSettings().settings["Speed"]);
            });
        }

        [Fact]
        public void SaveToAllConfigsWritesEveryConfig()
        {
            WithConfigGame(game =>
            {
                for (int n = 1; n <= 3; n++)
                {
                    BaseGame.configManager.currentSettings = new ConfigSettings();
                    BaseGame.configManager.SaveConfig("Config" + n);
                }
                BaseGame.configManager.currentSettings.settings.Add("Speed", "5");
                game.SaveToAllConfigs();

                // A separate GameVariableManager reads the files, so the check does not look at
                // the settings SaveToAllConfigs wrote from.
                GameVariableManager reader = new GameVariableManager();
                for (int n = 1; n <= 3; n++)
                {
                    reader.LoadConfig("Config" + n);
                    Assert.Equal("5", reader.currentSettings.settings["Speed"]);
                }
            });
        }
    }
}
