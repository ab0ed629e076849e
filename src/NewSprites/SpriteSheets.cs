/*
 * Loads every sprite sheet and loose image into shared static lookups, then draws sprites from
 * them. Init must run first. It reads the JSON sheets from the handmade, generated and seasonal
 * folders and configures each frame. It then builds per-type id arrays from numeric frame names,
 * links seasonal variants, applies origins, wraps folders of single images and sets emissions,
 * adding to BaseGame.LoadProgress_Old as it goes. Lookups go by group and name or by id and
 * SpriteTypes. The id-based draw and source methods fall back to BaseGame.allSprites when no frame
 * holds that id, and all drawing goes through the SpriteBatch captured by Init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace MonoProtoFramework.NewSprites
{
    public static class SpriteSheets
    {
        /// <summary>
        /// Step added to BaseGame.LoadProgress_Old. Init adds it nine times (three sheet passes
        /// plus six later steps), so 9 × 10 = 90, which matches Load_Max.
        /// </summary>
        private const int LoadAmount = 10;
        public const int Load_Max = 90;


        /// <summary>
        /// Captured by Init and used by every draw helper here. It is null until Init runs, and the
        /// AutoReloadedTexture2D Draw overloads load textures on this device.
        /// </summary>
        public static GraphicsDevice GraphicsDevice;
        public static SpriteBatch SpriteBatch;

        /// <summary>
        /// Image names from every JSON sheet meta plus every file name from the image folders,
        /// appended in load order. Duplicates are kept.
        /// </summary>
        public static List<string> TextureNamesUsed { private set; get; } = new List<string>();

        /// <summary>
        /// Linear scan that matches when either string contains the other. A full path such as
        /// Graphics/SpriteSheets/HandMade/tiles.png matches the stored name tiles.png, and a short
        /// fragment matches any longer stored name that contains it.
        /// </summary>
        public static bool IsInTextureList(string fullPath)
        {
            foreach (string textureName in TextureNamesUsed)
            {
                if (fullPath.Contains(textureName) || textureName.Contains(fullPath))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Holds only the JSON sheets, kept so the second pass in Init can fill SpritesById. Sheets
        /// built from single images are not added here.
        /// </summary>
        private static List<SpriteSheet> sheets;
        /// <summary>
        /// Maps group name to frame name to frame. GetSpriteFrame, HasSpriteFrame, GetSource and
        /// the string draw overloads index it directly.
        /// </summary>
        public static Dictionary<string, Dictionary<string, SpriteFrame>> SpritesByName;

        /// <summary>
        /// Lookup filled by AddToDictionary for frames whose sheet type is Seasonal, kept apart
        /// from SpritesByName. LoadSeasonTextureList reads it to attach seasonal variants.
        /// </summary>
        private static
            Dictionary<string, Dictionary<string, SpriteFrame>> seasonSprites;


        public static Dictionary<int, AutoReloadedTexture2D> SourceTextures { get; private set; }
        /// <summary>
        /// Indexed by numeric frame name. Slots with no frame of that number stay null, which
        /// HasSpriteFrame treats as missing.
        /// </summary>
        public static Dictionary<SpriteTypes, SpriteFrame[]> SpritesById { get; private set; }

        /// <summary>
        /// Called once per game 
        /// </summary>
        /// <param name="graphicsDevice">Currently running game's graphicsDevice</param>
        /// <param name="spriteBatch">Currently running game's spriteBatch</param>
        public static void Init(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            GraphicsDevice = graphicsDevice;
            SpriteBatch = spriteBatch;
            sheets = new List<SpriteSheet>();
            SpritesByName = new Dictionary<string, Dictionary<string, SpriteFrame>>();
            seasonSprites = new Dictionary<string, Dictionary<string, SpriteFrame>>();
            string pathAuto = "Graphics/SpriteSheets/Generated/";
            string pathCustom = "Graphics/SpriteSheets/HandMade/";
            string pathSeasonal = "Graphics/SpriteSheets/Seasonal/";
            int MaxCustom=0;
            int MaxAuto=0;
            
            // One pass per SpriteTypes value 0, 1 and 2. Custom and Auto map to their own folders
            // and any other value to the seasonal folder, and each pass adds LoadAmount once.
            for (var t = 0; t < 3; t++)
            {
                SpriteTypes ct=(SpriteTypes)t;
                DirectoryInfo directory =
                    new DirectoryInfo(ct==SpriteTypes.Custom? pathCustom:ct==SpriteTypes.Auto?pathAuto:pathSeasonal);
                foreach (FileInfo file in directory.GetFiles("*.json"))
                {
                    BaseGame.LoadDebugMessage="Loading "+file.Name;
                    JsonSerializerSettings settings = new JsonSerializerSettings();
                    SpriteSheet spriteSheet = JsonConvert.DeserializeObject<SpriteSheet>(File.ReadAllText(file.FullName));
                    // The texture path is the sheet's folder plus meta.image, so the image file
                    // must sit beside its JSON file.
                    spriteSheet.AutoReloadTexture = new AutoReloadedTexture2D(directory.FullName + spriteSheet.meta.image, false);
                    // The type is set before any frame is configured. AddToDictionary picks the
                    // seasonal or main dictionary from frame.Sheet.type.
                    spriteSheet.type = ct;
                    sheets.Add(spriteSheet);
                    BaseGame.assetManager.AddAsset(spriteSheet.AutoReloadTexture);
                    TextureNamesUsed.Add(spriteSheet.meta.image);
                    foreach (SpriteFrame frame in spriteSheet.frames)
                    {
                        frame.Configure(spriteSheet);
                        // Only frames whose names parse as integers count toward the array sizes.
                        // With names 0, 3 and 7 across the Auto sheets, MaxAuto ends at 7.
                        if (int.TryParse(frame.Name, out int i))
                        {
                            switch (ct)
                            {
                                case SpriteTypes.Auto:
                                    MaxAuto = Math.Max(MaxAuto, i);
                                    break;
                                case SpriteTypes.Custom:
                                    MaxCustom = Math.Max(MaxCustom, i);
                                    break;
                            }
                        }
                    }
                }
                switch (t)
                {
                    case 0:
                        BaseGame.LoadProgress_Old += LoadAmount;
                        break;
                    case 1:
                        BaseGame.LoadProgress_Old += LoadAmount;
                        break;
                    case 2:
                    
                        BaseGame.LoadProgress_Old += LoadAmount;
                        break;
                }
            }

            // Only Auto and Custom get ID arrays. Any lookup under SpriteTypes.Old throws
            // KeyNotFoundException. LoadOrigins checks for the key before indexing.
            SpritesById = new Dictionary<SpriteTypes, SpriteFrame[]>();
            // Length is the largest numeric name plus one so an id can index directly. MaxAuto 7
            // gives eight slots, and in that example 1, 2, 4, 5 and 6 stay null.
            SpritesById.Add(SpriteTypes.Auto,new SpriteFrame[MaxAuto+1]);
            SpritesById.Add(SpriteTypes.Custom,new SpriteFrame[MaxCustom+1]);


            // Second pass, run once the arrays are sized. Seasonal sheets are skipped so their
            // numeric names never enter SpritesById, and a numeric name repeated within one type
            // leaves the later sheet's frame in the slot.
            foreach (SpriteSheet spriteSheet in sheets)
            {
                foreach (SpriteFrame frame in spriteSheet.frames)
                {
                    if (int.TryParse(frame.Name, out int i))
                    {
                        if (spriteSheet.type != SpriteTypes.Seasonal)
                                SpritesById[spriteSheet.type][i] = frame;
                    }
                }
            }

            BaseGame.LoadProgress_Old += LoadAmount;
            // Runs after the sheet loop because it looks up groups in SpritesByName and
            // seasonSprites.
            LoadSeasonTextureList();
            LoadOrigins();
            LoadSourceImageIDs();
            LoadFolderOfImages("Graphics/FullScreens");
            BaseGame.LoadProgress_Old += LoadAmount;
            LoadFolderOfImages("Graphics/Color Grading");
            BaseGame.LoadProgress_Old += LoadAmount;
            LoadFolderOfImages("Graphics/Intro");
            BaseGame.LoadProgress_Old += LoadAmount;
            LoadFolderOfImages("Graphics/Singles/Cooking_Chopping");
            LoadFolderOfImages("Graphics/Singles/Combat_Monsters");
            LoadFolderOfImages("Graphics/Singles/Map");
            LoadFolderOfImages("Graphics/Singles/Effects");
            BaseGame.LoadProgress_Old += LoadAmount;
            // Runs after the single-image folders, so their frames in SpritesByName are walked
            // too.
            SetEmissions();
            Animation.Load();
            PaletteSwapperManager.Load();
            BaseGame.LoadProgress_Old += LoadAmount;
        }
        

        
        /// <summary>
        /// Passes each frame in SpritesByName its group key and that group's whole dictionary.
        /// </summary>
        private static void SetEmissions()
        {
            foreach (var group in SpritesByName)
            {
                foreach (var pair in group.Value)
                {
                    pair.Value.SetEmissionIfExists(group.Key,group.Value);
                }
            }
        }

        /// <summary>
        /// Reads DataPath/SeasonTextures.txt, one line per group. Field 0 names a SpritesByName
        /// group and field i+1 names the seasonal group for the i-th Seasons value. For a line
        /// trees|treesSpring|treesSummer, each frame in trees gets season 0 from treesSpring and
        /// season 1 from treesSummer when those groups hold a frame of the same name, and otherwise
        /// the frame itself. A missing file does nothing.
        /// </summary>
        private static void LoadSeasonTextureList()
        {
            var path=Path.Combine(BaseGame.DataPath, "SeasonTextures.txt");
            if (File.Exists(path))
            {
                using (var reader = new StreamReader(path))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var textureInfo = line.Split('|');
                        // An unknown base group raises a red banner and skips the line rather than
                        // throwing.
                        if (!SpritesByName.ContainsKey(textureInfo[0]))
                        {
                            BaseGame.AddBanner("Not found setup for sprite sheet named "+textureInfo[0],Color.Red);
                            continue;
                        }
                        if (textureInfo.Length != 0)
                        {
                            foreach (var pair in SpritesByName[textureInfo[0]])
                            {
                                for (var i = 0; i < (textureInfo.Length-1); i++)
                                {
                                    // The fallback works per frame name, so a seasonal group
                                    // lacking one frame still leaves that frame with every season
                                    // set to itself.
                                    if (seasonSprites.ContainsKey(textureInfo[i+1]) &&
                                        seasonSprites[textureInfo[i+1]].ContainsKey(pair.Key))
                                    {
                                        pair.Value.SetSeasonal((Seasons)i,
                                            seasonSprites[textureInfo[i+1]][pair.Key]);
                                    }
                                    else
                                        pair.Value.SetSeasonal((Seasons)i, SpritesByName[textureInfo[0]][pair.Key]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps every file in the folder, with no extension filter, as a one-frame SingleImage
        /// sheet whose texture loads from the folder path. The frame name is the folder's own name
        /// plus the file name without .png, so Graphics/Intro/logo.png becomes Intro/logo. These
        /// sheets are not kept in sheets, so they never get numeric ids.
        /// </summary>
        private static void LoadFolderOfImages(string folder)
        {
            DirectoryInfo folderDir = new DirectoryInfo(folder);
            foreach (FileInfo file in folderDir.GetFiles())
            {
                TextureNamesUsed.Add(file.Name);
                SpriteSheet spriteSheet = new SpriteSheet()
                {
                    AutoReloadTexture = new AutoReloadedTexture2D(folderDir.FullName + "/" + file.Name, true),
                    meta = new Meta(){image=file.Name},
                    type = SpriteTypes.SingleImage,
                    frames = new SpriteFrame[]
                    {
                        new SpriteFrame()
                        {
                            filename = folderDir.Name+"/"+file.Name.Replace(".png",""),
                            Origin=Vector2.Zero,
                        }
                    }
                };
                
                // Configure runs before SetFrameFullImage, matching the JSON path where every
                // frame is configured with its sheet.
                spriteSheet.frames[0].Configure(spriteSheet);
                spriteSheet.frames[0].SetFrameFullImage();
            }
        }

        /// <summary>
        /// Same wrapping as LoadFolderOfImages, applied to one texture the caller has already
        /// built. The frame name uses texture.FilePath instead of the folder name, and the file
        /// name is not added to TextureNamesUsed.
        /// </summary>
        internal static void AddSingleTexture(AutoReloadedTexture2D texture)
        {
            SpriteSheet spriteSheet = new SpriteSheet()
            {
                AutoReloadTexture = texture,
                meta = new Meta() { image = texture.FileName },
                type = SpriteTypes.SingleImage,
                frames = new SpriteFrame[]
                {
                    new SpriteFrame()
                    {
                        filename = texture.FilePath+"/"+texture.FileName.Replace(".png", ""),
                        Origin=Vector2.Zero,
                    }
                }
            };

            spriteSheet.frames[0].Configure(spriteSheet);
            spriteSheet.frames[0].SetFrameFullImage();
        }   
        

        /// <summary>
        /// Creates the group on first use. Dictionary.Add throws ArgumentException when the group
        /// already holds that name, so names must be unique within a group of the same dictionary.
        /// </summary>
        internal static void AddToDictionary(SpriteFrame frame, string group, string name)
        {
            var targetDictionary = frame.Sheet.type == SpriteTypes.Seasonal ? seasonSprites : SpritesByName;
            if (!targetDictionary.ContainsKey(group))
            {
                targetDictionary.Add(group,new Dictionary<string, SpriteFrame>());
            }
            targetDictionary[group].Add(name,frame);
        }

        /// <summary>
        /// Without returnNullIfMissing, a missing group or name throws KeyNotFoundException. With
        /// it, either miss returns null.
        /// </summary>
        public static SpriteFrame GetSpriteFrame(string group, string name,bool returnNullIfMissing=false)
        {
            if (returnNullIfMissing)
                if (!SpritesByName.ContainsKey(group) || !SpritesByName[group].ContainsKey(name))
                    return null;
            return SpritesByName[group][name];
        }

        public static bool HasSpriteFrame(int id, SpriteTypes type)
        {
            // Checks the type key, then the upper bound, then non-negative, and only then indexes.
            // Any id out of range, unknown type or null slot therefore returns false instead of
            // throwing.
            return SpritesById.ContainsKey(type) && SpritesById[type].Length>id && id>=0 && SpritesById[type][id] != null ;
        }

        public static bool HasSpriteFrame(string group, string name)
        {
            if (SpritesByName.ContainsKey(group))
                if (SpritesByName[group].ContainsKey(name))
                    return true;
            return false;
        }

        /// <summary>
        /// Has no checks. A missing type key throws KeyNotFoundException, an id outside the array
        /// throws IndexOutOfRangeException, and a hole returns null; call HasSpriteFrame first when
        /// unsure.
        /// </summary>
        public static SpriteFrame GetSpriteFrame(int id, SpriteTypes type)
        {
            return SpritesById[type][id];
        }

        private static void LoadSourceImageIDs()
        {
            

        }

        /// <summary>
        /// Line i of origins.txt holds an x,y origin for Old id i, and lines with no such frame are
        /// skipped without being split. File.ReadAllLines throws when the file is missing, which
        /// aborts Init.
        /// </summary>
        private static void LoadOrigins()
        {
            string[] origins = File.ReadAllLines("Graphics/SpriteSheets/origins.txt");
            for (int i = 0; i < origins.Length; i++)
            {

                if (HasSpriteFrame(i, SpriteTypes.Old))
                {
                    string[] split = origins[i].Split(',');
                    SpritesById[SpriteTypes.Old][i].Origin =
                        new Vector2(UtilityFunctions.ParseFloat(split[0]), UtilityFunctions.ParseFloat(split[1]));
                }
            }
        }

        /// <summary>
        /// 0 maps to no flip, 1 to horizontal and 2 to vertical. Every other byte (3 to 255) maps
        /// to both flips combined.
        /// </summary>
        public static SpriteEffects ByteToSpriteEffect(byte byteEffect)
        {
            
            switch (byteEffect)
            {
                case 0:
                    return SpriteEffects.None;
                case 1:
                    return SpriteEffects.FlipHorizontally;
                case 2:
                    return SpriteEffects.FlipVertically;
                default:
                    return SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally;
            }
        }

        public static SpriteEffects BoolToFlipHorizontally(bool horizontal)
        {
            return horizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
        }

    
        /// <summary>
        /// Uses the frame's Frame rectangle when one exists. Otherwise Auto ids go through
        /// BaseGame.allSprites.GetExpandedSprite, Old ids below the legacy list count read that
        /// list directly, and everything else returns Rectangle.Empty.
        /// </summary>
        public static Rectangle GetSource(int id, SpriteTypes type)
        {
            if (HasSpriteFrame(id, type))
            {                
                return SpritesById[type][id].Frame;
            }
            else
            {
                if (type == SpriteTypes.Auto)
                {
                    return BaseGame.allSprites.GetExpandedSprite(id).sourcerect;
                }
                else if (type == SpriteTypes.Old
                         && BaseGame.allSprites.sprites.Count > id)
                {
                    return BaseGame.allSprites.sprites[id].sourcerect;
                }

                
                    return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown group or name.
        /// </summary>
        public static Rectangle GetSource(string group, string name)
        {
            return SpritesByName[group][name].Frame;
        }

      
        /// <summary>
        /// Draws a SpriteFrame that has a defined Source (of possible),
        /// Will also use missing spriteframe function if valid id is passed
        /// <remarks>
        /// source = rectangle(x and y relative to spriteframe); width and height can be larger than 
        /// </remarks>
        /// </summary>
        public static void DrawPartialFrame(int id, SpriteTypes type, Rectangle location, Color color,
            Rectangle relativePartialSource,
            float rotation = 0f,
            Vector2? origin = null,
            SpriteEffects spriteEffect = SpriteEffects.None, SeasonEnum season = SeasonEnum.NONE, bool tryAlts = true,
            bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null)
        {
            // A frame from SpritesById wins. The null-conditional call only repeats the null check
            // that HasSpriteFrame has already made.
            if (HasSpriteFrame(id, type))
            {
              SpritesById[type][id]?.DrawPartial(location, color, relativePartialSource, rotation, origin,
                  spriteEffect, tryAlts, relativePartialSourcePercent, cropInLTRB);
            }
            else
            {
                Sprite sprite = null;

                // Falls back to the legacy BaseGame.allSprites list: Auto and ForceOld use the
                // expanded sprite, and Old is bounds-checked against the list count. This fallback
                // draws the sprite's whole sourcerect stretched into location.
                if (type == SpriteTypes.Auto || type==SpriteTypes.ForceOld)
                {
                    sprite = BaseGame.allSprites.GetExpandedSprite(id);
                }
                else if (type == SpriteTypes.Old
                         && BaseGame.allSprites.sprites.Count > id)
                {
                    sprite = BaseGame.allSprites.sprites[id];
                }

                // A texture index of -1 from GetSpriteTexture means there is no texture, so
                // nothing is drawn.
                if (sprite != null && (BaseGame.GetSpriteTexture(sprite) != -1))
                {
                    Vector2 a = origin ?? Vector2.Zero;
                    SpriteBatch.Draw(
                        BaseGame.backgroundtextures[BaseGame.GetSpriteTexture(sprite)],
                        location,
                        sprite.sourcerect,
                        color,
                        rotation,
                        a,
                        spriteEffect, 0f);
                }
            }
        }
        /// <summary>
        /// Draws a SpriteFrame that has a defined Source (of possible),
        /// Will also use missing spriteframe function if valid id is passed
        /// <remarks>
        /// this draws with a source equal to Frame*new Point(2), if you want natural size subtract 50%(or -.5 direct) from both x and y of source to center
        /// then set the width and height to half as well
        /// </remarks>
        /// </summary>
        public static void DrawFrame(int id, SpriteTypes type, Rectangle location, Color color,
            float rotation = 0f,
            Vector2? origin = null,
            SpriteEffects spriteEffect = SpriteEffects.None, SeasonEnum season = SeasonEnum.NONE, bool tryAlts = true,
            Rectangle? relativePartialSource=null,
            bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null)
        {
            if (HasSpriteFrame(id, type))
            {
                SpritesById[type][id]?.Draw(location, color, rotation, origin,
                    spriteEffect, tryAlts, relativePartialSource, relativePartialSourcePercent, cropInLTRB);
            }
            else
            {
                // Checked before the type branch, so an expanded sprite whose OverallImageIndex is
                // 0 ends the call for every type, not just Auto.
                if(BaseGame.allSprites.GetExpandedSprite(id).OverallImageIndex==0)
                    return;
                Sprite sprite = null;

                if (type == SpriteTypes.Auto || type==SpriteTypes.ForceOld)
                {
                    sprite = BaseGame.allSprites.GetExpandedSprite(id);
                }
                else if (type == SpriteTypes.Old
                         && BaseGame.allSprites.sprites.Count > id)
                {
                    sprite = BaseGame.allSprites.sprites[id];
                }

                if (sprite != null && (BaseGame.GetSpriteTexture(sprite) != -1))
                {
                    // Only the Size of relativePartialSource is used, anchored at the sprite's own
                    // source location. A sourcerect of (32,64,16,16) with a partial of (4,4,8,8)
                    // gives (32,64,8,8).
                    if (relativePartialSource != null)
                    {
                        Vector2 a = origin ?? Vector2.Zero;
                        SpriteBatch.Draw(
                            BaseGame.backgroundtextures[BaseGame.GetSpriteTexture(sprite)],
                            location,
                            new Rectangle(sprite.sourcerect.Location,((Rectangle)relativePartialSource).Size),
                            color,
                            rotation,
                            a,
                            spriteEffect, 0f);
                    }
                    else
                    {
                        Vector2 a = origin ?? Vector2.Zero;
                        SpriteBatch.Draw(
                            BaseGame.backgroundtextures[BaseGame.GetSpriteTexture(sprite)],
                            location,
                            sprite.sourcerect,
                            color,
                            rotation,
                            a,
                            spriteEffect, 0f);
                    }
                }
            }
        }

        static Color GetYuckyFlash()
        {
            
            return Color.White;
        }


        /// <summary>
        /// Draws a SpriteFrame that has a defined Source (of possible),
        /// <remarks>
        /// this draws with a source equal to Frame*new Point(2), if you want natural size subtract 50%(or -.5 direct) from both x and y of source to center
        /// then set the width and height to half as well
        /// </remarks>
        /// </summary>
        public static void DrawFrame(string group, string name, Rectangle location, Color color,
            float rotation = 0f,
            Vector2? origin = null,
            SpriteEffects spriteEffect = SpriteEffects.None, bool tryAlts = true,
            Rectangle? relativePartialSource=null,
            bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null)
        {
            

                // Indexes SpritesByName directly, so an unknown group or name throws
                // KeyNotFoundException. The ?. only skips a null stored frame.
                SpritesByName[group][name]?.Draw(location, color, rotation, origin,
                    spriteEffect, tryAlts, relativePartialSource, relativePartialSourcePercent, cropInLTRB);
        }
        /// <summary>
        /// Draws a SpriteFrame using standard frame size based off of pivot,
        /// </summary>
        public static void DrawFrame(string group, string name, Point location, Color color,
            float rotation = 0f,
            Vector2? origin = null,
            SpriteEffects spriteEffect = SpriteEffects.None, bool tryAlts = true,
            Rectangle? relativePartialSource=null,
            bool relativePartialSourcePercent = false, Rectangle? cropInLTRB = null)
        {
                // Converts the Point to a Vector2, so the frame's position-based Draw is used
                // rather than the rectangle one.
                SpritesByName[group][name]?.Draw(location.ToVector2(), color, rotation, origin,
                    spriteEffect, tryAlts, relativePartialSource, relativePartialSourcePercent, cropInLTRB);
        }
        
        /// <summary>
        /// Draws a SpriteFrame that has a defined Source (of possible),
        /// Will also use missing spriteframe function if valid id is passed
        /// <remarks>
        /// this draws with frame size
        /// </remarks>
        /// </summary>
        public static void DrawFrame(int id, SpriteTypes type, Vector2 location, Color color,
            float rotation = 0f,
            Vector2? origin = null,
            SpriteEffects spriteEffect = SpriteEffects.None, bool tryAlts = true,
            Rectangle? relativePartialSource=null,
            Rectangle? cropInLTRB = null)
        {
            // The frame path always passes false for relativePartialSourcePercent.
            if (HasSpriteFrame(id, type))
            {
                SpritesById[type][id]?.Draw(location, color, rotation, origin,
                    spriteEffect, tryAlts, relativePartialSource, false, cropInLTRB);
            }
            else
            {
                Sprite sprite = null;

                // Unlike the rectangle overloads, only Auto falls back to the expanded sprite. The
                // fallback draws at natural source size with no rotation, origin or flip.
                if (type == SpriteTypes.Auto)
                {
                    sprite = BaseGame.allSprites.GetExpandedSprite(id);
                }
                else if (type == SpriteTypes.Old
                         && BaseGame.allSprites.sprites.Count > id)
                {
                    sprite = BaseGame.allSprites.sprites[id];
                }

                if (sprite != null && (BaseGame.GetSpriteTexture(sprite) != -1))
                {
                    
                    SpriteBatch.Draw(
                        BaseGame.backgroundtextures[BaseGame.GetSpriteTexture(sprite)],
                        location,
                        sprite.sourcerect,
                        color
                        );
                }
            }
        }
        /// <summary>
        /// Picks the draw origin from the frame: Default uses Offset, Pivot uses PivotPX, Middle
        /// uses half of SourceSize minus Offset, and BottomMiddle uses the bottom centre minus
        /// Offset. With SourceSize (32,48) and Offset (2,4), Middle gives (14,20) and BottomMiddle
        /// gives (16,48)-(2,4) = (14,44). Any other value keeps Vector2.Zero.
        /// </summary>
        public static void BasicDrawFrame(string group,
            string name,
            Vector2 position,
            SpriteBatch spriteBatch,
            Color color, float rotation, Vector2 scale, SpriteEffects spriteEffect,
            Origins origin)
        {
            Vector2 originPut=Vector2.Zero;
            var frame = SpritesByName[group][name];
            switch (origin)
            {
                case Origins.Default:
                    originPut = frame.Offset;
                    break;
                case Origins.Pivot:
                    originPut = frame.PivotPX;
                    break;
                case Origins.Middle:
                    originPut = frame.SourceSize.ToVector2()/2-frame.Offset;
                    break;
                case Origins.BottomMiddle:
                    // Point division is integer, so an odd width of 33 gives 16 for the centre.
                    originPut = (frame.SourceSize/new Point(2,1)).ToVector2()-frame.Offset;
                    break;
                default:
                    break;
            }
            frame.Draw(position,spriteBatch,color,rotation,originPut,scale,spriteEffect);
        }

        /// <summary>
        /// Same lookup without origin selection; the caller's origin goes straight to the frame.
        /// </summary>
        public static void BasicDrawFrame(string group,
            string name, 
            Vector2 position, 
            SpriteBatch spriteBatch, 
            Color color, float rotation, Vector2 scale, SpriteEffects spriteEffect,
            Vector2 origin)
        {
            var frame = SpritesByName[group][name];
            frame.Draw(position,spriteBatch,color,rotation,origin,scale,spriteEffect);
        }


        /// <summary>
        /// Thin wrappers over the shared SpriteBatch. Like any SpriteBatch.Draw, they need Init to
        /// have run and a Begin call in progress.
        /// </summary>
        public static void Draw(Texture2D texture, Vector2 position, Color color)
        {
            SpriteBatch.Draw(texture,position,color);
        }
        public static void Draw(Texture2D texture, Rectangle position, Color color)
        {
            SpriteBatch.Draw(texture,position,color);
        }
        public static void Draw(Texture2D texture, Rectangle position, Rectangle source, Color color)
        {
            SpriteBatch.Draw(texture,position,source,color);
        }
        /// <summary>
        /// Loads the texture on first use. CanLoad is set before Load, so a texture not yet loaded
        /// is loaded on the GraphicsDevice from Init before drawing.
        /// </summary>
        public static void Draw(AutoReloadedTexture2D texture, Vector2 position, Color color)
        {
            if (!texture.IsLoaded())
            {
                texture.CanLoad = true;
                texture.Load(GraphicsDevice);
            }
            SpriteBatch.Draw(texture,position,color);
        }
        public static void Draw(AutoReloadedTexture2D texture, Rectangle position, Color color)
        {
            if (!texture.IsLoaded())
            {
                texture.CanLoad = true;
                texture.Load(GraphicsDevice);
            }
            SpriteBatch.Draw(texture,position,color);
        }
        public static void Draw(AutoReloadedTexture2D texture, Vector2 position, Rectangle source, Color color)
        {
            if (!texture.IsLoaded())
            {
                texture.CanLoad = true;
                texture.Load(GraphicsDevice);
            }
            SpriteBatch.Draw(texture,position,source,color);
        }
        public static void Draw(AutoReloadedTexture2D texture, Rectangle location, Rectangle source, Color color)
        {
            if (!texture.IsLoaded())
            {
                texture.CanLoad = true;
                texture.Load(GraphicsDevice);
            }
            SpriteBatch.Draw(texture,location,source,color);
        }
    }

}
