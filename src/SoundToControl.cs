/*
 * Drives a linear volume ramp between two levels over a span of game seconds. SoundManager.Update
 * calls Update each frame and drops the controller once it returns false. The base class works on
 * a SoundEffectInstance and stops it when a ramp ends at 0. NAudioSoundToControl applies the same
 * ramp to an NAudioContainer and lets the caller choose what happens at 0.
 */
namespace MonoProtoFramework
{
	using Microsoft.Xna.Framework.Audio;
	using MonoProtoFramework.Audio;

	/// <summary>
	/// Linearly controls the fade in and/or out of a sound
	/// </summary>
	public class SoundToControl
	{
		public float StartVolume;

		public float EndVolume;

		public double Duration;

		/// <summary>
		/// Seconds of BaseGame.gametime.TotalGameTime when the ramp began.
		/// </summary>
		public double StartTime;

		public SoundEffectInstance Sound;

		internal virtual bool Update()
		{
			// Once the duration has passed, a fade to 0 stops the instance and drops the
			// reference; otherwise the end volume is set exactly, since the last interpolated step
			// may fall short of it.
			if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
			{
				if (EndVolume == 0)
				{
					Sound.Stop();
					Sound = null;
				}
				else
				{
					Sound.Volume = EndVolume;
				}
				return false;
			}
			// With start 0, end 1 and duration 2, after 0.5 s the volume is 0 + 0.25 * 1 = 0.25.
			Sound.Volume = StartVolume + (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (EndVolume - StartVolume);
			return true;
		}

		internal virtual bool UsingThisSound(NAudioContainer inSound)
		{
			return false;
		}

		public override string ToString()
		{
			return string.Format("Start {0}, End {1}, Duration {2}, Current {3}", new object[]
			{
				StartVolume,
				EndVolume,
				Duration,
				Sound.Volume
			});
		}

		internal void Stop()
		{
			// Update may already have stopped and cleared the sound.
			if (Sound != null)
			{
				Sound.Stop();
				Sound = null;
			}
		}
	}

	/// <summary>
	/// Linearly controls the fade in and/or out of a sound
	/// + The ability to stop the sounds from playing and to dispose of any loaded memory
	/// </summary>
	public class NAudioSoundToControl : SoundToControl
	{
		public NAudioContainer sound;

		public OnEndVolumeZero ReactionToEndVolumeZero = OnEndVolumeZero.STOP;

		internal override bool Update()
		{
			if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
			{
				// The end volume is set before any reaction, so even LEAVE ends at exactly 0.
				sound.SetVolume(EndVolume);
				if (EndVolume == 0)
				{
					switch (this.ReactionToEndVolumeZero)
					{
						case OnEndVolumeZero.PAUSE: sound.Pause(); break;
						case OnEndVolumeZero.STOP: sound.Stop(); break;
						case OnEndVolumeZero.LEAVE: break;
						case OnEndVolumeZero.DISPOSE: sound.ManualDispose(); break;
						case OnEndVolumeZero.RESET: sound.Stop(); sound.ResetToStart(); break;
					}
				}
				return false;
			}
			sound.SetVolume(StartVolume + (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (EndVolume - StartVolume));
			return true;
		}

		/// <summary>
		/// Lets SoundManager find fades on a container; the base version matches none.
		/// </summary>
		internal override bool UsingThisSound(NAudioContainer inSound)
		{
			return sound == inSound;
		}

		public override string ToString()
		{
			if (sound.ValidAudioFileLoaded)
				return string.Format("Name {4} Start {0}, End {1}, Duration {2}, Current {3}", new object[]
				{
					StartVolume,
					EndVolume,
					Duration,
					sound.VolumeControl.Volume,
					sound.FileName
				});
			else
				return string.Format("Name {0} FILE NOT FOUND", sound.FileName);
		}
	}
}
