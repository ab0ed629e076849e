/*
 * Drives one short-lived piece of on-screen text that moves by a fixed step on each update and
 * fades with elapsed time. A constructor records the start time from the shared game clock. Update
 * then moves the text, recomputes its alpha and returns false once the duration has run out. Draw
 * renders it at the current position in one of three ways: as a scaled pop, in a text style, or
 * with a font override. It can also add a jittering red copy on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    public class MovingText
    {
        private String text;
        private Vector2 currentposition;
        /// <summary>
        /// Added to the position once per Update call, so the speed depends on how often Update
        /// runs, not on seconds.
        /// </summary>
        private Vector2 positiondelta;
        /// <summary>
        /// Seconds of total game time at creation; Update and the pop scale in Draw both measure
        /// elapsed time from here.
        /// </summary>
        private double starttime;
        private double duration;
        private FadeSetting fadeSetting;
        private TextStyleEnum textstyle;

        private float alpha = 1;
        private SpriteFont fontOverride = null;

        private static int SHAKE_RANGE = 20;
        private bool Shaking = false;

        private bool centred = false;

        public bool PopText = false;

       
        

        public MovingText(String text, Vector2 startpos, Vector2 changepos, double duration, FadeSetting fadeout,
            TextStyleEnum style, SpriteFont font = null, bool Shaking = false, bool centred = false)
        {
            this.centred = centred;
            this.text = text;
            fontOverride = font;
            currentposition = startpos;
            // A missing game time counts as time zero, as in the other overload.
            if (BaseGame.gametime != null)
                starttime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            else
                starttime = 0;
            positiondelta = changepos;
            this.duration = duration;
            fadeSetting = fadeout;
            textstyle = style;
            this.Shaking = Shaking;
        }

        public MovingText(String text, Vector2 startpos, TextDirection movementdirection, double duration,
            FadeSetting fadeout, TextStyleEnum style, SpriteFont font = null)
        {
            this.text = text;
            textstyle = style;
            currentposition = startpos;
            if (BaseGame.gametime != null)
                starttime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            else
                starttime = 0;
            fontOverride = font;

            // Each direction steps 0.2 on the axes it moves along, so diagonals step 0.2 on both
            // axes at once. A direction not listed leaves positiondelta at zero and the text stays
            // still. This overload never sets Shaking or centred, so they stay false.
            switch (movementdirection)
            {
                case TextDirection.DOWN:
                    positiondelta = new Vector2(0, 0.2f);
                    break;
                case TextDirection.UP:
                    positiondelta = new Vector2(0, -0.2f);
                    break;
                case TextDirection.LEFT:
                    positiondelta = new Vector2(-0.2f, 0);
                    break;
                case TextDirection.RIGHT:
                    positiondelta = new Vector2(0.2f, 0);
                    break;
                case TextDirection.DOWNLEFT:
                    positiondelta = new Vector2(-0.2f, 0.2f);
                    break;
                case TextDirection.DOWNRIGHT:
                    positiondelta = new Vector2(0.2f, 0.2f);
                    break;
                case TextDirection.UPLEFT:
                    positiondelta = new Vector2(-0.2f, -0.2f);
                    break;
                case TextDirection.UPRIGHT:
                    positiondelta = new Vector2(0.2f, -0.2f);
                    break;
            }

            this.duration = duration;
            fadeSetting = fadeout;
        }

        public bool Update(GameTime gametime)
        {
            // Once elapsed time passes the duration, position and alpha are left as they were and
            // false is returned.
            if (gametime.TotalGameTime.TotalSeconds > starttime + duration)
                return false;
            else
            {
                currentposition += positiondelta;
                // Alpha is the share of the duration left (FADE_OUT) or used (FADE_IN). With
                // duration 2 and 0.5 s elapsed, FADE_OUT gives 0.75 and FADE_IN gives 0.25.
                if (fadeSetting == FadeSetting.FADE_OUT)
                    alpha = (float) ((duration - (gametime.TotalGameTime.TotalSeconds - starttime))/duration);
                else if (fadeSetting == FadeSetting.FADE_IN)
                    alpha = (float) ((gametime.TotalGameTime.TotalSeconds - starttime)/duration);
                else
                {
                    alpha = 1;
                }

                return true;
            }
        }

        public void Draw(BaseGame game)
        {
            if (PopText)
            {
                // With start 0 and change 0.15, the eased value runs from 0 to 0.15 over the
                // duration, so the scale grows from 0.9 to 1.05. Pop text is white in GUIFont and
                // ignores alpha and the style.
                float scale = (float) (PennerDoubleAnimation.BackEaseOut((BaseGame.gametime.TotalGameTime.TotalSeconds - starttime), 0, 0.15, duration) + 0.9);
                game.DrawString(this.text, this.currentposition, Color.White, GlobalFonts.GUIFont, true, scale);
            }
            else if (fontOverride == null)
            {
                game.DrawStyledString(text, currentposition, textstyle, GUI.TextAlignment.Centre, null, BaseGame.GameWindowWidth - 40, alpha);
            }
            else
            {
                game.DrawStyledString(text, currentposition, textstyle, GUI.TextAlignment.Centre, fontOverride, BaseGame.GameWindowWidth - 40, alpha);
            }

            // The shaking copy is drawn only while alpha is above 0.2; with FADE_OUT over 1 s,
            // that is the first 0.8 s. Each frame it gets a fresh random offset of up to
            // SHAKE_RANGE on each axis.
            if (Shaking && alpha > 0.2f)
            {
                game.DrawString(text, currentposition + new Vector2(BaseGame.randgenerator.Next(-SHAKE_RANGE, SHAKE_RANGE), BaseGame.randgenerator.Next(-SHAKE_RANGE, SHAKE_RANGE)),
                                Color.Red * 0.5f, fontOverride, centred);
            }
        }
    }
}
