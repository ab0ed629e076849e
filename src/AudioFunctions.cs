/*
 * Plays audio files through NAudio. SetupSound and SetupSoundLooping open an mp3 or ogg under the
 * Audio folder, route it through a WaveChannel32 for volume (the looping variant adds a LoopStream
 * in between), and initialise a WaveOutEvent. They wrap the result in an NAudioContainer and
 * register it in a static list. The container forwards play, pause, stop and volume calls, and
 * Init must run so that PlaybackStopped releases the event that Dispose waits on. LoopStream
 * rewinds its source at the end and stops supplying data once BaseGame.ShuttingDown is set.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using NAudio.Vorbis;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MonoProtoFramework
{
    public class NAudioLoader
    {
        /// <summary>
        /// Both setup methods add every container they create here; only ManualDispose removes one,
        /// so calling Dispose directly leaves the entry in place.
        /// </summary>
        public static List<NAudioContainer> ContainersToDispose = new List<NAudioContainer>();
        /// <summary>
        /// The path is built as "Audio\\" + filename + extension, so "music" with isMp3 false opens
        /// Audio\music.ogg; any failure is reported through a banner and yields null, which callers
        /// must check.
        /// </summary>
        public static NAudioContainer SetupSound(string filename, float volume, bool isMp3)
        {
            try
            {
                WaveOutEvent outputDevice = new WaveOutEvent();

                WaveStream cachedFileReader = null;
                if (isMp3)
                {
                    cachedFileReader = new Mp3FileReader("Audio\\" + filename + ".mp3");
                }
                else
                {
                    cachedFileReader = new VorbisWaveReader("Audio\\" + filename + ".ogg");
                }// Just have it as a generic.

                // Pan is 0 (centre); this channel is the object SetVolume adjusts later.
                WaveChannel32 cachedVolumeControl = new WaveChannel32(cachedFileReader, volume, 0);


                outputDevice.Init(cachedVolumeControl);
                NAudioContainer container = new NAudioContainer { VolumeControl = cachedVolumeControl, WaveOut = outputDevice, wavReader = cachedFileReader, FileName = filename };
                // Hooks PlaybackStopped before the container is handed out, so the wait in Dispose
                // can be released.
                container.Init();
                ContainersToDispose.Add(container);
                return container;
            }
            catch (Exception ex)
            {
                BaseGame.AddBanner("Sound " + filename + " failed to setup " + ex.Message);
                return null;
            }
        }
        public static NAudioContainer SetupSoundLooping(string filename, float volume, bool isMp3)
        {
            try
            {
                WaveOutEvent outputDevice = new WaveOutEvent();
                WaveStream cachedFileReader = null;
                if (isMp3)
                {
                    cachedFileReader = new Mp3FileReader("Audio\\" + filename + ".mp3");
                }
                else
                {
                    cachedFileReader = new VorbisWaveReader("Audio\\" + filename + ".ogg");
                }// Just have it as a generic.
                // The container still stores the raw reader rather than the loop, so Dispose
                // reaches the file reader directly.
                LoopStream loop = new LoopStream(cachedFileReader);

                WaveChannel32 cachedVolumeControl = new WaveChannel32(loop, volume, 0);


                outputDevice.Init(cachedVolumeControl);
                NAudioContainer container = new NAudioContainer { VolumeControl = cachedVolumeControl, WaveOut = outputDevice, wavReader = cachedFileReader, FileName = filename };
                container.Init();
                ContainersToDispose.Add(container);
                return container;
            }
            catch (Exception ex)
            {
                BaseGame.AddBanner("Sound failed to setup:" + ex.Message);
                return null;
            }
        }
    }
    public class NAudioContainer
    {
        public WaveChannel32 VolumeControl;
        public WaveOutEvent WaveOut;
        public WaveStream wavReader;
        public string FileName;
        /// <summary>
        /// Starts signalled so Dispose does not wait when nothing was played; Play resets it and
        /// PlaybackStopped sets it again.
        /// </summary>
        ManualResetEvent resetevent = new ManualResetEvent(true);

        public PlaybackState PlayState { get { return WaveOut.PlaybackState; } }
        public void Play()
        {
            // During shutdown no new playback is started.
            if (BaseGame.ShuttingDown)
                return;
            if (WaveOut != null)
            {
                resetevent.Reset();
                WaveOut.Play();
            }
        }
        public void Pause()
        {
            WaveOut.Pause();
        }
        public long GetPosition()
        {
            return WaveOut.GetPosition();
        }
        public void Stop()
        {
            WaveOut.Stop();
        }
        public void SetVolume(float newVolume)
        {
            VolumeControl.Volume = newVolume;
        }
        /// <summary>
        /// Use this rather than Dispose when the container should also leave the static list.
        /// </summary>
        public void ManualDispose()
        {
            Dispose();
            NAudioLoader.ContainersToDispose.Remove(this);
        }
        public void Dispose()
        {
            WaveOut.Stop();
            // Bounded wait of 33 ms for the stopped event, so disposal continues even if the event
            // never arrives.
            resetevent.WaitOne(33);
            VolumeControl.Dispose();
            wavReader.Dispose();
            WaveOut.Dispose();
        }
        internal void Init()
        {
            WaveOut.PlaybackStopped += WaveOut_PlaybackStopped;
        }

        void WaveOut_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            resetevent.Set();
        }
    }

    // A stream that loops the track after the play position
    // reaches the end of the file
    public class LoopStream : WaveStream
    {
        private readonly WaveStream sourceStream;

        /// <summary>
        /// Creates a new Loop stream
        /// </summary>
        /// <param name="sourceStream">The stream to read from. Note: the Read method of this stream should return 0 when it reaches the end
        /// or else we will not loop to the start again.</param>
        public LoopStream(WaveStream sourceStream)
        {
            this.sourceStream = sourceStream;
        }

        public override WaveFormat WaveFormat
        {
            get { return sourceStream.WaveFormat; }
        }

        public override long Length
        {
            get
            {
                // A huge fixed length makes the looped stream look effectively endless to
                // consumers.
                return long.MaxValue / 32;
            }
        }

        public override long Position
        {
            get { return sourceStream.Position; }
            set { sourceStream.Position = value; }
        }

        /// <summary>
        /// Reporting no data once shutting down lets the output stop pulling from this stream.
        /// </summary>
        public override bool HasData(int count)
        {
            return !BaseGame.ShuttingDown;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {


            int totalBytesRead = 0;
            try
            {
                // Keeps reading until the requested count is filled, so one call can span the end
                // of the track and its restart.
                while (!BaseGame.ShuttingDown && totalBytesRead < count && sourceStream != null)
                {
                    int bytesRequired = count - totalBytesRead;
                    int bytesRead = sourceStream.Read(buffer, offset + totalBytesRead, bytesRequired);
                    // A short read means the source hit its end. For example, with count 4096 and
                    // only 1000 bytes returned, the position goes to 0 and the next pass asks for
                    // the remaining 3096.
                    if (bytesRead < bytesRequired && sourceStream != null)
                    {

                        sourceStream.Position = 0;


                    }
                    if (sourceStream != null)
                    {
                        // Also rewinds when a read ends exactly at the source length, which a
                        // short-read check alone would miss.
                        if (!(sourceStream.Position < sourceStream.Length))
                        {

                            sourceStream.Position = 0;

                        }
                    }

                    totalBytesRead += bytesRead;

                }
            }
            catch (Exception ex)
            {
                // Any exception makes the call report 0 bytes, even if some were already copied
                // into the buffer.
                return 0;
            }
            return totalBytesRead;
        }
        protected override void Dispose(bool disposing)
        {
            // The source reader is disposed together with the loop.
            sourceStream.Dispose();
            base.Dispose(disposing);
        }
    }
}
