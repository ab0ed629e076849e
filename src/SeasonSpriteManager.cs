using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework
{
    /// <summary>
    /// Seasonal replacements for the legacy sprites of BaseGame.allSprites. A season texture is a
    /// background texture laid out like the sprite's own texture, so the sprite's source rectangle
    /// cut from it gives the seasonal version of the sprite.
    /// </summary>
    public static class SeasonSpriteManager
    {
        /// <summary>
        /// 1 to 4 are spring to winter, as in Seasons; 5 means no season, so plain sprites are
        /// drawn. Sprite sheet frames read it as the index into SpriteFrame.Seasonals.
        /// </summary>
        public static int CURRENT_SEASON = 1;

        public static SeasonEnum SeasonAsEnum
        {
            get
            {
                return CURRENT_SEASON >= (int)Seasons.Spring && CURRENT_SEASON <= (int)Seasons.Winter ? (SeasonEnum)(CURRENT_SEASON - 1) : SeasonEnum.NONE;
            }
        }

        private static Dictionary<int, int[]> spritesToSeasonTexture = new Dictionary<int, int[]>();
        private static Dictionary<int, int[]> expandedSpritesToSeasonTexture = new Dictionary<int, int[]>();
        private static SpriteList loadedList;
        private static int loadedSpriteCount;
        private static int loadedExpandedCount;

        /// <summary>
        /// Hand-made sprite index to its background texture index per Seasons value. A season with
        /// no variant holds the sprite's own texture.
        /// </summary>
        public static Dictionary<int, int[]> SpritesToSeasonTexture
        {
            get
            {
                Refresh();
                return spritesToSeasonTexture;
            }
        }

        /// <summary>
        /// Same as SpritesToSeasonTexture, for the expanded (generated) sprites.
        /// </summary>
        public static Dictionary<int, int[]> ExpandedSpritesToSeasonTexture
        {
            get
            {
                Refresh();
                return expandedSpritesToSeasonTexture;
            }
        }

        /// <summary>
        /// Returns the background texture index for the sprite in that season, or the sprite's own
        /// texture when it has no seasonal variant.
        /// </summary>
        public static int GetSeasonTextureForSprite(int sprite, int season)
        {
            return GetSeasonTexture(SpritesToSeasonTexture, sprite, season, BaseGame.allSprites.sprites[sprite]);
        }

        public static int GetSeasonTextureForExpandedSprite(int sprite, int season)
        {
            return GetSeasonTexture(ExpandedSpritesToSeasonTexture, sprite, season, BaseGame.allSprites.GetExpandedSprite(sprite));
        }

        public static void DrawSprite(BaseGame game, int sprite, Rectangle dest, Color color, byte flip = 0)
        {
            Sprite baseSprite = BaseGame.allSprites.sprites[sprite];
            if (!DrawSeasonTexture(baseSprite, GetSeasonTextureForSprite(sprite, CURRENT_SEASON), dest, color, SpriteSheets.ByteToSpriteEffect(flip)))
            {
                game.DrawSprite(baseSprite, dest, color, flip);
            }
        }

        public static void DrawExpandedSprite(BaseGame game, int sprite, Rectangle dest, Color color, bool horizontalFlip = false)
        {
            Sprite baseSprite = BaseGame.allSprites.GetExpandedSprite(sprite);
            if (baseSprite == null)
                return;
            if (!DrawSeasonTexture(baseSprite, GetSeasonTextureForExpandedSprite(sprite, CURRENT_SEASON), dest, color, SpriteSheets.BoolToFlipHorizontally(horizontalFlip)))
            {
                game.DrawSprite(baseSprite, dest, color, horizontalFlip);
            }
        }

        /// <summary>
        /// Draws the hand-made sprite as it looks in the given season (1 to 4). CURRENT_SEASON is
        /// swapped for the call, so sprite sheet frames pick the same season.
        /// </summary>
        public static void DrawSpriteForSeason(BaseGame game, int sprite, Rectangle dest, int season)
        {
            int previousSeason = CURRENT_SEASON;
            CURRENT_SEASON = season;
            try
            {
                DrawSprite(game, sprite, dest, Color.White);
            }
            finally
            {
                CURRENT_SEASON = previousSeason;
            }
        }

        private static int GetSeasonTexture(Dictionary<int, int[]> table, int sprite, int season, Sprite baseSprite)
        {
            if (table.TryGetValue(sprite, out int[] textures) && season >= 0 && season < textures.Length)
                return textures[season];
            return BaseGame.GetSpriteTexture(baseSprite);
        }

        /// <summary>
        /// Draws the sprite's source rectangle from the season texture. Returns false, drawing
        /// nothing, when that is the sprite's own texture or when the sprite is in a sprite sheet,
        /// whose frame handles seasons itself.
        /// </summary>
        private static bool DrawSeasonTexture(Sprite sprite, int texture, Rectangle dest, Color color, SpriteEffects effects)
        {
            if (texture == -1 || texture == BaseGame.GetSpriteTexture(sprite) || SpriteSheets.HasSpriteFrame(sprite.UID, sprite.Type))
                return false;
            AutoReloadedTexture2D seasonTexture = BaseGame.GetAutoReloadedTexture(texture);
            if (!seasonTexture.IsLoaded())
            {
                seasonTexture.CanLoad = true;
                seasonTexture.Load(SpriteSheets.GraphicsDevice);
            }
            SpriteSheets.SpriteBatch.Draw(seasonTexture, dest, sprite.sourcerect, color, 0f, Vector2.Zero, effects, 0f);
            return true;
        }

        /// <summary>
        /// Rebuilds both tables once loading is done, and again whenever allSprites is replaced or
        /// gains sprites. New tables are swapped in whole, so readers never see a half-built one.
        /// </summary>
        private static void Refresh()
        {
            SpriteList list = BaseGame.allSprites;
            if (BaseGame.LoadStatus != BaseGame.LoadStatuses.Ready || list == null
                || (list == loadedList && list.sprites.Count == loadedSpriteCount && list.expandedSprites.Count == loadedExpandedCount))
                return;
            loadedList = list;
            loadedSpriteCount = list.sprites.Count;
            loadedExpandedCount = list.expandedSprites.Count;
            Dictionary<int, int[]> seasonTexturesByBase = LoadSeasonTextures();
            spritesToSeasonTexture = MapSprites(list.sprites, seasonTexturesByBase);
            expandedSpritesToSeasonTexture = MapSprites(list.expandedSprites, seasonTexturesByBase);
        }

        private static Dictionary<int, int[]> MapSprites(List<Sprite> sprites, Dictionary<int, int[]> seasonTexturesByBase)
        {
            Dictionary<int, int[]> table = new Dictionary<int, int[]>();
            for (int i = 0; i < sprites.Count; i++)
            {
                if (seasonTexturesByBase.TryGetValue(BaseGame.GetSpriteTexture(sprites[i]), out int[] textures))
                    table.Add(i, textures);
            }
            return table;
        }

        /// <summary>
        /// Reads Data/SeasonTextures.txt, the file SpriteSheets.LoadSeasonTextureList reads, with
        /// the same layout: "base|season0|season1|...", where entry i+1 is Seasons value i. Lines
        /// whose base names a background texture map that texture to its season textures; a
        /// missing season name falls back to the base texture, as a missing frame does there.
        /// </summary>
        private static Dictionary<int, int[]> LoadSeasonTextures()
        {
            Dictionary<int, int[]> seasonTexturesByBase = new Dictionary<int, int[]>();
            string path = Path.Combine(BaseGame.DataPath, "SeasonTextures.txt");
            if (!File.Exists(path))
                return seasonTexturesByBase;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] names = line.Split('|');
                int baseTexture = FindTexture(names[0]);
                if (baseTexture == -1)
                    continue;
                int[] textures = new int[5];
                for (int season = 0; season < textures.Length; season++)
                {
                    int seasonTexture = season + 1 < names.Length ? FindTexture(names[season + 1]) : -1;
                    textures[season] = seasonTexture == -1 ? baseTexture : seasonTexture;
                }
                seasonTexturesByBase[baseTexture] = textures;
            }
            return seasonTexturesByBase;
        }

        private static int FindTexture(string name)
        {
            name = name.Trim();
            if (name.Length == 0 || !BaseGame.HasBackgroundTextureCalled(name))
                return -1;
            return BaseGame.GetBackgroundTextureIndex(name);
        }
    }
}
