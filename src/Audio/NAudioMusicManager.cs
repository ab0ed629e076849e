/*
 * Stores all source audio in one package file and loads tracks from it on worker threads.
 * PackageMusic writes an Int32 count, then each file's name and Int64 length, then the file bytes
 * back to back. ReadHeaderInfo reads the same header and derives each track's absolute offset.
 * SetupCachedMusic creates a container per name and queues a MusicRequest. Update, polled each
 * frame, starts one thread for the head of the queue; LoadMusicIntoMemory copies that track into a
 * MemoryStream, hands it to NAudioLoader and dequeues it. The package stream and reader stay open
 * in static fields until Shutdown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Audio
{
    /// <summary>
    /// One header entry. Length is used when writing; ActualSize and Offset are filled when
    /// reading.
    /// </summary>
    class PackagedMusicInfo 
    {
        public string Filename;
        public string Filepath;
        public long Length;
        public int ActualSize;
        public long Offset;
    }
    public class NAudioMusicManager
    {
        /// <summary>
        /// Every container built by NAudioLoader is added here so that Shutdown and
        /// DisposeCachedAudio can release it.
        /// </summary>
        public static List<NAudioContainer> ContainersToDispose = new List<NAudioContainer>();
        /// <summary>
        /// Clamped against the available device count in NAudioLoader before use.
        /// </summary>
        public static int AudioDeviceID = -1;
        /// <summary>
        /// Keyed by the music name without its extension.
        /// </summary>
        public static Dictionary<string, NAudioContainer> CachedAudioMusic = new Dictionary<string, NAudioContainer>();
        static System.IO.FileStream FS;
        static BinaryReader br;
        /// <summary>
        /// Reassigned on each load; each container's decoder reads from the stream it was given.
        /// </summary>
        static MemoryStream ms;
        static List<PackagedMusicInfo> StoredMusicInfo;
        public static void PackageMusic ()
        {
            // FileMode.Create truncates any existing package.
            FileStream FS = new FileStream( GetPackageFilename(), FileMode.Create );
            BinaryWriter binaryWriter;
            try
            {
                binaryWriter = new BinaryWriter( FS );
            }
            catch ( IOException ex )
            {
                Console.WriteLine( ex.Message + "\n Cannot create file." );
                BaseGame.AddBanner( "Failed writing to file", Color.Red );
                return;
            }

            List<PackagedMusicInfo>  toPackage = GrabMusicToPackage();


            try
            {
                //Header info 
                binaryWriter.Write( toPackage.Count );
                //File info   
                for ( int i = 0; i < toPackage.Count; i++ )
                {
                    //Write Filename
                    binaryWriter.Write( toPackage[i].Filename );
                    //Write length
                    binaryWriter.Write( toPackage[i].Length );
                }
                //Write bytes
                for ( int i = 0; i < toPackage.Count; i++ )
                {
                    // Data follows in the same order as the header, with no padding, so offsets
                    // can be derived by summing lengths.
                    binaryWriter.Write( File.ReadAllBytes(toPackage[i].Filepath) );
                }
            }
            catch ( IOException ex )
            {
                Console.WriteLine( ex.Message + "\n Cannot write to file." );
                BaseGame.AddBanner( "Failed writing to file", Color.Red );
                return;
            }
            // Closing the writer also flushes and closes FS.
            binaryWriter.Close();
            BaseGame.AddBanner( "Packaged music" );
        }
        /// <summary>
        /// The first call for a name creates the container and queues its load. Later calls only
        /// rewind the existing container and ignore the other arguments.
        /// </summary>
        public static void SetupCachedMusic ( string MusicName, float initialvolume, LoopingState loopstate, OnEndVolumeZero onEndVolume, bool playonLoad = false )
        {
            if ( !CachedAudioMusic.ContainsKey( MusicName ) )
            {
                CachedAudioMusic.Add( MusicName, null );
                // The container is stored before the load is queued, so IsMusicReadyToPlay sees
                // the entry but returns false until loading finishes.
                CachedAudioMusic[MusicName] = new NAudioContainer() { InitialVolume = initialvolume, Looping = loopstate, actionOnZeroVolume = onEndVolume };
                // GetMusicID returns -1 for an unknown name. LoadMusicIntoMemory then skips the
                // load but still dequeues the request.
                if ( playonLoad )
                    PlayPackagedMusicThreaded( GetMusicID( MusicName ), CachedAudioMusic[MusicName] );
                else
                    GetPackagedMusicThreaded( GetMusicID( MusicName ), CachedAudioMusic[MusicName] );
            }
            else
            {
                CachedAudioMusic[MusicName].ResetToStart();
            }
        }

        /// <summary>
        /// Music has finished loading and can be played
        /// </summary>
        public static bool IsMusicReadyToPlay ( string MusicName )
        {
            // True only after the worker thread has run SetupSound, because that is where WaveOut
            // is assigned.
            return CachedAudioMusic.ContainsKey( MusicName ) && CachedAudioMusic[MusicName] != null && CachedAudioMusic[MusicName].ValidAudioFileLoaded;
        }

        public static void ClearCachedAudio ()
        {
            // Empties the dictionary without disposing any container.
            CachedAudioMusic.Clear();
        }

        /// <summary>
        /// Both unneeded music and the cache gets disposed
        /// </summary>
        public static void DisposeCachedAudio ()
        {
            // Containers with loaded audio are disposed and removed from ContainersToDispose
            // before that list is processed.
            foreach ( KeyValuePair<string, NAudioContainer> tocancel in CachedAudioMusic )
            {
                if ( tocancel.Value.ValidAudioFileLoaded )
                {
                    tocancel.Value.ManualDispose();
                }
            }
            // Disposes the remaining registered containers, such as those created directly through
            // NAudioLoader.
            foreach ( NAudioContainer container in ContainersToDispose )
            {
                container.Dispose();
            }
            ContainersToDispose.Clear();
            ClearCachedAudio();
        }

        private static List<PackagedMusicInfo> GrabMusicToPackage ()
        {
            List<PackagedMusicInfo> toPackage = new List<PackagedMusicInfo>();
            // The path is relative to the working directory and covers every file type in all
            // subdirectories. Files with the same name in different folders become separate
            // entries.
            List<string> fileList = Directory.GetFiles( "..\\..\\Audio", "*.*", SearchOption.AllDirectories ).ToList();
            for (int i = 0; i < fileList.Count; i ++)
            {
                toPackage.Add( new PackagedMusicInfo() { Filename = Path.GetFileName( fileList[i] ), Filepath = fileList[i], Length = new FileInfo(fileList[i]).Length } );
                // The limit exists because ReadHeaderInfo narrows lengths to int and reads each
                // track with a single ReadBytes call.
                if ( toPackage[i].Length > int.MaxValue )
                    throw new Exception( "File is too long to read in one go, this is currently unsupported" );
            }   
            return toPackage;
        }

        static string GetPackageFilename ()
        {
            return Path.Combine( BaseGame.SoundPath, "Audio.pkg" );
        }
        public static int GetMusicID ( string musicName )
        {
            // Opens the package and reads its header on the first lookup.
            if ( StoredMusicInfo == null )
                OpenPackageFileAndReadHeaderInfo();
            for ( int i = 0; i < StoredMusicInfo.Count; i++ )
            {
                // Only entries named exactly musicName plus ".ogg" match, and the first match
                // wins.
                if ( StoredMusicInfo[i].Filename == musicName+ ".ogg" )
                {
                    return i;
                }
            }
            return -1;
        }
        public static void PlayPackagedMusicThreaded ( int musicID, NAudioContainer musicContainer )
        {
            HandlePackagedMusicThreaded( new MusicRequest() { musicID = musicID, musicContainer = musicContainer, playOnLoad = true } );
        }

        public static void GetPackagedMusicThreaded ( int musicID, NAudioContainer musicContainer )
        {
            HandlePackagedMusicThreaded( new MusicRequest() { musicID = musicID, musicContainer = musicContainer, playOnLoad = false } );
        }

        static List<MusicRequest> MusicRequestQueue = new List<MusicRequest>();
        static bool HasActiveRequest = false;
        static void HandlePackagedMusicThreaded ( MusicRequest request)
        {
            // Opening on the calling thread means a missing package throws here, before anything
            // is queued.
            OpenPackageFileAndReadHeaderInfo();
            MusicRequestQueue.Add( request );
        }

        // Is called when we need to use the music file and make sure we open it before doing so
        static void OpenPackageFileAndReadHeaderInfo ()
        {
            try
            {
                 // A missing package is rebuilt from the source audio folder only while a debugger
                 // is attached.
                 if ( !File.Exists( GetPackageFilename() ) && System.Diagnostics.Debugger.IsAttached )
                {
                    PackageMusic();
                    BaseGame.AddBanner( "Music packaged" );
                }
                // Opened once and reused for every later load.
                if ( FS == null )
                {
                    FS = new FileStream( GetPackageFilename(), FileMode.Open );
                }
                // The header is read exactly once, when the reader is first created.
                if ( br == null )
                {
                    br = new BinaryReader( FS );
                    ReadHeaderInfo( br );


                }
            }
            catch ( IOException ex )
            {
                Console.WriteLine( ex.Message + "\n Cannot open file." );
                BaseGame.AddBanner( "Failed opening file", Color.Red );
                // The IOException is logged and replaced by a general Exception, so the caller
                // receives the failure.
                throw new Exception( "Can't open music file, have you got another instance of the game running?" );
            }
        }
        static void LoadMusicIntoMemory ( int musicID, NAudioContainer musicResult, bool playOnLoad )
        {
            // An out-of-range ID skips loading, but the request is still removed below so the
            // queue keeps moving.
            if ( musicID < StoredMusicInfo.Count && musicID >= 0 )
            {
                try
                {
                    ms = new MemoryStream();
                      // br wraps FS, so seeking FS moves the reader. Offsets are absolute
                      // positions in the package file.
                      FS.Position = StoredMusicInfo[musicID].Offset;
                    // The whole track is copied out, so decoding does not share the package stream
                    // with later loads.
                    ms.Write( br.ReadBytes( StoredMusicInfo[musicID].ActualSize ), 0, StoredMusicInfo[musicID].ActualSize );
                    // Rewound so the decoder starts at the first byte of the track.
                    ms.Position = 0;
                     musicResult.FileName = StoredMusicInfo[musicID].Filename;
                    // Packaged tracks are always decoded as ogg.
                    NAudioLoader.SetupSound( musicResult, ms, AudioFileType.ogg );
                    if ( playOnLoad )
                        musicResult.Play();
                }
                catch ( IOException ex )
                {
                    Console.WriteLine( ex.Message + "\n Cannot read from file." );
                    BaseGame.AddBanner( "Failed reading file", Color.Red );
                }
            }
            // Always removes index 0, the request Update started; only one request is active at a
            // time.
            MusicRequestQueue.RemoveAt( 0 );
            // Clearing the flag lets the next Update call start the following request.
            HasActiveRequest = false;
        }

        private static void ReadHeaderInfo ( BinaryReader br )
        {
            StoredMusicInfo = new List<PackagedMusicInfo>();
            // Example: a count of 2 with sizes 1000 and 500, and a header ending at byte 40, gives
            // offsets 40 and 1040.
            int total = br.ReadInt32();

            for ( int i = 0; i <  total; i++ )
            {
                string name = br.ReadString();
                // Stored as Int64 but narrowed to int; GrabMusicToPackage rejects longer files
                // when packaging.
                int length = (int)br.ReadInt64();
                StoredMusicInfo.Add( new PackagedMusicInfo() { Filename = name, ActualSize = length } );
            }

            // The first data byte directly follows the header.
            long initialoffset = br.BaseStream.Position;
            for ( int i = 0; i < total; i++ )
            {
                StoredMusicInfo[i].Offset = initialoffset;
                initialoffset += StoredMusicInfo[i].ActualSize;
            }
        }

        public static void Update ()
        {
            // Keeps only one load in flight, so FS, br and ms serve one request at a time.
            if ( !HasActiveRequest && MusicRequestQueue.Count > 0 )
            {
                HasActiveRequest = true;
                // The lambda reads MusicRequestQueue[0] when the thread runs. The head stays the
                // same until LoadMusicIntoMemory removes it.
                Thread thread = new Thread( () => LoadMusicIntoMemory( MusicRequestQueue[0].musicID, MusicRequestQueue[0].musicContainer, MusicRequestQueue[0].playOnLoad ) );
                thread.Start();
            }
        }

        public static void Shutdown ()
        {
            foreach ( NAudioContainer audio in ContainersToDispose )
            {
                audio.Dispose();
            }
            if ( br != null )
            {
                // Closing the reader also closes FS. Both fields are nulled so the next use
                // reopens the package.
                br.Close();
                br = null;
                FS = null;
            }
        }
    }

    /// <summary>
    /// One queued load: package index, target container, and whether to play once loaded.
    /// </summary>
    class MusicRequest
    {
        public int musicID;
        public NAudioContainer musicContainer;
        public bool playOnLoad;

    }
    
}
