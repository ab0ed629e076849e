/*
 * Draws a read-only text table starting at startpos. The header row comes first, followed by each
 * entry's values 30 and then 25 pixels lower. It takes no input and keeps no default state, so
 * Update, ResetToDefault and SetNewDefault do nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.GUI
{
    public class GUIControlTable : GUIControlBase
    {
        List<string> ColumnNames;
        List<int> ColumnWidth;
        List<TableEntry> Entries;
        Vector2 startpos;
        public GUIControlTable(Vector2 startpos, List<string> ColumnNames, List<int> ColumnWidth, List<TableEntry> Entries)
        {
            this.ColumnNames = ColumnNames;
            this.ColumnWidth = ColumnWidth;
            this.Entries = Entries;
            this.startpos = startpos;
        }
        

        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        /// <summary>
        /// Only moves the top-left point; column widths and row spacing are fixed.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            this.startpos.X = x;
            this.startpos.Y = y;
        }

        public override void Update()
        {

        }
        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            Vector2 textpos = startpos;
            DrawRow(ColumnNames, textpos, game);
            // The header row gets 30 pixels and each data row 25.
            textpos.Y += 30;
            foreach (TableEntry entry in Entries)
            {
                this.DrawRow(entry.values, textpos, game);
                textpos.Y += 25;
            }
        }
        /// <summary>
        /// The column X is the running sum of the widths of the columns before it. ColumnWidth must
        /// have at least as many entries as the row has values, or indexing fails. textpos is a
        /// copy, so the caller's Y is unaffected.
        /// </summary>
        private void DrawRow(List<string> rowvalues, Vector2 textpos, BaseGame game)
        {
            for (int i = 0; i < rowvalues.Count; i++)
            {
                game.DrawString(rowvalues[i], textpos, Color.White);
                textpos.X += ColumnWidth[i];
            }
        }
    }
}
