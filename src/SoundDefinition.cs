/*
 * Resolves one wav name to indices in BaseGame.soundeffects, a plain one and an optional _Reverb
 * variant, and plays a fresh instance from whichever applies.
 */
namespace MonoProtoFramework
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;

	public class SoundDefinition
	{
		/// <summary>
		/// -1 means no loaded effect matched; ValidID tests only this plain index.
		/// </summary>
		private int SoundID = -1;
		private int SoundID_Reverb = -1;

		public bool ValidID { get { return SoundID != -1; } }

		public string WavName;

		public SoundDefinition(string wavName)
		{
			this.WavName = wavName;
			FindID();
		}

		public void FindID()
		{
			if (WavName == "Pickaxe_Mine0") System.Console.Write("a");

			for (int i = 0; i < BaseGame.soundeffects.Count; i++)
			{
				// The backslash and trailing dot make "Hit" match "\Hit.wav" but not
				// "\Hit_Reverb.wav" or "\BigHit.wav"; the first match wins.
				if (BaseGame.soundeffects[i].FilePath.Contains("\\" + WavName + "."))
				{
					SoundID = i;
					break;
				}
			}

			for (int i = 0; i < BaseGame.soundeffects.Count; i++)
			{
				if (BaseGame.soundeffects[i].FilePath.Contains("\\" + WavName + "_Reverb."))
				{
					SoundID_Reverb = i;
					break;
				}
			}
		}

		internal SoundEffectInstance PlaySound(float volume, bool looping)
		{
			SoundEffectInstance sound = null;

			// Reverb is used only for one-shot plays while SoundManager.AttemptReverb is set;
			// otherwise, or with no variant, the plain effect plays.
			if (SoundManager.AttemptReverb && !looping)
			{
				if (SoundID_Reverb != -1)
					sound = BaseGame.soundeffects[SoundID_Reverb].SFX.CreateInstance();
			}

			if (sound == null)
			{
				if (SoundID == -1)
				{
					BaseGame.AddBanner(WavName + " sound ID match not found");
					return null;
				}

				sound = BaseGame.soundeffects[SoundID].SFX.CreateInstance();
			}

			if (looping)
			{
				sound.IsLooped = true;
			}
			
			// -1 leaves the instance at its default volume.
			if(volume == -1)
			{
				sound.Play();
			}
			else
			{
				sound.Volume = MathHelper.Clamp(volume, 0, 1);
				sound.Play();
			}
			
			if (BaseGame.IsDebugEnabled)
			{
				SoundManager.AddLogEntry(SoundID);
			}

			return sound;
		}
	}
}
