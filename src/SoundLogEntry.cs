namespace MonoProtoFramework
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// One line of the debug sound log, added by SoundManager.AddLogEntry each time a
	/// SoundDefinition starts an instance while debug is enabled.
	/// </summary>
	public class SoundLogEntry
	{
		/// <summary>
		/// Local clock time at which the sound started.
		/// </summary>
		public DateTime time;

		/// <summary>
		/// Index into BaseGame.soundeffects of the dry variant, as SoundDefinition logs it. It is
		/// -1 when the event's wav matched no loaded file but a reverb variant was played instead.
		/// </summary>
		public int soundID;

		/// <summary>
		/// Built on first use, so the event lookup runs once per entry rather than every frame
		/// that DrawOverview shows it.
		/// </summary>
		private string description;

		/// <summary>
		/// Writes the entry to the game console.
		/// </summary>
		public void Print()
		{
			Command.Print(ToString());
		}

		/// <summary>
		/// "time  file  (events)", e.g. "14:03:27.512  Step2.wav  (Footstep, Footstep_Grass)".
		/// </summary>
		public override string ToString()
		{
			if (description == null)
			{
				description = BuildDescription();
			}
			return time.ToString("HH:mm:ss.fff") + "  " + description;
		}

		private string BuildDescription()
		{
			if (BaseGame.soundeffects == null || soundID < 0 || soundID >= BaseGame.soundeffects.Count)
			{
				return "unknown sound id " + soundID;
			}

			AutoReloadedSoundEffect effect = BaseGame.soundeffects[soundID];
			List<string> events = FindEventsUsing(effect.FilePath);
			if (events.Count == 0)
			{
				return effect.FileName;
			}
			return effect.FileName + "  (" + string.Join(", ", events) + ")";
		}

		/// <summary>
		/// Names of the events with a wav that resolves to this file, using the same
		/// "\\name." test as SoundDefinition.FindID. One file can serve several events.
		/// </summary>
		private static List<string> FindEventsUsing(string filePath)
		{
			List<string> events = new List<string>();
			foreach (KeyValuePair<string, EventSoundDefinition> kvp in SoundManager.eventsAndSounds)
			{
				foreach (string wav in kvp.Value.GetSounds())
				{
					// GetSounds appends ".wav" to each WavName.
					string wavName = wav.Substring(0, wav.Length - ".wav".Length);
					if (filePath.Contains("\\" + wavName + "."))
					{
						events.Add(kvp.Key);
						break;
					}
				}
			}
			return events;
		}
	}
}
