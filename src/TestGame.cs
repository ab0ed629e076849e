using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace MonoProtoFramework
{
    class TestGame : BaseGame
    {
        SpriteList testSL;

        /// <summary>
        /// The test game is the framework's test bed, so its debug tools are on.
        /// </summary>
        public TestGame()
        {
            isDebugEnabled = true;
            uiManager = new TestUIManager();
            uiDebug.SetManager(uiManager);
        }

        /// <summary>
        /// Every wav in SoundPath, joined with a backslash as SoundDefinition looks them up.
        /// </summary>
        protected override void AddPrototypeSpecificSoundEffects()
        {
            foreach (FileInfo file in new DirectoryInfo(SoundPath).GetFiles("*.wav"))
            {
                soundeffects.Add(new AutoReloadedSoundEffect(SoundPath + "\\" + file.Name));
            }
        }

        /// <summary>
        /// Texture paths are relative to GraphicsPath, joined with a backslash.
        /// </summary>
        protected override void AddPrototypeSpecificBackgroundTextures()
        {
            BaseGame.AddBackgroundTexture(new AutoReloadedTexture2D(GraphicsPath + "\\BackgroundTiles.png", false));
            BaseGame.AddBackgroundTexture(new AutoReloadedTexture2D(GraphicsPath + "\\UpriseTextures.png", false));

            testSL = SpriteList.LoadList("TestSpriteList");
            // Frames are drawn, and the editor's stamps, brushes and palette read their sprites, from
            // allSprites, so the list the editor edits is the game's list; BaseGame sets it up.
            allSprites = testSL;
        }

        /// <summary>
        /// The config's settings are read again whenever the debug menu changes the config. The
        /// editor takes the list here, once BaseGame has set it up and made its generated sprites.
        /// </summary>
        protected override void GameSpecificLoadContent()
        {
            AddSpriteList(testSL);
            SetupConfigDebugMenuItems(delegate () { GetGameVarSettings(); });
        }
    }
}
