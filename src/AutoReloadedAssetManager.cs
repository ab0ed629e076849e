/*
 * Loads file-backed textures and sound effects onto the graphics device and reloads any whose file
 * has changed on disk when the game window regains focus. The manager keeps a list of assets.
 * LoadContent loads every loadable one at startup, while LoadAssets loads unloaded ones a few at a
 * time under a time budget. When the manager loads an asset it stores the file's last-write time
 * in FileWriteDate, and game_Activated compares against that value to decide what to reload.
 * Texture loads add to the shared static UsedMemoryInMB estimate and the static Timespent
 * stopwatch.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    public class AutoReloadedAssetManager : DrawableGameComponent
    {
        /// <summary>
        /// When true, each texture load writes a line to the image-loading log and prints its path.
        /// </summary>
        public static bool DetailImagesLoaded = true;
        /// <summary>
        /// Running estimate at 4 bytes per pixel; every texture load adds to it, reloads of the
        /// same file included.
        /// </summary>
        public static double UsedMemoryInMB = 0;
        /// <summary>
        /// Started and stopped around each texture Load, so it accumulates total texture load time
        /// across all loads.
        /// </summary>
        public static Stopwatch Timespent = new Stopwatch();

        private readonly List<AutoReloadedAsset> assets = new List<AutoReloadedAsset>();
        private bool loaded = false;
        public bool Loaded
        {
            get { return loaded; }
        }

        public ReadOnlyCollection<AutoReloadedAsset> Assets { get; private set; }
        /// <summary>
        /// A float because loaded sounds count as 0.1 each; see RefreshLoadedCount.
        /// </summary>
        public float LoadedCount { get; private set; }

        public AutoReloadedAssetManager(Game game)
            : base(game)
        {
            Assets = new ReadOnlyCollection<AutoReloadedAsset>(assets);
            // Subscribing here makes a return of window focus trigger the changed-file check in
            // game_Activated.
            game.Activated += new EventHandler<EventArgs>(game_Activated);
        }

        /// <summary>
        /// Returns true when the list is empty.
        /// </summary>
        public bool AreAssetsLoaded()
        {
            for (int i = 0; i < assets.Count; i++)
            {
                if (!assets[i].IsLoaded())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Duplicates are ignored. An asset added after LoadContent has run is loaded immediately
        /// instead of waiting.
        /// </summary>
        public void AddAsset(AutoReloadedAsset asset)
        {
            if (assets.Contains(asset)) return;
            assets.Add(asset);
            if (loaded)
            {
                asset.FileWriteDate = File.GetLastWriteTime(UtilityFunctions.PlatformPath(asset.FilePath));
                asset.Load(GraphicsDevice);
            }
            RefreshLoadedCount();
        }
        /// <summary>
        /// Weighted count: each loaded texture adds 1, each loaded sound 0.1, other asset types
        /// nothing; e.g. 3 loaded textures and 5 loaded sounds give 3.5.
        /// </summary>
        public void RefreshLoadedCount()
        {
            LoadedCount = 0;
            foreach (AutoReloadedAsset asset in Assets)
            {
                if (asset.IsLoaded())
                {
                    if (asset is AutoReloadedTexture2D)
                        LoadedCount++;
                    else if (asset is AutoReloadedSoundEffect)
                    {
                        LoadedCount+=.1f;
                    }
                }
            }            
        }
        /// <summary>
        /// Does not unload the asset or update LoadedCount.
        /// </summary>
        public bool RemoveAsset(AutoReloadedAsset asset)
        {
            return assets.Remove(asset);
        }

        /// <summary>
        /// Only assets with CanLoad set are loaded. A failing load is retried twice more, and a
        /// third failure throws with the file name wrapping the last exception, which ends the loop
        /// for the remaining assets.
        /// </summary>
        protected override void LoadContent()
        {
            Stopwatch stopwatch=new Stopwatch();
            stopwatch.Start();
            foreach (AutoReloadedAsset asset in Assets)
            {
                try
                {
                    if (asset.CanLoad)
                    {
                        asset.FileWriteDate = File.GetLastWriteTime(UtilityFunctions.PlatformPath(asset.FilePath));
                        asset.Load(GraphicsDevice);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        asset.FileWriteDate = File.GetLastWriteTime(UtilityFunctions.PlatformPath(asset.FilePath));
                        asset.Load(GraphicsDevice);
                    }catch(Exception ex2)
                    {
                        try
                        {
                            asset.FileWriteDate = File.GetLastWriteTime(UtilityFunctions.PlatformPath(asset.FilePath));
                            asset.Load(GraphicsDevice);
                        }
                        catch (Exception ex3)
                        {
                            throw new Exception("Image File failed to load " + asset.FileName, ex3);
                        }
                    }
                }
                // Refreshed after each asset so LoadedCount reflects progress while loading.
                RefreshLoadedCount();
            }
            Command.Print("Memory used for loading images " + UsedMemoryInMB + "MB");
            // Set only after the loop, so AddAsset loads new assets on its own from here on.
            loaded = true;
            stopwatch.Stop();
            Console.WriteLine(String.Format("Load content {0}MB: ", UsedMemoryInMB) + stopwatch.ElapsedMilliseconds+"ms");
        }
        /// <summary>
        /// False until the first WriteInfo call in this process, so each run starts a new log file.
        /// </summary>
        static bool startedInfoFile = false;
        public static void WriteInfo(string line)
        {
            if (!Directory.Exists(BaseGame.LogPath))
                Directory.CreateDirectory(BaseGame.LogPath);
            string filepath = Path.Combine(BaseGame.LogPath, "ImageLoading.txt");
            // Appends only once this run has created the file. Append errors are swallowed, but
            // errors while creating the file propagate.
            if (File.Exists(filepath)&&startedInfoFile)
            {
                try
                {
                    using (StreamWriter w = File.AppendText(filepath))
                    {
                        w.WriteLine(DateTime.Now.ToShortTimeString() + " " + line);
                    }
                }
                catch (System.Exception ex)
                {
                }
            }
            else
            {
                using (StreamWriter w = File.CreateText(filepath))
                {
                    w.WriteLine(DateTime.Now.ToShortTimeString() + " " + line);
                }
                startedInfoFile = true;
            }
        }
        /// <summary>
        /// Skipped unless BaseGame reports Ready. An asset is reloaded only when its file time is
        /// newer than the stored one; e.g. stored 10:00 and saved 10:05 gives CompareTo &gt; 0.
        /// LoadedCount is not refreshed here, and load errors are not caught.
        /// </summary>
        private void game_Activated(object sender, EventArgs e)
        {
            if (BaseGame.LoadStatus != BaseGame.LoadStatuses.Ready)
                return;
            foreach (AutoReloadedAsset asset in Assets)
            {
                DateTime lastWrite = File.GetLastWriteTime(UtilityFunctions.PlatformPath(asset.FilePath));
                if (lastWrite.CompareTo(asset.FileWriteDate) > 0)
                {
                    asset.FileWriteDate = lastWrite;
                    asset.Load(GraphicsDevice);
                }
            }
        }
        /// <summary>
        /// Loads unloaded assets in list order, ignoring CanLoad, and returns once a load leaves
        /// more than 10 ms elapsed. The result counts assets passed before stopping. The asset
        /// whose load crossed the budget is not counted, even if it loaded.
        /// </summary>
        public int LoadAssets()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            int loadCount = 0;

            foreach (AutoReloadedAsset asset in Assets)
            {

                if (!asset.IsLoaded())
                {
                    
                    asset.Load(GraphicsDevice);


                    if (asset.IsLoaded())
                    {
                        RefreshLoadedCount();

                        // FileWriteDate is recorded only when the load succeeded.
                        asset.FileWriteDate = File.GetLastWriteTime(UtilityFunctions.PlatformPath(asset.FilePath));
                        Console.WriteLine("Memory used for loading images " + UsedMemoryInMB + "MB");

                    }                    
                    if (stopwatch.ElapsedMilliseconds>10){
                        return loadCount;
                    }
                }                    
                loadCount++;
            }
            return loadCount;
        }
    }

    

    public class AutoReloadedTexture2D : AutoReloadedAsset
    {

        public Texture2D Texture { get; private set; }
        /// <summary>
        /// With addSingleTexture, the texture registers with the sprite sheets and refreshes the
        /// manager's count, so BaseGame.assetManager must already exist. The texture itself is not
        /// loaded here.
        /// </summary>
        public AutoReloadedTexture2D(string file, bool addSingleTexture) : base(file)
        {
            if (addSingleTexture)
            {
                NewSprites.SpriteSheets.AddSingleTexture(this);
                BaseGame.assetManager.RefreshLoadedCount();
            }
        }
        
        public override void Load(GraphicsDevice graphicsDevice)
        {
            AutoReloadedAssetManager.Timespent.Start();
            if (AutoReloadedAssetManager.DetailImagesLoaded)
            {
                AutoReloadedAssetManager.WriteInfo("Loading "+FilePath+" - "+AutoReloadedAssetManager.UsedMemoryInMB);
                Command.Print(FilePath);
            }
            

            // A fixed set of file names goes through the alternative loader. Both paths read the
            // file with Texture2D.FromStream.
            if (HasAlphaToLoad())
            {
                Texture = LoadAlphaTextureFromFile(graphicsDevice, FilePath);
            }
            else
            {
                Texture = TextureFromFile(graphicsDevice, FilePath);
            }
            
            // Naming the texture after its path identifies it later.
            Texture.Name = FilePath;
            // Warns when either side exceeds 2048 pixels.
            if (Texture.Width > 2048 || Texture.Height > 2048)
            {
                BaseGame.AddBanner("High size texture found "+FilePath, Color.Red);
            }
            // e.g. 1024×1024×4 = 4,194,304 bytes, divided twice by 1024 gives 4.0 MB.
            AutoReloadedAssetManager.UsedMemoryInMB += Texture.Width*Texture.Height*4/1024d/1024d;
            AutoReloadedAssetManager.Timespent.Stop();
        }


        private bool HasAlphaToLoad()
        {
            return FileName == "LightTest.png" || FileName == "LanternFocusedLight.png" || FileName == "LanternFocusedDL.png" || FileName == "Vignette.png" ||  FileName == "HUD_Interact_Wheel_Arrow_Glow.png" || FileName == "Shadows.png";
        }

        private Texture2D LoadAlphaTextureFromFile(GraphicsDevice graphicsDevice, string filePath)
        {
            Texture2D texture = null;
            // The using block disposes the stream even if FromStream throws.
            using (System.IO.Stream titleStream = System.IO.File.OpenRead(UtilityFunctions.PlatformPath(filePath)))
            {
                texture = Texture2D.FromStream(graphicsDevice, titleStream);
            }
            return texture;
        }
        /// <summary>
        /// Lets the asset be passed wherever a Texture2D is expected; yields null before the first
        /// load.
        /// </summary>
        public static implicit operator Texture2D(AutoReloadedTexture2D tex)
        {
            return tex.Texture;
        }
        private Texture2D TextureFromFile(GraphicsDevice graphicsDevice, string path)
        {
            
            // Unlike the alternative loader, this stream is not closed if FromStream throws.
            Stream titleStream = System.IO.File.OpenRead(UtilityFunctions.PlatformPath(path));
            Texture2D rt = Texture2D.FromStream(graphicsDevice, titleStream );
            titleStream.Close();
            return rt;
        }

        /// <summary>
        /// Loaded means a Texture has been assigned, so a failed first load leaves this false.
        /// </summary>
        public override bool IsLoaded()
        {
            return Texture != null;
        }
    }

    public class AutoReloadedSoundEffect:AutoReloadedAsset
    {
        public SoundEffect SFX { get; private set; }

        public AutoReloadedSoundEffect(string file) : base(file) {
            // Set so that LoadContent loads sounds at startup.
            CanLoad = true;
        }
        public override string ToString()
        {
            return FileName;
        }
        /// <summary>
        /// The graphics device is unused; sounds are read straight from the file.
        /// </summary>
        public override void Load(GraphicsDevice device)
        {
            SFX = SoundEffectFromFile(FilePath);
        }

        public override bool IsLoaded()
        {
            return SFX != null;    
        }
        /// <summary>
        /// Yields null until the sound has loaded.
        /// </summary>
        public static implicit operator SoundEffect(AutoReloadedSoundEffect arse)
        {
            return arse.SFX;
        }
        private SoundEffect SoundEffectFromFile(string path)
        {

            Stream titleStream = System.IO.File.OpenRead(UtilityFunctions.PlatformPath(path));
            SoundEffect rt = SoundEffect.FromStream(titleStream);
            titleStream.Close();
            return rt;
        }
    }
}
