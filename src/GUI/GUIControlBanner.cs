/*
 * Plays a timed banner animation measured from StartTime. A colored bar sweeps across the window
 * over 0.4 s, and a same-colored cover bar then shrinks toward its top edge over the next 0.4 s to
 * uncover the text. The banner holds until 5 s and then slides left off-screen by 6 s, when
 * IsFinished turns true. Update sets the rectangles for the current phase and Draw paints them;
 * both read BaseGame.gametime, which must be set by the time either runs.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.GUI
{
    public class GUIControlBanner : GUIControlBase
    {
        /// <summary>
        /// These are static, so every banner shares the same bar height and text indent.
        /// </summary>
        public static int Height = 30;
        public static int StartingTextX = 20;
        static double BarMoved = 0.4;
        static double RevealText = 0.8; 
        static double HoldText = 5; 
        static double BarDisappears=6; 
        public string DisplayText;
        private double StartTime;
        private Color Colour;
        private Rectangle BannerBar = new Rectangle(0, 0, 0, Height);
        private Rectangle HidingTextBar = new Rectangle(0, 0, 0, Height);
        private Vector2 TextLoc = new Vector2();

        public GUIControlBanner(string Text, int YStart, Color color)
        {
            DisplayText = Text;
            // StartTime falls back to 0 when no game time exists yet.
            StartTime = BaseGame.gametime == null ? 0 : BaseGame.gametime.TotalGameTime.TotalSeconds;
            TextLoc.X = StartingTextX;
            TextLoc.Y = YStart + 5;
            BannerBar.Y = YStart;
            HidingTextBar.Y = YStart;
            Colour = color;
        }

        public override void ResetToDefault()
        {
            
        }

        public override void SetNewDefault()
        {
            
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, Microsoft.Xna.Framework.Graphics.SpriteFont font = null)
        {
            if (BaseGame.RecordingMode) return;
            game.DrawColoredRectangle(BannerBar, Colour);

            // Text is drawn only after the sweep ends. The cover bar is drawn over it, so the
            // cover's height decides how much of the text shows.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > StartTime + BarMoved)
            {
                game.DrawString(DisplayText, TextLoc, Color.White);
                game.DrawColoredRectangle(HidingTextBar, Colour);
            }
        }

        public override void Update()
        {
            //Bar slides in
            if (BaseGame.gametime.TotalGameTime.TotalSeconds < StartTime + BarMoved)
            {
                // Width grows with the elapsed fraction: at 0.2 s of 0.4 s on a 1280-pixel-wide
                // window it is 640.
                BannerBar.Width = (int)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / BarMoved * BaseGame.GameWindowWidth);
                HidingTextBar.Width = BannerBar.Width;
            }
            //Text reveals
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds < StartTime + RevealText)
            {
                BannerBar.Width = BaseGame.GameWindowWidth;
                HidingTextBar.Width = BannerBar.Width;
                // The cover's height falls linearly from Height to 0. At 0.6 s the fraction is
                // (0.6-0.4)/0.4 = 0.5, giving 15 of 30 pixels.
                HidingTextBar.Height = (int)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime - BarMoved) / (RevealText - BarMoved)) * -BannerBar.Height + BannerBar.Height);
            }
            //Text holds
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds < StartTime + HoldText)
            {
                return;
            }
            //Slides off
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds < StartTime + BarDisappears)
            {
                // At 5.5 s the bar sits half the window width past the left edge. Once the visible
                // width is narrower than the text, the text is moved to X -1000 to hide it.
                BannerBar.X = 0 - (int)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime - HoldText) / (BarDisappears - HoldText)) * BaseGame.GameWindowWidth);
                HidingTextBar.X = BannerBar.X;
                if (BannerBar.X + BaseGame.GameWindowWidth < BaseGame.GetStringWidth(DisplayText))
                    TextLoc.X = -1000;
            }
        }

        /// <summary>
        /// Moves both bars and the text straight to (x, y), without the 5-pixel text drop the
        /// constructor applies.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            BannerBar.X = x;
            BannerBar.Y = y;

            HidingTextBar.X = x;
            HidingTextBar.Y = y;

            TextLoc.X = x;
            TextLoc.Y = y;
        }

        public bool IsFinished()
        {
            return BaseGame.gametime.TotalGameTime.TotalSeconds >= StartTime + BarDisappears;
        }
    }
}
