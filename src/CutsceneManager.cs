/*
 * Plays cutscenes as a queue of timed commands. CutsceneManager holds at most one CutsceneScript;
 * each of its Update calls advances that script and drops it once the script reports it has no
 * commands left. The script runs only its front command each frame, removes it when its Update
 * returns false and initialises the next one. Commands read the shared game clock and write the
 * script's fill colour, image and image alpha, which CutsceneScript.DrawOverlay draws over the
 * whole window. Each command constructor parses one script line, by '|'-separated fields or, for
 * the wait command, by a fixed-length prefix.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    public class CutsceneManager
    {
        public CutsceneScript currentScript = null;
        /// <summary>
        /// True when no script is loaded or the last one has finished; Update and EndScript both
        /// return the manager to this state.
        /// </summary>
        public bool NoScriptRunning { get { return currentScript == null; } }
        
        public void LoadScriptToCurrent(CutsceneScript newScript)
        {
            // Replaces any running script at once; the new script's commands are not initialised
            // here.
            currentScript = newScript;
        }
        
        public void Update()
        {
            if (currentScript != null)
            {
                // A false result means the script had no commands left, so it is dropped and later
                // Update and DrawOverlay calls do nothing.
                if (!currentScript.Update())
                {
                    currentScript = null;
                }
            }
        }

        public void DrawOverlay(BaseGame game)
        {
            if (currentScript != null)
            {
                currentScript.DrawOverlay(game);
            }
        }

        /// <summary>
        /// Stops the current script immediately, however many commands it still holds.
        /// </summary>
        public void EndScript()
        {
            currentScript = null;
        }
    }
    /// <summary>
    /// Holds the command queue and the overlay state that commands change: a fill colour, a sprite
    /// and that sprite's alpha.
    /// </summary>
    public class CutsceneScript
    {
        public List<GameScriptCommandBase> Commands = new List<GameScriptCommandBase>();
        /// <summary>
        /// Drawn as a full-window rectangle; the fade commands scale Black or White by their
        /// current value, so 0 makes it fully transparent.
        /// </summary>
        public Color currentFillColor = Color.Black;
        public NewSprites.NewSprite ImageToDisplay = new NewSprites.NewSprite();
        /// <summary>
        /// Runs from 0 to 1 under the image commands: the display command raises it and the clear
        /// command lowers it.
        /// </summary>
        public float ImageAlpha = 0;
        internal void DrawOverlay(BaseGame game)
        {
            // Nothing is drawn while a renderer transition is running and its outgoing half has
            // not finished.
            if (Renderer.Instance.Transitioning && !Renderer.Instance.TransitionOutComplete)  return;
            if( ImageToDisplay != null )
            {
                // While the image is not fully opaque, the fill colour is drawn underneath it so
                // the image fades against that colour.
                if( ImageAlpha < 1)
                {
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, currentFillColor);
                }
                // Scaling White by the alpha scales every channel, so at 0.25 the sprite is drawn
                // at a quarter strength.
                ImageToDisplay.Color = Color.White * ImageAlpha;
                ImageToDisplay.DrawFullScreen(null);
            } else
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, currentFillColor);
            }
        }
        /// <summary>
        /// Returns true while commands remain, including on the frame the last one is removed;
        /// false comes only on the next call, so a script ends one frame after its final command.
        /// </summary>
        internal bool Update()
        {
            if (Commands.Count > 0)
            {
                if (!Commands[0].Update(this))
                {
                    Commands.RemoveAt(0);
                    if (Commands.Count > 0)
                    {
                        // Init runs only on a command that moves to the front after a removal; the
                        // command that is first when the script starts is not initialised by this
                        // method.
                        Commands[0].Init();
                    }
                }
                return true;
            } else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Init is where a command records its start time; Update returns true to stay at the front of
    /// the queue and false to be removed.
    /// </summary>
    public abstract class GameScriptCommandBase
    {
        public abstract void Init();
        public abstract bool Update(CutsceneScript script);
    } 
    
    public class WaitScriptCommand : GameScriptCommandBase
    {
        private double Duration;
        private double StartTime;
        public override string ToString()
        {
            return $"Wait {Duration}";
        }
        public WaitScriptCommand(string line)
        {
            // The duration is read from everything after the first five characters of the line.
            Duration = UtilityFunctions.ParseDouble(line.Substring(5));
        }

        public override void Init()
        {
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            // Finishes only once the elapsed time is strictly past Duration: started at 10s with
            // Duration 2, it returns false on the first frame after 12.0s.
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public class DisplayImageCommand : GameScriptCommandBase
    {
        private double Duration;
        private double StartTime;
        private NewSprites.SpriteFrame spriteFrame;
        public override string ToString()
        {
            return $"Display Image {spriteFrame.filename} for {Duration}";
        }
        public DisplayImageCommand(string line)
        {
            // Field 1 is the duration in seconds; fields 2 and 3 are passed to GetSpriteFrame to
            // find the sprite.
            string[] split = line.Split('|');
            Duration = UtilityFunctions.ParseDouble(split[1]);
            spriteFrame = NewSprites.SpriteSheets.GetSpriteFrame(split[2], split[3]);
        }

        public override void Init()
        {
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            script.ImageToDisplay.SpriteFrame = spriteFrame;
            // Fades the image in linearly: 0.5s into a 2s display gives an alpha of 0.25.
            script.ImageAlpha =(float) ((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration);
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                // Pins the alpha to exactly 1 so the image stays opaque after this command ends.
                script.ImageAlpha = 1;
                return false;
            }
            else
            {
                return true;
            }
        }
    }
    public class ClearImageCommand : GameScriptCommandBase
    {
        private double Duration;
        private double StartTime;
        public override string ToString()
        {
            return $"Clear Image";
        }
        public ClearImageCommand(string line)
        {
            string[] split = line.Split('|');
            Duration = UtilityFunctions.ParseDouble(split[1]);
        }

        public override void Init()
        {
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            // Fades out linearly from 1: 0.5s into a 2s clear gives (2 - 0.5) / 2 = 0.75.
            script.ImageAlpha = (float)((Duration - (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime)) / Duration);
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                script.ImageAlpha = 0;
                // Clears the sprite frame rather than ImageToDisplay itself, so DrawOverlay still
                // takes its image branch, now at alpha 0.
                script.ImageToDisplay.SpriteFrame = null;
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public class FadeScriptCommand : GameScriptCommandBase
    {
        private float startVal;
        private float endVal;
        private double Duration;
        private double StartTime;

        public override string ToString()
        {
            return $"Fade {Duration}";
        }
        public FadeScriptCommand(string line)
        {
            // Fields 1 to 3 are the start value, end value and duration in seconds.
            string[] split = line.Split('|');
            startVal = UtilityFunctions.ParseFloat(split[1]);
            endVal = UtilityFunctions.ParseFloat(split[2]);
            Duration = UtilityFunctions.ParseDouble(split[3]);
        }

        public override void Init()
        {
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                // Sets exactly the end value so the fill ends there whatever time the final frame
                // landed on.
                script.currentFillColor = Color.Black * endVal;
                return false;
            }
            else
            {
                float newAlpha = startVal;
                // Both branches work out startVal + (elapsed / Duration) * (endVal - startVal);
                // with start 0, end 1 and Duration 2, one second in gives 0.5.
                if (startVal > endVal)
                {
                    //if new < cur, newalpha = curalpha - (time passed * (olddist-newdist))
                    newAlpha -= (float)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (startVal - endVal));
                } else
                {
                    newAlpha += (float)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (endVal - startVal));
                }
                script.currentFillColor = Color.Black * newAlpha;
                return true;
            }
        }
    }   
    
    /// <summary>
    /// Same interpolation as FadeScriptCommand but scales White, so the overlay fades to or from
    /// white.
    /// </summary>
    public class FadeWhiteScriptCommand : GameScriptCommandBase
    {
        private float startVal;
        private float endVal;
        private double Duration;
        private double StartTime;

        public override string ToString()
        {
            return $"Fade {Duration}";
        }
        public FadeWhiteScriptCommand(string line)
        {
            string[] split = line.Split('|');
            startVal = UtilityFunctions.ParseFloat(split[1]);
            endVal = UtilityFunctions.ParseFloat(split[2]);
            Duration = UtilityFunctions.ParseDouble(split[3]);
        }

        public override void Init()
        {
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                script.currentFillColor = Color.White * endVal;
                return false;
            }
            else
            {
                float newAlpha = startVal;
                if (startVal > endVal)
                {
                    //if new < cur, newalpha = curalpha - (time passed * (olddist-newdist))
                    newAlpha -= (float)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (startVal - endVal));
                }
                else
                {
                    newAlpha += (float)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (endVal - startVal));
                }
                script.currentFillColor = Color.White * newAlpha;
                return true;
            }
        }
    }

    public class TextScriptCommand : GameScriptCommandBase
    {
        private string textToDisplay;
        private string Font;
        private Point Position;
        private double Duration;
        bool centered = false;
        public override string ToString()
        {
            return $"Text {Duration}";
        }
        public TextScriptCommand(string line)
        {
            // Fields are text, font name, position and duration; the position is either a point
            // for ParsePoint or "x,y" where either part may be the word Centre.
            string[] split = line.Split('|');
            textToDisplay = split[1];
            Font = split[2];
            if (split[3].Contains("Centre"))
            {
                centered = true;
                string[] splitter = split[3].Split(',');
                // Centre on an axis means half the window size on that axis, so "Centre,100"
                // places the text at half the window width and y 100.
                if (splitter[0] == "Centre") { Position.X = BaseGame.GameWindowWidth / 2; } else {
                    Position.X = UtilityFunctions.ParseInt(splitter[0]);
                }

                if (splitter[1] == "Centre") { Position.Y = BaseGame.GameWindowHeight / 2; } else
                {
                    Position.Y = UtilityFunctions.ParseInt(splitter[1]);
                }
            }
            else
            {
                Position = UtilityFunctions.ParsePoint(split[3]);
            }
            Duration = UtilityFunctions.ParseDouble(split[4]);
        }

        /// <summary>
        /// No start time is kept because Update finishes on its first call.
        /// </summary>
        public override void Init()
        {
        }

        public override bool Update(CutsceneScript script)
        {
            // Hands the text to BaseGame as a MovingText living for Duration seconds and returns
            // false at once, so the script moves on without waiting for the text. Large selects
            // heading style and HeadingsFont, Intro selects IntroFont1, and any other name passes
            // a null font with body style.
            BaseGame.AddTempText(new MovingText(textToDisplay, Position.ToVector2(), GetMoveBasedOnFont(), Duration, FadeSetting.NO_FADE, Font == "Large" ? TextStyleEnum.HEADING : TextStyleEnum.BODY, Font == "Large" ? GlobalFonts.HeadingsFont : Font == "Intro" ? GlobalFonts.IntroFont1 : null, Font == "Large", centered));
            return false;
        }

        /// <summary>
        /// Large text drifts by (1,1) per step, Fixed and Intro text stays still, and any other
        /// font drifts by (0.2,0.2).
        /// </summary>
        private Vector2 GetMoveBasedOnFont()
        {
            if (Font == "Large") return new Vector2(1, 1);
            else if (Font == "Fixed" || Font == "Intro") return Vector2.Zero;
            else return new Vector2(0.2f, 0.2f);
        }
    }
}
