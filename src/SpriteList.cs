/*
 * Loads, edits and saves a sprite catalogue: individual sprites, grid-based sprite sheets, tag
 * names, tile rectangle sets and tile stamps. LoadList deserializes the XML, and Setup must run
 * next, resolving each saved image index to a loaded texture, expanding every sheet into
 * expandedSprites and reading the stamp file. SaveList renumbers image indices and refreshes sheet
 * sizes before serializing, then writes stamps and the optional-image list to separate files.
 * Editing methods append to the lists and set SpriteListEditor.UnsavedChanges; sheet additions
 * expand at once so expandedSprites indices stay usable.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework
{
    public class SpriteList
    {
        private const string TILE_STAMP_EXTENSION = ".tilestamps";

        public List<Sprite> sprites { get; set; }
        public List<string> sourceimages { get; set; }
        public string filename { get; set; }
        public List<string> tagNames { get; set; }
        public List<TileRectSet> tileRects { get; set; }
        public List<TileRectSet> tileUIBoxes { get; set; }
        public List<CompactSpriteGenerator> compactSprites { get; set; }
        [XmlIgnore]
        public List<Sprite> expandedSprites { get; set; }
        [XmlIgnore]
        public List<TileStamp> TileStamps { get; set; }
        public List<string> TileStampTagNames { get; set; }

        [XmlIgnore]
        public HashSet<string> OptionalUpcomingImages = new HashSet<string>();

        public SpriteList()
        {
            sprites = new List<Sprite>();
            sourceimages = new List<string>();
            tagNames = new List<string>();
            tileRects = new List<TileRectSet>();
            tileUIBoxes = new List<TileRectSet>();
            TileStamps = new List<TileStamp>();
            compactSprites = new List<CompactSpriteGenerator>();
            expandedSprites = new List<Sprite>();
        }

        /// <summary>
        /// Writes the same XML as SaveList but skips the index renumbering, size refresh and the
        /// extra files.
        /// </summary>
        public void TestFilePopulate(string filename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(UtilityFunctions.PlatformPath(filename + ".xml"), settings))
            {
                deserializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Order matters: the image list is rebuilt and sheet sizes refreshed before serializing,
        /// so the saved indices and rectangles match the currently loaded textures.
        /// </summary>
        public void SaveList()
        {
            CleanUpSourceImageList();

            WriteCorrectImageSizes();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(UtilityFunctions.PlatformPath(filename + ".xml"), settings))
            {
                deserializer.Serialize(writer, this);
            }

            SaveTileStamps(filename);

            SaveOptionalUpcoming();
        }

        /// <summary>
        /// Overwrites the file with one image name per line, the format LoadOptionalUpcoming reads
        /// back.
        /// </summary>
        private void SaveOptionalUpcoming()
        {
            string filePath = Path.Combine(BaseGame.DataPath, "OptionalUpcomingImages.txt");
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                foreach (string item in OptionalUpcomingImages)
                {
                    writer.WriteLine(item);
                }
            }
        }

        /// <summary>
        /// Collects distinct names of tags used by the plain sprites, excluding those ValidTagName
        /// rejects, and sorts them; expanded sheet sprites are not scanned.
        /// </summary>
        internal List<string> GetSortedUsedTagNames()
        {
            List<string> returnList = new List<string>();

            HashSet<string> unsortedTagNames = new HashSet<string>();
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i].Tags != null)
                {
                    for (int j = 0; j < sprites[i].Tags.Count; j++)
                    {
                        if (ValidTagName(tagNames[sprites[i].Tags[j]]))
                            unsortedTagNames.Add(tagNames[sprites[i].Tags[j]]);
                    }
                }
            }

            returnList.AddRange(unsortedTagNames);
            returnList.Sort();

            return returnList;
        }

        private bool ValidTagName(string tag)
        {
            // Rejects the exact name "NotForUse" and any name starting with "Frameskip_".
            return tag != "NotForUse" && !tag.StartsWith("Frameskip_");
        }

        /// <summary>
        /// Sheets are re-measured from their textures so that GetSpriteCount and expansion use the
        /// real image size on the next load.
        /// </summary>
        private void WriteCorrectImageSizes()
        {
            foreach (CompactSpriteGenerator csg in compactSprites)
            {
                csg.sourcerect.Width = BaseGame.GetBackgroundTexture(csg.OverallImageIndex).Width;
                csg.sourcerect.Height = BaseGame.GetBackgroundTexture(csg.OverallImageIndex).Height;
            }
        }

        /// <summary>
        /// Finds the run of consecutive expanded sprites sharing the given sprite's image: X is the
        /// first index, Y the run length. With images [5,5,7,7,7,9] and newsprite 3, X becomes 2 at
        /// i=2, then at i=5 the image differs and Y=5-2=3. If the run reaches the end, Y is the
        /// remaining count.
        /// </summary>
        public Point GetCompactSpriteInfo(int newsprite)
        {
            Point result = new Point();
            int imageID = expandedSprites[newsprite].SourceImageID;
            for (int i = 0; i < expandedSprites.Count; i++)
            {
                if (expandedSprites[i].SourceImageID == imageID && result.X == 0)
                {
                    result.X = i;
                }
                if (result.X != 0)
                {
                    if (expandedSprites[i].SourceImageID != imageID)
                    {
                        result.Y = i - result.X;
                        break;
                    }
                }
            }
            if (result.Y == 0)
            {
                result.Y = expandedSprites.Count - result.X;
            }
            return result;
        }

        /// <summary>
        /// "All" is put first, so dropdown entry i corresponds to tagNames[i-1].
        /// </summary>
        public string[] GetTagNamesForDropdown()
        {
            List<string> tagNamesCopy = new List<string>(tagNames);
            tagNamesCopy.Insert(0, "All");
            return tagNamesCopy.ToArray();
        }

        /// <summary>
        /// Rebuilds sourceimages from the textures that sprites and sheets actually use, in
        /// first-use order, and rewrites each SourceImageID or SourceImageIndex to its new
        /// position. Images that nothing references drop out.
        /// </summary>
        private void CleanUpSourceImageList()
        {
            sourceimages.Clear();
            foreach (Sprite s in sprites)
            {
                if (!sourceimages.Contains(BaseGame.GetAutoReloadedTexture(s.OverallImageIndex).FileName))
                {
                    sourceimages.Add(BaseGame.GetAutoReloadedTexture(s.OverallImageIndex).FileName);
                }
                s.SourceImageID = sourceimages.IndexOf(BaseGame.GetAutoReloadedTexture(s.OverallImageIndex).FileName);
            }
            foreach (CompactSpriteGenerator csg in compactSprites)
            {
                if (!sourceimages.Contains(BaseGame.GetAutoReloadedTexture(csg.OverallImageIndex).FileName))
                {
                    sourceimages.Add(BaseGame.GetAutoReloadedTexture(csg.OverallImageIndex).FileName);
                }
                csg.SourceImageIndex = sourceimages.IndexOf(BaseGame.GetAutoReloadedTexture(csg.OverallImageIndex).FileName);
            }
        }

        /// <summary>
        /// p is compared against runtime texture indices, not sourceimages positions.
        /// </summary>
        public bool IsUsedForCompactedSprites(int p)
        {
            foreach (CompactSpriteGenerator csg in compactSprites)
            {
                if (csg.OverallImageIndex == p)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing file gives an empty list carrying the filename plus an on-screen error rather
        /// than an exception. Setup is not called here.
        /// </summary>
        public static SpriteList LoadList(string filename)
        {
            SpriteList theList;

            if (!File.Exists(UtilityFunctions.PlatformPath(filename + ".xml")))
            {
                BaseGame.AddTempText(new MovingText("Sprite List file " + filename + " not found", new Vector2(500, 100), TextDirection.DOWN, 2, FadeSetting.FADE_OUT, TextStyleEnum.ERROR));

                theList = new SpriteList();
                theList.filename = filename;
            }
            else
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                using (XmlReader reader = XmlReader.Create(UtilityFunctions.PlatformPath(filename + ".xml"), settings))
                {
                    BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.AllSprites, ReportSection.CreateReader);
                    theList = (SpriteList)deserializer.Deserialize(reader);
                    BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.AllSprites, ReportSection.Deserialise);
                }
            }

            theList.OptionalUpcomingImages = LoadOptionalUpcoming();

            return theList;
        }

        /// <summary>
        /// Each line becomes one entry; a missing file yields an empty set.
        /// </summary>
        private static HashSet<string> LoadOptionalUpcoming()
        {
            HashSet<string> result = new HashSet<string>();

            string filePath = Path.Combine(BaseGame.DataPath, "OptionalUpcomingImages.txt");
            if (File.Exists(filePath))
            {
                using (StreamReader stream = new StreamReader(filePath))
                {
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        result.Add(line);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// One shared serializer handles both loading and saving of the whole list.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(SpriteList));

        /// <summary>
        /// Clears and rebuilds every sheet in list order, so each expanded index is determined by
        /// the sheets before it.
        /// </summary>
        private void UncompactSprites()
        {
            expandedSprites.Clear();

            foreach (CompactSpriteGenerator csg in compactSprites)
            {
                UncompactSprite(csg, false);
            }
        }

        /// <summary>
        /// For a reserved block, adds FakeSprites zero-sized dead sprites. Otherwise walks the grid
        /// row by row; with cell 16 and gap 4, column j=0 starts at x=4 and j=1 at x=24, since one
        /// gap precedes every cell. The banner shows only when CompletedSetup is true.
        /// </summary>
        private void UncompactSprite(CompactSpriteGenerator item, bool CompletedSetup)
        {
            if (item.FakeSprites != -1)
            {
                for (int j = 0; j < item.FakeSprites; j++)
                {
                    this.expandedSprites.Add(new Sprite(new Rectangle(0, 0, 0, 0), item.OverallImageIndex));
                    this.expandedSprites[this.expandedSprites.Count - 1].SourceImageID = item.SourceImageIndex;
                    this.expandedSprites[this.expandedSprites.Count - 1].UID = this.expandedSprites.Count - 1;
                    this.expandedSprites[this.expandedSprites.Count - 1].Dead = true;
                    this.expandedSprites[this.expandedSprites.Count - 1].Type = SpriteTypes.Auto;
                }
                return;
            }
            int widthval = item.sourcerect.Width;
            int heightval = item.sourcerect.Height;
            for (int i = 0; i < heightval / (item.SpriteHeight + item.SpriteGap); i++)
            {
                for (int j = 0; j < widthval / (item.SpriteWidth + item.SpriteGap); j++)
                {
                    this.expandedSprites.Add(new Sprite(
                        new Rectangle(
                            j * (item.SpriteWidth + item.SpriteGap) + item.SpriteGap,
                            i * (item.SpriteHeight + item.SpriteGap) + item.SpriteGap,
                            item.SpriteWidth,
                            item.SpriteHeight),
                        item.OverallImageIndex));
                    this.expandedSprites[this.expandedSprites.Count - 1].SourceImageID = item.SourceImageIndex;

                    this.expandedSprites[this.expandedSprites.Count - 1].UID = this.expandedSprites.Count - 1;
                    this.expandedSprites[this.expandedSprites.Count - 1].Type = SpriteTypes.Auto;
                }
            }
            if (CompletedSetup)
            {
                BaseGame.AddBanner("Added " + (heightval / (item.SpriteHeight + item.SpriteGap)) * (widthval / (item.SpriteWidth + item.SpriteGap)) + " sprites");
            }
        }

        /// <summary>
        /// Returns "UNKNOWN" for an index outside the chosen list instead of throwing.
        /// </summary>
        public string GetFilenameForSprite(int sprite, bool expanded)
        {
            if (expanded)
            {
                if (sprite < expandedSprites.Count && sprite >= 0)
                {
                    return expandedSprites[sprite].GetTextureName();
                }
            }
            else
            {
                if (sprite < sprites.Count && sprite >= 0)
                {
                    return sprites[sprite].GetTextureName();
                }
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Returns the texture of the first reserved block, or 0 when there is none.
        /// </summary>
        internal int GetFakeSpriteImage()
        {
            for (int i = 0; i < compactSprites.Count; i++)
            {
                if (compactSprites[i].FakeSprites != -1)
                {
                    return compactSprites[i].OverallImageIndex;
                }
            }
            return 0;
        }

        private void SaveTileStamps(string filename)
        {
            Command.Print("Saving tilestamps");
            // Each stamp's ToString output is written as-is and overwrites the previous file.
            using (StreamWriter stream = new StreamWriter(UtilityFunctions.PlatformPath(filename + TILE_STAMP_EXTENSION)))
            {
                foreach (TileStamp ts in TileStamps)
                {
                    stream.WriteLine(ts.ToString());
                }
            }
        }

        /// <summary>
        /// Line format: a line starting "StampStart," begins a new stamp, a "Tags|" line passes its
        /// remainder to ReadTags, and any other line is a grid row numbered from 0 within the
        /// current stamp. A stamp is stored when the next one starts or when the file ends, so the
        /// file must open with a StampStart line.
        /// </summary>
        private void LoadTileStamps()
        {
            string s = UtilityFunctions.PlatformPath(filename + TILE_STAMP_EXTENSION);
            if (File.Exists(s))
            {
                using (StreamReader stream = new StreamReader(s))
                {
                    string line;
                    TileStamp currentStamp = null;
                    int addedRows = 0;
                    while ((line = stream.ReadLine()) != null)
                    {
                        if (line.StartsWith("StampStart,"))
                        {
                            if (currentStamp != null)
                            {
                                TileStamps.Add(currentStamp);
                            }
                            addedRows = 0;
                            currentStamp = new TileStamp(line);
                        }
                        else if (line.StartsWith("Tags|"))
                        {
                            currentStamp.ReadTags(line.Replace("Tags|", ""));
                        }
                        else
                        {
                            currentStamp.ReadInData(line, addedRows);
                            addedRows++;
                        }
                    }
                    if (currentStamp != null)
                    {
                        TileStamps.Add(currentStamp);
                    }
                }
            }
        }

        private bool IsNewTilestamp(TileStamp stamp)
        {
            for (int i = 0; i < TileStamps.Count; i++)
            {
                if (TileStamps[i].Equals(stamp))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Image indices must be resolved first because expansion copies OverallImageIndex into
        /// every expanded sprite.
        /// </summary>
        public void Setup()
        {
            SetupOverallImageIDs();

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.AllSprites, ReportSection.SetupImageIds);

            UncompactSprites();

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.AllSprites, ReportSection.SetupUncompact);

            LoadTileStamps();

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.AllSprites, ReportSection.LoadTileStamps);

            // Expanded sprites are made Auto where UncompactSprite makes them.
            foreach (Sprite s in sprites)
                s.Type = SpriteTypes.Custom;
        }

        /// <summary>
        /// If sourceimages is empty, each sprite's SourceImageID is taken as a direct texture index
        /// (it must be below TextureCount or an exception is thrown). The name list is then built
        /// from those textures and the ID rewritten to a position in it. Otherwise IDs are looked
        /// up via file name. Sheets are always resolved by name.
        /// </summary>
        private void SetupOverallImageIDs()
        {
            bool addSimpleImages = sourceimages.Count == 0;
            Dictionary<int, int> spriteImageToBackgroundTexture = new Dictionary<int, int>();

            if (!addSimpleImages)
            {
                PopulateSpriteImageToBackgroundTexture(spriteImageToBackgroundTexture);
            }

            for (int i = 0; i < sprites.Count; i++)
            {
                if (addSimpleImages)
                {
                    if (sprites[i].SourceImageID < BaseGame.TextureCount)
                    {
                        string fileName = (BaseGame.GetAutoReloadedTexture(sprites[i].SourceImageID)).FileName;

                        if (!sourceimages.Contains(fileName))
                        {
                            sourceimages.Add(fileName);
                        }
                        sprites[i].OverallImageIndex = sprites[i].SourceImageID;
                        sprites[i].SourceImageID = sourceimages.IndexOf(fileName);
                        sprites[i].UID = i;
                    }
                    else
                    {
                        throw new Exception("Not found source image: " + sprites[i].SourceImageID);
                    }

                }
                else
                {
                    sprites[i].OverallImageIndex = GetOverallImageIdxForSourceImage(spriteImageToBackgroundTexture, sprites[i].SourceImageID);
                    sprites[i].UID = i;
                }
            }
            for (int i = 0; i < compactSprites.Count; i++)
            {
                compactSprites[i].OverallImageIndex = GetOverallImageIdxForSourceImage(spriteImageToBackgroundTexture, compactSprites[i].SourceImageIndex);
            }
        }

        /// <summary>
        /// Maps sourceimages positions to texture indices by file name; Dictionary.Add throws if
        /// two loaded textures share a file name.
        /// </summary>
        private void PopulateSpriteImageToBackgroundTexture(Dictionary<int, int> spriteImageToBackgroundTexture)
        {
            for (int i = 0; i < BaseGame.TextureCount; i++)
            {
                int idx = sourceimages.IndexOf(BaseGame.GetAutoReloadedTexture(i).FileName);
                if (idx != -1)
                {
                    spriteImageToBackgroundTexture.Add(idx, i);
                }
            }
        }

        /// <summary>
        /// Unresolved images fall back to texture 0 in both branches; only the console message
        /// differs.
        /// </summary>
        private int GetOverallImageIdxForSourceImage(Dictionary<int, int> spriteImageToBackgroundTexture, int sourceimageID)
        {
            if (!spriteImageToBackgroundTexture.ContainsKey(sourceimageID))
            {
                //try again by going manually over the images (if a background image was reloaded)
                for (int j = 0; j < BaseGame.TextureCount; j++)
                {
                    // A match found by scanning is cached so later lookups for the same image skip
                    // the scan.
                    if (BaseGame.GetAutoReloadedTexture(j).FileName == sourceimages[sourceimageID])
                    {
                        spriteImageToBackgroundTexture.Add(sourceimageID, j);
                        break;
                    }
                }
            }

            //after the second attempt, check again
            if (!spriteImageToBackgroundTexture.ContainsKey(sourceimageID))
            {
                // Outside debug mode, images listed as optional upcoming are skipped silently.
                if (!BaseGame.IsDebugEnabled && OptionalUpcomingImages.Contains(sourceimages[sourceimageID]))
                {
                    return 0;
                }

                Command.Print("not found source image " + sourceimages[sourceimageID]);
                return 0;
            }

            return spriteImageToBackgroundTexture[sourceimageID];
        }

        /// <summary>
        /// Cells holding -1 are empty. Each stamp is reported at most once, because both loops stop
        /// at its first placeholder tile. Tiles are looked up through BaseGame.allSprites, not this
        /// instance.
        /// </summary>
        public void CheckForPlaceholderInTilestamps()
        {
            for (int i = 0; i < TileStamps.Count; i++)
            {
                bool isPlaceholder = false;
                for (int j = 0; j < TileStamps[i].Height; j++)
                {
                    for (int k = 0; k < TileStamps[i].Width; k++)
                    {
                        if (TileStamps[i].tileCollection[k, j] != -1
                            && BaseGame.GetAutoReloadedTexture(BaseGame.allSprites.GetExpandedSprite(TileStamps[i].tileCollection[k, j]).OverallImageIndex).FilePath.Contains("Placeholder"))
                        {
                            isPlaceholder = true;

                            Command.Print("Found placeholder in tilestamp " + i);
                            BaseGame.AddBanner("Placeholder tilestamp found", Color.Red);
                            break;
                        }
                    }
                    if (isPlaceholder)
                        break;
                }
            }
        }

        /// <summary>
        /// Reports every tile rect set for which ContainsPlaceholder is true.
        /// </summary>
        public void CheckForPlaceholderInBrushes()
        {
            for (int i = 0; i < tileRects.Count; i++)
            {
                if (tileRects[i].ContainsPlaceholder())
                {
                    Command.Print("Found placeholder in tilerect " + i);
                    BaseGame.AddBanner("Placeholder tilerect found", Color.Red);
                }
            }
        }

        /// <summary>
        /// A set counts as existing when its Count equals the selection's and it contains every
        /// selected sprite, so order does not matter. Only a new set marks unsaved changes; the
        /// return value is that set's index.
        /// </summary>
        internal int AddTileRectIfUniqueOrReturnIdx(HashSet<int> allSelectedSprites)
        {
            for (int i = 0; i < tileRects.Count; i++)
            {
                if (allSelectedSprites.Count != tileRects[i].Count)
                {
                    continue;
                }
                bool tileRectFound = true;
                foreach (int item in allSelectedSprites)
                {
                    if (!tileRects[i].Contains(item))
                    {
                        tileRectFound = false;
                        break;
                    }
                }
                if (tileRectFound)
                {
                    BaseGame.AddBanner("Existing Tile Rect Found");
                    return i;
                }
            }

            SpriteListEditor.UnsavedChanges = true;
            tileRects.Add(new TileRectSet(allSelectedSprites));
            return tileRects.Count - 1;
        }

        /// <summary>
        /// Same matching rule as AddTileRectIfUniqueOrReturnIdx, applied to tileUIBoxes.
        /// </summary>
        internal int AddTileUIBoxIfUniqueOrReturnIdx(HashSet<int> allSelectedSprites)
        {
            for (int i = 0; i < tileUIBoxes.Count; i++)
            {
                if (allSelectedSprites.Count != tileUIBoxes[i].Count)
                {
                    continue;
                }
                bool tileRectFound = true;
                foreach (int item in allSelectedSprites)
                {
                    if (!tileUIBoxes[i].Contains(item))
                    {
                        tileRectFound = false;
                        break;
                    }
                }
                if (tileRectFound)
                {
                    BaseGame.AddBanner("Existing Tile Rect Found");
                    return i;
                }
            }

            SpriteListEditor.UnsavedChanges = true;
            tileUIBoxes.Add(new TileRectSet(allSelectedSprites));
            return tileUIBoxes.Count - 1;
        }

        /// <summary>
        /// Returns the first set containing the tile, or -1.
        /// </summary>
        public int FindTileIdInTileRects(int tileID)
        {
            for (int i = 0; i < tileRects.Count; i++)
            {
                if (tileRects[i].sprites.Contains(tileID))
                {
                    return i;
                }
            }
            return -1;
        }

        internal void AddTileStamp(TileStamp newstamp)
        {
            TileStamps.Add(newstamp);
        }

        /// <summary>
        /// If the texture's name is not yet in sourceimages, SourceImageID is left as passed;
        /// CleanUpSourceImageList sets it on the next save.
        /// </summary>
        internal void SetupNewSprite(Sprite sprite)
        {
            string filename = BaseGame.GetAutoReloadedTexture(sprite.OverallImageIndex).FileName;
            if (sourceimages.Contains(filename))
            {
                sprite.SourceImageID = sourceimages.IndexOf(filename);
            }

            sprites.Add(sprite);
        }

        /// <summary>
        /// When a reserved block has strictly more slots than the new sheet yields, the sheet is
        /// inserted before it and the block shrinks by the same amount. For example, 100 reserved
        /// slots and a 10-sprite sheet leave 90 reserved, so later expanded indices keep their
        /// values after the full rebuild. Otherwise the sheet is appended and expanded on its own.
        /// </summary>
        internal void AddCompactSprite(CompactSpriteGenerator newSpriteGen)
        {
            int newSpriteCount = newSpriteGen.GetSpriteCount();
            bool replaced = false;

            for (int i = 0; i < compactSprites.Count; i++)
            {
                if (compactSprites[i].FakeSprites != -1 && newSpriteCount < compactSprites[i].FakeSprites)
                {
                    compactSprites[i].FakeSprites -= newSpriteCount;
                    compactSprites.Insert(i, newSpriteGen);

                    UncompactSprites();
                    replaced = true;
                    break;
                }
            }

            if (!replaced)
            {
                this.compactSprites.Add(newSpriteGen);
                UncompactSprite(newSpriteGen, true);
            }
        }

        /// <summary>
        /// Debug builds only: compares each sheet's stored size with its texture, records one error
        /// per mismatch and shows a single summary banner.
        /// </summary>
        public void CheckCompactImageSizes()
        {
            if (BaseGame.isDebugEnabled)
            {
                int errorCount = 0;
                foreach (CompactSpriteGenerator csg in compactSprites)
                {
                    int width = BaseGame.GetBackgroundTexture(csg.OverallImageIndex).Width;
                    int height = BaseGame.GetBackgroundTexture(csg.OverallImageIndex).Height;

                    if (csg.OverallImageIndex == 381) Command.Print("Found black cat");

                    if (width != csg.sourcerect.Width
                        || height != csg.sourcerect.Height)
                    {
                        BaseGame.RecordError("Unexpected size of image for uncompacting on image " + BaseGame.GetAutoReloadedTexture(csg.OverallImageIndex).FilePath);
                        errorCount++;
                    }
                }
                if (errorCount > 0) BaseGame.AddBanner(string.Format("{0} compact images of an unexpected size found", errorCount));
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside expandedSprites.
        /// </summary>
        public Sprite GetExpandedSprite(int correctSpriteIdx)
        {
            if (expandedSprites.Count > correctSpriteIdx && correctSpriteIdx > -1)
            {
                return expandedSprites[correctSpriteIdx];
            }
            return null;
        }

        /// <summary>
        /// Returns the index of the first stamp containing the sprite, or -1.
        /// </summary>
        public int GetStampFromTile(int spriteIdx)
        {
            for (int i = 0; i < TileStamps.Count; i++)
            {
                if (TileStamps[i].Contains(spriteIdx))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads from the plain sprites list; the index must be valid there.
        /// </summary>
        public List<string> GetTagsForSprite(int pickedSprite)
        {
            List<string> fullList = new List<string>();
            for (int j = 0; j < sprites[pickedSprite].Tags.Count; j++)
            {
                fullList.Add(tagNames[sprites[pickedSprite].Tags[j]]);
            }

            return fullList;
        }

        public bool ContainsTag(int spriteIdx, string tagName)
        {
            for (int i = 0; i < sprites[spriteIdx].Tags.Count; i++)
            {
                if (tagNames[sprites[spriteIdx].Tags[i]] == tagName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the number after the first "Animated_" tag, so "Animated_8" gives 8; a sprite
        /// without such a tag has 1 frame.
        /// </summary>
        public int GetAnimatedFrameCount(int sprite)
        {
            for (int i = 0; i < sprites[sprite].Tags.Count; i++)
            {
                if (tagNames[sprites[sprite].Tags[i]].StartsWith("Animated_"))
                {
                    return UtilityFunctions.ParseInt(tagNames[sprites[sprite].Tags[i]].Replace("Animated_", ""));
                }
            }
            return 1;
        }

        public void CheckDirectoriesForImagesThatShouldBeCompacted(List<string> list)
        {
        }
    }
}
