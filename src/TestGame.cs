using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    class TestGame : BaseGame
    {
        SpriteList testSL;

        /// <summary>
        /// Texture paths are relative to GraphicsPath, joined with a backslash.
        /// </summary>
        protected override void AddPrototypeSpecificBackgroundTextures()
        {
            BaseGame.AddBackgroundTexture(new AutoReloadedTexture2D(GraphicsPath + "\\BackgroundTiles.png", false));
            BaseGame.AddBackgroundTexture(new AutoReloadedTexture2D(GraphicsPath + "\\UpriseTextures.png", false));

            testSL = SpriteList.LoadList("TestSpriteList");
            
            AddSpriteList(testSL);
        }
    }
}
