/*
 * Exercises SoundManager's event list against temporary data folders. One test makes a missing wav
 * for an event from the placeholder, plays it and reads the play log. The other saves a changed
 * volume to AllSounds.txt under a comma-decimal culture and loads it back. BaseGame's data path
 * and sound list, plus the sound path or culture, are swapped in before each test and restored in
 * finally, along with clearing the events, because they are static and shared with other tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class SoundTests
    {
        /// <summary>
        /// As the sound editor's C then Enter do: the event's missing wav is made from the shipped
        /// PLACEHOLDER.wav, loaded, and the play is logged (the test game has debug on).
        /// </summary>
        [Fact]
        public void EventPlayedAfterCreatingItsMissingWavIsLogged()
        {
            Games.ForgetEarlierGame();
            string dataPath = BaseGame.DataPath, soundPath = BaseGame.SoundPath;
            List<AutoReloadedSoundEffect> soundeffects = BaseGame.soundeffects;
            string temp = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(temp, "Audio"));
            // The placeholder is copied from the test's working directory into the temp Audio
            // folder, where it is the only wav before CreateMissingWavs runs.
            File.Copy(Path.Combine("Audio", "PLACEHOLDER.wav"), Path.Combine(temp, "Audio", "PLACEHOLDER.wav"));
            // Each AllSounds.txt line reads as event, volume, then sound names; Thud names a Thud
            // sound whose wav is not there yet, so the event starts with no sounds.
            File.WriteAllText(Path.Combine(temp, "AllSounds.txt"), "Thud|0.5|Thud\n");
            Games.Keep(new TestGame());
            try
            {
                BaseGame.DataPath = temp;
                BaseGame.SoundPath = Path.Combine(temp, "Audio");
                BaseGame.soundeffects = new List<AutoReloadedSoundEffect>();
                SoundManager.LoadEvents();
                Assert.False(SoundManager.eventsAndSounds["Thud"].HasSounds);

                SoundManager.CreateMissingWavs("Thud");
                Assert.True(File.Exists(Path.Combine(temp, "Audio", "Thud.wav")));
                Assert.True(SoundManager.eventsAndSounds["Thud"].HasSounds);

                SoundEffectInstance played = SoundManager.PlaySound("Thud");
                Assert.NotNull(played);
                Assert.Equal(0.5f, played.Volume);
                var log = (List<SoundLogEntry>)typeof(SoundManager).GetField("LogEntries", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // The last log entry's text ends with two spaces and the played file's name.
                Assert.EndsWith("  Thud.wav", log[log.Count - 1].ToString());
            }
            finally
            {
                BaseGame.DataPath = dataPath;
                BaseGame.SoundPath = soundPath;
                BaseGame.soundeffects = soundeffects;
                SoundManager.eventsAndSounds.Clear();
            }
        }

        /// <summary>
        /// Load, change a volume, save, load again: the change reads back. The volumes are written
        /// while the machine's culture writes decimals with a comma, as many do.
        /// </summary>
        [Fact]
        public void ChangedVolumeSavedToAllSoundsReadsBack()
        {
            string dataPath = BaseGame.DataPath;
            List<AutoReloadedSoundEffect> soundeffects = BaseGame.soundeffects;
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo commaCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // A copy of the invariant culture with comma decimals and dot grouping, so
            // culture-following formatting would write 0.25 as "0,25"; the reload must still read
            // back 0.25.
            commaCulture.NumberFormat.NumberDecimalSeparator = ",";
            commaCulture.NumberFormat.NumberGroupSeparator = ".";
            BaseGame.DataPath = Directory.CreateTempSubdirectory().FullName;
            // Beep has one sound at volume 0.8; Beeps has two sounds at 0.5, which the test
            // changes to 0.25.
            File.WriteAllText(Path.Combine(BaseGame.DataPath, "AllSounds.txt"), "Beep|0.8|Beep\nBeeps|0.5|Beep|Beep_High\n");
            try
            {
                BaseGame.soundeffects = new List<AutoReloadedSoundEffect>();
                CultureInfo.CurrentCulture = commaCulture;
                SoundManager.LoadEvents();
                SoundManager.eventsAndSounds["Beeps"].Volume = 0.25f;
                SoundManager.SaveEvents();

                SoundManager.LoadEvents();
                Assert.Equal(0.8f, SoundManager.eventsAndSounds["Beep"].Volume);
                Assert.Equal(0.25f, SoundManager.eventsAndSounds["Beeps"].Volume);
                // The sound names from the file come back with the .wav extension added.
                Assert.Equal(new[] { "Beep.wav", "Beep_High.wav" }, SoundManager.eventsAndSounds["Beeps"].GetSounds());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                BaseGame.DataPath = dataPath;
                BaseGame.soundeffects = soundeffects;
                SoundManager.eventsAndSounds.Clear();
            }
        }
    }
}
