/*
 * Abstract base for assets loaded from a file, keeping the file path, a write timestamp and a
 * CanLoad flag; subclasses supply Load and IsLoaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;

namespace MonoProtoFramework
{
    public abstract class AutoReloadedAsset
    {
        public bool CanLoad { get; set; }
        public string FilePath { get; private set; }
        public DateTime FileWriteDate { get; set; }

        /// <summary>
        /// Runs FilePath through UtilityFunctions.PlatformPath before the directory part is
        /// stripped.
        /// </summary>
        public string FileName { get { return Path.GetFileName(UtilityFunctions.PlatformPath(FilePath)); } }

        protected AutoReloadedAsset(string file)
        {
            FilePath = file;
        }

        public abstract void Load(GraphicsDevice graphicsDevice);
        public abstract bool IsLoaded();
    }
}
