/*
 * Wraps one loaded sound: the NAudio output device, the WaveChannel32 that carries its volume, and
 * the decoded wave stream. It also keeps the state used to restart finished music after a delay.
 * NAudioLoader fills the fields and then calls Init, which hooks PlaybackStopped so that Dispose
 * can wait briefly for the device to stop. Most members check WaveOut for null first, so a
 * container that failed to load does nothing and reports Stopped. CheckForIntervalLooping is meant
 * to be polled repeatedly and drives the restart timer through TimeMusicStoppedInSeconds.
 */
using System.IO;
using System.Threading;

namespace MonoProtoFramework.Audio
{
    public class NAudioContainer
    {
        public Stream baseStream;
        public NAudio.Wave.WaveChannel32 VolumeControl;
        public NAudio.Wave.WaveOutEvent WaveOut;
        public NAudio.Wave.WaveStream wavStream;
        public string FileName;
        public LoopingState Looping;
        public float InitialVolume;
        public OnEndVolumeZero actionOnZeroVolume = OnEndVolumeZero.DISPOSE;

        /// <summary>
        /// -2 means Play has never succeeded, which keeps interval looping off. -1 means playing or
        /// just restarted. Any other value is the game time, in seconds, when the end of the music
        /// was first noticed.
        /// </summary>
        private double TimeMusicStoppedInSeconds = -2;
        /// <summary>
        /// Static, so one delay in seconds applies to every container before
        /// CheckForIntervalLooping restarts finished music.
        /// </summary>
        public static double INTERVAL_BETWEEN_RESTART = 30;


        /// <summary>
        /// Starts signalled. Play resets it and the PlaybackStopped handler sets it again, so
        /// Dispose can wait for the device to report that it has stopped.
        /// </summary>
        private ManualResetEvent resetevent = new ManualResetEvent(true);
        public NAudio.Wave.PlaybackState PlayState
        {
            get { return ValidAudioFileLoaded ? WaveOut.PlaybackState : NAudio.Wave.PlaybackState.Stopped; }
        }

        public bool ValidAudioFileLoaded
        {
            get { return WaveOut != null; }
        }

        public void Play ()
        {
            if ( BaseGame.ShuttingDown )
                return;
            if ( WaveOut != null )
            {
                // Reset before starting, so a later Dispose waits for the stop event that belongs
                // to this playback.
                resetevent.Reset();
                try
                {
                    WaveOut.Play();
                    // Leaving the -2 state here arms CheckForIntervalLooping for this container.
                    TimeMusicStoppedInSeconds = -1;
                }
                catch ( System.Exception )
                {
                    // If Play throws, the device is stopped and the timer state stays as it was.
                    WaveOut.Stop();
                }
            }
        }

        public void Pause ()
        {
            if ( WaveOut != null )
            {
                WaveOut.Pause();
            }
        }

        public long GetPosition ()
        {
            return WaveOut.GetPosition();
        }

        public void Stop ()
        {
            if ( WaveOut != null )
            {
                WaveOut.Stop();
            }
        }

        public void ResetToStart ()
        {
            // Only rewinds the decoded stream; the playback state of the device is left alone.
            if ( wavStream != null )
                wavStream.Position = 0;
        }

        /// <summary>
        /// Stores the objects built by NAudioLoader and hooks the stop event. Init adds a handler
        /// on each call, so this is called once per container.
        /// </summary>
        internal void SetupSound ( NAudio.Wave.WaveChannel32 volumestream, NAudio.Wave.WaveOutEvent waveOut , NAudio.Wave.WaveStream waveStream, Stream stream )
        {
            VolumeControl = volumestream;
            WaveOut = waveOut;
            wavStream = waveStream;
            Init();
        }

        public void SetVolume ( float newVolume )
        {
            if ( VolumeControl != null )
                VolumeControl.Volume = newVolume;
        }

        public void ManualDispose ()
        {
            Dispose();
            // Removes the container from the shared list so later bulk disposal does not dispose
            // it a second time.
            NAudioMusicManager.ContainersToDispose.Remove( this );
        }

        public void Dispose ()
        {
            if ( !ValidAudioFileLoaded )
                return;
            // The device is stopped, then given up to 33 ms to raise PlaybackStopped, before the
            // streams it reads from are released.
            WaveOut.Stop();
            resetevent.WaitOne( 33 );
            // Release order is volume channel, then decoded stream, then device, then the optional
            // base stream.
            VolumeControl.Dispose();
            wavStream.Dispose();
            WaveOut.Dispose();
            if ( baseStream != null )
                baseStream.Dispose();
        }

        internal void Init ()
        {
            WaveOut.PlaybackStopped += new System.EventHandler<NAudio.Wave.StoppedEventArgs>( WaveOut_PlaybackStopped );
        }

        void WaveOut_PlaybackStopped ( object sender, NAudio.Wave.StoppedEventArgs e )
        {
            resetevent.Set();
        }

        public void CheckForIntervalLooping ( bool CanStart )
        {
            // Does nothing while the state is -2, so music that never started is never
            // auto-restarted.
            if ( TimeMusicStoppedInSeconds != -2 && HasMusicFinished() )
            {

                // The first poll after the music finishes records the time. Later polls compare
                // against that stored time.
                if ( TimeMusicStoppedInSeconds == -1 )
                {
                    TimeMusicStoppedInSeconds = BaseGame.gametime.TotalGameTime.TotalSeconds;
                }
                else if ( BaseGame.gametime.TotalGameTime.TotalSeconds >= TimeMusicStoppedInSeconds + INTERVAL_BETWEEN_RESTART & CanStart )
                {
                    // Example: the end is noticed at 100 s with an interval of 30. The first poll
                    // at or after 130 s with CanStart true rewinds and plays again.
                    ResetToStart();
                    Play();
                    TimeMusicStoppedInSeconds = -1;
                }
            }
        }

        public bool HasMusicFinished ()
        {
            // Counts as finished when the device reports Stopped or when the decoded stream sits
            // exactly at its length.
            return ValidAudioFileLoaded && ( PlayState == NAudio.Wave.PlaybackState.Stopped || wavStream.Position == wavStream.Length );
        }

        public bool IsAwaitingRestart ()
        {
            // Also true in the initial -2 state, not only while a restart timestamp is stored.
            return TimeMusicStoppedInSeconds != -1;
        }

        public string GetTimeBeforeRestart ()
        {
            // Example: stored 100, interval 30, now 112.5 gives "17.50". "N2" formats with two
            // decimals in the current culture.
            return ((TimeMusicStoppedInSeconds + INTERVAL_BETWEEN_RESTART) - BaseGame.gametime.TotalGameTime.TotalSeconds).ToString( "N2" );
        }
    }
}
