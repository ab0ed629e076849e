/*
 * Describes a placed sprite whose settings line is "Name,x,y,spriteIdx,T|F". T marks the expanded
 * form of the sprite. The position is scaled, and the on-screen position is recomputed after every
 * parse.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
    public class UIElementSpriteSetting : UIElementSetting {
        public int spriteIdx;
        public bool isExpanded;

        protected override void CalculateOnScreenPosition() {
            base.CalculateOnScreenPosition();
        }
        public override string ToString() {
            StringBuilder result = new StringBuilder();
            // Writes the fields in the order ParseLine reads them back.
            result.Append(this.Name + "," + this.scaledPosition.X + "," + this.scaledPosition.Y+","+spriteIdx+","+(isExpanded?"T":"F"));
            return result.ToString();
        }
        /// <summary>
        /// A null or empty line resets the position to zero. A line with five or fewer fields
        /// leaves every value unchanged. Any other line sets position, sprite index and the
        /// expanded flag, with any value other than T meaning not expanded.
        /// </summary>
        public override void ParseLine(string line) {
            if (string.IsNullOrEmpty(line)) {
                this.scaledPosition = Vector2.Zero;
            } else {
                var split = line.Split(',');
                if (split.Length > 4) {
                    this.scaledPosition = new Vector2(UtilityFunctions.ParseFloat(split[1]), UtilityFunctions.ParseFloat(split[2]));
                    this.spriteIdx = UtilityFunctions.ParseInt(split[3]);
                    this.isExpanded = split[4] == "T";
                }
            }

            this.CalculateOnScreenPosition();
        }

        public override void Draw(BaseGame game) {
            if (this.isExpanded) {
                UI_Helpers.DrawExpandedSprite(game, this.spriteIdx, this.OnScreenPosition, Color.White);
            } else {
                UI_Helpers.DrawSprite(game, this.spriteIdx, this.OnScreenPosition);
            }
        }

        public UIElementSpriteSetting() { }

    }
}
