/*
 * Builds NAudioContainer objects by decoding an mp3, ogg or wav source and optionally wrapping it
 * in LoopStream for endless playback. The decoded audio is routed through WaveChannel32 for volume
 * and used to initialise a WaveOutEvent. Both overloads register the finished container in
 * NAudioMusicManager.ContainersToDispose so it can be released later. Any exception is swallowed.
 * The stream overload then leaves the caller's container unfilled, and the filename overload
 * returns an empty container whose ValidAudioFileLoaded is false.
 */
using System;
using System.Collections.Concurrent;
using MonoProtoFramework;

namespace MonoProtoFramework.Audio
{
    public class NAudioLoader
    {
        /// <summary>
        /// File-based load with looping forced on.
        /// </summary>
        public static NAudioContainer SetupSoundLooping ( string filename, float volume, bool isMp3 )
        {
            return SetupSound( filename, volume, isMp3, true );
        }

        public static void SetupSound ( NAudioContainer musicContainer, System.IO.Stream stream, AudioFileType audiofiletype )
        {
            try
            {
                NAudio.Wave.WaveOutEvent waveOut = new NAudio.Wave.WaveOutEvent();

                // Clamps the stored device index to the last available device. Example: with 3
                // devices and a stored ID of 5, device 2 is used. The default of -1 stays -1,
                // which NAudio treats as the default mapper device.
                waveOut.DeviceNumber = Math.Min( NAudio.Wave.WaveOut.DeviceCount - 1, NAudioMusicManager.AudioDeviceID );
                NAudio.Wave.WaveStream pcmStream = null;
                // Picks the decoder from the declared file type. The stream must already be
                // positioned at the start of the encoded data.
                switch ( audiofiletype )
                {
                    case AudioFileType.mp3:
                        pcmStream = new NAudio.Wave.Mp3FileReader( stream );
                        break;
                    case AudioFileType.ogg:
                        pcmStream = new NAudio.Vorbis.VorbisWaveReader( stream );
                        break;
                    case AudioFileType.wav:
                        pcmStream = new NAudio.Wave.WaveFileReader( stream );
                        break;
                }

                NAudio.Wave.WaveChannel32 loopStream = null;
                // Looping comes from the container, set by the caller before loading. LoopStream
                // sits beneath WaveChannel32 so the volume applies to every repeat.
                if ( musicContainer.Looping == LoopingState.FULL_LOOPING )
                {
                    LoopStream repeat = new LoopStream( pcmStream );
                    loopStream = new NAudio.Wave.WaveChannel32( repeat, musicContainer.InitialVolume, 0 );
                }
                else
                {
                    // WaveChannel32 gets the starting volume and a pan of 0, which is centre.
                    loopStream = new NAudio.Wave.WaveChannel32( pcmStream, musicContainer.InitialVolume, 0 );
                }
                waveOut.Init( loopStream );
                 // The container receives pcmStream, not the LoopStream, so ResetToStart and
                 // HasMusicFinished work on the underlying reader's position.
                 musicContainer.SetupSound( loopStream, waveOut, pcmStream, stream );
                // Reached only when every earlier step succeeded.
                NAudioMusicManager.ContainersToDispose.Add( musicContainer );
            }
            catch ( System.Exception )
            {
            }
        }

        /// <summary>
        /// isMp3 takes precedence. Otherwise a name containing ".wav" is used as given and any
        /// other name gets ".ogg" appended. Every path is under "Audio" via PlatformPath.
        /// </summary>
        public static NAudioContainer SetupSound ( string filename, float volume, bool isMp3, bool isLooping = false )
        {
            try
            {
                NAudio.Wave.WaveOutEvent waveOut = new NAudio.Wave.WaveOutEvent();

                NAudio.Wave.WaveStream pcmStream = null;
                if ( isMp3 )
                {
                    pcmStream = new NAudio.Wave.Mp3FileReader( UtilityFunctions.PlatformPath("Audio\\" + filename + ".mp3") );
                }
                else if ( filename.Contains( ".wav" ) )
                {
                    pcmStream = new NAudio.Wave.AudioFileReader( UtilityFunctions.PlatformPath("Audio\\" + filename) );
                }
                else
                {
                    pcmStream = new NAudio.Vorbis.VorbisWaveReader( UtilityFunctions.PlatformPath("Audio\\" + filename + ".ogg") );
                }

                NAudio.Wave.WaveChannel32 loopStream = null;
                if ( isLooping )
                {
                    LoopStream repeat = new LoopStream( pcmStream );
                    loopStream = new NAudio.Wave.WaveChannel32( repeat, volume, 0 );

                }
                else
                {
                    loopStream = new NAudio.Wave.WaveChannel32( pcmStream, volume, 0 );
                }
                waveOut.Init( loopStream );
                // Volume comes from the argument here and InitialVolume stays at its default.
                // Looping is recorded from the flag.
                NAudioContainer containerToSet = new NAudioContainer() { VolumeControl = loopStream, WaveOut = waveOut, wavStream = pcmStream, FileName = filename, Looping = isLooping ? LoopingState.FULL_LOOPING : LoopingState.NO_LOOPING };
                containerToSet.Init();
                NAudioMusicManager.ContainersToDispose.Add( containerToSet );
                return containerToSet;
            }
            catch ( System.Exception )
            {
                // Returned on any failure so callers always get a container. Its WaveOut is null,
                // so Play, Pause and Stop do nothing.
                return new NAudioContainer() { FileName = filename };
            }
        }
    }
}
