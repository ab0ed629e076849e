/*
 * Holds one sound event: a volume and a list of wav variants. Every play call picks one variant at
 * random through BaseGame.randgenerator. The event is built from one '|'-separated line of the
 * events file, and ToString writes it back in the same order. lastPlayedSound keeps the picked
 * index so a later call can ask for a different variant.
 */
namespace MonoProtoFramework
{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using System.Text;
	using System.IO;

	public class EventSoundDefinition
	{
		public float Volume = 1;
		private int lastPlayedSound = -1;
		/// <summary>
		/// Number of random picks tried before the different-from-last rule is dropped; the final
		/// attempt is always accepted.
		/// </summary>
		private const int UNIQUE_SOUND_ATTEMPTS = 32;
		private List<SoundDefinition> sounds = new List<SoundDefinition>();
		private List<SoundDefinition> reverbs = new List<SoundDefinition>();

		/// <summary>
		/// True when every entry resolved to a loaded effect; an empty list also yields true.
		/// </summary>
		public bool HasSounds
		{
			get
			{
				for (int i = 0; i < this.sounds.Count; i++)
				{
					if (!this.sounds[i].ValidID)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// For the line "Hit|0.5|Hit_A|Hit_B", split[0] is the event key, which SoundManager uses
		/// and this class ignores, split[1] is the volume 0.5, and the rest are two wav names.
		/// </summary>
		public EventSoundDefinition(string[] split)
		{
			Volume = UtilityFunctions.ParseFloat(split[1]);
			for (int i = 2; i < split.Length; i++)
			{
				this.sounds.Add(new SoundDefinition(split[i]));
			}
		}

		/// <summary>
		/// For a line with no '|', the event name doubles as the wav name, at volume 1.
		/// </summary>
		public EventSoundDefinition(string name)
		{
			Volume = 1;
			this.sounds.Add(new SoundDefinition(name));
		}

		public IEnumerable<string> GetSounds()
		{
			for (int i = 0; i < sounds.Count; i++)
			{
				yield return sounds[i].WavName + ".wav";
			}
		}

		internal SoundEffectInstance PlaySound()
		{
			if (sounds.Count > 0)
			{
				int index = BaseGame.randgenerator.Next(sounds.Count);
				lastPlayedSound = index;
				return sounds[index].PlaySound(Volume, false);
			}
			else
				return null;
		}

		internal SoundEffectInstance PlaySound(float multiplier, bool shouldBeDifferentFromLast = false)
		{
			if (sounds.Count > 0)
			{
				for (int i = 0; i < UNIQUE_SOUND_ATTEMPTS; i++)
				{
					int index = BaseGame.randgenerator.Next(sounds.Count);
					// With one sound every roll is 0, so after a previous play this loops to the
					// last attempt and plays it anyway. Volume 0.8 with multiplier 1.5 is clamped
					// to 1.
					if (!shouldBeDifferentFromLast || index != lastPlayedSound || i == UNIQUE_SOUND_ATTEMPTS - 1) // Ensure we can't get stuck in a endless loop
					{
						lastPlayedSound = index;
						return sounds[index].PlaySound(MathHelper.Clamp(Volume * multiplier, 0, 1), false);
					}
				}
			}
			return null;
		}

		internal SoundEffectInstance PlaySoundAtVolume(float volume)
		{
			if (sounds.Count > 0)
			{
				int index = BaseGame.randgenerator.Next(sounds.Count);
				lastPlayedSound = index;
				return sounds[index].PlaySound(volume, false);
			}
			else
				return null;
		}

		internal SoundEffectInstance PlayLoopingSound(float volume = 1)
		{
			if (sounds.Count > 0)
			{
				int index = BaseGame.randgenerator.Next(sounds.Count);
				lastPlayedSound = index;
				return sounds[index].PlaySound(volume, true);
			}
			else
				return null;
		}

		/// <summary>
		/// Produces "volume|wav1|wav2" in the parsing culture, the same fields the array
		/// constructor reads after the key.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Volume.ToString(BaseGame.parsingCulture) + "|");
			for (int i = 0; i < sounds.Count; i++)
			{
				if (i == sounds.Count - 1)
				{
					builder.Append(sounds[i].WavName);
				}
				else
				{
					builder.Append(sounds[i].WavName + "|");
				}
			}
			return builder.ToString();
		}

		internal SoundEffectInstance PlayLoopingSoundAtZeroVolume()
		{
			if (sounds.Count > 0)
			{
				return sounds[BaseGame.randgenerator.Next(sounds.Count)].PlaySound(0, true);
			}
			else
				return null;
		}

		internal void CreateMissingWavs()
		{
			for (int i = 0; i < sounds.Count; i++)
			{
				if (!sounds[i].ValidID)
				{
					// The placeholder must be registered with BaseGame before FindID, because
					// FindID searches BaseGame.soundeffects for the new path.
					File.Copy(Path.Combine(BaseGame.SoundPath, "PLACEHOLDER.wav"), UtilityFunctions.PlatformPath(Path.Combine(BaseGame.SoundPath, sounds[i].WavName + ".wav")));
					BaseGame.AddSoundEffect(new AutoReloadedSoundEffect((BaseGame.SoundPath + "\\" + sounds[i].WavName + ".wav")));
					sounds[i].FindID();
				}
			}
		}
	}
}
