namespace MonoProtoFramework
{
	using System;

	/// <summary>
	/// One line of the debug sound log, added by SoundManager.AddLogEntry each time a
	/// SoundDefinition starts an instance while debug is enabled.
	/// </summary>
	public class SoundLogEntry
	{
		public DateTime time;

		/// <summary>
		/// Index into BaseGame.soundeffects of the dry variant, as SoundDefinition logs it. It is
		/// -1 when the event's wav matched no loaded file but a reverb variant was played instead.
		/// </summary>
		public int soundID;

		public void Print()
		{
			Command.Print(ToString());
		}

		/// <summary>
		/// "time  file", e.g. "14:03:27.512  Beep.wav".
		/// </summary>
		public override string ToString()
		{
			return time.ToString("HH:mm:ss.fff") + "  " + (soundID != -1 ? BaseGame.soundeffects[soundID].FileName : "sound id -1");
		}
	}
}
