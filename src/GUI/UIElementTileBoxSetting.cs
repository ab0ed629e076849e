/*
 * Describes a tiled box placed from a settings line "Name,x,y,w,h[,style]". The position and size
 * are in scaled units, and numbers are written with the invariant culture. After parsing, the
 * on-screen rectangle is recomputed and a UI_TileBox is created on first use and then moved to fit
 * that rectangle. Draw relies on that tile box existing.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.GUI {
    public class UIElementTileBoxSetting : UIElementRectangleSetting {
        int tileboxStyle;
        UI_TileBox tileBox;

        public override string ToString() {
            StringBuilder result = new StringBuilder();
            // Invariant formatting keeps the decimal separator as a dot, so the commas still
            // separate fields.
            result.Append(this.Name + "," + this.scaledPosition.X.ToString(CultureInfo.InvariantCulture) + "," + this.scaledPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + this.scaledSize.X.ToString(CultureInfo.InvariantCulture) + "," + this.scaledSize.Y.ToString(CultureInfo.InvariantCulture) + "," + tileboxStyle);
            return result.ToString();
        }
        public override void ParseLine(string line) {
            var split = line.Split(',');
            // Three fields give a position with a zero size. Longer lines also carry width and
            // height, and a sixth field sets the style.
            if (split.Length == 3) {
                this.scaledPosition = new Vector2(UtilityFunctions.ParseFloat(split[1]), UtilityFunctions.ParseFloat(split[2]));
                this.scaledSize = new Vector2();
            }else if (split.Length > 1) {
                this.scaledPosition = new Vector2(UtilityFunctions.ParseFloat(split[1]), UtilityFunctions.ParseFloat(split[2]));
                this.scaledSize = new Vector2(UtilityFunctions.ParseFloat(split[3]), UtilityFunctions.ParseFloat(split[4]));
                if (split.Length > 5) {
                    tileboxStyle = UtilityFunctions.ParseInt(split[5]);
                }
            }

            this.CalculateOnScreenPosition();
        }
        protected override void CalculateOnScreenPosition() {
            base.CalculateOnScreenPosition();
            // The tile box is built only once. Later calls only move and resize it to the new
            // on-screen rectangle.
            if(tileBox == null) {
                this.tileBox = new UI_TileBox(this.OnScreenRect, new UI_TileBoxSourceData(43196) {HasTopLeftCornerSetup = true });
            }
            tileBox.AdjustLocation(this.OnScreenRect);
        }
        /// <summary>
        /// Requires CalculateOnScreenPosition to have run, for example through ParseLine, so that
        /// tileBox exists.
        /// </summary>
        public override void Draw(BaseGame game) {
            this.tileBox.Draw(game);
        }

        public UIElementTileBoxSetting() { }
    }
}
