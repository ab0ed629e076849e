using System.Text;

namespace WindowsSpecific
{
    /// <summary>
    /// The system clipboard, through TextCopy (on Linux it calls xsel).
    /// </summary>
    public class ClipboardWorkContainer
    {
        /// <summary>
        /// The clipboard's text, or an empty string when it holds none.
        /// </summary>
        public string GetClipboardContents()
        {
            return TextCopy.ClipboardService.GetText() ?? "";
        }

        /// <summary>
        /// Puts text on the clipboard, from where it can be pasted elsewhere.
        /// </summary>
        public void PasteToClipboard(string text)
        {
            TextCopy.ClipboardService.SetText(text);
        }

        /// <summary>
        /// Swaps the typographic characters that word processors insert (curly quotes, dashes,
        /// ellipses, non-breaking spaces) for their plain keyboard forms.
        /// </summary>
        public static string ReplaceMicrosoftOfficeCharacters(string text)
        {
            StringBuilder output = new StringBuilder(text);
            output.Replace('\u2018', '\'').Replace('\u2019', '\'').Replace('\u201A', '\'');
            output.Replace('\u201C', '"').Replace('\u201D', '"').Replace('\u201E', '"');
            output.Replace('\u2013', '-').Replace('\u2014', '-');
            output.Replace('\u00A0', ' ');
            output.Replace("\u2026", "...");
            return output.ToString();
        }
    }
}
