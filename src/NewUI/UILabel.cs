/*
 * Lays out a string into word-wrapped lines of one-character strings, reveals them with an
 * optional typewriter effect, and draws them through a text shader. Text enters through Init,
 * which cleans it and passes it to LabelHelperBase.Instance.ReplaceInputStrings to pull out
 * instruction markers and icon placeholders; SplitToLines then wraps it and SetHeight sizes the
 * element. Update advances the typewriter each frame through TypeWrite. DrawUnique either queues
 * the label in a static list that RenderQueuedText renders into a shared target, or renders it at
 * once through a static ad hoc target. DrawString and DrawLine serve as both the measuring pass
 * (null batch) and the real draw, so width, height, caret lookup and link boxes all come from one
 * walk over the lines; Load must run first because it creates the shader, queue and targets every
 * label shares.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A UI element that shows wrapped, optionally typewritten text and also acts as its own scroll
    /// source through IUIScrollable. Its layout lives in lines, a list of lines where each entry is
    /// one character string and each line ends with an extra " " entry that stands for the line
    /// break when characters are counted.
    /// </summary>
    public class UILabel : UIElementBase, IUIScrollable
    {
        /// <summary>
        /// Global switch for the bionic reading style: when on, and the label allows it, DrawLine
        /// bolds the first part of each word (half its letters rounded up, or one letter for
        /// three-letter words) and dims the remaining letters to 85 percent.
        /// </summary>
        public static bool BIONIC_BOLD_ENABLED;

        public int cullInitialLines { get; set; }

        /// <summary>
        /// Screen-space labels always get the 640x360 target. World-position labels get the
        /// smallest target whose size exceeds the rendered size plus a 4 pixel margin: a 150x40
        /// label gives 154 and 44, which fit the 160x90 target, while a 157 wide label gives 161,
        /// so it moves up to 320x180.
        /// </summary>
        private static RenderTarget2D GetAdHocTarget(UILabel label)
        {
            if (!label.DrawAtWorldPosition) return adHocRenderTarget640;
            if (label.RenderedWidth + 4 >= adHocRenderTarget320.Width || label.RenderedHeight + 4 >= adHocRenderTarget320.Height) return adHocRenderTarget640;
            if (label.RenderedWidth + 4 >= adHocRenderTarget160.Width || label.RenderedHeight + 4 >= adHocRenderTarget160.Height) return adHocRenderTarget320;
            return adHocRenderTarget160;
        }
        /// <summary>
        /// Recomputed on each access, so every use inside one DrawUnique call yields the same
        /// target only because the label's size does not change during that call.
        /// </summary>
        private RenderTarget2D AdhocTarget => GetAdHocTarget(this);
        /// <summary>
        /// When set, TypeWrite forces the whole current page to show every step, DrawLine skips the
        /// drop-in offset, and the press-to-complete check is bypassed.
        /// </summary>
        public bool InstantlyCompleteTypewriterDebugMode { get; set; }
        /// <summary>
        /// Marker character left in the refined text where an instruction was; each occurrence,
        /// taken in order, matches the next entry in instructions.
        /// </summary>
        public const string INSTRUCTION = "¤";
        public const char INSTRUCTIONCHAR = '¤';
        /// <summary>
        /// Speed values are added to typeWriteUpdater once per Update, and each whole unit runs one
        /// TypeWrite step: 1 gives one step per frame, 1.7 alternates between one and two, and 5
        /// gives five.
        /// </summary>
        public const float SPEED_NORMAL = 1f;
        public const float SPEED_FAST = 1.7f;
        public const float SPEED_INSTANT = 5f;

        /// <summary>
        /// Changing paragraph spacing changes the height, because ParagraphSpace is added after
        /// every line flagged as a paragraph end, so the setter re-runs SetHeight.
        /// </summary>
        public bool SpaceParagraphs
        {
            get => spaceParagraphs;
            set
            {
                spaceParagraphs = value;
                SetHeight();
            }
        }
        private bool spaceParagraphs = true;
        /// <summary>
        /// Fractional accumulator of speed; Update runs TypeWrite while it holds at least one whole
        /// unit and keeps the remainder for the next frame.
        /// </summary>
        private float typeWriteUpdater = 0;
        /// <summary>
        /// Number of TypeWrite steps that do nothing after Init before the reveal starts; Init sets
        /// it to 5.
        /// </summary>
        private int delayTypewriterStart;

        public bool TypeWriteSound { get; set; }
        /// <summary>
        /// Scales the letter sound pitch: Pitch is mapped from 0..1 onto 0..1.1 and added to a base
        /// of -0.3 plus a random 0, 0.1 or 0.2, so the default 0.5 gives a pitch between 0.25 and
        /// 0.45.
        /// </summary>
        public float Pitch { get; set; } = 0.5f;

        /// <summary>
        /// Scratch list reused by SplitToLines and AddLineArray to turn the line being built into
        /// per-character strings for measuring.
        /// </summary>
        private List<string> tempList;

        /// <summary>
        /// Maps the static SpeedSetting to a step rate: 0 gives normal, 1 gives fast, and any other
        /// value gives instant.
        /// </summary>
        public static float SpeedSettingValue => SpeedSetting == (int)SpeedSettings.Normal ? SPEED_NORMAL : (SpeedSetting == (int)SpeedSettings.Fast ? SPEED_FAST : SPEED_INSTANT);
        /// <summary>
        /// Converts the 0..100 percentage setting to 0..1, so 40 becomes 0.4.
        /// </summary>
        public static float TextBackgroundStrengthNormalized => TextBackgroundStrength / 100f;
        /// <summary>
        /// Invoked by a LinkBox with that link's ValueString when the link is clicked.
        /// </summary>
        public Action<string> LinkClicked;
        /// <summary>
        /// Half the font's line spacing, truncated: a spacing of 13 gives 6 pixels between
        /// paragraphs.
        /// </summary>
        public int ParagraphSpace => (int)(font.LineSpacing / 2f);

        /// <summary>
        /// Hash of the last non-null text passed to Init.
        /// </summary>
        public int StringHash { get; private set; }
        /// <summary>
        /// Backing colour drawn behind the text only when its alpha is above zero.
        /// </summary>
        public Color SolidBackground = Color.Transparent;
        /// <summary>
        /// Widest line measured by AddLineArray since the last Init, which resets it to zero; the
        /// measurement excludes the trailing line-break entry.
        /// </summary>
        public int RenderedWidth { get; private set; }

        /// <summary>
        /// Set by each non-caret DrawString pass to the summed line heights plus paragraph gaps of
        /// the lines drawn, which are only those below typeWriteToLine.
        /// </summary>
        public int RenderedHeight { get; private set; }

        /// <summary>
        /// Read only in the WriteStyles.None branch of Update, and reset to false by every Init.
        /// </summary>
        public bool AllowScrolling { get; set; }
        /// <summary>
        /// Setting the enum also swaps the active TextStyle, indexed in
        /// TextStyleManager.NormalStyles by the enum's integer value.
        /// </summary>
        public TextStyleEnum TextStyleEnum
        {
            get => textStyleEnum;
            set
            {
                textStyleEnum = value;
                textStyle = TextStyleManager.NormalStyles[(int)TextStyleEnum];
            }
        }
        public void SetDrawColor_SpecialUse(Color color) => drawColor = color;
        /// <summary>
        /// When set, DrawUnique uses the inner colour alone for drawColor instead of multiplying it
        /// by the tint passed in.
        /// </summary>
        public bool NeverDim { get; set; }

        public TextHAlignments TextHAlignment { get; set; }
        /// <summary>
        /// When set, Init cuts the text to Offset.Width with an ellipsis, and SplitToLines no
        /// longer breaks lines for width.
        /// </summary>
        public bool TruncateWithEllipsis { get; set; }
        /// <summary>
        /// When set, DrawUnique renders the label immediately through an ad hoc target instead of
        /// adding it to the queue for RenderQueuedText.
        /// </summary>
        public bool DoNotQueue { get; set; }
        
        /// <summary>
        /// When set, the text is laid out from the origin into an ad hoc target and drawn at
        /// WorldPosition under the camera transform at double scale, and per-line horizontal
        /// alignment offsets are skipped.
        /// </summary>
        public bool DrawAtWorldPosition { get; set; }

        public string RawText => rawText;

        /// <summary>
        /// One entry per wrapped line holding its text and a flag that is true when the line ended
        /// at an explicit newline, which marks a paragraph end for spacing.
        /// </summary>
        public List<KeyValuePair<string, bool>> MainTextLines { get; private set; }

        /// <summary>
        /// Setting the height re-runs a measuring DrawString pass, so RenderedHeight follows the
        /// new value; Offset.Height is only recomputed by SetHeight.
        /// </summary>
        public int LineHeight
        {
            get => lineHeight;
            set
            {
                lineHeight = value;
                DrawString(null, Color.White, default(Matrix), simulateForCaretPosition: false);
            }
        }

        /// <summary>
        /// Number of lines revealed per typewriter page; int.MaxValue means the whole text is one
        /// page. typeWriteToLine starts at this value and grows by it on each page turn.
        /// </summary>
        public int DisplayLines { get; private set; }

        public bool FinishedTypewriter { get; private set; }
        public bool WaitForButtonPress { get; private set; }
        public bool ActionedButtonPress { get; private set; }

        /// <summary>
        /// True once the revealed page range covers every line; it says nothing about whether the
        /// characters of the last page have finished appearing.
        /// </summary>
        public bool TypeWriterAtEnd => lines != null && typeWriteToLine >= lines.Count;

        /// <summary>
        /// True when the typewriter is finished or waiting for a press and the last page has been
        /// reached.
        /// </summary>
        public bool TypeWrittenAllText => (FinishedTypewriter || WaitForButtonPress) && typeWriteToLine >= lines.Count;

        /// <summary>
        /// scroll is stored as a non-positive offset, 0 at the top and more negative further down,
        /// so the amount is added directly and clamped. Without snap, Update eases scrollAnimate
        /// toward it over several frames.
        /// </summary>
        void IUIScrollable.Scroll(Vector2 amount, bool snap)
        {
            scroll += amount.Y;
            ClampScroll();
            if (snap)
                scrollAnimate = scroll;
        }
        /// <summary>
        /// Takes a positive scroll position and stores its negation, so an amount of 40 becomes a
        /// scroll of -40 before clamping.
        /// </summary>
        void IUIScrollable.SetScroll(Vector2 amount, bool snap)
        {
            scroll = -amount.Y;
            ClampScroll();
            if (snap)
                scrollAnimate = scroll;
        }

        Point IUIScrollable.ContentSize => new Point(RenderedWidth, RenderedHeight);
        /// <summary>
        /// Reports the eased offset negated, so a label scrolled 40 pixels down reports +40.
        /// </summary>
        Vector2 IUIScrollable.ScrollPosition => new Vector2(-scrollAnimate);
        /// <summary>
        /// The visible area is the parent's size minus the parent's child offset.
        /// </summary>
        Point IUIScrollable.ViewPortSize => Parent.Offset.Size - Parent.OffsetChildren;
        public enum SpeedSettings
        {
            Normal,
            Fast,
            Instant
        }

        /// <summary>
        /// Pixel height of one line; LineHeight reads it for all layout, scrolling and height sums.
        /// </summary>
        private int lineHeight = DefaultLineHeight;
        public const int DefaultLineHeight = 20;
        
        /// <summary>
        /// In the typewriter styles, a label created without a width (original width of 1 or less)
        /// takes RenderedWidth as its width each Update when this is set.
        /// </summary>
        public bool AutoSetWidth { get; set; }

        /// <summary>
        /// Base bold state from Init; DrawLine falls back to it after bionic bolding, and
        /// ActualDraw loads it into the shader's bold parameter before drawing.
        /// </summary>
        private bool allBold;

        /// <summary>
        /// Tint captured by DrawUnique for queued labels; RenderQueuedText multiplies it by its own
        /// colour when it finally draws the label.
        /// </summary>
        private Color finalColorToDraw;

        /// <summary>
        /// Set when Init receives null text; Update, the queued draw path and ActualDraw then do
        /// nothing.
        /// </summary>
        private bool invalid;

        private bool allowBionicReading;

        /// <summary>
        /// Static scratch builder shared by all labels for Truncate; Truncate clears it before
        /// every return so the next call starts empty.
        /// </summary>
        private static StringBuilder stringBuilder_temp = new StringBuilder();
        /// <summary>
        /// Words are split on spaces and on both square brackets, so brackets are dropped from the
        /// text and never appear in a word token.
        /// </summary>
        private static char[] WordSplitter = new char[] { ' ', '[', ']' };

        /// <summary>
        /// Pen position stored by DrawString when it runs in caret mode.
        /// </summary>
        private Point caretPosition;
        /// <summary>
        /// Runs a non-drawing layout pass in caret mode with the character limit set to the
        /// requested index; DrawLine returns as soon as its count passes that index, and DrawString
        /// then records the pen position it stopped at.
        /// </summary>
        public Point CaretPosition(int character)
        {
            DrawString(null, Color.White, default(Matrix), simulateForCaretPosition:true, caretCharacter: character);
            return caretPosition;
        }

        /// <summary>
        /// Token that SplitToLines inserts for each newline; since split tokens can never contain
        /// brackets, no word from the text can be mistaken for it.
        /// </summary>
        private const string NewlineSymbol = "[newline]";

        /// <summary>
        /// Text shader loaded by Load; the code sets its pixel, antiAliasValue, outline and bold
        /// parameters.
        /// </summary>
        public static Effect effect;
        /// <summary>
        /// Shared batch reference that DrawUnique and RenderQueuedText point at the renderer's
        /// batch before ActualDraw uses it.
        /// </summary>
        protected static SpriteBatch spriteBatch;

        /// <summary>
        /// One-pixel frame stretched to draw solid backings.
        /// </summary>
        private static readonly SpriteFrame Pixel = SpriteSheets.GetSpriteFrame("Pixel", "Pixel", false);
        private static readonly SpriteFrame DoublePixel = SpriteSheets.GetSpriteFrame("Pixel", "DoublePixel", false);
        
        /// <summary>
        /// Once OverrideScissor is called, ActualDraw clips to scissor instead of the full screen.
        /// </summary>
        bool overrideScissor;
        Rectangle scissor;

        private TextStyleEnum textStyleEnum;

        /// <summary>
        /// Init turns None into InstantTypeWriter, so the None branches of Update apply only when
        /// this field is assigned after Init.
        /// </summary>
        public WriteStyles writeStyle;

        /// <summary>
        /// Static queue of labels to draw in the AfterUI layer: DrawUnique appends,
        /// RenderQueuedText draws all entries and clears it.
        /// </summary>
        private static List<UILabel> textToDrawAfterUI;
        private Color drawColor;

        /// <summary>
        /// When set, replaces the text style's inner colour for every glyph and for drawColor.
        /// </summary>
        public Color? OverrideInnerColor = null;
        /// <summary>
        /// Number of lines currently eligible for drawing and typing; Init sets it to DisplayLines
        /// and ProgressTypewriter adds DisplayLines per page.
        /// </summary>
        private int typeWriteToLine;

        public enum TextVAlignments
        {
            Top,
            Centre,
            Bottom
        }
        /// <summary>
        /// Stored and passed back into Init on re-layout.
        /// </summary>
        private TextVAlignments textVAlignment = TextVAlignments.Top;

        /// <summary>
        /// Three shared targets created by Load at 640x360, 320x180 and 160x90, used for immediate
        /// drawing and by RenderQueuedText when it draws at once.
        /// </summary>
        private static RenderTarget2D adHocRenderTarget640;
        private static RenderTarget2D adHocRenderTarget320;
        private static RenderTarget2D adHocRenderTarget160;

        /// <summary>
        /// Must run once before any label draws, since the shader, the queue and the three targets
        /// it creates are used by DrawUnique, ActualDraw and RenderQueuedText without checks.
        /// </summary>
        public static void Load(ContentManager content)
        {
            effect = content.Load<Effect>("texteffect");

            textToDrawAfterUI = new List<UILabel>(8);
            adHocRenderTarget640 = new RenderTarget2D(BaseGame.gameInstance.renderer.GraphicsDevice, 640, 360);
            adHocRenderTarget320 = new RenderTarget2D(BaseGame.gameInstance.renderer.GraphicsDevice, 320, 180);
            adHocRenderTarget160 = new RenderTarget2D(BaseGame.gameInstance.renderer.GraphicsDevice, 160, 90);
        }

        /// <summary>
        /// Holds the line currently being built by SplitToLines; stringBuilderMainText collects
        /// finished lines joined by newline characters.
        /// </summary>
        private StringBuilder stringBuilder;
        private StringBuilder stringBuilderMainText;

        /// <summary>
        /// Set by Init; only its line spacing and the width of "..." are read here, while glyphs
        /// are drawn and measured through TextDraw. SetHeight does nothing until it is set.
        /// </summary>
        private SpriteFont font;
        private TextStyle textStyle;
        #region Internal variables

        /// <summary>
        /// Top-left point used when DrawAtWorldPosition is on; DrawUnique shifts it left by
        /// RenderedWidth for centred text.
        /// </summary>
        public Vector2 WorldPosition;
        
        private bool advancedDraw;

        /// <summary>
        /// Text exactly as last passed to Init, used to detect changes in SetText and to re-layout.
        /// </summary>
        private string rawText;

        /// <summary>
        /// After SplitToLines, the wrapped text with newline characters between lines.
        /// </summary>
        private string mainText;

        /// <summary>
        /// Wrapped layout: one list per line, each entry a single-character string, with a final "
        /// " entry per line. GetCharacter, TypeWrite and DrawLine all count characters by these
        /// entries, so the three stay in step only while that trailing entry exists.
        /// </summary>
        private List<List<string>> lines;
        
        private List<Modifier> modifiers;

        /// <summary>
        /// Icon data filled by ReplaceInputStrings, consumed in order, one entry per icon
        /// placeholder drawn. A non-negative Key names an item sprite; otherwise the inner pair
        /// gives a sheet and frame name.
        /// </summary>
        private List<KeyValuePair<int,KeyValuePair<string,string>>> iconReplacements;
        /// <summary>
        /// Instruction data filled by ReplaceInputStrings, consumed in order, one entry per marker
        /// character in the text.
        /// </summary>
        private List<Instruction> instructions;

        /// <summary>
        /// Eased copy of scroll used for drawing; DrawString offsets every line by its rounded
        /// value and hides lines scrolled above the view.
        /// </summary>
        private float scrollAnimate;

        /// <summary>
        /// Fractional count of revealed characters; DrawLine draws only characters whose index is
        /// below it.
        /// </summary>
        private float charactersToWrite;
        /// <summary>
        /// Trails charactersToWrite; characters at or beyond it are drawn raised, so each new
        /// letter drops into place.
        /// </summary>
        private float charactersFadeIn;
        /// <summary>
        /// Frame counter driving the wave animation.
        /// </summary>
        private float effectCounter;

        /// <summary>
        /// Index of the next instruction for typewriter timing (pause, speed, shake); separate from
        /// the count DrawLine keeps while drawing.
        /// </summary>
        private int instructionCount;

        /// <summary>
        /// Multiplier on reveal speed per step, reset to 1 by Init and changed by Speed
        /// instructions.
        /// </summary>
        private float typewriterSpeed;

        public bool CanPressToCompleteTypewrite = true;

        private int waitBeforeButtonPress;
        #endregion

        /// <summary>
        /// Set by the rectangle constructor and SetWidthLimit; makes Init wrap text to Offset.Width
        /// even when truncation is off.
        /// </summary>
        bool enforceWidthLimit = false;

        /// <summary>
        /// Starts as a 1x1 element, so no wrap width applies and the width can later follow the
        /// rendered text.
        /// </summary>
        public UILabel(UIElementBase parent, string text, Point position, TextHAlignments alignment = TextHAlignments.Left, TextVAlignments vAlignment = TextVAlignments.Top, int displayLines = int.MaxValue, WriteStyles writeStyle = WriteStyles.None, TextStyleEnum textStyle = TextStyleEnum.OUTLINED, bool bold = false, int? lineHeight = null, bool allowBionicReading = true) : base(parent, new Rectangle(position, new Point(1, 1))) 
        {
            this.allowBionicReading = allowBionicReading;
            Init(text, bold, alignment, displayLines, writeStyle, textStyle, vAlignment, lineHeight);
        }

        /// <summary>
        /// Uses the rectangle's width as the wrap limit.
        /// </summary>
        public UILabel(UIElementBase parent, string text, Rectangle rectangle, TextHAlignments alignment = TextHAlignments.Left, TextVAlignments vAlignment = TextVAlignments.Top, int displayLines = int.MaxValue, WriteStyles writeStyle = WriteStyles.None, TextStyleEnum textStyle = TextStyleEnum.OUTLINED, bool bold = false, bool allowBionicReading = true) : base(parent, rectangle)
        {
            enforceWidthLimit = true;
            this.allowBionicReading = allowBionicReading;
            Init(text, bold, alignment, displayLines, writeStyle, textStyle, vAlignment);
        }

        /// <summary>
        /// Looks up the string for the given id through StringCache.Get and sets it as the text.
        /// </summary>
        public void SetText(int text, bool force = false)
        {
            SetText(StringCache.Get(text), force);
        }
        /// <summary>
        /// Re-lays out only when the text differs from rawText or force is set, reusing the current
        /// bold, alignment, page size, style and vertical alignment; returns whether it did. An
        /// auto-sizing nine-slice parent is updated twice even when the text is unchanged.
        /// </summary>
        public bool SetText(string text, bool force = false)
        {
            bool didUpdate = false;
            if (text != rawText || force)
            {
                Init(text, allBold, TextHAlignment, DisplayLines,writeStyle, TextStyleEnum, textVAlignment);
                didUpdate = true;
            }
            if(Parent is UINineSliceBase b)
            {
                if(b.Mode == UINineSliceBase.Modes.AutoSize)
                {
                    Parent.Update(null);
                    Parent.Update(null);
                }
            }
            return didUpdate;
        }
        /// <summary>
        /// Sets the width to v and the height to 0, marks the width as enforced, then re-lays out
        /// the current text so wrapping follows the new limit.
        /// </summary>
        public void SetWidthLimit(int v)
        {
            enforceWidthLimit = true;
            SetSizeAndOriginalSize(new Point(v, 0));
            Init(rawText, allBold, TextHAlignment, DisplayLines, writeStyle, TextStyleEnum, textVAlignment);
        }

        /// <summary>
        /// Rebuilds everything from the text: normalises the style, cleans the text, extracts
        /// instructions and icons, wraps, resets typewriter and scroll state, measures, and for
        /// instant typewriting reveals the whole first page.
        /// </summary>
        private void Init(string text, bool bold, TextHAlignments alignment, int displayLines, WriteStyles writeStyle, TextStyleEnum textStyle, TextVAlignments vAlignment, int? lineHeight = null)
        {
            this.writeStyle = writeStyle;
            // None is never kept; a plain label behaves as a typewriter that completes at once.
            if (this.writeStyle == WriteStyles.None)
                this.writeStyle = WriteStyles.InstantTypeWriter;

            // With the global speed set to instant, a typewriter label is shown complete
            // immediately.
            if (this.writeStyle == WriteStyles.TypeWriter && SpeedSetting == (int)SpeedSettings.Instant)
                this.writeStyle = WriteStyles.InstantTypeWriter;

            // A label created without a width has its width put back to the original value, so a
            // width grown from an earlier text does not act as a wrap limit for the new one.
            if (!(originalOffset.Width > 1))
                Offset.Width = originalOffset.Width;


            // Reset because AddLineArray only ever raises it to the widest line.
            RenderedWidth = 0;
            allBold = bold;

            // First Init allocates the buffers; later calls clear and reuse them.
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder(100);
                stringBuilderMainText = new StringBuilder(100);
                MainTextLines = new List<KeyValuePair<string, bool>>();
                tempList = new List<string>(100);
            }
            else
            {
                stringBuilder.Clear();
                stringBuilderMainText.Clear();
                MainTextLines.Clear();
            }

            if (lineHeight.HasValue)
                this.lineHeight = lineHeight.Value;

            TextHAlignment = alignment;
            textVAlignment = vAlignment;

            DisplayLines = displayLines;
            // The typewriter starts on the first page.
            typeWriteToLine = displayLines;

            if (text == null)
            {
                invalid = true;
            }
            else
            {
                invalid = false;
                StringHash = text.GetHashCode();
                font = GlobalFonts.CleanPixelFontNative;

                rawText = text;
                string refinedText = text;
                // Removes carriage returns so CRLF text splits the same way as LF text.
                if (refinedText.Contains("\r"))
                    refinedText = refinedText.Replace("\r", "");
                // Repeats until no two newlines touch: three newlines become "\n \n \n", so each
                // blank line holds a space.
                while (refinedText.Contains("\n\n"))
                    refinedText = refinedText.Replace("\n\n", "\n \n");

                // The lists are cleared here and passed by reference so ReplaceInputStrings can
                // fill, or create, them.
                iconReplacements?.Clear();
                instructions?.Clear();
                refinedText = LabelHelperBase.Instance.ReplaceInputStrings(refinedText, ref iconReplacements, ref instructions);

                // Truncation runs before wrapping, so the truncated text then stays on one line.
                if (TruncateWithEllipsis)
                    refinedText = Truncate(refinedText);

                mainText = refinedText;

                if (mainText != null)
                {
                    // Wraps when the style is a typewriter style or when a width limit is enforced
                    // without truncation; otherwise text without newlines is kept as a single
                    // MainTextLines entry.
                    if (!(this.writeStyle != WriteStyles.TypeWriter && this.writeStyle != WriteStyles.InstantTypeWriter) ||
                        (!TruncateWithEllipsis && enforceWidthLimit))
                    {
                        SplitToLines(refinedText);
                    }
                    else
                    {
                        if (text.Contains("\n"))
                            SplitToLines(refinedText);
                        else
                        {
                            MainTextLines.Add(new KeyValuePair<string, bool>(mainText, false));
                        }
                    }
                }
            }

            TextStyleEnum = textStyle;
            this.textStyle = TextStyleManager.NormalStyles[(int)textStyle];

            // Reset so a new text starts its reveal from the beginning with no leftover pause,
            // speed or scroll.
            charactersToWrite = 0;
            instructionCount = 0;
            previousCharactesToWrite = 0;

            scroll = 0;
            scrollAnimate = 0;

            charactersFadeIn = 0;
            AllowScrolling = false;

            typewriterSpeed = 1;
            delayTypewriterStart = 5;

            FinishedTypewriter = false;
            WaitForButtonPress = false;
            ActionedButtonPress = false;

            // SetHeight runs a measuring DrawString pass itself, so RenderedHeight is up to date
            // before Offset.Height is derived from it.
            SetHeight();

            if (this.writeStyle == WriteStyles.TypeWriter || this.writeStyle == WriteStyles.InstantTypeWriter)
            {
                advancedDraw = true;
            }

            DrawString(null, Color.White, default(Matrix), false);

            switch (this.writeStyle)
            {
                case WriteStyles.None:
                    {
                        if (lines == null)
                            Offset.Width = RenderedWidth;
                        break;
                    }
                // Every speed value is at least 1, so this Update runs at least one TypeWrite
                // step, and that step sets charactersToWrite to the full page, so the text appears
                // complete at once.
                case WriteStyles.InstantTypeWriter:
                    {
                        Update();
                        break;
                    }
            }

            UpdatePosition(true);
        }

        private string GetCharacter(int index)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (index >= lines[i].Count)
                    index -= lines[i].Count;
                else
                    return lines[i][index];
            }
            return null;
        }

        /// <summary>
        /// True when the flat index is the first entry of a line: with counts 5 and 3, indices 0
        /// and 5 are line starts.
        /// </summary>
        private bool IsStartNewLine(int characterIndex)
        {
            for(int i = 0; i < lines.Count; i++)
            {
                if (characterIndex >= lines[i].Count)
                    characterIndex -= lines[i].Count;
                else
                    return characterIndex == 0;
            }
            return false;
        }

        /// <summary>
        /// If the whole string is wider than Offset.Width, characters are added one at a time until
        /// the prefix is wider than the width minus the ellipsis width; the last character is
        /// dropped and "..." appended. Otherwise the string is returned unchanged.
        /// </summary>
        string Truncate(string str)
        {
            if (MeasureString(str) > Offset.Width)
            {
                int elipsisWidth = (int)font.MeasureString("...").X;
                for (int i = 0; i < str.Length; i++)
                {
                    stringBuilder_temp.Append(str[i]);
                    if (MeasureString(stringBuilder_temp.ToString()) > Offset.Width - elipsisWidth)
                    {
                        stringBuilder_temp.Remove(stringBuilder_temp.Length - 1, 1);
                        stringBuilder_temp.Append("...");
                        string returnString = stringBuilder_temp.ToString();
                        stringBuilder_temp.Clear();
                        return returnString;
                    }
                }
            }
            stringBuilder_temp.Clear();
            return str;
        }

        /// <summary>
        /// Stores a clip rectangle that ActualDraw uses from then on.
        /// </summary>
        public void OverrideScissor(Rectangle rect)
        {
            scissor = rect;
            overrideScissor = true;
        }

        private void SplitToLines(string refinedText)
        {
            // Consecutive separators produce empty tokens, which the wrap loop skips.
            List<string> split = refinedText.Split(WordSplitter).ToList();
            for (int i = 0; i < split.Count; i++)
            {
                // Literal backslash-n pairs become real newlines, then each token is split at
                // newlines: "ab\ncd" becomes "ab", the newline token, "cd". The loop ends because
                // the token left in place no longer holds a newline.
                while (split[i].Contains("\\n") || split[i].Contains("\n"))
                {
                    split[i] = split[i].Replace("\\n", "\n");
                    string[] ss = split[i].Split('\n');
                    split[i] = ss[0];

                    int added = 1;
                    for (int a = 1; a < ss.Length; a++)
                    {
                        split.Insert(i + added, NewlineSymbol);
                        added += 1;
                        split.Insert(i + added, ss[a]);
                        added += 1;
                    }
                }
            }

            stringBuilder.Clear();
            stringBuilderMainText.Clear();
            MainTextLines.Clear();
            mainText = "";
            if (lines == null)
                lines = new List<List<string>>();
            else
                lines.Clear();

            int spaceCount = 0;
            for (int i = 0; i < split.Count; i++)
            {
                if (split[i].Length == 0)
                    continue;
                else if (split[i] == NewlineSymbol)
                {
                    // A trailing space left after the last word is removed so the paragraph's line
                    // has no extra space.
                    if (stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] == ' ')
                        stringBuilder.Remove(stringBuilder.Length - 1, 1);
                    // Lines closed by an explicit newline are flagged as paragraph ends for
                    // spacing.
                    AddLineArray(true);
                    stringBuilder.Append("\n");
                    stringBuilderMainText.Append(stringBuilder);
                    stringBuilder.Clear();
                    spaceCount = 0;
                }
                else
                {
                    stringBuilder.Append(split[i]);

                    StringToList(stringBuilder, tempList);
                    // The width check is skipped when truncating or when no width was given (width
                    // of 1 or less).
                    if (!TruncateWithEllipsis && Offset.Width > 1 && MeasureString(tempList) >= Offset.Width)
                    {
                        if(spaceCount >= 1)
                        {
                            // The word plus the space before it is removed, bounded so the removal
                            // never runs outside the builder.
                            int removeLength = split[i].Length + 1;
                            stringBuilder.Remove(Math.Max(0, stringBuilder.Length-removeLength), Math.Min(stringBuilder.Length, removeLength));
                            i--;
                        }

                        AddLineArray();
                        stringBuilder.Append("\n");
                        stringBuilderMainText.Append(stringBuilder);
                        stringBuilder.Clear();
                        spaceCount = 0;
                    }
                    else
                    {
                        spaceCount++;
                        // No space follows the last token, so the final line has no trailing
                        // space.
                        if (i < split.Count - 1)
                            stringBuilder.Append(" ");
                    }
                }
            }
            // Whatever remains after the last token becomes the final line, without a paragraph
            // flag.
            if (stringBuilder.Length > 0)
            {
                stringBuilderMainText.Append(stringBuilder);
                AddLineArray();
            }

            mainText = stringBuilderMainText.ToString();
            SetHeight();
        }

        private static List<string> MeasureStringTemp = new List<string>();
        /// <summary>
        /// Measures a line by running DrawLine in test mode with no batch; the result is the summed
        /// glyph advances, including one pixel per synthetic-bold glyph, plus the 4 pixels test
        /// mode adds at line end.
        /// </summary>
        private int MeasureString(List<string> line)
        {
            Vector2 zeroDraw = Vector2.Zero;
            int zeroCharacters = 0;
            int zeroItemIcons = 0;
            bool characterLimit = false;
            int zeroHeight = 0;
            int zeroOffsetP = 0;
            bool zeroBold = allBold;
            Color zeroColor = Color.White;
            int zeroInst = 0;
            Instruction.Types zeroAnim = Instruction.Types.AnimNone;
            Color? instructionColor = null;

            TextStyle drawTextStyle = textStyle;
            DrawLine(line, true, 0, Vector2.Zero, ref zeroDraw, ref zeroCharacters, 
                ref zeroItemIcons, ref characterLimit, 
                ref zeroHeight, ref drawTextStyle, ref zeroOffsetP, 
                ref zeroInst, ref zeroAnim, ref zeroBold, 
                zeroColor, null, default(Matrix), ref instructionColor);
            return (int)zeroDraw.X;
        }

        /// <summary>
        /// Measures a whole string by passing it as a single entry; DrawLine walks each entry's
        /// characters, so the width matches a one-character-per-entry line except for bionic word
        /// detection. An empty string is 0 rather than the 4 pixel padding.
        /// </summary>
        private int MeasureString(string line)
        {
            if (line.Length == 0)
                return 0;

            MeasureStringTemp.Add(line);

            Vector2 zeroDraw = Vector2.Zero;
            int zeroCharacters = 0;
            int zeroItemIcons = 0;
            bool characterLimit = false;
            int zeroHeight = 0;
            int zeroOffsetP = 0;
            bool zeroBold = allBold;
            Color zeroColor = Color.White;
            int zeroInst = 0;
            Color? instructionColor = null;
            Instruction.Types zeroAnim = Instruction.Types.AnimNone;
            DrawLine(MeasureStringTemp, true, 0, Vector2.Zero, ref zeroDraw, ref zeroCharacters, 
                ref zeroItemIcons, ref characterLimit,
                ref zeroHeight, ref textStyle, ref zeroOffsetP,
                ref zeroInst, ref zeroAnim, ref zeroBold,
                zeroColor, null, default(Matrix), ref instructionColor);
            MeasureStringTemp.Clear();
            return (int)zeroDraw.X;
        }

        /// <summary>
        /// After a measuring pass: a paged label takes RenderedHeight, which covers only the first
        /// page; otherwise height is lines times LineHeight plus ParagraphSpace for each
        /// paragraph-end line except the last. Three lines of 20 with the first flagged and a gap
        /// of 6 give 66.
        /// </summary>
        private void SetHeight()
        {
            if (font == null) return;
            DrawString(null, Color.White, default(Matrix), false);

            if (DisplayLines < int.MaxValue)
                Offset.Height = RenderedHeight;
            else
            if (lines != null)
            {
                Offset.Height = LineHeight * lines.Count;
                if (SpaceParagraphs)
                {
                    for (int i = 0; i < MainTextLines.Count - 1; i++)
                        if (MainTextLines[i].Value)
                            Offset.Height += ParagraphSpace;
                }
            }
            else
                Offset.Height = lineHeight;
        }

        /// <summary>
        /// Closes the current line: an empty line is skipped only if it would be the first line.
        /// The measured width excludes the trailing " " entry that is then added to the stored
        /// line.
        /// </summary>
        private void AddLineArray(bool endOfParagraph = false)
        {
            if (stringBuilder.Length == 0 && lines.Count == 0) return;
            MainTextLines.Add(new KeyValuePair<string, bool>(stringBuilder.ToString(), endOfParagraph));
            StringToList(stringBuilder, tempList);
            RenderedWidth = Math.Max(RenderedWidth, MeasureString(tempList));
            List<string> tempLines = new List<string>(stringBuilder.Length);
            StringToList(stringBuilder, tempLines);

            // Stands for the line break so character counts in GetCharacter and TypeWrite include
            // one entry per line break.
            tempLines.Add(" ");

            lines.Add(tempLines);
        }

        /// <summary>
        /// Builds one string per character through StringCache.Get into a reused list.
        /// </summary>
        private void StringToList(StringBuilder sb, List<string> list)
        {
            list.Clear();
            for (int i = 0; i < sb.Length; i++)
                list.Add(StringCache.Get(sb[i]));
        }
        /// <summary>
        /// Per-frame step. Plain labels scroll with the mouse wheel by one LineHeight per wheel
        /// unit and ease 33 percent of the way each frame: a target of -60 from 0 moves to -19.8
        /// first. Typewriter labels run whole steps of the speed accumulator and ease the page
        /// scroll by half each frame.
        /// </summary>
        protected override void Update()
        {
            if (invalid) return;
            switch (writeStyle)
            {
                case WriteStyles.None:
                    if (lines == null)
                        Offset.Width = RenderedWidth;
                    if (AllowScrolling)
                    {
                        scroll += BaseGame.mouseInput.GetScrollWheelDifference() * LineHeight;
                        ClampScroll();
                        scrollAnimate += (scroll - scrollAnimate) * 0.33f;
                    }
                    break;
                case WriteStyles.TypeWriter:
                case WriteStyles.InstantTypeWriter:
                    // Width follows the text only for labels created without a width.
                    if (originalOffset.Width <= 1 && AutoSetWidth)
                        Offset.Width = RenderedWidth;

                    typeWriteUpdater += SpeedSettingValue;
                    // Only the first step of a frame may react to a button press, so one press is
                    // not applied by several steps.
                    bool firstLoop = true;
                    while(typeWriteUpdater >= 1)
                    {
                        TypeWrite(firstLoop);
                        typeWriteUpdater -= 1;
                        firstLoop = false;
                    }
                    scrollAnimate += (scroll - scrollAnimate) * 0.5f;
                    break;
            }
            effectCounter++;
        }

        /// <summary>
        /// The first clamp keeps the scroll within the lines beyond one page; the second within the
        /// content hidden by the parent. With RenderedHeight 200, parent height 120 and child
        /// offset Y 10, the lower bound is -90.
        /// </summary>
        void ClampScroll()
        {
            scroll = MathHelper.Clamp(scroll, (lines.Count - DisplayLines) * -LineHeight, 0);
            scroll = MathHelper.Clamp(scroll, Math.Min(0, -(RenderedHeight - Parent.Offset.Height + Parent.OffsetChildren.Y)), 0);
        }

        /// <summary>
        /// Turns to the next page and returns true if that page is the last; when already on the
        /// last page it marks the typewriter finished. The reveal count steps back one while the
        /// fade-in point is set to its old value, so characters already shown do not drop in again.
        /// </summary>
        public bool ProgressTypewriter()
        {
            WaitForButtonPress = false;
            ActionedButtonPress = true;
            if (typeWriteToLine < lines.Count)
            {
                typeWriteToLine += DisplayLines;
                charactersToWrite--;
                charactersFadeIn = charactersToWrite + 1;
                return typeWriteToLine >= lines.Count;
            }
            else
            {
                FinishedTypewriter = true;
                return true;
            }
        }

        int charactersToWriteDelay = 0;
        float scroll;
        int previousCharactesToWrite = 0;
        /// <summary>
        /// One typewriter step. maxChars counts the entries of the revealed lines minus one: with
        /// line counts 5 and 3 on a one-line page it is 4.
        /// </summary>
        void TypeWrite(bool firstLoop)
        {
            ActionedButtonPress = false;
            previousCharactesToWrite = (int)charactersToWrite;
            int maxChars = 0;
            for (int i = 0; i < Math.Min(lines.Count, typeWriteToLine); i++)
                maxChars += lines[i].Count;
            maxChars--;

            WaitForButtonPress = false;
            if (delayTypewriterStart > 0)
            {
                delayTypewriterStart--;
            }
            else
            {
                // Reveal pauses while the label is hidden or it or a parent is shaking or
                // animating.
                if (Visible && !SelfOrParentShakingOrAnimating())
                {
                    if (charactersToWriteDelay > 0)
                    {
                        charactersToWriteDelay--;
                    }
                    else
                    {
                        // Characters only advance once the page scroll has settled within a pixel;
                        // while it is within 4 pixels, the fade-in catches up so no drop-in is
                        // shown mid-scroll.
                        if (Math.Abs(scroll - scrollAnimate) < 1)
                        {
                            if (charactersToWrite < maxChars)
                            {
                                // Adds 0.6 per step at speed 1, so the count runs 0.6, 1.2, 1.8
                                // and a new character appears about every 1.67 steps.
                                charactersToWrite += 0.6f * typewriterSpeed;
                                if (charactersToWrite >= maxChars)
                                    charactersToWrite = maxChars;
                                // Stops on the first marker passed in this step so its instruction
                                // is handled before any later text appears.
                                for (int k = previousCharactesToWrite + 1; k < (int)charactersToWrite; k++)
                                    if (GetCharacter(k)?[0] == INSTRUCTIONCHAR) { charactersToWrite = k; break; }
                            }
                            else WaitForButtonPress = true;

                            // Plays a letter sound on every third new character, every second
                            // below speed 0.67 and every one below 0.34.
                            int skip = 3;
                            if (typewriterSpeed < 0.34f) skip = 1;
                            else if (typewriterSpeed < 0.67f) skip = 2;

                            if (TypeWriteSound && (int)charactersToWrite > previousCharactesToWrite && (int)charactersToWrite % skip == 0)
                                SoundManager.Play("UI_Dialogue_Letter", 0.5f, -0.3f + (BaseGame.randgenerator.Next(3) / 10f) + MathHelper.Lerp(0f, 1.1f, Pitch), 0, SoundManager.Types.SoundEffect);
                        }
                        else if (Math.Abs(scroll - scrollAnimate) < 4)
                        {
                            charactersFadeIn = charactersToWrite;
                        }
                    }
                }
            }
            // Fade-in advances by 0.6 times the midpoint of speed and 1 per step, capped at the
            // rounded-up reveal count: at speed 2 it moves 0.9 per step.
            charactersFadeIn = Math.Min(charactersFadeIn + 0.6f * MathHelper.Lerp(typewriterSpeed, 1f, 0.5f), (int)Math.Ceiling(charactersToWrite));
            if (InstantlyCompleteTypewriterDebugMode || writeStyle == WriteStyles.InstantTypeWriter)
            {
                charactersToWrite = maxChars;
            }

            // A confirm or cancel press in a modal root either turns the page when waiting, or
            // reveals the rest of the current page at once; it is checked only on the frame's
            // first step and only while text is still coming.
            if (CanPressToCompleteTypewrite && firstLoop && Root?.Type == UIRoot.Types.Modal &&
                !FinishedTypewriter && !InstantlyCompleteTypewriterDebugMode &&
                (WaitForButtonPress || charactersToWrite < maxChars) &&
                (ActionDownOnly(UIManagerBase.Actions.Accept, true) || ActionDownOnly(UIManagerBase.Actions.Cancel, false)))
            {
                if (WaitForButtonPress)
                {
                    ProgressTypewriter();
                }
                else
                {
                    charactersToWrite = maxChars;
                    charactersFadeIn = maxChars;
                }
            }

            // Reacts once per new integer position, and not for the last two positions of the
            // page.
            if ((int)charactersToWrite != previousCharactesToWrite && (int)charactersToWrite < maxChars - 1)
            {
                previousCharactesToWrite = (int)charactersToWrite;
                string character = GetCharacter((int)charactersToWrite);
                string lastCharacter = GetCharacter((int)charactersToWrite - 1);
                if (character != null)
                {
                    if (character[0] == INSTRUCTIONCHAR)
                    {
                        // Pause waits Value times 60 steps (0.5 gives 30), Speed sets the reveal
                        // multiplier, and Shake waits 30 steps and shakes the root.
                        switch (instructions[instructionCount].Type)
                        {
                            case Instruction.Types.Pause: 
                                charactersToWriteDelay = (int)(instructions[instructionCount].Value*60); break;
                            case Instruction.Types.Speed: typewriterSpeed = instructions[instructionCount].Value; break;
                            case Instruction.Types.Shake:
                                charactersToWriteDelay = 30;
                                Root.Shake(1, ShakeModes.HorizontalShake);
                                break;
                        }
                        instructionCount++;
                        maxChars++;
                    }

                    // At a word or line boundary, the preceding punctuation adds a pause: 8 steps
                    // after a comma or semicolon, 18 after sentence-ending marks, and 18 after a
                    // quote only when the character before the quote is not a space.
                    if ((character == " " || IsStartNewLine((int)charactersToWrite)) && lastCharacter != null)
                    {
                        if (charactersToWrite < maxChars)
                        {
                            switch (lastCharacter[0])
                            {
                                case ',':
                                case ';': charactersToWriteDelay = Math.Max(charactersToWriteDelay, 8); break;
                                case '!':
                                case '.':
                                case ':':
                                case '?': charactersToWriteDelay = Math.Max(charactersToWriteDelay, 18); break;
                                case '"':
                                    if (GetCharacter((int)charactersToWrite - 2) != " ") charactersToWriteDelay = Math.Max(charactersToWriteDelay, 18);
                                    break;
                            }
                        }
                    }
                }
            }
            // Moves scroll toward the current page's top line by 99 percent of the gap, at most 16
            // pixels per step: with DisplayLines 3 and LineHeight 20, page two targets -60 and is
            // reached in four steps.
            scroll += MathHelper.Clamp(((-(typeWriteToLine - DisplayLines) * LineHeight) - scroll) * 0.99f, -16, 16);
        }

        /// <summary>
        /// Reused buffer for the bound render targets, reallocated only when the device's target
        /// count changes.
        /// </summary>
        static RenderTargetBinding[] oldTargets_temp;
        
        /// <summary>
        /// Culls labels above -32 or below 360 pixels. Immediate labels end the current batch,
        /// render into an ad hoc target, restore the targets and scissor, draw the result and begin
        /// a fresh batch for the caller; queued labels only record their tint and clip and join the
        /// queue.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (Position.Bottom < -32 || Position.Y > 360) return;

            Vector4 colorAsVector = color.ToVector4();
            Vector4 normalInnerColorAsVector = OverrideInnerColor.HasValue ? OverrideInnerColor.Value.ToVector4() : textStyle.Inner.ToVector4();
            // drawColor is the inner colour multiplied by the tint, or the inner colour alone when
            // NeverDim is set.
            if (!NeverDim)
                drawColor = new Color(normalInnerColorAsVector * colorAsVector);
            else
                drawColor = new Color(normalInnerColorAsVector);

            if (DoNotQueue)
            {
                RasterizerState rasterizerState = game.GraphicsDevice.RasterizerState;
                Rectangle prevScissor = Renderer.StaticGraphicsDevice.ScissorRectangle;

                spriteBatch = game.renderer.SpriteBatch;
                spriteBatch.End();
                if(oldTargets_temp == null || !(oldTargets_temp.Length == game.GraphicsDevice.RenderTargetCount))
                    oldTargets_temp = new RenderTargetBinding[game.GraphicsDevice.RenderTargetCount];
                game.GraphicsDevice.GetRenderTargets(oldTargets_temp);
                game.GraphicsDevice.SetRenderTarget(AdhocTarget);
                game.GraphicsDevice.Clear(Color.Transparent);

                ActualDraw(game, color);
                
                game.GraphicsDevice.SetRenderTargets(oldTargets_temp);
                Renderer.StaticGraphicsDevice.ScissorRectangle = prevScissor;


                // World labels are drawn at double size under the camera transform, so moving left
                // by RenderedWidth shifts centred text by half its scaled width; the batch is then
                // restarted without a transform.
                if (DrawAtWorldPosition)
                {
                    spriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        BlendState.AlphaBlend,
                        SamplerState.PointClamp,
                        null,
                        rasterizerState,
                        null,
                        BaseGame.camera.GetTransformation(null));

                    Vector2 drawPos = WorldPosition;

                    if (TextHAlignment == TextHAlignments.Centre)
                        drawPos.X -= RenderedWidth;

                    if (SolidBackground.A > 0)
                    {
                        Pixel.Draw(new Rectangle((int)drawPos.X, (int)drawPos.Y, RenderedWidth * 2 + 2, RenderedHeight * 2), new Color(SolidBackground.ToVector4() * color.ToVector4()));
                    }

                    spriteBatch.Draw(AdhocTarget, new Rectangle(drawPos.ToPoint(), new Point(AdhocTarget.Width * 2, AdhocTarget.Height * 2)), Color.White);
                    spriteBatch.End();

                    spriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        BlendState.AlphaBlend,
                        SamplerState.PointClamp,
                        null,
                        rasterizerState,
                        null,
                        null);
                }
                else
                {
                    spriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        BlendState.AlphaBlend,
                        SamplerState.PointClamp,
                        null,
                        rasterizerState,
                        null,
                        null);

                    // Screen labels were laid out at their screen position, so the whole target is
                    // stretched over the render size.
                    spriteBatch.Draw(AdhocTarget, new Rectangle(Point.Zero, Renderer.RenderSize), Color.White);
                }
            }
            else
            {
                if (invalid) return;
                // The innermost active clip rectangle from overrideScissorList is applied to the
                // label.
                if (overrideScissorList.Count > 0)
                    OverrideScissor(overrideScissorList[overrideScissorList.Count - 1]);
                finalColorToDraw = color;
                textToDrawAfterUI.Add(this);
            }
        }

        public enum WriteStyles
        {
            None,
            TypeWriter,
            InstantTypeWriter
        }

        public enum TextHAlignments
        {
            Left,
            Centre,
            Right
        }

        public enum TextLayer
        {
            AfterUI
        }

        static RenderTargetBinding[] RenderQueuedText_oldTargets = new RenderTargetBinding[1];

        /// <summary>
        /// Draws every queued label into the UI text target, or into the 640 ad hoc target when
        /// drawing immediately, after ending the caller's batch. It then restores the previous
        /// targets and resets the scissor. Immediately drawn text is stretched over the render size
        /// in a batch left open for the caller; otherwise the renderer is told to compose the text
        /// target itself. The queue is cleared for the AfterUI layer.
        /// </summary>
        public static void RenderQueuedText(BaseGame game, TextLayer layer, bool andDrawRenderedImmediately, Color color)
        {
            if (textToDrawAfterUI.Count == 0) return;
            List<UILabel> list = textToDrawAfterUI;
            RenderTarget2D target = game.renderer.uiTextTarget;
            if (andDrawRenderedImmediately)
            {
                game.renderer.SpriteBatch.End();
                target = adHocRenderTarget640;
            }

            spriteBatch = game.renderer.SpriteBatch;
            game.GraphicsDevice.GetRenderTargets(RenderQueuedText_oldTargets);
            game.GraphicsDevice.SetRenderTarget(target);
            game.GraphicsDevice.Clear(Color.Transparent);
            foreach (UILabel i in list)
            {
                // Each label's tint captured in DrawUnique is multiplied by the colour passed
                // here.
                i.ActualDraw(game, new Color(color.ToVector4() * i.finalColorToDraw.ToVector4()));
            }
            game.GraphicsDevice.SetRenderTargets(RenderQueuedText_oldTargets);

            game.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, Renderer.ScreenSize.X, Renderer.ScreenSize.Y);

            if (andDrawRenderedImmediately)
            {
                game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
                spriteBatch.Draw(target, new Rectangle(0, 0, Renderer.RenderSize.X, Renderer.RenderSize.Y), Color.White);
            }
            else
            {
                if (layer == TextLayer.AfterUI)
                    game.renderer.DrawUITextTarget = true;
            }

            if (layer == TextLayer.AfterUI)
                textToDrawAfterUI.Clear();
        }

        /// <summary>
        /// Loads the shader parameters, sets the clip, draws the label's text in one effect batch
        /// and ends it. spriteBatch must already point at the renderer's batch.
        /// </summary>
        public void ActualDraw(BaseGame game, Color color, Matrix? matrix = null)
        {
            if (invalid || RawText.Length == 0)
                return;
            // Texel size of the glyph texture: a 256 pixel wide texture gives 1/256.
            effect.Parameters["pixel"].SetValue(Vector2.One / TextDraw.TextureDimensions.ToVector2());
            // Percentage to fraction, so the default 50 gives 0.5.
            effect.Parameters["antiAliasValue"].SetValue(TextAntiAliasingPercent / 100f);
            // Any outline option other than NONE turns the shader's outline fully on.
            switch (textStyle.OutlineOption)
            {
                case TextOutlineOption.NONE:
                    {
                        effect.Parameters["outline"].SetValue(Vector4.Zero);
                        break;
                    }
                default:
                    {
                        effect.Parameters["outline"].SetValue(Vector4.One);
                        break;
                    }
            }

            effect.Parameters["bold"].SetValue(allBold);

            if (overrideScissor)
                Renderer.StaticGraphicsDevice.ScissorRectangle = scissor;
            else
            {
                Renderer.StaticGraphicsDevice.ScissorRectangle = new Rectangle(0, 0, Renderer.ScreenSize.X, Renderer.ScreenSize.Y);
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, BaseGame.scissorTestState, effect, matrix);

            DrawString(spriteBatch, color, matrix, false);

            spriteBatch.End();
            // The scissor is reset to the full screen after drawing only when the element has a
            // width above 1.
            if (Position.Width > 1)
                Renderer.StaticGraphicsDevice.ScissorRectangle = new Rectangle(0, 0, Renderer.ScreenSize.X, Renderer.ScreenSize.Y);
        }

        /// <summary>
        /// Draws the backing for screen-space labels. When the element has no real width, the
        /// backing is RenderedWidth plus 4 pixels, centred for centre-aligned text; odd widths are
        /// rounded up to even and the height is trimmed by 2 pixels, or 4 when scaled.
        /// RenderedWidth 51 gives 55, then 56.
        /// </summary>
        private void DrawSolidBacking(bool scaledUp, Color color)
        {
            // if solidbackground but not world point draw it
            if (SolidBackground.A > 0 && !DrawAtWorldPosition)
            {
                Rectangle position = scaledUp ? ScaledPosition : Position;
                if(!(position.Width > 2))
                {
                    position.Width = (RenderedWidth + 4) * (scaledUp ? 2 : 1);
                    if(TextHAlignment == TextHAlignments.Centre) position.X -= (position.Width / 2);
                }
                if (position.Width % 2 == 1) position.Width++;
                if(HAlign == HAligns.Middle && TextHAlignment == TextHAlignments.Left)
                {
                    position.X -= (position.Width / 2) - 4; // Fudge factor on the -4
                }
                position.Height -= scaledUp ? 4 : 2;
                Pixel.Draw(position, new Color(SolidBackground.ToVector4() * color.ToVector4()));
            }
        }

        /// <summary>
        /// Percentage loaded into the shader's antiAliasValue by ActualDraw.
        /// </summary>
        public static int TextAntiAliasingPercent = 50;
        public static int TextBackgroundStrength = 0;
        /// <summary>
        /// Index into SpeedSettings read by SpeedSettingValue and Init.
        /// </summary>
        public static int SpeedSetting = 0;

        /// <summary>
        /// One walk over the revealed lines serving three purposes: with a batch it draws, with a
        /// null batch it only measures and sets RenderedHeight, and in caret mode it records the
        /// pen position at a character and leaves RenderedHeight alone. It also rebuilds the link
        /// boxes, since DrawLine re-creates them as it passes link markers.
        /// </summary>
        private void DrawString(SpriteBatch sb, Color color, Matrix? matrix, bool simulateForCaretPosition = false, int caretCharacter = 0)
        {
            if (LockColorToWhite)
                color = Color.White;

            TextStyle drawTextStyle = textStyle;
            int paragraphOffset = 0;
            caretPosition = Point.Zero;

            if (!simulateForCaretPosition && sb != null)
                DrawSolidBacking(false, color);

            // Left text starts at the element's left edge, centred text at its centre and right
            // text at its right edge; DrawLine then shifts each line by half or all of its width.
            Vector2 startDraw = Position.Location.ToVector2();
            if (DrawAtWorldPosition)
            {
                // World labels are drawn into their own target, so layout starts at the origin.
                startDraw = Vector2.Zero;
            }
            else
            if (TextHAlignment == TextHAlignments.Centre)
            {
                startDraw.X = Position.Center.X;
            }
            else
            if (TextHAlignment == TextHAlignments.Right)
            {
                startDraw.X = Position.Right;
            }
            startDraw += new Vector2(0, (int)Math.Round(scrollAnimate));

            Vector2 drawPos = simulateForCaretPosition ? Vector2.Zero : startDraw;

            int countHeight = 0;
            int countCharacters = 0;
            int countItemIcons = 0;
            bool onCharacterLimit = false;

            int countInstructions = 0;
            bool bold = allBold;
            Instruction.Types animation = Instruction.Types.AnimNone;

            int? caretCharacter_ = null;
            if (simulateForCaretPosition)
                caretCharacter_ = caretCharacter;

            Color? instructionColor = null;
            ResetLinkBoxes();
            for (int i = 0; i < lines?.Count && i < typeWriteToLine; i++)
            {
                float alpha = 1;
                if(i < (int)Math.Floor((scrollAnimate-0.1f) / -LineHeight))
                    alpha = 0;
                DrawLine(lines[i], false, i, startDraw, ref drawPos, ref countCharacters, ref countItemIcons, ref onCharacterLimit,
                    ref countHeight, ref drawTextStyle, ref paragraphOffset, ref countInstructions, ref animation, ref bold, color*alpha, sb, matrix, ref instructionColor, caretCharacter_);

                // trim off the newline character.
                if (simulateForCaretPosition && countCharacters > caretCharacter_.Value) break;
                // With DrawLine's own end-of-line increment, this leaves each line counted as
                // exactly its entry count, matching GetCharacter's indexing.
                countCharacters--;
            }

            if (simulateForCaretPosition) caretPosition = drawPos.ToPoint();
            else RenderedHeight = countHeight + paragraphOffset;
        }

        /// <summary>
        /// Characters treated as word boundaries for bionic bolding; apostrophes are not among
        /// them.
        /// </summary>
        bool IsNonLetterCharacter(string s)
        {
            switch (s)
            {
                case " ":
                case ".":
                case "-":
                case ",":
                case "!":
                case "?":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Draws or measures one line, advancing the shared pen, character, icon, instruction,
        /// height and paragraph counters that DrawString carries across lines. In test mode nothing
        /// is drawn and the line is measured from X 0.
        /// </summary>
        void DrawLine(List<string> line, bool justTestingWidth, int lineIndex, Vector2 drawPos, ref Vector2 finalDraw, ref int countCharacters, ref int countItemIcons, ref bool characterLimit, ref int countHeight,
            ref TextStyle drawTextStyle, ref int paragraphOffset, ref int countInstructions, ref Instruction.Types animation, ref bool bold, Color color, SpriteBatch sb, Matrix? matrix,
            ref Color? instructionColor, 
            int? overrideCharacterLimit = null)
        {
            letterRects?.Clear();

            bool justStartedNewWord = true;
            float numberOfCharactersToBold = 0;
            int bioReadCharacterCount = 0;
            int boldAllowance = 0;
            bool hovering = false;

            // Width used for alignment: the measured width minus the 4 pixels test mode adds.
            float width = justTestingWidth ? 0 : MeasureString(line) - 4;
            for (int i = 0; i < line.Count; i++)
            {
                for (int c = 0; c < line[i].Length; c++)
                {
                    string character = StringCache.Get(line[i][c]);

                    // A marker consumes the next instruction and counts as a character but never
                    // advances the pen; a marker with no matching instruction shows a red banner
                    // instead.
                    if (character == INSTRUCTION)
                    {
                        if (instructions == null || instructions.Count <= countInstructions)
                        {
                            BaseGame.AddBanner("Invalid instruction in: " + RawText, Color.Red);
                        }
                        else
                        {
                            switch (instructions[countInstructions].Type)
                            {
                                case Instruction.Types.AnimNone:
                                case Instruction.Types.AnimWave:
                                case Instruction.Types.AnimShake:
                                    animation = instructions[countInstructions].Type;
                                    break;
                                // Starts a link: its colour is set, letter rectangles start
                                // collecting, and the state of the box created for this
                                // instruction on the previous pass decides whether the link is
                                // pressed or lightened for hover.
                                case Instruction.Types.Link:
                                    // Start link
                                    instructionColor = new Color(6, 95, 212);
                                    if (letterRects == null)
                                        letterRects = new List<Rectangle>(32);
                                    if (linkBoxes != null)
                                        foreach (LinkBox link in linkBoxes)
                                            if (link.InstructionId == countInstructions)
                                            {
                                                if (link.Pressed) hovering = true;
                                                if (link.Mouseover) instructionColor = Color.Lerp(instructionColor.Value, Color.White, 0.33f);
                                            }
                                    letterRects.Clear();
                                    break;
                                // Ends a link by building a box from the collected rectangles with
                                // the action string of the instruction just before this marker.
                                case Instruction.Types.EndLink:
                                    // End link
                                    hovering = false;
                                    AddLinkBox(countInstructions - 1, letterRects, instructions[countInstructions - 1].ValueString);
                                    instructionColor = null;
                                    break;
                            }
                        }
                        countInstructions++;
                        countCharacters++;
                    }
                    else
                    {
                        // A new word starts at the line's first entry or at any boundary
                        // character.
                        if (IsNonLetterCharacter(character) || i == 0)
                            justStartedNewWord = true;
                        if (justStartedNewWord)
                        {
                            if (BIONIC_BOLD_ENABLED && this.allowBionicReading)
                            {
                                numberOfCharactersToBold = 0;
                                bioReadCharacterCount = 0;
                                // Counts letters from here to the next boundary, ignoring
                                // apostrophes. When the current entry is itself a boundary the
                                // scan stops at once and the word is measured again at its first
                                // letter.
                                for (int j = i; j < line.Count; j++)
                                {
                                    if (IsNonLetterCharacter(line[j]))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        if (line[j] != "'")
                                            numberOfCharactersToBold++;
                                        justStartedNewWord = false;
                                    }
                                }
                                // Half the letters, rounded up, are bold: "reading" gives 4 and
                                // "it" gives 1, while three-letter words are limited to 1.
                                boldAllowance = (int)Math.Ceiling(numberOfCharactersToBold / 2.0f);
                                if (numberOfCharactersToBold == 3)
                                    boldAllowance = 1;
                            }
                        }

                        Vector2 currentDrawPos = finalDraw;

                        if (!justTestingWidth)
                        {
                            if (!DrawAtWorldPosition)
                            {
                                switch (TextHAlignment)
                                {
                                    case TextHAlignments.Centre:
                                        currentDrawPos.X -= width / 2;
                                        break;
                                    case TextHAlignments.Right:
                                        currentDrawPos.X -= width;
                                        break;
                                }
                            }
                        }
                        // World labels are drawn at double scale, so the drop-in distance is
                        // doubled to match.
                        int scaleUpPower = DrawAtWorldPosition ? 2 : 1;

                        if (writeStyle == WriteStyles.TypeWriter && !InstantlyCompleteTypewriterDebugMode)
                        {
                            // Characters at or past the fade-in point are raised 4 pixels per
                            // character ahead: with fade-in 10.5, character 12 is raised 10
                            // pixels.
                            currentDrawPos.Y += MathHelper.Min(0, ((charactersFadeIn - 1) - countCharacters) * 4) * scaleUpPower;
                        }
                        // Wave animation: a sine of frame and character index, 2 pixels high,
                        // moving along the text over time.
                        if (animation == Instruction.Types.AnimWave) currentDrawPos.Y += (float)Math.Sin((((-effectCounter * 0.2f) + (countCharacters * 0.7f)))) * 2;

                        // True for characters at or past the typewriter limit. Those characters
                        // are counted and advanced but not drawn.
                        bool pastCharacterLimit = countCharacters >= (overrideCharacterLimit.HasValue ? overrideCharacterLimit.Value : charactersToWrite);
                        // Within the bold allowance the glyph is bold; past it, bold falls back to
                        // the label's base setting.
                        if (BIONIC_BOLD_ENABLED && bioReadCharacterCount < boldAllowance)
                            bold = true;
                        else if (BIONIC_BOLD_ENABLED)
                            bold = allBold;

                        bool add = true;
                        // In deferred mode the shader parameters apply when the batch flushes, so
                        // switching bold ends the batch and begins a new one. Characters with
                        // their own bold glyph never turn shader bold on.
                        if (sb != null && !pastCharacterLimit)
                        {
                            if (!bold && effect.Parameters["bold"].GetValueBoolean())
                            {
                                sb.End();

                                effect.Parameters["bold"].SetValue(false);
                                sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, BaseGame.scissorTestState, effect, matrix);
                            }
                            if (bold && !TextDraw.HasBoldCharacter(character) && !effect.Parameters["bold"].GetValueBoolean())
                            {
                                sb.End();

                                effect.Parameters["bold"].SetValue(true);
                                sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, BaseGame.scissorTestState, effect, matrix);
                            }

                            if (!pastCharacterLimit || charactersToWriteDelay == 0)
                            {
                                Vector2 draw = currentDrawPos.ToPoint().ToVector2() + new Vector2(0, paragraphOffset);
                                Color setColor;

                                // Characters that must stay white are drawn in a separate batch
                                // without the text shader and without the tint, after which the
                                // shader batch is restarted.
                                bool alwaysWhite = TextDraw.AlwaysWhite(character);
                                if (!alwaysWhite)
                                {
                                    float boldMultiply = 1;
                                    if (BIONIC_BOLD_ENABLED && !bold)
                                        boldMultiply = 0.85f;

                                    // Colour priority: link colour first, then the override inner
                                    // colour, then the style's inner colour, each tinted except
                                    // the link colour.
                                    if (instructionColor != null) setColor = instructionColor.Value;
                                    else setColor = new Color((OverrideInnerColor.HasValue ? OverrideInnerColor.Value.ToVector4() * color.ToVector4() : drawTextStyle.Inner.ToVector4() * color.ToVector4()));
                                    setColor *= boldMultiply;
                                    // A pressed link is drawn 1 pixel lower.
                                    if (!justTestingWidth & hovering) draw.Y += 1;
                                    TextDraw.Draw(character, draw, setColor, sb);
                                    // Letter bounds are stored relative to the label's position,
                                    // padded by 4 and 6 pixels, and become the link box's
                                    // clickable area.
                                    if (!justTestingWidth && letterRects != null) letterRects.Add(new Rectangle((int)draw.X - Position.X, (int)draw.Y - Position.Y, TextDraw.CharacterWidth(character) + 4, TextDraw.CharacterHeight(character) + 6));
                                }
                                else
                                {
                                    sb.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, BaseGame.scissorTestState, null, null);
                                    TextDraw.Draw(character, draw, color, sb);
                                    sb.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, BaseGame.scissorTestState, effect);
                                }

                                // An icon placeholder draws the next icon in order, offset by 2
                                // and 1 pixels, in a batch without the shader. When the next entry
                                // is one of the listed symbols, the placeholder adds no width.
                                if (iconReplacements != null && character == LabelHelperBase.Instance.ITEM_ICON_PLACEHOLDER)
                                {
                                    sb.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, BaseGame.scissorTestState, null, null);
                                    if (countItemIcons < iconReplacements.Count)
                                    {
                                        KeyValuePair<int, KeyValuePair<string, string>> icon = iconReplacements[countItemIcons];
                                        if (icon.Key >= 0)
                                            SpriteSheets.GetSpriteFrame(icon.Key, SpriteTypes.Item).Draw(draw + new Vector2(2, 1), sb, color, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None);
                                        else if (icon.Value.Key != null && icon.Value.Value != null)
                                            SpriteSheets.GetSpriteFrame(icon.Value.Key, icon.Value.Value).Draw(draw + new Vector2(2, 1), sb, color, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None);
                                    }
                                    sb.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, BaseGame.scissorTestState, effect);
                                    if (line.Count >= i + 1)
                                     switch (line[i + 1])
                                        {
                                            case "☆":
                                            case "☇":
                                            case "☈":
                                            case "☉":
                                            case "☊":
                                                add = false;
                                                break;
                                        }
                                    countItemIcons++;
                                }
                            }
                        }
                        bioReadCharacterCount++;
                        countCharacters++;
                        // Passing the limit flags the line; in caret mode DrawLine stops here, so
                        // the pen holds the position of this character.
                        if (countCharacters > (overrideCharacterLimit.HasValue ? overrideCharacterLimit.Value : charactersToWrite))
                        {
                            characterLimit = true;
                            if (overrideCharacterLimit.HasValue) return;
                        }
                        if (character != INSTRUCTION && add)
                        {
                            // Glyphs without their own bold form are widened by one pixel for
                            // synthetic bold.
                            finalDraw.X += TextDraw.CharacterWidth(character);
                            if (bold && !TextDraw.HasBoldCharacter(character))
                                finalDraw.X += 1;
                        }
                    }
                }
            }
            // Every line adds one LineHeight. Measuring adds 4 pixels of width padding; drawing
            // instead counts the line break, returns the pen to the line start and adds paragraph
            // spacing after paragraph-end lines.
            finalDraw.Y += LineHeight;
            countHeight += LineHeight;
            if (justTestingWidth)
            {
                finalDraw.X += 4;
            }
            else
            {
                countCharacters++;
                finalDraw.X = drawPos.X;
                if (!justTestingWidth && MainTextLines.Count > 0 && MainTextLines[lineIndex].Value && SpaceParagraphs)
                {
                    paragraphOffset += ParagraphSpace;
                }
            }
        }

        /// <summary>
        /// Run before each pass: boxes already inactive lose their instruction id, then every box
        /// is deactivated, so boxes active on the last pass keep their id and state until DrawLine
        /// reactivates them.
        /// </summary>
        void ResetLinkBoxes()
        {
            if (linkBoxes != null)
                foreach (LinkBox child in linkBoxes)
                {
                    if (!child.Selectable)
                        child.InstructionId = -1;
                    child.Deactivate();
                }
        }

        /// <summary>
        /// Reuses the first inactive box or adds a new child box; links with no drawn letters, such
        /// as ones not yet typed, get no box.
        /// </summary>
        void AddLinkBox(int instructionId, List<Rectangle> letterRects, string actionString)
        {
            if (letterRects.Count == 0) return;
            if (linkBoxes == null)
                linkBoxes = new List<LinkBox>();

            LinkBox finalLink = null;
            foreach (LinkBox child in linkBoxes)
            {
                if (!child.Selectable)
                {
                    finalLink = child;
                    break;
                }
            }
            if (finalLink == null)
            {
                finalLink = new LinkBox(this);
                linkBoxes.Add(finalLink);
            }
            finalLink.Activate(instructionId, letterRects, actionString);
        }

        List<Rectangle> letterRects;
        List<LinkBox> linkBoxes;
        private struct Modifier
        {
            public int CharPosition;
            public Types Type;
            public bool Active;
            public Color Color;
            public enum Types
            {
                None,
                Wave,
                InnerColor,
                RevertInnerColor
            }
            public Modifier(int charPosition, Types type, bool active)
            {
                CharPosition = charPosition;
                Type = type;
                Active = active;
                Color = Color.Transparent;
            }
            public Modifier(int charPosition, Types type, Color color)
            {
                CharPosition = charPosition;
                Type = type;
                Active = true;
                Color = color;
            }
            public static readonly Modifier None = new Modifier(0, Types.None, false);
        }

        class EffectState
        {
            public Vector4 Outline { get; private set; }
            public bool Bold { get; private set; }
            public void Set(Vector4 outline, bool bold)
            {
                if(Outline != outline || Bold != bold)
                {
                    Outline = outline;
                    Bold = bold;
                    effect.Parameters["outline"].SetValue(outline);
                    effect.Parameters["bold"].SetValue(bold);
                    effect.CurrentTechnique.Passes[0].Apply();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, effect, null);
                }
            }
        }
        /// <summary>
        /// One entry per marker in the text; ValueString carries a link's action string, which
        /// LinkClicked receives.
        /// </summary>
        public struct Instruction
        {
            public Types Type;
            public float Value;
            public string ValueString;

            public enum Types
            {
                Pause = 0, // Value is a length
                Shake = 1, // Value is ignored
                Speed = 2, // Value is the character speed
                AnimNone = 3, // Value is ignored
                AnimWave = 4, // Value is ignored
                AnimShake = 5, // Value is ignored
                Error = 6, // Value is ignored
                Link = 7,
                EndLink = 8,
            }
            public Instruction(Types type, float value, string valueString = null)
            {
                Type = type;
                Value = value;
                ValueString = valueString;
            }
        }


        /// Needs to be a separate element from the UILabel, because when we update the UILabel we rebuild the linkboxes.
        private class LinkBox : UIElementBase
        {
            /// <summary>
            /// Id of the Link instruction this box belongs to, matched by DrawLine for hover and
            /// press state; -1 once the box has been freed.
            /// </summary>
            public int InstructionId;
            UILabel label;
            UIFeature_Pressable pressable;
            Action action;
            string actionString;

            public bool Pressed => pressable.State == UIFeature_Pressable.States.Press;
            public bool Mouseover => pressable.State == UIFeature_Pressable.States.Hover;

            public LinkBox(UILabel parent) : base(parent, new Rectangle(0, 0, 0, 0))
            {
                label = parent;
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Accept), true) as UIFeature_Pressable;
                pressable.Clicked += Click;
            }

            /// <summary>
            /// Marks the box clickable and sizes it to the bounding box of the letter rectangles:
            /// rectangles (10,0,9,14) and (17,0,8,14) give X 10, width 15, height 14.
            /// </summary>
            public void Activate(int instructionId, List<Rectangle> letterRects, string actionString)
            {
                InstructionId = instructionId;
                Selectable = true;
                this.actionString = actionString;

                int x = int.MaxValue;
                int y = int.MaxValue;
                int r = 0;
                int b = 0;

                foreach (Rectangle i in letterRects)
                {
                    x = Math.Min(x, i.X);
                    r = Math.Max(r, i.Right);

                    y = Math.Min(y, i.Y);
                    b = Math.Max(b, i.Bottom);
                }

                Offset.X = x;
                Offset.Y = y;

                Offset.Width = r - x;
                Offset.Height = b - y;
            }

            /// <summary>
            /// Forwards the stored action string to the owning label's LinkClicked.
            /// </summary>
            private void Click()
            {
                label.LinkClicked?.Invoke(actionString);
            }

            /// <summary>
            /// An unselectable box is free for AddLinkBox to reuse.
            /// </summary>
            public void Deactivate()
            {
                Selectable = false;
            }
        }
    }
}
