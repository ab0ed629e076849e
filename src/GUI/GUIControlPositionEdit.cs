/*
 * Edits a 2D point held in world coordinates through two numeric text boxes, mouse-wheel nudges
 * over those boxes and an on-screen position widget. Every input path turns the point into screen
 * space by subtracting the camera window location and calls SetWidgetPosition, which adds that
 * location back and passes the world point to setPoint. setPoint is either the caller's callback
 * or SetPosition, which stores the point and rewrites both text boxes. Update moves the widget to
 * the stored point each frame, and CurrentPositionToCompare sets the flag that colours the label.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace MonoProtoFramework.GUI
{
    public class GUIControlPositionEdit : GUIControlBase
    {
        GUIControlTextBox xPositionTB, yPositionTB;

        public GUIControlButton setButton;

        public GUI2DControlWidget positionWidget;

        /// <summary>
        /// Receives each new world-space point. When the caller supplies its own callback,
        /// storedValue changes only when SetPosition is called.
        /// </summary>
        Action<Point> setPoint;
        Point storedValue;
        public Point StoredValue { get { return storedValue; } }

        bool matchesStored = false;

        public GUIControlPositionEdit(Rectangle loc, string name, Action set, Action<Point> inSetPoint)
        {
            controlRect = loc;
            xPositionTB = new GUIControlTextBox(new Rectangle(loc.X, loc.Y, 80, loc.Height), "0", false, true, false);
            // The typed X is paired with the stored Y; subtracting the camera offset here cancels
            // the addition in SetWidgetPosition, so setPoint receives the typed number unchanged.
            xPositionTB.NameChanged = (text) => SetWidgetPosition(new Point(UtilityFunctions.ParseInt(text), storedValue.Y) - BaseGame.CameraWindowRect.Location);
            yPositionTB = new GUIControlTextBox(new Rectangle(loc.X + 100, loc.Y, 80, loc.Height), "0", false, true, false);
            yPositionTB.NameChanged = (text) => SetWidgetPosition(new Point(storedValue.X, UtilityFunctions.ParseInt(text)) - BaseGame.CameraWindowRect.Location);
            this.name = name;

            // The Set button is sized to its label plus 10 pixels and is placed by UpdateLocation;
            // a right click centres the camera on the stored point.
            setButton = new GUIControlButton(new Rectangle(0, 0, BaseGame.GetStringWidth("Set", GlobalFonts.GUIFontSmall) + 10, 20), "Set", set);
            setButton.RightClicked = CentreCameraOnPosition;



            // The widget's callback receives screen coordinates, which SetWidgetPosition turns
            // into world coordinates.
            positionWidget = new GUI2DControlWidget(new Rectangle(0, 0, 0, 0), SetWidgetPosition);

            setPoint = inSetPoint ?? SetPosition;
        }

        void CentreCameraOnPosition() {
            // Shifts the stored point by half the difference between the window size and 1280x720
            // before using it as the camera midpoint; for example, a 1920x1080 window and the
            // point (100, 50) give (420, 230).
            var diff = new Point((BaseGame.GameWindowWidth - 1280) / 2, (BaseGame.GameWindowHeight - 720) / 2);
            BaseGame.camera.SetNewMidPoint(storedValue.X + diff.X, storedValue.Y + diff.Y, false);
        }

        void SetWidgetPosition(Point obj)
        {
            setPoint?.Invoke(obj + BaseGame.CameraWindowRect.Location);
        }

        public override void ResetToDefault()
        {
            throw new NotImplementedException();
        }

        public override void SetNewDefault()
        {
            throw new NotImplementedException();
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, Microsoft.Xna.Framework.Graphics.SpriteFont font = null)
        {
            xPositionTB.Draw(game);
            yPositionTB.Draw(game);


            // The widget is drawn only while the control is Active, although Update runs it every
            // frame.
            if (Active)
                positionWidget.Draw(game);

            // The label turns dark green when the last point passed to CurrentPositionToCompare
            // equals the stored one.
            game.DrawSmallString(name, controlRect.Location.ToVector2(), matchesStored ? Color.DarkGreen : Color.Black);
        }

        public override void Update()
        {
            positionWidget.Update();

            xPositionTB.Update();
            yPositionTB.Update();

            // Each wheel step over a box moves that coordinate by 2 world pixels: up increases it
            // and down decreases it.
            if (xPositionTB.mouseover) {
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    SetWidgetPosition(new Point(storedValue.X + 2, storedValue.Y) - BaseGame.CameraWindowRect.Location);
                }
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    SetWidgetPosition(new Point(storedValue.X - 2, storedValue.Y) - BaseGame.CameraWindowRect.Location);
                }
            }

            if (yPositionTB.mouseover) {
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    SetWidgetPosition(new Point(storedValue.X, storedValue.Y + 2) - BaseGame.CameraWindowRect.Location);
                }
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    SetWidgetPosition(new Point(storedValue.X, storedValue.Y - 2) - BaseGame.CameraWindowRect.Location);
                }
            }

            // Keeps the widget over the stored point as the camera moves.
            positionWidget.UpdateLocation(storedValue.X - BaseGame.CameraWindowRect.X, storedValue.Y - BaseGame.CameraWindowRect.Y);
        }


        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;


            // Layout: the label is at y, the text boxes sit 14 pixels below it, 100 pixels apart,
            // and the Set button is further right.
            setButton.UpdateLocation(x + 150, y + 20);

            xPositionTB.UpdateLocation(x, y + 14);
            yPositionTB.UpdateLocation(x + 100, y + 14);
        }

        public override int GetHeight()
        {
            return 60;
        }

        public void SetPosition(Point currentPositionToSet)
        {
            storedValue = currentPositionToSet;
            xPositionTB.SetName(storedValue.X.ToString());
            yPositionTB.SetName(storedValue.Y.ToString());
        }

        /// <summary>
        /// Only updates the label colour flag; storedValue is left as it is.
        /// </summary>
        public void CurrentPositionToCompare(Point currentPositionToSet)
        {
            matchesStored = storedValue == currentPositionToSet;
        }
    }
}
