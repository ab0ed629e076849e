using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework {
    /// <summary>
    /// A load of static declared sprite fonts that can be referenced anywhere
    /// </summary>
    public static class GlobalFonts {

        //Sprite fonts
        public static SpriteFont FrenchFont;
        public static SpriteFont GUIFont;
        public static SpriteFont GUIFontSmall;
        public static SpriteFont EditorFont;
        public static SpriteFont NumbersFont;
        public static SpriteFont CreepyFont;
        public static SpriteFont FrightenedFont;
        public static SpriteFont HeadingsFont;
        public static SpriteFont LooseFont;
        public static SpriteFont IntroFont1;
        public static SpriteFont IntroFont2;
        public static SpriteFont KeyboardFont;

        /// <summary>
        /// The native resolution version of the UI font. Must be manually scaled up when in hi-res mode.
        /// </summary>
        public static SpriteFont CleanPixelFontNative;

        /// <summary>
        /// The native resolution version of the UI font. Must be manually scaled up when in hi-res mode.
        /// </summary>
        public static SpriteFont CleanPixelFontNativeBold;

        /// <summary>
        /// This should automatically scale whenever you're drawing it, but it's really small and the kerning gets mangled if you mess with it.
        /// </summary>
        public static SpriteFont CleanPixelFont;

        /// <summary>
        /// Load all the fonts into the fonts structures
        /// </summary>
        public static void Load(ContentManager Content, string MainFontName, string MainFontSmallName, string NumberFontName) {

            // Load order matters: ConfigureFonts at the end adjusts CleanPixelFontNative,
            // CleanPixelFontNativeBold and KeyboardFont, so each must already be loaded before it
            // runs.
            GUIFont = Content.Load<SpriteFont>(MainFontName);
            // Characters missing from the font draw as '?' rather than making
            // DrawString/MeasureString throw.
            GUIFont.DefaultCharacter = '?';

            GUIFontSmall = Content.Load<SpriteFont>(MainFontSmallName);

            EditorFont = Content.Load<SpriteFont>("Broadway12");

            FrenchFont = Content.Load<SpriteFont>("Broadway.fr");

            CreepyFont = Content.Load<SpriteFont>("Creepy");
            FrightenedFont = Content.Load<SpriteFont>("Frightened");
            HeadingsFont = Content.Load<SpriteFont>("Headings");
            LooseFont = Content.Load<SpriteFont>("Loose");

            CleanPixelFontNative = Content.Load<SpriteFont>("Compassion12");
            CleanPixelFontNativeBold = Content.Load<SpriteFont>("Compassion12_bold");
            CleanPixelFontNativeBold.DefaultCharacter = '?';

            KeyboardFont = Content.Load<SpriteFont>("Keyboard");
            KeyboardFont.DefaultCharacter = '?';

            CleanPixelFont = Content.Load<SpriteFont>("Compassion16");
            CleanPixelFont.DefaultCharacter = '?';

            IntroFont1 = Content.Load<SpriteFont>("IntroFont1");
            IntroFont2 = Content.Load<SpriteFont>("IntroFont2");


            // NumbersFont is loaded last, just before ConfigureFonts, but nothing in
            // ConfigureFonts touches it.
            NumbersFont = Content.Load<SpriteFont>(NumberFontName);

            ConfigureFonts();


        }

        /// <summary>
        /// Not idempotent: every call takes another 4 off Spacing, so calling it twice on the same
        /// loaded fonts gives -8. The 'j' bearing assignments are absolute and can safely repeat.
        /// </summary>
        public static void ConfigureFonts() {

            //To help fix kerning issues I removed some bearing from the sides of letters. To compensate for this, 
            //we've gotta tweak the fonts a little in-game.
            CleanPixelFontNative.Spacing -= 4;
            CleanPixelFontNativeBold.Spacing -= 4;
            KeyboardFont.Spacing -= 4;

            CleanPixelFontNative.DefaultCharacter = '?';
            // Only the 'j' glyph is changed; its left bearing becomes -2 so its descender tucks
            // under the previous letter. Glyphs holds copies, so the write has to go through the
            // indexer; a foreach copy would be lost.
            for (int i = 0; i < CleanPixelFontNative.Glyphs.Length; i++) {
                if (CleanPixelFontNative.Glyphs[i].Character != 'j') {
                    continue;
                }

                CleanPixelFontNative.Glyphs[i].LeftSideBearing = -2;
            }
            CleanPixelFontNativeBold.DefaultCharacter = '?';
            for (int i = 0; i < CleanPixelFontNativeBold.Glyphs.Length; i++) {
                if (CleanPixelFontNativeBold.Glyphs[i].Character != 'j') {
                    continue;
                }

                // The bold face gets one more pixel of overlap than the regular face (-3 against
                // -2).
                CleanPixelFontNativeBold.Glyphs[i].LeftSideBearing = -3;
            }

        }

        /// <summary>
        /// Only "FRA" is matched, case-sensitively; every other code, including null, falls back to
        /// GUIFont.
        /// </summary>
        public static SpriteFont GetCurrentLocalisedFont(string lang) {

            switch (lang) {
                case "FRA":
                    return FrenchFont;

                default:
                    return GUIFont;
            }

        }


    }
}
