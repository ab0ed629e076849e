/*
 * Keeps a registry of sound events and schedules their playback. LoadEvents fills eventsAndSounds
 * from a '|'-separated text file and SaveEvents writes it back. The Play methods look up an event,
 * start one of its variants and keep the instance in a list. Update must run once per frame: it
 * advances fades in ControlledSounds, re-pans and re-scales tracked sounds, disposes stopped ones,
 * and fires delayed starts once enough update frames have passed. Positional volume also depends
 * on interiorLerp set through SetInteriorLerp.
 */
namespace MonoProtoFramework
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using MonoProtoFramework.Audio;
	using System;
	using System.Collections.Generic;
	using System.IO;

	public static class SoundManager
	{
		public static bool DrawDebug;
		/// <summary>
		/// Keyed by event name; a duplicate name in the file makes Dictionary.Add throw during
		/// LoadEvents.
		/// </summary>
		public static Dictionary<string, EventSoundDefinition> eventsAndSounds = new Dictionary<string, EventSoundDefinition>();
		public static bool SoundDisableOverride = false;
		private static string SoundFileName = "AllSounds.txt";
		private static float interiorLerp;
		/// <summary>
		/// Plays waiting for a frame count, filled by Play and PlaySound when delayStart is above
		/// zero.
		/// </summary>
		private static List<DelayStarts> delayStarts = new List<DelayStarts>(16);
		private static List<SoundToControl> ControlledSounds = new List<SoundToControl>(16);
		/// <summary>
		/// Filled only by the looping and fade-in methods and emptied by StopLoopingSound and
		/// StopLoopingSounds.
		/// </summary>
		private static List<SoundEffectInstance> LoopingSounds = new List<SoundEffectInstance>(16);
		/// <summary>
		/// Instances started by Play, PlayTracked, PlaySound and PlaySoundAtVolume; Update disposes
		/// each one once it reaches Stopped.
		/// </summary>
		private static List<TrackedSound> PlayingSoundsToDispose = new List<TrackedSound>(16);

		/// <summary>
		/// Refreshed at the start of each Update and read by SoundDefinition.PlaySound to choose
		/// reverb variants.
		/// </summary>
		public static bool AttemptReverb { get; private set; }
		
		public static void AddLogEntry(int id)
		{
			LogEntries.Add(new SoundLogEntry()
			{
				time = DateTime.Now,
				soundID = id
			});
		}

		/// <summary>
		/// Clearing first lets a reload avoid colliding with keys already present. A line with no
		/// '|' becomes an event whose only wav shares its name.
		/// </summary>
		public static void LoadEvents()
		{
			eventsAndSounds.Clear();
			string path = Path.Combine(BaseGame.DataPath, SoundFileName);

			if (File.Exists(path))
			{
				using (StreamReader reader = new StreamReader(path))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (string.IsNullOrWhiteSpace(line))
						{
							continue;
						}
						string[] split = line.Split('|');
						if (string.IsNullOrWhiteSpace(line)) continue;

						if (split.Length == 1)
						{
							eventsAndSounds.Add(split[0], new EventSoundDefinition(split[0]));
						}
						else if (split.Length > 0)
						{
							eventsAndSounds.Add(split[0], new EventSoundDefinition(split));
						}
					}
				}
			}
		}

		/// <summary>
		/// Overwrites the file. Each line is the key followed by the definition's "volume|wav..."
		/// form, so LoadEvents reads it back as an array line.
		/// </summary>
		public static void SaveEvents()
		{
			string path = Path.Combine(BaseGame.DataPath, SoundFileName);
			
			using (StreamWriter writer = new StreamWriter(path))
			{
				foreach (KeyValuePair<string, EventSoundDefinition> kvp in eventsAndSounds)
				{
					writer.WriteLine(kvp.Key + "|" + kvp.Value.ToString());
				}
			}
		}

		internal static void CreateMissingWavs(string EventName)
		{
			if (eventsAndSounds.ContainsKey(EventName))
			{
				eventsAndSounds[EventName].CreateMissingWavs();
				return;
			}
			BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
		}

		/// <summary>
		/// A queued play returns null at once because its instance only exists once Update starts
		/// it. An immediate play asks the event for a variant other than the last one, clamps pitch
		/// into -1..1 and leaves the instance for Update to dispose.
		/// </summary>
		public static SoundEffectInstance Play(string name, float volume = 1, float pitch = 0, int delayStart = 0, Types type = Types.SoundEffect)
		{
			if (SoundDisableOverride)
			{
				return null;
			}

			if (delayStart > 0)
			{
				delayStarts.Add(new DelayStarts(name, null, volume, pitch, delayStart));
				return null;
			}

			if (eventsAndSounds.ContainsKey(name))
			{
				SoundEffectInstance sound = eventsAndSounds[name].PlaySound(volume, true);
				if (sound != null)
				{
					sound.Pitch = MathHelper.Clamp(pitch, -1, 1);
					PlayingSoundsToDispose.Add(new TrackedSound(sound, null, Modes.Auto, Types.SoundEffect));

					return sound;
				}
			}
			else
			{
				BaseGame.AddBanner("Sound Event not found " + name, Color.Red);
			}
			return null;
		}

		/// <summary>
		/// Starts one play whose pan and volume follow a world position through TrackedSound.
		/// Passing an existing trackedSound reuses that object, and its Init stops the previous
		/// instance if it is still playing. The result goes into PlayingSoundsToDispose, so it is
		/// updated each frame until its instance stops.
		/// </summary>
		public static TrackedSound PlayTracked(string name, Vector2? position = null, float volume = 1, float pitch = 0, bool looping = false, TrackedSound trackedSound = null, Modes mode = Modes.Auto, Types type = Types.SoundEffect)
		{
			if (SoundDisableOverride) return null;
			if (eventsAndSounds.ContainsKey(name))
			{
				SoundEffectInstance sound;

				if (looping) sound = eventsAndSounds[name].PlayLoopingSound(volume);
				else sound = eventsAndSounds[name].PlaySound(volume, true);

				if (sound != null)
				{
					sound.Pitch = MathHelper.Clamp(pitch, -1, 1);
					if (trackedSound == null) trackedSound = new TrackedSound(sound, position, mode, type);
					else trackedSound.Init(sound, position, mode, type);
					PlayingSoundsToDispose.Add(trackedSound);

					return trackedSound;
				}
			}
			else
			{
				BaseGame.AddBanner("Sound Event not found " + name, Color.Red);
			}
			return null;
		}

		[Obsolete]
		public static SoundEffectInstance PlaySound(string EventName, float volume = 1, float pitch = 0, bool shouldBeDifferentFromLast = false, int delayStart = 0)
		{
			if (SoundDisableOverride)
			{
				return null;
			}

			if (delayStart > 0)
			{
				delayStarts.Add(new DelayStarts(EventName, null, volume, pitch, delayStart));
				return null;
			}

			if (eventsAndSounds.ContainsKey(EventName))
			{
				SoundEffectInstance sound = eventsAndSounds[EventName].PlaySound(volume, shouldBeDifferentFromLast);
				if (sound != null)
				{
					sound.Pitch = MathHelper.Clamp(pitch, -1, 1);
					PlayingSoundsToDispose.Add(new TrackedSound(sound, null, Modes.Auto, Types.SoundEffect));

					return sound;
				}
			}
			else
			{
				BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
			}
			return null;
		}

		[Obsolete]
		public static void PlaySoundAtVolume(string EventName, float value)
		{
			if (eventsAndSounds.ContainsKey(EventName))
			{
				SoundEffectInstance sound = eventsAndSounds[EventName].PlaySoundAtVolume(value);
				if (sound != null)
				{
					PlayingSoundsToDispose.Add(new TrackedSound(sound, null, Modes.Auto, Types.SoundEffect));
				}
			}
		}

		[Obsolete]
		public static SoundEffectInstance PlayLoopingSound(string EventName)
		{
			if (eventsAndSounds.ContainsKey(EventName))
			{
				SoundEffectInstance loopingSound = eventsAndSounds[EventName].PlayLoopingSound();
				if (loopingSound != null)
				{
					// Looping instances do not reach Stopped on their own, so they are kept here
					// for StopLoopingSounds instead of in the disposal list.
					LoopingSounds.Add(loopingSound);
				}
				return loopingSound;
			}
			BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
			return null;
		}

		[Obsolete]
		public static SoundEffectInstance PlayLoopingSound(string EventName, float volume)
		{
			if (eventsAndSounds.ContainsKey(EventName))
			{
				SoundEffectInstance loopingSound = eventsAndSounds[EventName].PlayLoopingSound(volume);
				if (loopingSound != null)
				{
					LoopingSounds.Add(loopingSound);
				}
				return loopingSound;
			}
			BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
			return null;
		}

		public static void FadeOutSound(SoundEffectInstance sound, double duration)
		{
			// Any earlier fade on the same instance is dropped first so the new one replaces it.
			// The fade starts at the current volume, and the controller stops the instance when it
			// ends at 0.
			RemoveExistingControlledSound(sound);
			ControlledSounds.Add(new SoundToControl
			{
				Duration = duration,
				StartVolume = sound.Volume,
				EndVolume = 0,
				Sound = sound,
				StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
			});
		}

		public static void FadeOutSound(NAudioContainer sound, double duration, OnEndVolumeZero endVolumeIntent)
		{
			// Acts only on a container with a loaded file; endVolumeIntent decides whether it is
			// paused, stopped, left, disposed or rewound once the volume reaches 0.
			if (sound != null && sound.ValidAudioFileLoaded)
			{
				RemoveExistingControlledSound(sound);
				ControlledSounds.Add(new NAudioSoundToControl
				{
					Duration = duration,
					StartVolume = sound.VolumeControl.Volume,
					EndVolume = 0,
					sound = sound,
					StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds,
					ReactionToEndVolumeZero = endVolumeIntent
				});
			}
		}

		private static void RemoveExistingControlledSound(SoundEffectInstance sound)
		{
			for (int i = 0; i < ControlledSounds.Count; i++)
			{
				if (ControlledSounds[i].Sound == sound)
				{
					ControlledSounds.RemoveAt(i);
				}
			}
		}

		private static void RemoveExistingControlledSound(NAudioContainer sound)
		{
			for (int i = 0; i < ControlledSounds.Count; i++)
			{
				if (ControlledSounds[i].UsingThisSound(sound))
				{
					ControlledSounds.RemoveAt(i);
				}
			}
		}
		
		public static void FadeInSound(SoundEffectInstance sound, double fadeInDuration, float endvolume)
		{
			RemoveExistingControlledSound(sound);
			// Volume is zeroed before Play so the sound starts silent; a sound already playing is
			// kept and ramped from 0 up to endvolume.
			sound.Volume = 0;
			if (sound.State == SoundState.Stopped || sound.State == SoundState.Paused)
			{
				sound.Play();
			}
			ControlledSounds.Add(new SoundToControl
			{
				Duration = fadeInDuration,
				StartVolume = 0,
				EndVolume = endvolume,
				Sound = sound,
				StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
			});
		}

		public static void FadeInSound(NAudioContainer inSound, double fadeInDuration, float endvolume)
		{
			RemoveExistingControlledSound(inSound);
			inSound.SetVolume(0);
			if (inSound.PlayState == NAudio.Wave.PlaybackState.Stopped || inSound.PlayState == NAudio.Wave.PlaybackState.Paused)
			{
				inSound.Play();
			}
			ControlledSounds.Add(new NAudioSoundToControl
			{
				Duration = fadeInDuration,
				StartVolume = 0,
				EndVolume = endvolume,
				sound = inSound,
				StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
			});
		}

		public static SoundEffectInstance PlayLoopingSoundWithFadeIn(string EventName, double fadeInDuration, float volume = -1)
		{
			if (eventsAndSounds.ContainsKey(EventName))
			{
				// The sound starts silent and the controller raises it to volume, or to the
				// event's own Volume when volume is -1.
				SoundEffectInstance loopingSound = eventsAndSounds[EventName].PlayLoopingSoundAtZeroVolume();
				if (loopingSound != null)
				{
					LoopingSounds.Add(loopingSound);
					ControlledSounds.Add(new SoundToControl
					{
						Duration = fadeInDuration,
						StartVolume = loopingSound.Volume,
						EndVolume = volume != -1 ? volume : eventsAndSounds[EventName].Volume,
						Sound = loopingSound,
						StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
					});
				}
				return loopingSound;
			}
			BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
			return null;
		}

		public static void SetInteriorLerp(float interiorLerp)
		{
			SoundManager.interiorLerp = interiorLerp;
		}

		public static void Update(bool reverb)
		{
			AttemptReverb = reverb;
			// Runs backward so RemoveAt does not shift entries still to visit; a controller that
			// returns false has finished its fade.
			for (int i = ControlledSounds.Count - 1; i >= 0; i--)
			{
				if (!ControlledSounds[i].Update())
				{
					ControlledSounds.RemoveAt(i);
				}
			}

			// Pan and volume of every tracked sound are recomputed before stopped instances are
			// disposed below.
			foreach (var trackedSound in PlayingSoundsToDispose)
				trackedSound.Update();

			for (int i = PlayingSoundsToDispose.Count - 1; i >= 0; i--)
			{
				if (PlayingSoundsToDispose[i].Instance.State == SoundState.Stopped)
				{
					PlayingSoundsToDispose[i].Instance.Dispose();
					PlayingSoundsToDispose.RemoveAt(i);
				}
			}

			for (int i = delayStarts.Count - 1; i >= 0; i--)
			{
				// A start queued at UpdateFrames 100 with delayStart 5 fires on the first Update
				// at frame 105 or later. Positioned ones go through PlayTracked, the rest through
				// Play with no delay, so they are not queued again.
				if (delayStarts[i].frame + delayStarts[i].delayStart <= BaseGame.UpdateFrames)
				{
					if (delayStarts[i].position.HasValue)
						PlayTracked(delayStarts[i].EventName, delayStarts[i].position, delayStarts[i].volume, delayStarts[i].pitch);
					else
						Play(delayStarts[i].EventName, delayStarts[i].volume, delayStarts[i].pitch);

					delayStarts.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// True only when a controller on this sound fades to 0; a fade-in to a non-zero volume
		/// gives false.
		/// </summary>
		public static bool IsSoundFading(NAudioContainer inSound)
		{
			foreach (var item in ControlledSounds)
			{
				if (item.UsingThisSound(inSound))
					if (item.EndVolume == 0)
						return true;
			}
			return false;
		}

		public static bool IsSoundFading(SoundEffectInstance inSound)
		{
			foreach (var item in ControlledSounds)
			{
				if (item.Sound == inSound)
					if (item.EndVolume == 0)
						return true;
			}
			return false;
		}

		/// <summary>
		/// Stops each controller's sound, forgets all fades, then stops the looping and tracked
		/// sounds too.
		/// </summary>
		public static void StopAllControlledSounds()
		{
			for (int i = 0; i < ControlledSounds.Count; i++)
			{
				ControlledSounds[i].Stop();
			}
			ControlledSounds.Clear();
			StopLoopingSounds();
		}

		/// <summary>
		/// Stops and disposes the instance and forgets it, so the caller must not use it
		/// afterwards.
		/// </summary>
		public static void StopLoopingSound(SoundEffectInstance sound)
		{
			sound.Volume = 0;
			sound.Stop();
			sound.Dispose();
			if (LoopingSounds.Contains(sound))
			{
				LoopingSounds.Remove(sound);
			}
		}

		/// <summary>
		/// Loopers already stopped are left undisposed. Every tracked sound is stopped and disposed
		/// whatever its state, and both lists are emptied.
		/// </summary>
		public static void StopLoopingSounds()
		{
			foreach (SoundEffectInstance effect in LoopingSounds)
			{
				if (effect.State != SoundState.Stopped)
				{
					effect.Stop();
					effect.Dispose();
				}
			}

			foreach (var trackedSound in PlayingSoundsToDispose)
			{
				trackedSound.Instance.Stop();
				trackedSound.Instance.Dispose();
			}

			LoopingSounds.Clear();
			PlayingSoundsToDispose.Clear();
		}

		private static List<SoundLogEntry> LogEntries = new List<SoundLogEntry>();

		/// <summary>
		/// Draws the latest log entries 30 pixels apart from ypos downward. With 20 entries it
		/// starts at max(0, 20 - 12 - 1) = 7 and draws 13 lines.
		/// </summary>
		public static void DrawOverview(BaseGame game, int ypos)
		{
			int totalLinesDisplay = 12;
			for (int i = Math.Max(0, LogEntries.Count - totalLinesDisplay - 1); i < LogEntries.Count; i++)
			{
				game.DrawStyledString(LogEntries[i].ToString(), new Vector2(10, ypos), TextStyleEnum.OUTLINED);
				ypos += 30;
			}
		}

		public static void PrintLastSFXEntries(int count)
		{
			// With 20 entries and count 5 this prints indices 14 through 19, six entries.
			for(int i = Math.Max(0, LogEntries.Count - count - 1); i < LogEntries.Count; i++)
			{
				LogEntries[i].Print();
			}
		}
		
		/// <summary>
		/// Picks the interior or exterior scaling in TrackedSound: Auto asks the game state, and
		/// Both applies neither.
		/// </summary>
		public enum Modes
		{
			Auto,
			Interior,
			Exterior,
			Both
		}

		public enum Types
		{
			SoundEffect,
			Ambience
		}

		/// <summary>
		/// Couples a playing instance to an optional world position. Volume holds the base level,
		/// and Update derives Instance.Volume and Pan from it each frame.
		/// </summary>
		public class TrackedSound
		{
			public SoundEffectInstance Instance;
			public Vector2? Position;

			public float Volume;

			private Modes mode;
			private Types type;
			private bool interior;
			private bool exterior;

			public TrackedSound(SoundEffectInstance instance, Vector2? position = null, Modes mode = Modes.Auto, Types type = Types.SoundEffect)
			{
				Init(instance, position, mode, type);
			}

			public void Init(SoundEffectInstance instance, Vector2? position = null, Modes mode = Modes.Auto, Types type = Types.SoundEffect)
			{
				// Auto mode: the game state's override forces interior, otherwise a position
				// decides interior or exterior, and with no position neither scaling applies.
				// Update runs at the end so the first pan and volume are set at once.
				if (Instance != null && Instance.State == SoundState.Playing) Instance.Stop();

				this.mode = mode;
				this.type = type;
				Instance = instance;
				Position = position;
				Volume = instance.Volume;

				switch (mode)
				{
					case Modes.Interior:
						interior = true;
						exterior = false;
						break;
					case Modes.Exterior:
						interior = false;
						exterior = true;
						break;
					case Modes.Both:
						interior = false;
						exterior = false;
						break;
					case Modes.Auto:
						if (BaseGame.gameInstance.currentGameState.OverrideIsPositionInterior())
						{
							interior = true;
							exterior = false;
						}
						else if (position.HasValue)
						{
							interior = BaseGame.gameInstance.currentGameState.IsPositionInterior(position.Value);
							exterior = !interior;
						}
						else
						{
							interior = false;
							exterior = false;
						}
						break;
				}

				Update();
			}

			public void Update()
			{
				if (Position.HasValue)
				{
					// Divides the horizontal offset from the camera centre by 1000: a sound 500
					// units to the right gets pan 0.5, and beyond 1000 units it clamps to 1.
					Instance.Pan = MathHelper.Clamp(((Position.Value.X - BaseGame.CameraWindowRect.Center.X) / (700 + 300)), -1, 1);
					Volume = MathHelper.Clamp(Volume, 0, 1);

					// Full volume within 350 units of the camera centre, falling linearly to 0 at
					// 1050 units; at 700 units the factor is 1.5 - 1 = 0.5.
					var distanceVolume = MathHelper.Clamp(1.5f - (Vector2.Distance(BaseGame.CameraWindowRect.Center.ToVector2(), Position.Value) / 700f), 0, 1);

					if (!float.IsNaN(distanceVolume))
					{
						// Interior sounds scale with interiorLerp and exterior ones with its
						// complement, each clamped to 0.1..0.9, so this factor alone neither
						// silences a sound nor leaves it at full strength.
						if (interior) Instance.Volume = Volume * distanceVolume * MathHelper.Clamp(interiorLerp, 0.1f, 0.9f);
						else if (exterior) Instance.Volume = Volume * distanceVolume * MathHelper.Clamp(1 - interiorLerp, 0.1f, 0.9f);
						else Instance.Volume = Volume * distanceVolume;
					}
				}
				else
					Instance.Volume = MathHelper.Clamp(Volume, 0, 1);
			}
		}

		/// <summary>
		/// A queued play; frame is the UpdateFrames value at queue time, and the start is due
		/// delayStart frames later.
		/// </summary>
		private struct DelayStarts
		{
			public string EventName;
			public float volume;
			public float pitch;
			public int frame;
			public int delayStart;
			public Vector2? position;
			public bool Finished { get; private set; }

			public DelayStarts(string EventName, Vector2? position = null, float volume = 1, float pitch = 0, int delayStart = 0)
			{
				this.EventName = EventName;
				this.volume = volume;
				this.pitch = pitch;
				this.delayStart = delayStart;
				this.position = position;

				frame = BaseGame.UpdateFrames;
				Finished = false;
			}
		}
	}
}
