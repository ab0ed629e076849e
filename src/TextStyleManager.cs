/*
 * Holds a numbered list of text styles and the named colours behind them. A TextStyle bundles an
 * inner colour, an outer colour, a font and an outline option. One-colour constructors copy the
 * inner colour into the outer one and set no outline, two-colour constructors set a full outline,
 * and all of them start with GUIFont. LoadStyles fills NormalStyles, where a style's position is
 * its number, and builds the name table that GetColor(string) searches. It must therefore run
 * after GlobalFonts are loaded and before any lookup by name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// A struct, so SetFont and SetInner change only the copy they are called on. Calling them on a
    /// style read from NormalStyles by index leaves the stored entry unchanged.
    /// </summary>
    public struct TextStyle
    {
        public Color Inner;
        public Color Outer;
        public SpriteFont Font;
        public TextOutlineOption OutlineOption;

        public TextStyle(TextStyleManager.SpecialColors _inner)
        {
            Inner = TextStyleManager.GetColor(_inner);
            Outer = Inner;
            Font = GlobalFonts.GUIFont;
            OutlineOption = TextOutlineOption.NONE;
        }

        public TextStyle(Color _inner)
        {
            Inner = _inner;
            Outer = _inner;
            Font = GlobalFonts.GUIFont;
            OutlineOption = TextOutlineOption.NONE;
        }

        public TextStyle(TextStyleManager.SpecialColors _inner, Color _outer)
        {
            Inner = TextStyleManager.GetColor(_inner);
            Outer = _outer;
            Font = GlobalFonts.GUIFont;
            OutlineOption = TextOutlineOption.FULLOUTLINE;
        }

        public TextStyle(Color _inner, Color _outer)
        {
            Inner = _inner;
            Outer = _outer;
            Font = GlobalFonts.GUIFont;
            OutlineOption = TextOutlineOption.FULLOUTLINE;
        }

        public void SetFont(SpriteFont font)
        {
            this.Font = font;
        }

        public void SetInner(Color inner)
        {
            this.Inner = inner;
        }
    }

    public class TextStyleManager
    {
        public static readonly Color COLOR_UI_GOLD = new Color(239, 162, 0);
        public static readonly Color COLOR_UI_GREEN = new Color(74, 111, 34);
        public static readonly Color COLOR_UI_GREEN_LIGHT = new Color(135, 199, 62);
        public static readonly Color COLOR_UI_RED = new Color(145, 35, 35);
        public static readonly Color COLOR_UI_RED_LIGHT = new Color(212, 53, 53);

        public enum SpecialColors
        {
            Error,
            Special,

            LightInkOnPaper,
            DarkInkOnPaper,
            Paper
        }

        static Dictionary<string, SpecialColors> specialColorsDic;

        /// <summary>
        /// Matches the name, ignoring case, against the SpecialColors names one by one: "paper"
        /// gives Paper and so (234, 217, 187), and an unknown name gives black. The table is null
        /// until LoadStyles has run.
        /// </summary>
        public static Color GetColor(string color)
        {
            foreach (KeyValuePair<string, TextStyleManager.SpecialColors> kvp in specialColorsDic)
                if (kvp.Key.Equals(color, StringComparison.InvariantCultureIgnoreCase))
                    return GetColor(kvp.Value);
            return Color.Black;
        }

        public static Color GetColor(TextStyleManager.SpecialColors color)
        {
            switch (color)
            {
                case TextStyleManager.SpecialColors.Error:
                    return Color.DarkRed;
                case TextStyleManager.SpecialColors.Special:
                    return Color.Gold;
                case TextStyleManager.SpecialColors.DarkInkOnPaper:
                    return new Color(60, 41, 19);
                case TextStyleManager.SpecialColors.LightInkOnPaper:
                    return new Color(105, 72, 33);
                case TextStyleManager.SpecialColors.Paper:
                    return new Color(234, 217, 187);
            }
            // Reached only for a value outside the five listed, such as a cast integer.
            return Color.Black;
        }

        public static List<TextStyle> NormalStyles = new List<TextStyle>();

        /// <summary>
        /// Each call appends all 32 styles, numbered 0 to 31 by the trailing comments, and rebuilds
        /// the name table. A second call leaves the first call's entries at 0 to 31 and adds copies
        /// after them.
        /// </summary>
        public static void LoadStyles()
        {
            NormalStyles.Add(new TextStyle(Color.White));
            NormalStyles.Add(new TextStyle(Color.Black));
            NormalStyles.Add(new TextStyle(Color.White));
            NormalStyles.Add(new TextStyle(SpecialColors.Error));
            NormalStyles.Add(new TextStyle(SpecialColors.Special));
            NormalStyles.Add(new TextStyle(Color.Black));
            NormalStyles.Add(new TextStyle(SpecialColors.Special));
            NormalStyles.Add(new TextStyle(Color.White));

            // Object initialisers run after the constructor, so a Font or OutlineOption given in
            // braces replaces the GUIFont or outline the constructor set. Style 15 thus swaps the
            // full outline for OUTLINE.
            NormalStyles.Add(new TextStyle(Color.White, Color.Black)); //8
            NormalStyles.Add(new TextStyle(Color.White, Color.Black) {Font = GlobalFonts.GUIFontSmall}); //9
            NormalStyles.Add(new TextStyle(Color.Black) {Font = GlobalFonts.GUIFontSmall}); //10
            NormalStyles.Add(new TextStyle(Color.Black, Color.White)); //11
            NormalStyles.Add(new TextStyle(SpecialColors.Special, Color.Black)); //12
            NormalStyles.Add(new TextStyle(SpecialColors.Error, Color.White)); //13
            NormalStyles.Add(new TextStyle(Color.Green, Color.Black)); //14
            NormalStyles.Add(new TextStyle(Color.White, Color.Black) {OutlineOption = TextOutlineOption.OUTLINE}); //15
            NormalStyles.Add(new TextStyle(Color.LightGray, Color.DarkGray)); //16
            NormalStyles.Add(new TextStyle(Color.PaleTurquoise, Color.Black)); //17
            NormalStyles.Add(new TextStyle(Color.Purple, Color.Black)); //18

            //Add paper-style colours here
            NormalStyles.Add(new TextStyle(SpecialColors.LightInkOnPaper)); //19
            NormalStyles.Add(new TextStyle(Color.Green)); //20
            NormalStyles.Add(new TextStyle(Color.Gray)); //21
            NormalStyles.Add(new TextStyle(SpecialColors.Special, Color.Black) {Font = GlobalFonts.GUIFontSmall});
            //22
            NormalStyles.Add(new TextStyle(new Color(115, 80, 36))); //23
            NormalStyles.Add(new TextStyle(new Color(190, 163, 47), Color.Black) {Font = GlobalFonts.HeadingsFont}); //24
            // These one-colour styles get OUTLINE with an outer colour equal to the inner one,
            // since the constructor copied it; style 25 has both set to the Paper colour.
            NormalStyles.Add(new TextStyle(SpecialColors.Paper) {OutlineOption = TextOutlineOption.OUTLINE});
            NormalStyles.Add(new TextStyle(Color.LightGray) {OutlineOption = TextOutlineOption.OUTLINE});
            NormalStyles.Add(new TextStyle(SpecialColors.DarkInkOnPaper));
            NormalStyles.Add(new TextStyle(Color.White) {OutlineOption = TextOutlineOption.OUTLINE});
            NormalStyles.Add(new TextStyle(COLOR_UI_GOLD)); //29
            // Style 30 uses the same colour as Paper but, unlike style 25, has no outline.
            NormalStyles.Add(new TextStyle(new Color(234, 217, 187))); //30
            NormalStyles.Add(new TextStyle(new Color(216, 184, 133))); //31


            specialColorsDic = new Dictionary<string, SpecialColors>();
            // Keys are the enum member names as written, so GetColor(string) matches Error,
            // Special, LightInkOnPaper, DarkInkOnPaper and Paper.
            foreach (SpecialColors color in Enum.GetValues(typeof (SpecialColors)))
                specialColorsDic.Add(color.ToString(), color);
        }
    }
}
