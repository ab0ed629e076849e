using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MonoProtoFramework.NewSprites;
using Newtonsoft.Json;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// Makes the test game and loads it as the program does (Initialize, then ManualLoad, which
    /// hands TestSpriteList to the sprite list editor and registers the
    /// console commands), on the test's own thread and without running its loop: a second game
    /// loop in one process (StartTests runs one) crashes natively. The game and its device stay
    /// until the tests are done.
    /// </summary>
    public class LoadedTestGame : IDisposable
    {
        private readonly TestGame game;
        private readonly PropertyInfo loadStatus = typeof(BaseGame).GetProperty("LoadStatus");
        private readonly object oldStatus;
        private readonly HashSet<string> textureNames = (HashSet<string>)typeof(BaseGame).GetField("textureNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private readonly HashSet<string> oldNames;

        public LoadedTestGame()
        {
            // The texture names and the load status an earlier game left are put back afterwards.
            oldStatus = loadStatus.GetValue(null);
            oldNames = new HashSet<string>(textureNames);
            Games.ForgetEarlierGame();

            game = Games.Keep(new TestGame());
            ((Microsoft.Xna.Framework.IGraphicsDeviceManager)BaseGame.graphics).CreateDevice();
            typeof(BaseGame).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
            typeof(BaseGame).GetMethod("ManualLoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
            Assert.Equal(BaseGame.LoadStatuses.Ready, BaseGame.LoadStatus);
        }

        public void Dispose()
        {
            loadStatus.SetValue(null, oldStatus);
            textureNames.Clear();
            textureNames.UnionWith(oldNames);
        }
    }

    /// <summary>The test classes that share the loaded test game.</summary>
    [CollectionDefinition("Loaded test game")]
    public class LoadedTestGameCollection : ICollectionFixture<LoadedTestGame> { }

    [Collection("Loaded test game")]
    public class SpriteListEditorTests
    {
        /// <summary>
        /// The list the test game handed the editor, TestSpriteList.
        /// </summary>
        static SpriteList EditorList => ((List<SpriteList>)typeof(SpriteListEditor).GetField("targetLists", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BaseGame.spriteListEditor))[0];

        /// <summary>
        /// The stamp editor, brushes, palette and frame drawing read allSprites: the test game's
        /// allSprites is the list it hands the editor, and a stamp's tiles are live sprites in it.
        /// </summary>
        [Fact]
        public void TheEditorsListIsTheOneItsStampsAndFramesAreDrawnFrom()
        {
            Assert.Same(EditorList, BaseGame.allSprites);
            Sprite tile = BaseGame.allSprites.GetExpandedSprite(EditorList.TileStamps[0].tileCollection[0, 0]);
            Assert.False(tile.Dead);
            Assert.Equal("UpriseTextures.png", tile.GetTextureName());
        }

        /// <summary>
        /// F5 (Toggle Manual/Generated) after the start: the editor took the list once it was set
        /// up, so its current generated sprite is one of the list's and the select mode reads it.
        /// </summary>
        [Fact]
        public void AfterTheStartTheEditorSwitchesToGeneratedSprites()
        {
            SpriteListEditor editor = BaseGame.spriteListEditor;
            MethodInfo toggle = typeof(SpriteListEditor).GetMethod("ToggleHandGenerated", BindingFlags.NonPublic | BindingFlags.Instance);
            toggle.Invoke(editor, null);
            try
            {
                typeof(SpriteListEditor).GetMethod("SelectModeUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
                Assert.InRange(editor.CurrentGeneratedSpriteIndex, 0, EditorList.expandedSprites.Count - 1);
            }
            finally
            {
                toggle.Invoke(editor, null);
            }
        }

        /// <summary>
        /// A sheet's frame whose file name has no folder is found by its name under the empty
        /// group.
        /// </summary>
        [Fact]
        public void AFrameNamedWithoutAFolderIsFoundUnderTheEmptyGroup()
        {
            SpriteFrame frame = JsonConvert.DeserializeObject<SpriteFrame>("{\"filename\": \"Loose\", \"frame\": {\"x\":0,\"y\":0,\"w\":1,\"h\":1}, \"pivot\": {\"x\":0,\"y\":0}}");
            try
            {
                frame.Configure(new SpriteSheet() { type = SpriteTypes.Custom });
                Assert.Same(frame, SpriteSheets.GetSpriteFrame("", "Loose"));
            }
            finally
            {
                SpriteSheets.SpritesByName.Remove("");
            }
        }

        /// <summary>
        /// Ctrl+S's SaveList writes the list, its tile stamps and the upcoming images; LoadList and
        /// Setup read them back as they were.
        /// </summary>
        [Fact]
        public void SavedListLoadsBackWithItsSpritesTagsStampsAndSheets()
        {
            SpriteList list = EditorList;
            Assert.Equal("TestSpriteList", list.filename);
            string folder = Path.Combine(Path.GetTempPath(), "SpriteListEditorTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string oldDataPath = BaseGame.DataPath;
            BaseGame.DataPath = folder;
            try
            {
                list.filename = Path.Combine(folder, "Saved");
                list.OptionalUpcomingImages.Add("UpriseTextures.png");
                list.SaveList();

                SpriteList loaded = SpriteList.LoadList(list.filename);
                loaded.Setup();

                Assert.Equal(list.sprites.Count, loaded.sprites.Count);
                for (int i = 0; i < list.sprites.Count; i++)
                {
                    Assert.Equal(list.sprites[i].sourcerect, loaded.sprites[i].sourcerect);
                    Assert.Equal(list.sprites[i].Origin, loaded.sprites[i].Origin);
                    Assert.Equal(list.sprites[i].Tags, loaded.sprites[i].Tags);
                    Assert.Equal(list.sprites[i].GetTextureName(), loaded.sprites[i].GetTextureName());
                }
                Assert.Equal(list.tagNames, loaded.tagNames);
                Assert.Equal(list.TileStampTagNames, loaded.TileStampTagNames);
                Assert.Equal(list.TileStamps.Count, loaded.TileStamps.Count);
                for (int i = 0; i < list.TileStamps.Count; i++)
                    Assert.Equal(list.TileStamps[i].ToString(), loaded.TileStamps[i].ToString());
                Assert.Equal(list.compactSprites.Count, loaded.compactSprites.Count);
                for (int i = 0; i < list.compactSprites.Count; i++)
                {
                    Assert.Equal(list.compactSprites[i].sourcerect, loaded.compactSprites[i].sourcerect);
                    Assert.Equal(list.compactSprites[i].OverallImageIndex, loaded.compactSprites[i].OverallImageIndex);
                    Assert.Equal(list.compactSprites[i].GetSpriteCount(), loaded.compactSprites[i].GetSpriteCount());
                    Assert.Equal(list.compactSprites[i].SpriteGap, loaded.compactSprites[i].SpriteGap);
                }
                Assert.Equal(list.expandedSprites.Count, loaded.expandedSprites.Count);
                Assert.Equal(list.tileRects[0].sprites, loaded.tileRects[0].sprites);
                Assert.Equal(list.tileUIBoxes[0].sprites, loaded.tileUIBoxes[0].sprites);
                Assert.Contains("UpriseTextures.png", loaded.OptionalUpcomingImages);
            }
            finally
            {
                list.filename = "TestSpriteList";
                list.OptionalUpcomingImages.Remove("UpriseTextures.png");
                BaseGame.DataPath = oldDataPath;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The console's SLE_DuplicateSelectedSprites and SLE_MoveSelectedSprites act on the list
        /// the editor was handed: the copies are appended, selected, and then moved.
        /// </summary>
        [Fact]
        public void ConsoleDuplicatesAndMovesTheEditorsSelectedSprites()
        {
            SpriteList list = EditorList;
            HashSet<int> selected = BaseGame.spriteListEditor.GetSelectedSprites();
            int count = list.sprites.Count;
            selected.Clear();
            selected.Add(1);
            selected.Add(0);

            Command.RunCommand("SLE_DuplicateSelectedSprites");
            Command.RunCommand("SLE_MoveSelectedSprites 5 7");

            Assert.Equal(count + 2, list.sprites.Count);
            Assert.Equal(new HashSet<int> { count, count + 1 }, selected);
            for (int i = 0; i < 2; i++)
            {
                Microsoft.Xna.Framework.Rectangle copy = list.sprites[count + i].sourcerect;
                Assert.Equal(list.sprites[i].sourcerect.Location + new Microsoft.Xna.Framework.Point(5, 7), copy.Location);
                Assert.Equal(list.sprites[i].sourcerect.Size, copy.Size);
                Assert.Equal(list.sprites[i].OverallImageIndex, list.sprites[count + i].OverallImageIndex);
            }
            list.sprites.RemoveRange(count, 2);
            selected.Clear();
        }

        /// <summary>
        /// Shift+7 in hand-made mode makes a sprite over the selected hand sprites' extents, also
        /// when one of them lies left of the first one selected.
        /// </summary>
        [Fact]
        public void SelectedHandSpritesExtentsCoverThemAll()
        {
            SpriteListEditor editor = BaseGame.spriteListEditor;
            HashSet<int> selected = editor.GetSelectedSprites();
            selected.Clear();
            selected.Add(1);
            selected.Add(0);
            typeof(SpriteListEditor).GetMethod("UpdateList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
            object extents = typeof(SpriteListEditor).GetMethod("GetSelectedSpriteExtents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
            selected.Clear();

            Assert.Equal(Microsoft.Xna.Framework.Rectangle.Union(EditorList.sprites[0].sourcerect, EditorList.sprites[1].sourcerect), extents);
        }

        /// <summary>
        /// Exporting a hand-cut sprite renders it and writes it through Magick.NET as a PNG of its
        /// size, under ..\..\Sprites, in Lost when no folder is prepared for its image.
        /// </summary>
        [Fact]
        public void ExportWritesTheSpriteAsAPngWhereTheCodePutsIt()
        {
            Sprite sprite = EditorList.sprites.First(s => s.GetTextureName() == "BackgroundTiles.png");
            string folder = Path.Combine("..", "..", "Sprites", "Lost", "HandSprites", sprite.GetTextureName());
            try
            {
                Assert.True(SpriteListEditor.ExportSprite(sprite, 0, SpriteSelectionMode.HAND_CREATED));

                using (ImageMagick.MagickImage image = new ImageMagick.MagickImage(Path.Combine(folder, "0.png")))
                {
                    Assert.Equal((uint)sprite.sourcerect.Width, image.Width);
                    Assert.Equal((uint)sprite.sourcerect.Height, image.Height);
                    Assert.Equal(new byte[] { 200, 60, 60, 255 }, image.GetPixels().GetPixel(0, 0).ToArray());
                }
            }
            finally
            {
                Directory.Delete(Path.Combine("..", "..", "Sprites"), true);
            }
        }

        /// <summary>
        /// A brush made again from the same tiles, in any order, is the brush already made; a brush
        /// holds its tiles padded with empty (-1) slots.
        /// </summary>
        [Fact]
        public void SameTilesFindTheExistingBrush()
        {
            SpriteList list = new SpriteList();
            bool unsaved = SpriteListEditor.UnsavedChanges;

            Assert.Equal(0, list.AddTileRectIfUniqueOrReturnIdx(new HashSet<int> { 0, 1, 2, 15, 16, 17 }));
            Assert.Equal(0, list.AddTileRectIfUniqueOrReturnIdx(new HashSet<int> { 17, 16, 15, 2, 1, 0 }));
            Assert.Equal(1, list.AddTileRectIfUniqueOrReturnIdx(new HashSet<int> { 0, 1, 2, 15, 16, 18 }));
            Assert.Equal(2, list.tileRects.Count);

            SpriteListEditor.UnsavedChanges = unsaved;
        }

        /// <summary>
        /// Generate Tiles adds a grid in front of the first fake block, which gives up that many
        /// slots: the sprites before and after keep their indices, and every expanded sprite is
        /// still drawn as a generated (Auto) frame.
        /// </summary>
        [Fact]
        public void GeneratedGridTakesFakeSlotsAndKeepsLaterIndices()
        {
            SpriteList list = new SpriteList();
            list.compactSprites.Add(new CompactSpriteGenerator(0, 0, 64, 64, 1, 32, 32, 0));
            list.compactSprites.Add(new CompactSpriteGenerator(0, 0, 64, 64, 1, 32, 32, 0) { FakeSprites = 10 });
            list.compactSprites.Add(new CompactSpriteGenerator(0, 0, 32, 32, 2, 32, 32, 0));

            list.AddCompactSprite(new CompactSpriteGenerator(0, 0, 64, 32, 3, 32, 32, 0));

            Assert.Equal(8, list.compactSprites[2].FakeSprites);
            Assert.Equal(15, list.expandedSprites.Count);
            Assert.Equal(1, list.GetExpandedSprite(3).OverallImageIndex);
            Assert.Equal(new Microsoft.Xna.Framework.Rectangle(32, 0, 32, 32), list.GetExpandedSprite(5).sourcerect);
            Assert.Equal(3, list.GetExpandedSprite(5).OverallImageIndex);
            Assert.True(list.GetExpandedSprite(6).Dead);
            Assert.Equal(2, list.GetExpandedSprite(14).OverallImageIndex);
            Assert.All(list.expandedSprites, s => Assert.Equal(MonoProtoFramework.NewSprites.SpriteTypes.Auto, s.Type));
        }
    }
}
