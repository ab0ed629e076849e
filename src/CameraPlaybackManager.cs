/*
 * Runs an in-game tool that lists camera playbacks, records free camera movement frame by frame,
 * builds waypoint paths, renames entries, and replays any entry by driving the game camera. Update
 * reads input each frame and switches between the modes in managerMode, while DrawOverlay draws
 * the matching overlay and also handles row clicks, the right-click path editor and the pause key.
 * CameraPlaybackRecord replays one stored point per Update call, and CameraPlaybackPath moves
 * linearly between waypoints on a game-time timer. The list is serialized as XML through the
 * abstract base, so both derived types round-trip through one file. PrepForPlayback has to run
 * before a camera's Update, because it sets that camera's timer and starting index.
 */
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace MonoProtoFramework
{
    /// <summary>
    /// Used to show/record/edit camera stuff for playback in a cool way
    /// </summary>
    public class CameraPlaybackManager
    {
        /// <summary>
        /// Relative path to the XML store; every read, write and existence check first passes it
        /// through UtilityFunctions.PlatformPath.
        /// </summary>
        const string Filename = @"..\PlaybackCameras.xml";
        /// <summary>
        /// Drives both Update and DrawOverlay; SHOW_CAMERAS is the list screen and the only mode in
        /// which HasControlOfCamera is false.
        /// </summary>
        CameraManagerMode managerMode = CameraManagerMode.SHOW_CAMERAS;
        /// <summary>
        /// Read only by the selected camera's Update; SetPlayMode sets it from the checkboxes, and
        /// Space in DrawOverlay sets it to PAUSE.
        /// </summary>
        CameraPlaybackMode playbackMode = CameraPlaybackMode.PLAY;


        /// <summary>
        /// True from the Space press in RECORD mode until Escape hands the recording to the list;
        /// while it is true, each Update appends one camera point.
        /// </summary>
        bool Recording = false;

        /// <summary>
        /// F1 is checked before the mode branches, so it toggles in every mode, but only the
        /// PLAYBACK overlay reads it.
        /// </summary>
        bool ShowHelp = false;

        /// <summary>
        /// Built on the first recorded frame and set back to null once Escape adds it to the list.
        /// </summary>
        CameraPlaybackRecord inprogressRecordCamera = null;
        /// <summary>
        /// Holds either a new path created in EDIT_PATH or an existing list entry picked by
        /// right-click in DrawOverlay; in the second case, edits change the listed object directly.
        /// </summary>
        CameraPlaybackPath inprogressPathCamera = null;
        /// <summary>
        /// LoadData replaces this list wholesale, and SaveData writes exactly this list.
        /// </summary>
        List<CameraPlaybackBase> CamerasToPlayback = new List<CameraPlaybackBase>();

        /// <summary>
        /// Index into CamerasToPlayback, with -1 meaning nothing is selected; Enter and F2 check it
        /// against the list bounds before using it.
        /// </summary>
        int SelectedCameraPlayback = -1;

        /// <summary>
        /// Read when playback starts or resumes from pause; the checkboxes only take input on the
        /// list screen.
        /// </summary>
        GUIControlCheckbox checkboxLooping = new GUIControlCheckbox(new Rectangle(150, 40, 200, 25), "Loop Camera", true, false, Color.DarkGray, null);
        GUIControlCheckbox checkboxReverse = new GUIControlCheckbox(new Rectangle(450, 40, 200, 25), "Reverse Camera", false, false, Color.DarkGray, null);

        /// <summary>
        /// Text entry used for renaming: EnterMode seeds it with the current name, and ReadyToGo
        /// signals that the new name can be read from currentName.
        /// </summary>
        GameStateEnterName enterName = new GameStateEnterName(null) { MaxLength = 100 };

        /// <summary>
        /// Do we currently have control of the camera (i.e., the camera playback is running?)
        /// </summary>
        public static bool HasControlOfCamera = false;
        /// <summary>
        /// When no file exists on disk, two sample cameras are seeded in memory only; nothing is
        /// written until SaveData runs.
        /// </summary>
        public CameraPlaybackManager()
        {
            if (!File.Exists(UtilityFunctions.PlatformPath(Filename)))
            {
                // Sample recording; each point is one Update call of playback, so the list length
                // is the clip length in frames.
                CamerasToPlayback.Add(
                    new CameraPlaybackRecord()
                    {
                        Name = "Recorded",
                        recordedPoints = new List<Point>()
                        {
                            new Point(4000,4000),
                            new Point(4000,4001),
                            new Point(4000,4002),
                            new Point(4001,4003),
                            new Point(4002,4003),
                            new Point(4004,4004),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                            new Point(4000,4000),
                        }
                    } );

                // Sample path with two waypoints, using the same area as the recording.
                CamerasToPlayback.Add(new CameraPlaybackPath()
                {
                    Name = "Path1",
                    path = new List<PathPoint>()
                    {
                        new PathPoint()
                        {
                            // The path spends two seconds moving from this point toward the next;
                            // the second point's Duration is instead a hold at the end, before the
                            // index runs past the last point.
                            CameraPos = new Vector2(4000,4000),
                            Duration = 2.0
                        },
                        new PathPoint()
                        {
                            CameraPos = new Vector2(4040,4040),
                            Duration = 2.0
                        }
                    }
                } );
            }
            else
            {
                // A present but malformed file makes the serializer throw here, during
                // construction.
                LoadData();
            }
        }
        /// <summary>
        /// Shared by LoadData and SaveData. XmlInclude on CameraPlaybackBase lets it write and read
        /// both derived types. Only public fields (names, point lists, positions, durations) are
        /// stored, so playback indices, timers and selection start fresh after loading.
        /// </summary>
        static XmlSerializer serializer = new XmlSerializer(typeof(List<CameraPlaybackBase>));
        /// <summary>
        /// Replaces the whole list with the file's contents, dropping any cameras that were not
        /// saved.
        /// </summary>
        public void LoadData()
        {
            XmlReaderSettings settings;
            settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(UtilityFunctions.PlatformPath(Filename), settings))
            {
                CamerasToPlayback = (List<CameraPlaybackBase>)serializer.Deserialize(reader);
            }
        }
        /// <summary>
        /// Overwrites the file with the current list as indented XML, then shows a banner.
        /// </summary>
        public void SaveData()
        {
            XmlWriterSettings settings;
            settings = new XmlWriterSettings() { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(UtilityFunctions.PlatformPath(Filename), settings))
            {
                serializer.Serialize(writer, CamerasToPlayback);
            }
            BaseGame.AddBanner("Saving Cameras!");
        }

        /// <summary>
        /// Called once per frame. It handles input for the current mode and moves between modes;
        /// only list-screen keys, Escape and the name editor change managerMode here.
        /// </summary>
        internal void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.F1))
                ShowHelp = !ShowHelp;

            // Computed from the mode at the start of the call, so a mode change later in this
            // Update shows up in the flag on the next call.
            HasControlOfCamera = managerMode != CameraManagerMode.SHOW_CAMERAS;

            if (managerMode == CameraManagerMode.SHOW_CAMERAS)
            {
                checkboxLooping.Update();
                checkboxReverse.Update();
                // Up wraps below zero to the last entry: with three cameras and -1 selected, the
                // index becomes -2 and then 2.
                if (BaseGame.WasKeyPressed_Old(Keys.Up))
                {
                    SelectedCameraPlayback--;
                    if (SelectedCameraPlayback < 0)
                        SelectedCameraPlayback = CamerasToPlayback.Count - 1;
                }

                // Down wraps past the end to 0, and from -1 it lands on 0. With an empty list it
                // also becomes 0, which the Enter and F2 bounds checks reject.
                if (BaseGame.WasKeyPressed_Old(Keys.Down))
                {
                    SelectedCameraPlayback++;
                    if (SelectedCameraPlayback > CamerasToPlayback.Count - 1)
                        SelectedCameraPlayback = 0;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.Enter) && SelectedCameraPlayback >= 0 && SelectedCameraPlayback < CamerasToPlayback.Count)
                {
                    // Resets the timer and index before the mode is chosen and playback starts; a
                    // reverse playback starts from the last point.
                    CamerasToPlayback[SelectedCameraPlayback].PrepForPlayback(checkboxReverse.Checked);
                    // SetPlayMode runs after PrepForPlayback and reads the same reverse checkbox,
                    // so the starting index and the play direction agree.
                    SetPlayMode();
                    managerMode = CameraManagerMode.PLAYBACK;
                }

                // These rectangles are rebuilt with the same strings, positions and BoxMargin that
                // DrawOverlay draws, so moving a button means changing both places.
                if (BaseGame.mouseInput.mouseLeftClicked)
                {
                    Rectangle recordedCamRect = BaseGame.MakeBoxBasedOnString("Recorded Cam", new Vector2(300, BaseGame.GameWindowHeight - 100), BoxMargin);
                    Rectangle pathCamRect = BaseGame.MakeBoxBasedOnString("Path Cam", new Vector2(500, BaseGame.GameWindowHeight - 100), BoxMargin);
                    Rectangle saveCamerasRect = BaseGame.MakeBoxBasedOnString("Save Data", new Vector2(300, 40), BoxMargin);

                    // Entering RECORD does not start capture; that waits for Space.
                    if (BaseGame.mouseInput.MousePosition.Intersects(recordedCamRect))
                        managerMode = CameraManagerMode.RECORD;

                    // inprogressPathCamera is still null here, so the EDIT_PATH branch creates a
                    // new path on the next Update.
                    if (BaseGame.mouseInput.MousePosition.Intersects(pathCamRect))
                        managerMode = CameraManagerMode.EDIT_PATH;

                    if (BaseGame.mouseInput.MousePosition.Intersects(saveCamerasRect))
                        SaveData();
                }

                //Handle renaming a camera
                if (BaseGame.WasKeyPressed_Old(Keys.F2) && SelectedCameraPlayback >= 0 && SelectedCameraPlayback < CamerasToPlayback.Count)
                {
                    // The selection index does not change while EDIT_NAME runs, and the name
                    // write-back below relies on that.
                    managerMode = CameraManagerMode.EDIT_NAME;
                    enterName.EnterMode(CamerasToPlayback[SelectedCameraPlayback].Name);
                }
            }
            else if (managerMode == CameraManagerMode.EDIT_NAME)
            {
                enterName.Update();
                // Within this manager, EDIT_NAME ends only through ReadyToGo, and the entered name
                // is then written to the selected camera.
                if (enterName.ReadyToGo)
                {
                    //Save the new name and exit
                    CamerasToPlayback[SelectedCameraPlayback].Name = enterName.currentName;
                    managerMode = CameraManagerMode.SHOW_CAMERAS;
                }
            }
            else
            {
                if (managerMode == CameraManagerMode.PLAYBACK)
                {
                    // PAUSE matches neither branch of either camera type's Update, so the camera
                    // holds still while paused.
                    CamerasToPlayback[SelectedCameraPlayback].Update(playbackMode);
                }
                else if (managerMode == CameraManagerMode.RECORD)
                {
                    // The player keeps steering the camera in RECORD and EDIT_PATH, and that
                    // movement is what gets recorded or used for new waypoints.
                    BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);
                    if (Recording)
                    {
                        //We are recording!!!
                        if (inprogressRecordCamera == null)
                        {
                            //Initialize
                            inprogressRecordCamera = new CameraPlaybackRecord();
                            inprogressRecordCamera.Name = "Recording";
                            inprogressRecordCamera.recordedPoints = new List<Point>();
                        }
                        // Adds one point per Update call, taken from the camera midpoint and
                        // converted to integers by ToPoint. Playback later advances one point per
                        // call, so replay speed follows the update rate.
                        inprogressRecordCamera.recordedPoints.Add(BaseGame.camera.MidPoint.ToPoint());
                    }
                    else
                    {
                        //Start Recording!
                        if (BaseGame.WasKeyPressed_Old(Keys.Space))
                        {
                            // The first point is captured on the next Update, not on this one.
                            Recording = true;
                        }
                    }
                }
                else if (managerMode == CameraManagerMode.EDIT_PATH)
                {
                    BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);

                    // Null means a fresh path; a path that was right-clicked in the list arrives
                    // here already set.
                    if (inprogressPathCamera == null)
                    {
                        //Initialize
                        inprogressPathCamera = new CameraPlaybackPath();
                        inprogressPathCamera.Name = "Path";
                        inprogressPathCamera.path = new List<PathPoint>();
                    }

                    // Editing also runs on the frame that creates a new path.
                    inprogressPathCamera.EditUpdate();
                    
                }

                // Escape leaves every mode in this branch, PLAYBACK included, and returns to the
                // list.
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    // Pressing Escape before Space leaves nothing captured, so the list stays
                    // unchanged and the mode still returns to the list.
                    if (Recording && managerMode == CameraManagerMode.RECORD && inprogressRecordCamera != null)
                    {
                        //Done Recording camera, save and add to list
                        CamerasToPlayback.Add(inprogressRecordCamera);
                        // The new recording becomes the selection, so Enter plays it right away;
                        // it keeps the name Recording until F2 renames it.
                        SelectedCameraPlayback = CamerasToPlayback.Count - 1;
                        inprogressRecordCamera = null;
                        Recording = false;
                    }

                    if (managerMode == CameraManagerMode.EDIT_PATH)
                    {
                        // Contains compares by reference here, so a path opened from the list is
                        // not added twice, while a new one is appended and selected.
                        if (!CamerasToPlayback.Contains(inprogressPathCamera))
                        {
                            //Done editing, save and add to list
                            CamerasToPlayback.Add(inprogressPathCamera);
                            SelectedCameraPlayback = CamerasToPlayback.Count - 1;
                        }
                        // Cleared so that the next EDIT_PATH session starts a new path.
                        inprogressPathCamera = null;
                    }

                    managerMode = CameraManagerMode.SHOW_CAMERAS;
                }
            }

        }
        /// <summary>
        /// Used both for drawing the buttons and for the hit rectangles in Update, so both stay the
        /// same size.
        /// </summary>
        int BoxMargin = 4;
        /// <summary>
        /// Top-left corner of the close button on the list, record and path screens.
        /// </summary>
        Point closeLocation = new Point(30, 10);

        /// <summary>
        /// Draws the overlay for the current mode and also takes some input itself: clicking a row
        /// selects it, right-clicking a path row opens it for editing, and Space pauses playback.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            if (managerMode == CameraManagerMode.SHOW_CAMERAS)
            {
                checkboxLooping.Draw(game);
                checkboxReverse.Draw(game);

                for (int i = 0; i < CamerasToPlayback.Count; i++)
                {
                    // Rows are 40 pixels apart starting at y=100, so row 2 spans y 180 to 205.
                    Rectangle bigRect = new Rectangle(80, 100 + i * 40, 600, 25);
                    if (bigRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        game.DrawColoredRectangle(bigRect, Color.Purple);
                        if (BaseGame.mouseInput.mouseLeftClicked)
                            SelectedCameraPlayback = i;
                        
                        // Only path cameras open for editing on right-click, and the list object
                        // itself is what gets edited.
                        if (BaseGame.mouseInput.mouseRightClicked && CamerasToPlayback[i] is CameraPlaybackPath)
                        {
                            SelectedCameraPlayback = i;
                            inprogressPathCamera = CamerasToPlayback[SelectedCameraPlayback] as CameraPlaybackPath;
                            // The camera jumps to the first waypoint so editing starts there; with
                            // an empty path the camera stays where it is.
                            if (inprogressPathCamera.path.Count > 0)
                                BaseGame.camera.SetNewMidPoint((int)inprogressPathCamera.path[0].CameraPos.X, (int)inprogressPathCamera.path[0].CameraPos.Y);
                            managerMode = CameraManagerMode.EDIT_PATH;
                        }
                    }

                    // Gold is drawn after the purple hover, so a selected row that is also hovered
                    // shows gold.
                    if (SelectedCameraPlayback == i)
                        game.DrawColoredRectangle(bigRect, Color.Gold);

                    game.DrawStringInBox(CamerasToPlayback[i].Name, new Vector2(100, 100 + i * 40), Color.Black, Color.White, BoxMargin, null);
                }

                game.DrawStringInBox($"Create new ", new Vector2(100, BaseGame.GameWindowHeight - 100), Color.Black, Color.White, BoxMargin, null);

                {
                    // Recorded Cam uses the boxed-string helper, while Path Cam and Save Data draw
                    // a rectangle and their text separately; all three match the rectangles that
                    // Update tests for clicks.
                    Rectangle recordedCamRect = BaseGame.MakeBoxBasedOnString("Recorded Cam", new Vector2(300, BaseGame.GameWindowHeight - 100), BoxMargin);
                    game.DrawStringInBox("Recorded Cam", new Vector2(300, BaseGame.GameWindowHeight - 100), Color.Black, recordedCamRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White, BoxMargin, null);

                    Rectangle pathCamRect = BaseGame.MakeBoxBasedOnString("Path Cam", new Vector2(500, BaseGame.GameWindowHeight - 100), BoxMargin);
                    game.DrawColoredRectangle(pathCamRect, pathCamRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White);
                    game.DrawStyledString("Path Cam", new Vector2(500, BaseGame.GameWindowHeight - 100), TextStyleEnum.EDITOR_BODY, TextAlignment.Default, null);

                    Rectangle saveCamerasRect = BaseGame.MakeBoxBasedOnString("Save Data", new Vector2(300, 40), BoxMargin);
                    game.DrawColoredRectangle(saveCamerasRect, saveCamerasRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White);
                    game.DrawStyledString("Save Data", new Vector2(300, 40), TextStyleEnum.EDITOR_BODY, TextAlignment.Default, null);
                }
                DrawAndHandleClose(game);
            }
            else if (managerMode == CameraManagerMode.PLAYBACK)
            {
                if (ShowHelp)
                    CamerasToPlayback[SelectedCameraPlayback].ShowHelp(game);

                // Resuming recomputes the mode from the checkboxes, which take no input during
                // playback, so the mode from before the pause comes back.
                if (BaseGame.WasKeyPressed_Old(Keys.Space))
                {
                    if (playbackMode != CameraPlaybackMode.PAUSE)
                        playbackMode = CameraPlaybackMode.PAUSE;
                    else
                        SetPlayMode();
                }
            }
            else if (managerMode == CameraManagerMode.RECORD)
            {
                // Space and Escape themselves are handled in Update; this only draws the prompts.
                if (!Recording)
                    game.DrawStringInBox("Press Space to start recording", new Vector2(100, 100), Color.Black, Color.White, 5);
                else
                {
                    game.DrawStringInBox("Press Esc to stop recording", new Vector2(100, 100), Color.Black, Color.White, 5);
                    // Guards the frame after Space, when Recording is true but the recording
                    // object has not been built yet.
                    if (inprogressRecordCamera != null)
                        game.DrawStyledString(inprogressRecordCamera.recordedPoints.Count + " recorded points", new Vector2(100, 150), TextStyleEnum.EDITOR_BODY, TextAlignment.Default, null);
                }
                DrawAndHandleClose(game);
            }
            else if (managerMode == CameraManagerMode.EDIT_PATH)
            {
                // While the overlay draws in EDIT_PATH, the path's markers and durations are shown
                // whether or not ShowHelp is set.
                if (inprogressPathCamera != null)
                    inprogressPathCamera.ShowHelp(game);
                DrawAndHandleClose(game);
            }
            else if (managerMode == CameraManagerMode.EDIT_NAME)
            {
                enterName.Draw(game);
                //Nothing will draw an exit, but we aren't on top of the other draw state anyway
            }
            // Draws an 8-pixel square cursor at the mouse in every mode except PLAYBACK.
            if (managerMode != CameraManagerMode.PLAYBACK)
                game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location, new Point(8)), Color.White);
        }

        /// <summary>
        /// Shared by the list, record and path screens; clicking the X calls
        /// BaseGame.TurnOffCameraPlaybackMode.
        /// </summary>
        private void DrawAndHandleClose(BaseGame game)
        {
            if (DrawCloseButton(game, closeLocation))
            {
                BaseGame.TurnOffCameraPlaybackMode();
            }
        }

        /// <summary>
        /// Maps the two checkboxes to four modes: reverse and loop both checked gives REVERSE_LOOP,
        /// reverse alone gives REVERSE, loop alone gives PLAY_LOOP, and neither gives PLAY.
        /// </summary>
        private void SetPlayMode()
        {
            if (checkboxReverse.Checked)
            {
                playbackMode = CameraPlaybackMode.REVERSE;
                if (checkboxLooping.Checked)
                    playbackMode = CameraPlaybackMode.REVERSE_LOOP;
            }
            else
            {
                playbackMode = CameraPlaybackMode.PLAY;
                if (checkboxLooping.Checked)
                    playbackMode = CameraPlaybackMode.PLAY_LOOP;

            }
        }

        /// <summary>
        /// Draws a close button(X), handles clicks/draws based on mouse position, returns TRUE if clicked
        /// </summary>
        /// <param name="game"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static bool DrawCloseButton(BaseGame game, Point location)
        {
            // A 25-pixel square with its corner at location; the X is drawn 8 and 3 pixels inside
            // it.
            Rectangle sizeRect = new Rectangle(location, new Point(25));

            game.DrawColoredRectangle(sizeRect, (BaseGame.mouseInput.MousePosition.Intersects(sizeRect) ? Color.Red : Color.DarkRed));
            game.DrawString("X", new Vector2(sizeRect.X + 8, sizeRect.Y + 3), Color.White);

            // Returns true only for a left click inside the square; hovering only changes the
            // colour.
            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                if (sizeRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    return true;
                }
            }

            return false;
        }

    }

    //Class for some serialization help from https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.aspx
    [XmlInclude(typeof(CameraPlaybackPath))]
    [XmlInclude(typeof(CameraPlaybackRecord))]
    public abstract class CameraPlaybackBase
    {
        /// <summary>
        /// Shown in the list, serialized, and changed through F2.
        /// </summary>
        public string Name;

        /// <summary>
        /// Called once per frame during playback; each subclass reads the mode to pick its
        /// direction and whether to wrap at the end.
        /// </summary>
        internal abstract void Update(CameraPlaybackMode playback);

        /// <summary>
        /// Total game time in seconds when the current segment started, and -1 until
        /// PrepForPlayback runs; only the path camera reads it.
        /// </summary>
        protected double StartPlaybackTime = -1;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to rebuild serialized objects.
        /// </summary>
        public CameraPlaybackBase() { }

        /// <summary>
        /// Restarts the timer; the overrides also reset their index for the chosen direction.
        /// </summary>
        internal virtual void PrepForPlayback(bool reverse)
        {
            StartPlaybackTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        internal virtual void ShowHelp(BaseGame game)
        {

        }
    }

    /// <summary>
    /// One waypoint: a world position, plus the seconds spent moving away from it toward the next
    /// point going forward, or toward the previous point in reverse.
    /// </summary>
    public class PathPoint
    {
        public Vector2 CameraPos;
        public double Duration;

        public PathPoint()
        {

        }
    }
    public class CameraPlaybackPath : CameraPlaybackBase
    {
        public CameraPlaybackPath() { }

        public List<PathPoint> path;

        /// <summary>
        /// Start of the current segment; it reaches path.Count going forward, or -1 in reverse,
        /// once playback has run out.
        /// </summary>
        int currentPoint = 0;
        internal override void PrepForPlayback(bool reverse)
        {
            base.PrepForPlayback(reverse);
            // With an empty path, reverse starts at -1 and forward starts at 0, and in both cases
            // Update reads no element.
            currentPoint = reverse ? path.Count - 1 : 0;
        }

        internal override void Update(CameraPlaybackMode playback)
        {
            if (playback == CameraPlaybackMode.PLAY || playback == CameraPlaybackMode.PLAY_LOOP)
            {
                if(currentPoint <path.Count)
                {
                    // The last point has no next point to move toward, so the camera stays still
                    // while that point's Duration runs out.
                    if(currentPoint == path.Count-1)
                    {
                        //do nothing on last point
                    }
                    else
                    {
                        //Find offset
                        Vector2 offset = new Vector2(path[currentPoint + 1].CameraPos.X - path[currentPoint].CameraPos.X, path[currentPoint + 1].CameraPos.Y - path[currentPoint].CameraPos.Y);

                        //determine percent duration complete
                        double percent = (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime) / path[currentPoint].Duration;
                        // Moving from (4000,4000) toward (4040,4040) with Duration 2.0, one second
                        // in gives percent 0.5, offset (20,20) and midpoint (4020,4020).
                        offset *= (float)percent;
                        BaseGame.camera.SetNewMidPoint((int)(path[currentPoint].CameraPos.X + offset.X), (int)(path[currentPoint].CameraPos.Y + offset.Y));
                    }

                    // The interpolation above runs before this check, so on the frame that crosses
                    // Duration, percent is slightly above 1; the index then advances and the timer
                    // restarts from this frame.
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime > path[currentPoint].Duration)
                    {
                        StartPlaybackTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        currentPoint++;
                    }
                }
                else
                {
                    // Without looping, the index stays past the end and nothing more moves.
                    // Looping returns to 0 without touching the timer, which was last reset when
                    // the index passed the end.
                    if(playback == CameraPlaybackMode.PLAY_LOOP)
                    {
                        currentPoint = 0;
                    }
                }
            }
            else if (playback == CameraPlaybackMode.REVERSE || playback == CameraPlaybackMode.REVERSE_LOOP)
            {
                if (currentPoint >= 0)
                {
                    // Point 0 has no previous point, so it only holds for its Duration before the
                    // index drops to -1.
                    if (currentPoint == 0)
                    {
                        //do nothing on last point
                    }
                    else
                    {
                        //Find offset
                        Vector2 offset = new Vector2(path[currentPoint-1].CameraPos.X - path[currentPoint].CameraPos.X, path[currentPoint-1].CameraPos.Y - path[currentPoint].CameraPos.Y);

                        //determine percent duration complete
                        double percent = (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime) / path[currentPoint].Duration;
                        // Reverse times the segment from point i back to point i-1 with point i's
                        // Duration, whereas forward play times the same segment with point i-1's
                        // Duration.
                        offset *= (float)percent;
                        BaseGame.camera.SetNewMidPoint((int)(path[currentPoint].CameraPos.X + offset.X), (int)(path[currentPoint].CameraPos.Y + offset.Y));
                    }

                    if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime > path[currentPoint].Duration)
                    {
                        StartPlaybackTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        currentPoint--;
                    }
                }
                else
                {
                    // Looping restarts at the last point, again without resetting the timer.
                    if (playback == CameraPlaybackMode.REVERSE_LOOP)
                        currentPoint = path.Count-1;
                }
            }
        }
        /// <summary>
        /// Converts world positions to screen space by subtracting CameraWindowRect's corner, draws
        /// the selected point in gold, and joins consecutive points with 2-pixel lines.
        /// </summary>
        internal override void ShowHelp(BaseGame game)
        {
            game.DrawString($"{currentPoint} / {path.Count} path points", new Vector2(100, 100), Color.White);
            for (int i = 0; i < path.Count; i++)
            {
                // An 8x8 marker centred on the waypoint; EditUpdate hit-tests the same rectangle.
                game.DrawColoredRectangle(new Rectangle((int)(path[i].CameraPos.X - 4 - BaseGame.CameraWindowRect.X), (int)(path[i].CameraPos.Y - 4 - BaseGame.CameraWindowRect.Y), 8, 8), selectedPathPointToMove==i?Color.Gold:Color.White);
                game.DrawString($"{path[i].Duration}s", new Vector2(path[i].CameraPos.X - 4 - BaseGame.CameraWindowRect.X, path[i].CameraPos.Y - 4 - BaseGame.CameraWindowRect.Y+10), Color.White);
                if (i < path.Count - 1)
                    game.DrawLine(Color.White, new Vector2(path[i].CameraPos.X  - BaseGame.CameraWindowRect.X, path[i].CameraPos.Y  - BaseGame.CameraWindowRect.Y), new Vector2(path[i + 1].CameraPos.X - BaseGame.CameraWindowRect.X, path[i + 1].CameraPos.Y  - BaseGame.CameraWindowRect.Y), 2f);
            }
        }
        /// <summary>
        /// Index of the waypoint picked in EditUpdate, with -1 for none; ShowHelp uses it to colour
        /// that waypoint.
        /// </summary>
        int selectedPathPointToMove = -1;

        /// <summary>
        /// Called each frame in EDIT_PATH: Enter appends a point at the camera midpoint with a
        /// two-second duration, a click picks a point, holding the left button drags it, and comma
        /// or period change its duration.
        /// </summary>
        internal void EditUpdate()
        {
            //Add new point 
            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
                path.Add(new PathPoint() { CameraPos = BaseGame.camera.MidPoint, Duration = 2.0 });

            //Select path point to move
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed|| BaseGame.mouseInput.MouseMiddleButtonJustPressed)
            {
                // Each new press clears the selection first, so clicking empty space deselects;
                // where markers overlap, the lowest index under the mouse wins.
                selectedPathPointToMove = -1;
                for (int i = 0; i < path.Count; i++)
                {
                    Rectangle checkRect = new Rectangle((int)(path[i].CameraPos.X - 4 - BaseGame.CameraWindowRect.X), (int)(path[i].CameraPos.Y - 4 - BaseGame.CameraWindowRect.Y), 8, 8);
                    if (checkRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        selectedPathPointToMove = i;
                        break;
                    }
                }
            }

            //Move path point with mouse
            if (BaseGame.mouseInput.mouseLeftPressed)
            {
                // Dragging follows the held left button, so a middle click selects a point for
                // duration edits without moving it.
                if (selectedPathPointToMove != -1)
                {
                    // The point is set from BaseGame.MouseRelativePosition minus 4 on each axis.
                    path[selectedPathPointToMove].CameraPos.X = (BaseGame.MouseRelativePosition.X - 4);
                    path[selectedPathPointToMove].CameraPos.Y = (BaseGame.MouseRelativePosition.Y - 4);
                }
            }

            //Edit points while not dragging
            if(selectedPathPointToMove!=-1)
            {
                //Adjust duration
                if (BaseGame.WasKeyPressed_Old(Keys.OemComma))
                {
                    // Steps are 0.1 seconds with a floor of 0.1: from 0.15, one press gives 0.05,
                    // which is raised to 0.1. The floor keeps the divisor in Update above zero.
                    path[selectedPathPointToMove].Duration -= .1;
                    //cling to 10HZ
                    if (path[selectedPathPointToMove].Duration < .1)
                        path[selectedPathPointToMove].Duration = .1;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.OemPeriod))
                {
                    // Increasing the duration has no upper limit.
                    path[selectedPathPointToMove].Duration += .1;
                }
            }
                
        }

    }


    /// <summary>
    /// A frame-by-frame recording: one stored point per Update call, with no timer involved.
    /// </summary>
    public class CameraPlaybackRecord : CameraPlaybackBase
    {

        /// <summary>
        /// Camera midpoints in the order they were recorded; serialized.
        /// </summary>
        public List<Point> recordedPoints;

        public CameraPlaybackRecord() { }

        /// <summary>
        /// Next point to show; a value of Count or -1 means the clip has run out in that direction.
        /// </summary>
        int currentPoint = 0;

        internal override void PrepForPlayback(bool reverse)
        {
            base.PrepForPlayback(reverse);
            // For an empty recording, forward starts at 0, which equals Count, and reverse starts
            // at -1, so Update reads no element.
            currentPoint = reverse ? recordedPoints.Count - 1 : 0;
        }

        internal override void Update(CameraPlaybackMode playback)
        {
            if (playback == CameraPlaybackMode.PLAY || playback == CameraPlaybackMode.PLAY_LOOP)
            {
                if (currentPoint < recordedPoints.Count)
                {
                    // Shows the point and then steps on, so a 60-point clip lasts 60 Update calls.
                    BaseGame.camera.SetNewMidPoint(recordedPoints[currentPoint].X, recordedPoints[currentPoint].Y);
                    currentPoint++;
                }
                else
                {
                    // Looping resets to 0 on the call after the last point; that call moves
                    // nothing, so each loop takes one extra Update.
                    if (playback == CameraPlaybackMode.PLAY_LOOP)
                        currentPoint = 0;
                }
            }
            else if (playback == CameraPlaybackMode.REVERSE || playback == CameraPlaybackMode.REVERSE_LOOP)
            {
                // Reverse walks the index down one per Update and stops once point 0 is shown.
                if (currentPoint >= 0)
                {
                    BaseGame.camera.SetNewMidPoint(recordedPoints[currentPoint].X, recordedPoints[currentPoint].Y);
                    currentPoint--;
                }
                else
                {
                    // Reverse looping likewise spends one idle call before restarting at the last
                    // point.
                    if (playback == CameraPlaybackMode.REVERSE_LOOP)
                        currentPoint = recordedPoints.Count - 1;
                }
            }
        }
        internal override void ShowHelp(BaseGame game)
        {
            // Shows the next frame index against the total number of recorded points.
            game.DrawString($"{currentPoint} / {recordedPoints.Count} frames", new Vector2(100, 100), Color.White);
        }
    }
}
