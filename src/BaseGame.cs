/*
 * Runs the game loop on top of the MonoGame Game class and keeps, in statics, the shared state
 * that most other code reads: the graphics manager, camera, textures, sprite lists, keyboard and
 * gamepad snapshots, banners and debug tools. Start-up goes from the constructor, which builds the
 * editors and calls GameSpecificInit, to Initialize, which loads fonts and the renderer. Update
 * then waits for the first drawn frame and runs ManualLoad on a separate thread, which sets
 * LoadStatus to Ready as its last step. After that, Update polls input, shifts the previous and
 * current keyboard and gamepad states, and sends the frame to an open editor or to the current
 * game state; hit stop, pause and window focus can hold the frame back. Drawing goes through the
 * renderer, DrawExtras adds overlays, and the draw helpers here expect a SpriteBatch to be open
 * already.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Audio;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Steamworks;

namespace MonoProtoFramework
{

    /// <summary>
    /// Nearly every member is static and read through gameInstance, which the constructor sets, so
    /// the statics belong to the most recently built instance.
    /// </summary>
    public class BaseGame : Game
    {
        /// <summary>
        /// Update and ManualLoad move through these in order: AwaitingSplashScreen until the
        /// renderer has drawn a frame, Loading while ManualLoad runs on its thread, then Ready.
        /// </summary>
        public enum LoadStatuses { AwaitingSplashScreen, Loading, Ready };

        /// <summary>
        /// ManualLoad sets this to Ready as its last statement, after all of its loading steps.
        /// Update reads it on the main thread and runs the game only in the Ready case.
        /// </summary>
        public static LoadStatuses LoadStatus { get; private set; } = LoadStatuses.AwaitingSplashScreen;

        /// <summary>
        /// When true, Update feeds the left stick into mouseInput as a fake mouse movement on
        /// frames where the real mouse did not move.
        /// </summary>
        public bool EnableFakeMouseChange = true;

        /// <summary>
        /// Counted up by one for each sound effect that ManualLoad registers with the asset
        /// manager.
        /// </summary>
        public static int LoadProgress_Old = 0;
        public static string LoadDebugMessage;
        public static int LoadMax
        {
            get
            {

                return 266;
            }
        }
        public static bool LoadingOnOtherThread { get; set; }

        /// <summary>
        /// Update recalculates this from gamepad and keyboard activity on each full frame. It
        /// decides whether DrawMouseCursor draws the sprite cursor, and whether the box helpers
        /// turn hovered text gold.
        /// </summary>
        public static bool LastUsedController = false;
        /// <summary>
        /// When false, the _Old input helpers and the modifier-key checks raise a banner, and the
        /// F10 and F11 editor shortcuts in Update are unavailable.
        /// </summary>
        public static bool CanAccessSpriteListEditor = true;

        public static GraphicsDeviceManager graphics;

        public Renderer renderer;

        /// <summary>
        /// The draw helpers below write into this batch without beginning it, so a caller must have
        /// a batch open before using them.
        /// </summary>
        protected SpriteBatch spriteBatch { get { return renderer.SpriteBatch; } }

        public static UIManagerBase uiManager;

        protected UIDebug uiDebug = new UIDebug();

        /// <summary>
        /// Before any BaseGame exists this falls back to 1280 by 720. After that it reports the
        /// renderer's render size, which can differ from ScreenSize.
        /// </summary>
        public static int GameWindowWidth
        {
            get
            {
                if (gameInstance == null) return 1280;
                return Renderer.RenderSize.X;
            }
        }
        public static int GameWindowHeight
        {
            get
            {
                if (gameInstance == null) return 720;
                return Renderer.RenderSize.Y;
            }
        }

        public static Rectangle GameWindowRect
        {
            get
            {
                return new Rectangle(0, 0, GameWindowWidth, GameWindowHeight);
            }
        }
        /// <summary>
        /// Uses the renderer's screen size once a renderer exists, and otherwise the render size.
        /// gameInstance must already be set.
        /// </summary>
        public static Point ScreenSize
        {
            get
            {
                if (gameInstance.renderer != null) return Renderer.ScreenSize;
                else return GameWindowRect.Size;
            }
        }

        /// <summary>
        /// Set in the constructor before anything else reads it. Static helpers such as GameWindow,
        /// RecordTimeTakenAndExit and the size getters go through it.
        /// </summary>
        public static BaseGame gameInstance;

        public static GameWindow GameWindow { get { return gameInstance.Window; } }

        public static SpriteList allSprites;
        public static ComboSpriteData comboSpriteData;


        public static ProjectileManager projmanager;

        public static Vector3 PlayerPos = new Vector3();

        /// <summary>
        /// The menu state is kept apart from currentGameState so that ReturnToMenu can switch back
        /// to it. currentGameState is the one that Update, Draw and Dispose use.
        /// </summary>
        public GameStateBase gameStateMenu;
        public GameStateBase currentGameState;

        public static MouseInput mouseInput;
        /// <summary>
        /// The config index last acted on. Update compares it with configIdx on each full frame,
        /// and when they differ it clears the debug variables and raises configChanged.
        /// </summary>
        private int currentConfig = 1;
        /// <summary>
        /// While true, DrawExtras shows a Y/N prompt, and Update exits on Y or clears the flag on
        /// N.
        /// </summary>
        private bool AwaitingExitConfirmation = false;

        /// <summary>
        /// Created in ManualLoad at 200 by 200 with RenderTargetUsage.PreserveContents, so its
        /// contents survive being set as the render target again.
        /// </summary>
        public static RenderTarget2D minimap;

        /// <summary>
        /// Frames left in the current freeze. Update counts it down by one per Ready frame and
        /// skips normal updating while it is above zero.
        /// </summary>
        private static int hitStop;
        /// <summary>
        /// Incremented only on frames where the game state or an editor actually updated. It does
        /// not advance during pause, hit stop, variable editing or foreground-only inactivity.
        /// </summary>
        public static int UpdateFrames;

        /// <summary>
        /// Update stamps this with the current total game time on every frame the window lacks
        /// focus. As a result, TimeSinceWindowInactive stays near zero while the window is
        /// unfocused and grows once focus returns.
        /// </summary>
        private static TimeSpan lastTimeWindowInactive;

        public static bool HitStopped
        {
            get
            {
                return hitStop > 0;
            }
        }

        /// <summary>
        /// Reads the static gametime, which is first assigned on the first full frame after
        /// loading, so this has no value to work from before then.
        /// </summary>
        public static TimeSpan TimeSinceWindowInactive
        {
            get
            {
                return gametime.TotalGameTime - lastTimeWindowInactive;
            }
        }

        /// <summary>
        /// Text fields set this while they take typing. While it is true, Update skips the
        /// InputManager and CheckForPause ignores P.
        /// </summary>
        public static bool IsInputtingText;

        /// <summary>
        /// While set, neither the game state nor the editors receive Update. With debug enabled,
        /// Numpad plus still steps the game state by one frame.
        /// </summary>
        private static bool paused;

        public static bool ShowPauseNotice = true;

        /// <summary>
        /// Created with no seed, so its sequences differ between runs. ReturnTrueAPercentOfTheTime
        /// draws from it.
        /// </summary>
        public static Random randgenerator;

        /// <summary>
        /// The GameTime of the latest full Update, assigned after input polling. Draw passes this
        /// static, not its own argument, to the renderer.
        /// </summary>
        public static GameTime gametime;

        public static DebugManager debugmanager;

        /// <summary>
        /// Created in ManualLoad and added as a game component. AddBackgroundTexture registers with
        /// it, so textures can be added only after it exists.
        /// </summary>
        public static AutoReloadedAssetManager assetManager;

        public static SpriteListEditor spriteListEditor;
        public static ComboSpriteEditor comboEditor;
        public static CameraPlaybackManager cameraPlaybackManager;
        protected TimelineEditor timelineEditor;
        public static SoundEditor soundEditor;

        public static DebugMenu debugmenu;

        /// <summary>
        /// ManualLoad builds this with ReferenceAlpha 128. With AlphaTestEffect's default Greater
        /// comparison, only pixels with alpha above 128 pass.
        /// </summary>
        private AlphaTestEffect alphaTestEffect;

        /// <summary>
        /// Layout used by CreateSliderForDebug: each slider is SLIDER_HEIGHT tall and sits
        /// SLIDER_MARGIN pixels below the control above it.
        /// </summary>
        public static int SLIDER_MARGIN = 3;

        public static int SLIDER_HEIGHT = 22;

        internal static int SLIDER_WIDTH = 250;

        public Action ChangedResolution;

        /// <summary>
        /// RecordError invokes this with the message. AddBanner calls RecordError for banners
        /// coloured Color.Red.
        /// </summary>
        public static Action<string> ErrorDetected;

        /// <summary>
        /// A 1x1 white texture made in Initialize. Rectangles and lines are drawn by stretching and
        /// tinting it, so the tint colour is the colour that appears.
        /// </summary>
        public static Texture2D blank;

        /// <summary>
        /// Relative folder names. ManualLoad, for example, joins DataPath with the sprite list
        /// name, and config saving searches DataPath for Config*.xml.
        /// </summary>
        public static string GraphicsPath = "Graphics";
        public static string GraphicsRawPath = "../../Sprites/Raw";
        public static string PlaceholderGraphicsPath = "PlaceholderGraphics";
        public static string DebugPath = "Debug";
        public static string DataPath = "Data";
        public static string TextPath = @"Data\Text";
        public static string SoundPath = "Audio";

        public static string EASavePath = "EarlyAccessSaves";
        public static string SavePath = "Saves";
        public static string LogPath = "Logs";

        public static Camera2d camera;
        public static Camera3D camera3d;
        /// <summary>
        /// The camera's visible world area, refreshed on each full frame by UpdateCameraWindow. The
        /// screen and world conversions, IsOnScreen, UpdateMouseRelativePosition and SimulateWind
        /// read it.
        /// </summary>
        public static Rectangle CameraWindowRect;
        /// <summary>
        /// Holds the previous frame's camera area; UpdateCameraWindow copies it in just before the
        /// refresh.
        /// </summary>
        public static Rectangle PreviousCameraWindowRect;

        #region ConfigStringList

        /// <summary>
        /// File names of the textures in backgroundtextures. AddBackgroundTexture and
        /// RemoveBackgroundTexture keep this set in step with the list, so a duplicate is caught
        /// with a set lookup instead of a list scan.
        /// </summary>
        private static HashSet<string> textureNames = new HashSet<string>();

        #endregion

        internal bool DrawDebug = false;
        public static bool DrawProfilingInfo = false;
        public static bool DrawProfilingHistory = false;

        public static ProfilingAssistance profilingAssistance = new ProfilingAssistance();

        public static string GraphicsDeviceInfo = "";

        /// <summary>
        /// Index of the colour lookup texture in backgroundtextures, or -1 when ManualLoad found
        /// none. Removing an earlier texture shifts the entry this index points at.
        /// </summary>
        public static int LUTID = -1;

        /// <summary>
        /// UnloadContent disposes the queued music containers only while this is still false. Once
        /// RecordTimeTakenAndExit has set it and called NAudioMusicManager.Shutdown, UnloadContent
        /// does not dispose them again.
        /// </summary>
        public static bool ShuttingDown = false;

        /// <summary>
        /// Amounts passed to camera.Move per frame. The right stick at full tilt gives 20, the
        /// arrow keys give 2, and Shift raises the arrow-key step to 2 × 4.5 = 9.
        /// </summary>
        private static float ControllerCameraMovementSpeed = 20;
        private static float CameraMovementSpeed = 2.0f;
        private static float CameraSpeedShiftMultiplier = 4.5f;

        /// <summary>
        /// Gates the screen-edge scrolling in CheckMouseCameraMove.
        /// </summary>
        private static bool MOUSE_CAMERA_MOVE_ENABLED = false;

        private const uint SteamAppId = 0; // placeholder for the Steam application id

        public static bool EnableBlur;
        public static bool EnableTransition;
        public static float TransitionSlider;
        public Vector4 transitionColor = new Vector4(0, 0, 0, 1);
        /// <summary>
        /// The centre of the 1x1 blank texture in texel units. Used as the rotation origin, it
        /// makes a rotated rectangle turn about its centre, with dest.X and dest.Y marking that
        /// centre.
        /// </summary>
        private Vector2 midBlank = new Vector2(.5f, .5f);

        /// <summary>
        /// Invariant culture, so numbers parse the same way whatever the machine's locale.
        /// </summary>
        public static CultureInfo parsingCulture = CultureInfo.InvariantCulture;

        private static Vector2 DEFAULT_SCALE = new Vector2(1, 1);

        public string MainFontName = "Broadway";
        public string MainFontSmallName = "BroadwaySmall";
        public string NumberFontName = "NumberFont";

        /// <summary>
        /// Update, DrawEditors and ShouldDrawEditor check these flags in the order sprite list,
        /// timeline, combo sprite, sound. The first one that is set wins, even when several are
        /// set.
        /// </summary>
        private bool timelineEditorMode = false;
        private static bool spriteListEditorMode;
        private static bool comboSpriteEditorMode = false;
        public static bool EnableColorGrading;
        public static bool CameraPlaybackMode = false;
        // Particles and other ambient animations that are disabled on menu to increase performance
        public static bool AmbientAnimationAllowed = false;
        /// <summary>
        /// Set to true when the sprite list editor or the sound editor closes; this class only sets
        /// it and never clears it.
        /// </summary>
        public static bool returningFromEditorMode;
        public static bool returningFromComboSpriteEditor;
        private static bool soundEditorMode;


        /// <summary>
        /// Created in ManualLoad. Sprites, LUTID and GetBackgroundTextureIndex all refer to
        /// positions in this list, so removing an entry moves every later texture down one index.
        /// </summary>
        public static List<AutoReloadedTexture2D> backgroundtextures;
        public static List<AutoReloadedSoundEffect> soundeffects;
        protected AutoReloadedTexture2D GUITexture;
        /// <summary>
        /// ManualLoad points both fields at the same texture. Drawing through BaseGUITexture is
        /// unaffected if GUITexture is later reassigned.
        /// </summary>
        protected AutoReloadedTexture2D BaseGUITexture;

        /// <summary>
        /// The mouse position in world space, recomputed on each full frame by
        /// UpdateMouseRelativePosition. Only X and Y change; the 1x1 size lets it take part in
        /// Intersects tests, as DrawStringInBoxRelative does.
        /// </summary>
        public static Rectangle MouseRelativePosition = new Rectangle(0, 0, 1, 1);

        public static Dictionary<string, Rectangle> sourcetextures;

        //Render Variables
        private Stopwatch drawSw = new Stopwatch();

        /// <summary>
        /// Keyboard snapshots for the previous and current full frame. Update copies mKeys into
        /// mPreKeys before reading the keyboard, and the key helpers compare the two.
        /// </summary>
        private static KeyboardState mPreKeys;
        private static KeyboardState mKeys;
        /// <summary>
        /// Gamepad snapshots shifted the same way as the keyboard ones. The button helpers and the
        /// thumbstick-direction helpers compare the two.
        /// </summary>
        public static GamePadState currentGamePadState;
        public static GamePadState oldGamePadState;

        public static InputManager inputManager = new InputManager();

        //Config Handling
        private static IntVariable configIdx = new IntVariable(1, 1, 1, 1, "Config Index {0}");
        /// <summary>
        /// Loads and saves the settings files named "Config" plus the index in configIdx.
        /// </summary>
        public static GameVariableManager configManager = new GameVariableManager();

        /// <summary>
        /// The current wind source point, moved by SimulateWind and SimulateWindWithMouse.
        /// </summary>
        public static Vector2 WindPosition_Old;
        public static Vector2 WindPath = new Vector2(2, 0);
        public static bool UsePlayerAsWindSource = false;
        public static bool MouseWind = false;

        /// <summary>
        /// A stick axis or trigger must go past 0.2 to count as input. This applies both to the
        /// LastUsedController switch in Update and to the virtual thumbstick buttons.
        /// </summary>
        public static float MINIMUM_THUMBSTICK_SENSITIVITY = 0.2f;
        public static float MINIMUM_TRIGGER_SENSITIVITY = 0.2f;

        /// <summary>
        /// A single shared raster state with scissor testing turned on, used by SetupScissorRect so
        /// it is not created again on each call.
        /// </summary>
        public static RasterizerState scissorTestState = new RasterizerState { ScissorTestEnable = true };

        public static int BackgroundTextureCount
        {
            get
            {
                return backgroundtextures.Count;
            }
        }

        /// <summary>
        /// Same list and same value as BackgroundTextureCount.
        /// </summary>
        public static int TextureCount
        {
            get
            {
                return backgroundtextures.Count;
            }
        }
        public static AutoReloadedTexture2D GetAutoReloadedTexture(int index)
        {
            return backgroundtextures[index];
        }
        /// <summary>
        /// Removes the first entry whose full path matches, and removes its name from textureNames;
        /// with no match nothing changes. Later entries move down one index, so stored indices past
        /// it, such as LUTID, then name a different texture.
        /// </summary>
        public static void RemoveBackgroundTexture(string filepath)
        {
            for (int a = 0; a < backgroundtextures.Count; a++)
            {
                if (backgroundtextures[a].FilePath == filepath)
                {
                    textureNames.Remove(backgroundtextures[a].FileName);
                    backgroundtextures.RemoveAt(a);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the loaded texture, which is null until that asset has loaded;
        /// CheckBackgroundTexture loads such an entry on demand.
        /// </summary>
        public static Texture2D GetBackgroundTexture(int index)
        {
            return backgroundtextures[index].Texture;
        }

        public static AutoReloadedTexture2D GetTexture(int index)
        {
            return backgroundtextures[index];
        }
        /// <summary>
        /// Duplicates are detected by file name alone, so two files with the same name in different
        /// folders also throw. Adding to the list, the name set and the asset manager together
        /// keeps the three in step.
        /// </summary>
        public static void AddBackgroundTexture(AutoReloadedTexture2D newtexture)
        {
            if (textureNames.Contains(newtexture.FileName))
            {
                throw new Exception("Duplicate Texture Found " + newtexture.FileName + "\nIf you have extracted the game from a zip file please check it goes to a empty folder as data might be incompatible or moved between builds.");
            }
            backgroundtextures.Add(newtexture);
            textureNames.Add(newtexture.FileName);
            assetManager.AddAsset(newtexture);

        }
        /// <summary>
        /// Makes the previous gamepad state equal the current one, so press and release checks such
        /// as IsButtonJustDown and WasButtonPressed see no change until the next poll.
        /// </summary>
        internal static void ClearOldGamepadInput()
        {
            oldGamePadState = currentGamePadState;
        }




        /// <summary>
        /// Keeps, in their original order, only the characters the numbers font can draw. If that
        /// font held only digits, "12a3" would become "123".
        /// </summary>
        public static string GetValidInputFromString(string input)
        {
            StringBuilder output = new StringBuilder();
            for (int a = 0; a < input.Length; a++)
            {
                if (GlobalFonts.NumbersFont.Characters.Contains(input[a]))
                {
                    output.Append(input[a]);
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// Writes one line per undrawable character to TextErrors.txt in the working directory,
        /// replacing the file, and raises a banner with the count. Nothing is written when every
        /// character can be drawn.
        /// </summary>
        public static void NoteInvalidInputForString(string input)
        {
            List<string> textErrors = new List<string>();
            AddErrorsToList(input, textErrors);
            if (textErrors.Count > 0)
            {
                using (StreamWriter sw = new StreamWriter("TextErrors.txt"))
                {
                    for (int a = 0; a < textErrors.Count; a++)
                    {
                        sw.WriteLine(textErrors[a]);
                    }
                }

                AddBanner(textErrors.Count + " errors detected in string, see TextErrors.txt for more info");
            }
        }

        /// <summary>
        /// Adds one entry per undrawable character. Each entry gives the position, the character
        /// and up to ten characters either side of it, with the bad one wrapped in markers.
        /// </summary>
        public static void AddErrorsToList(string input, List<string> textErrors)
        {
            for (int a = 0; a < input.Length; a++)
            {
                if (!GlobalFonts.NumbersFont.Characters.Contains(input[a]))
                {
                    string message = "";
                    // For a bad character at index 3, a2 runs from -7 to 2 and only 0 to 2 pass
                    // the check, so three characters of context appear before it.
                    for (int a2 = a - 10; a2 < a; a2++)
                    {
                        if (a2 >= 0)
                        {
                            message += input[a2].ToString();
                        }
                    }
                    message += ">>BAD CHAR>>";
                    message += input[a].ToString();
                    message += "<<BAD CHAR<<";
                    // The length check stops the trailing context at the end of the string.
                    for (int a2 = a + 1; a2 < a + 11; a2++)
                    {
                        if (input.Length > a2)
                        {
                            message += input[a2].ToString();
                        }
                    }
                    textErrors.Add("Character " + a + " of " + input.Length + " in string that can't be drawn detected [ " + input[a].ToString() + " ] nearby to " + message);

                }
            }
        }

        public static bool IsFullScreen()
        {
            return graphics.IsFullScreen;
        }

        /// <summary>
        /// Picks the sprite's overall image index, falling back to its source image id when that
        /// index is -1. A null sprite gives -1, which DrawSpritePartial draws as a red box.
        /// </summary>
        public static int GetSpriteTexture(Sprite sprite)
        {
            int id = -1;
            if (sprite != null)
            {
                if (sprite.OverallImageIndex == -1)
                {
                    id = sprite.SourceImageID;
                }
                else
                {
                    id = sprite.OverallImageIndex;
                }
            }
            return id;
        }


        public static bool IsDebugEnabled
        {
            get
            {
                return isDebugEnabled;
            }
        }
        internal static bool isDebugEnabled = false;
        public static bool DebugMenuActive = false;
        /// <summary>
        /// When true, the game state and editors update only while the window is active, and
        /// UpdateWhileInactive runs instead while it is not. The ToggleOnlyRunWhenActive command
        /// flips it.
        /// </summary>
        public static bool RunInForegroundOnly = true;
        /// <summary>
        /// Update checks this on each full frame; once it is set, Update calls
        /// RecordTimeTakenAndExit.
        /// </summary>
        public static bool TimeToShutdown = false;
        public static bool DrawTimeFromStart = false;

        public static void DisableDebug()
        {
            isDebugEnabled = false;
        }
        /// <summary>
        /// Consulted only on the sprite-cursor path of DrawMouseCursor. When false, that path hides
        /// the OS cursor and draws nothing.
        /// </summary>
        public static bool ShowMouseCursor_MaybeRedundant = true;
        /// <summary>
        /// Hides the OS cursor on the mouse path of DrawMouseCursor.
        /// CheckRightMouseCameraMove_Acceleration sets it while the right button is held.
        /// </summary>
        public static bool ForceHideCursor = false;
        /// <summary>
        /// The sprite list editor receives this colour when it opens and hands its own colour back
        /// here when it closes.
        /// </summary>
        public static Color BackgroundColor = Color.HotPink;

        public static bool IsPaused
        {
            get
            {
                return paused;
            }
        }
        public static bool RecordingMode = false;
        public static bool ShowUIDebug = false;

        public static bool IsInSpriteEditorMode()
        {
            return spriteListEditorMode;
        }

        /// <summary>
        /// True when ambient animation is allowed and, in addition, either the combo sprite editor
        /// is closed or that editor has its wind simulation switched on.
        /// </summary>
        public static bool AllowWindSim()
        {
            return AmbientAnimationAllowed && (ComboSpriteEditor.WindSimOn || !comboSpriteEditorMode);
        }

        /// <summary>
        /// Returns true only when no display mode the adapter supports is wider or taller than the
        /// given size. For example, 1920x1080 is not the highest if a 2560-wide mode is listed.
        /// </summary>
        public bool IsHighestResolution(int width, int height)
        {
            foreach (DisplayMode mode in GraphicsDevice.Adapter.SupportedDisplayModes)
            {
                if (mode.Width > width)
                {
                    return false;
                }
                if (mode.Height > height)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsSupportedResolution(int width, int height)
        {
            return false;
        }


        /// <summary>
        /// The name must follow a backslash and be followed by a dot. "tree.png" becomes "tree",
        /// which matches a path ending in \tree.png but not one ending in \bigtree.png. Replace
        /// strips every ".png", so "a.png.png" also becomes "a", and paths written with forward
        /// slashes do not match.
        /// </summary>
        public static bool HasBackgroundTextureCalled(string v)
        {
            if (v.EndsWith(".png"))
            {
                v = v.Replace(".png", "");
            }
            for (int a = 0; a < backgroundtextures.Count; a++)
            {
                if (backgroundtextures[a].FilePath.Contains(@"\" + v + "."))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With MouseWind on, the wind source follows the world-space mouse. Otherwise, whenever
        /// the source lies left of or right of the camera view, it is put back at the view's left
        /// edge and vertical centre.
        /// </summary>
        public static void SimulateWind()
        {
            if (MouseWind)
            {
                SimulateWindWithMouse();
            }
            else
            {
                if (WindPosition_Old.X < CameraWindowRect.X)
                {
                    WindPosition_Old.X = CameraWindowRect.X;
                    WindPosition_Old.Y = CameraWindowRect.Center.Y;
                }
                else if (WindPosition_Old.X > CameraWindowRect.Right)
                {
                    WindPosition_Old.X = CameraWindowRect.X;
                    WindPosition_Old.Y = CameraWindowRect.Center.Y;
                }
            }
        }
        public static void SimulateWindWithMouse()
        {
            WindPosition_Old.X = MouseRelativePosition.X;
            WindPosition_Old.Y = MouseRelativePosition.Y;
        }

        /// <summary>
        /// Replaces both snapshots with empty states. On the next full frame the previous snapshot
        /// is empty, so every key that is held reads as newly down.
        /// </summary>
        internal static void ResetKeysForFrame()
        {
            mPreKeys = new KeyboardState();
            mKeys = new KeyboardState();
        }

        /// <summary>
        /// Default set-up: the test menu becomes both the menu and the current state, and the
        /// sprite list and combo sprite data load from disk, with the time printed to the console.
        /// It runs at the end of the constructor, before Initialize; ManualLoad later calls
        /// allSprites.Setup, so an override must also assign allSprites.
        /// </summary>
        protected virtual void GameSpecificInit()
        {

            gameStateMenu = new TestGameStateMenu(this);
            currentGameState = gameStateMenu;


            Stopwatch sw = new Stopwatch();
            sw.Start();
            allSprites = SpriteList.LoadList(DataPath + "\\AllSpritesList");
            comboSpriteData = ComboSpriteData.Load();
            sw.Stop();
            Console.WriteLine("All sprite setup: " + sw.ElapsedMilliseconds + "ms");



        }


        /// <summary>
        /// Sets up only what needs no graphics device, which the framework creates later. Loading
        /// waits for Initialize and ManualLoad.
        /// </summary>
        public BaseGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // gameInstance is set before the Renderer is built, so anything that reads the statics
            // from this point on finds this instance.
            gameInstance = this;
            renderer = new Renderer(this);
            // Starts windowed at a 1280x720 back buffer with the HiDef profile; the user can
            // resize the window.
            Window.AllowUserResizing = true;

            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.IsFullScreen = false;
            graphics.GraphicsProfile = GraphicsProfile.HiDef;

            try
            {
                // If Steam says the game must be relaunched through its client, the game exits
                // here. A missing Steam library is caught below and also leads to Exit.
                if (SteamAPI.RestartAppIfNecessary(new Steamworks.AppId_t(SteamAppId)))
                {
                    Console.Out.WriteLine("Game wasn't started by Steam-client. Restarting.");

                    Exit();
                }
            }
            catch (DllNotFoundException e)
            { // We check this here as it will be the first instance of it.
                Console.Out.WriteLine("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib.", e);

                Exit();
            }

            // With hardware mode switching off, full screen uses a borderless window at the
            // desktop resolution instead of changing the display mode.
            graphics.HardwareModeSwitch = false;
            paused = false;

            sourcetextures = new Dictionary<string, Rectangle>();

            randgenerator = new Random();

            // The editors and debug tools are created here, so their static references exist
            // before the first Update reads them.
            debugmanager = new DebugManager();
            debugmenu = new DebugMenu();
            spriteListEditor = new SpriteListEditor();
            comboEditor = new ComboSpriteEditor();
            soundEditor = new SoundEditor();
            timelineEditor = new TimelineEditor();
            cameraPlaybackManager = new CameraPlaybackManager();

            // Gives the current keyboard snapshot a real value, so the first full Update's
            // previous snapshot holds real key states instead of an empty state.
            mKeys = Keyboard.GetState();

            camera = new Camera2d();

            GameSpecificInit();
        }

        /// <summary>
        /// Stacks a new slider SLIDER_MARGIN pixels below the last control in the list, or at y 20
        /// when the list is empty. If the last control ends at 64, the new slider's top is 67. The
        /// x is 205 pixels in from the right of the render size, and setValue receives each new
        /// value.
        /// </summary>
        public static void CreateSliderForDebug(string slidername, List<GUIControlBase> controls, int startValue, int minValue, int maxValue, Action<int> setValue)
        {
            int startPoint = controls.Count > 0 ? controls[controls.Count - 1].Location.Bottom + SLIDER_MARGIN : 20;
            IntVariable hVar = new IntVariable(startValue, minValue, maxValue, 1, "{0}");
            controls.Add(new GUIControlSlider(new Rectangle(GameWindowWidth - 205, startPoint, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, slidername, hVar, false, TextAlignment.BottomRightJ, setValue));
        }

        /// <summary>
        /// Same layout as the int overload, backed by a DoubleVariable built with the given
        /// interval.
        /// </summary>
        public static void CreateSliderForDebug(string slidername, List<GUIControlBase> controls, double startValue, double minValue, double maxValue, double interval, Action<double> setValue)
        {
            int startPoint = controls.Count > 0 ? controls[controls.Count - 1].Location.Bottom + SLIDER_MARGIN : 20;
            DoubleVariable hVar = new DoubleVariable(startValue, minValue, maxValue, interval, 2, "{0}");
            controls.Add(new GUIControlSlider(new Rectangle(GameWindowWidth - 205, startPoint, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, slidername, hVar, false, TextAlignment.BottomRightJ, setValue));
        }

        /// <summary>
        /// Same layout as the int overload, backed by a FloatVariable.
        /// </summary>
        public static void CreateSliderForDebug(string slidername, List<GUIControlBase> controls, float startValue, float minValue, float maxValue, Action<float> setValue)
        {
            int startPoint = controls.Count > 0 ? controls[controls.Count - 1].Location.Bottom + SLIDER_MARGIN : 20;
            FloatVariable hVar = new FloatVariable(startValue, minValue, maxValue, 1f, 2, "{0}");
            controls.Add(new GUIControlSlider(new Rectangle(GameWindowWidth - 205, startPoint, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, slidername, hVar, false, TextAlignment.BottomRightJ, setValue));
        }


        /// <summary>
        /// Returns the slider at y 0 without adding it to any list, so the caller positions it.
        /// Moving the slider writes the value back into the property on objectWithProperty through
        /// reflection.
        /// </summary>
        public static GUIControlSlider CreateSliderForDebug(PropertyInfo property, Object objectWithProperty, IntVariable intVariable)
        {
            return new GUIControlSlider(new Rectangle(GameWindowWidth - 205, 0, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, property.Name, intVariable, false, TextAlignment.BottomRightJ, delegate (int value) { property.SetValue(objectWithProperty, value); });

        }
        public static GUIControlSlider CreateSliderForDebug(PropertyInfo property, Object objectWithProperty, FloatVariable floatVar)
        {
            return new GUIControlSlider(new Rectangle(GameWindowWidth - 205, 0, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, property.Name, floatVar, false, TextAlignment.BottomRightJ, delegate (float value) { property.SetValue(objectWithProperty, value); });
        }

        /// <summary>
        /// Field counterpart of the property overloads; the value is written back with
        /// FieldInfo.SetValue.
        /// </summary>
        public static GUIControlSlider CreateSliderForDebug(FieldInfo field, Object objectWithProperty, IntVariable intVariable)
        {
            return new GUIControlSlider(new Rectangle(GameWindowWidth - 205, 0, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, field.Name, intVariable, false, TextAlignment.BottomRightJ, delegate (int value) { field.SetValue(objectWithProperty, value); });

        }
        public static GUIControlSlider CreateSliderForDebug(FieldInfo field, Object objectWithProperty, FloatVariable floatVar)
        {
            return new GUIControlSlider(new Rectangle(GameWindowWidth - 205, 0, SLIDER_WIDTH, SLIDER_HEIGHT), SLIDER_HEIGHT, field.Name, floatVar, false, TextAlignment.BottomRightJ, delegate (float value) { field.SetValue(objectWithProperty, value); });
        }

        /// <summary>
        /// Does only what the splash screen needs: Steam, window position, fonts, text styles, the
        /// renderer and the blank texture. It does not call base.Initialize; ManualLoad does that
        /// later, after the asset manager has been added as a component.
        /// </summary>
        protected override void Initialize()
        {
            SteamManager.Initialise();
            Window.Position = new Point(300, 50);
            GlobalFonts.Load(Content, MainFontName, MainFontSmallName, NumberFontName);
            TextStyleManager.LoadStyles();
            renderer.Load(this.Content);
            // The pixel is white, so the colour passed to the rectangle and line helpers comes
            // through unchanged.
            blank = new Texture2D(GraphicsDevice, 1, 1);
            blank.SetData(new[] { Color.White });
            // Steam is shut down when the framework raises Exiting.
            this.Exiting += OnGameExiting;
        }

        private void OnGameExiting(object sender, EventArgs e)
        {
            SteamManager.Shutdown();
        }

        /// <summary>
        /// Runs on the Loading thread that Update starts once a frame has been drawn. The steps run
        /// in a fixed order: commands, asset manager, sound effects, render targets,
        /// base.Initialize, sprite sheets, GUI and background textures, allSprites.Setup, the
        /// cursor, labels, subclass content and the second renderer load. Later steps rely on
        /// earlier ones; for example, the cursor reads the Effects sheet set up by
        /// SpriteSheets.Init.
        /// </summary>
        private void ManualLoad()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Each step writes LoadDebugMessage before it starts, so the message names the step
            // currently in progress.
            LoadDebugMessage = "Initial load";

            Command.Initialise();

            Command.AddCommand("SLE_ToggleUpcomingFlag", delegate (string[] arguments) { spriteListEditor.ToggleUpcomingFlag(); }, "Toggle the image to be upcoming and thus optional \"SLE_ToggleUpcomingFlag \".");

            // Turns the profiling overlay on or off and starts keeping past frames;
            // ProfilingHistory later stops keeping them and shows the stored history instead.
            Command.AddCommand("Profiling", delegate (string[] arguments)
            {
                DrawProfilingInfo = !DrawProfilingInfo;
                profilingAssistance.StorePastFrames = true;
            }, "");
            Command.AddCommand("ProfilingClear", delegate (string[] arguments)
            {
                profilingAssistance.PastFrames.Clear();
            }, "");
            Command.AddCommand("ProfilingHistory", delegate (string[] arguments)
            {

                DrawProfilingHistory = !DrawProfilingHistory;
                profilingAssistance.StorePastFrames = false;
                Command.Close();
            }, "");

            Command.AddCommand("RecordingMode", delegate (string[] arguments)
            {
                RecordingMode = !RecordingMode;
            }, "");




            Command.AddCommand("SLE_ListUpcoming", delegate (string[] arguments) { foreach (string n in allSprites.OptionalUpcomingImages) { Command.Print(n); } }, "List Upcoming");


            // Reads the x and y offsets as integers from arguments[1] and arguments[2], the two
            // words after the command name.
            Command.AddCommand("SLE_MoveSelectedSprites", delegate (string[] arguments)
            {
                spriteListEditor.MoveSelectedSprites(UtilityFunctions.ParseInt(arguments[1]), UtilityFunctions.ParseInt(arguments[2]));
            }, "Move selected sprites \"SLE_MoveSelectedSprites <int x> <int y> \".");

            Command.AddCommand("SLE_DuplicateSelectedSprites", delegate (string[] arguments) { spriteListEditor.DuplicateSelectedSprites(); }, "Duplicate selected sprites \"SLE_DuplicateSelectedSprites \".");

            // Added as a component, so base.Initialize below initializes it and base.Update
            // updates it on each frame.
            assetManager = new AutoReloadedAssetManager(this);
            Components.Add(assetManager);

            // Both lists are created here, on the loading thread, so the texture and sound helpers
            // have no list to work on before this point.
            backgroundtextures = new List<AutoReloadedTexture2D>();
            soundeffects = new List<AutoReloadedSoundEffect>();
            // The subclass hook fills soundeffects, and the loop below registers those entries
            // with the asset manager. Sounds added after that loop are not handed to the asset
            // manager.
            AddPrototypeSpecificSoundEffects();

            Console.WriteLine("Add backgroundtextures to list: " + sw.ElapsedMilliseconds + "ms");
            sw.Reset();
            sw.Start();



            Console.WriteLine("Add assets to load: " + sw.ElapsedMilliseconds + "ms");
            sw.Reset();
            sw.Start();



            // Registers each sound with the asset manager and counts it into LoadProgress_Old.
            foreach (AutoReloadedSoundEffect texture in soundeffects)
            {
                LoadDebugMessage = "Loading " + texture.FileName;
                assetManager.AddAsset(texture);
                LoadProgress_Old++;
            }

            Console.WriteLine("Add sound assets to load: " + sw.ElapsedMilliseconds + "ms");
            sw.Reset();
            sw.Start();

            // Uses the back buffer's surface format, depth format and multisample count.
            minimap = new RenderTarget2D(GraphicsDevice, 200, 200, false, GraphicsDevice.PresentationParameters.BackBufferFormat, GraphicsDevice.PresentationParameters.DepthStencilFormat, GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);

            Console.WriteLine("Adjust render targets: " + sw.ElapsedMilliseconds + "ms");
            sw.Reset();
            sw.Start();


            SoundEffect.MasterVolume = .8f;
            // Reads player index 0, so the first full Update has a previous gamepad state to
            // compare against.
            currentGamePadState = GamePad.GetState(0);

            GraphicsDeviceInfo = GraphicsDevice.Adapter.Description;

            // Framework initialisation. It also initializes the components added so far, including
            // the asset manager, and then calls LoadContent.
            base.Initialize();

            Console.WriteLine("Base Initialise: " + sw.ElapsedMilliseconds + "ms");
            LoadDebugMessage = "Configure alpha test";

            alphaTestEffect = new AlphaTestEffect(GraphicsDevice);
            Viewport viewport = GraphicsDevice.Viewport;

            alphaTestEffect.ReferenceAlpha = 128;

            LoadDebugMessage = "Configure sprite sheets";
            // The sprite sheets draw through the same SpriteBatch that the helpers here use.
            SpriteSheets.Init(GraphicsDevice, spriteBatch);

            GUITexture = new AutoReloadedTexture2D(UtilityFunctions.GetFilenamePath("GuiTextures.png", DataPath, PlaceholderGraphicsPath), true) { CanLoad = true };
            // Both fields start as the same texture object, which is registered with the asset
            // manager under each field.
            BaseGUITexture = GUITexture;

            assetManager.AddAsset(GUITexture);
            assetManager.AddAsset(BaseGUITexture);

            // Every background texture must be in the list before LUTID and allSprites.Setup look
            // them up below.
            AddPrototypeSpecificBackgroundTextures();
            // Passing false for hasToBeValid gives -1, no LUT, when that texture is absent.
            LUTID = GetBackgroundTextureIndex("lut_ver6", false);
            // The sprite list finds its images among the background textures, so it is set up once
            // they are all added.
            allSprites.Setup();
            mouseInput = new MouseInput(this, SpriteSheets.GetSpriteFrame("Effects", "MouseCursor", false).AutoReloadTexture, false);


            LoadDebugMessage = "Configure text labels";
            UILabel.Load(Content);
            UIWorldMapBase.Load();

            LoadDebugMessage = "Configure screenshotter";
            ScreenShotter.Configure(this);

            LoadDebugMessage = "Load game specific";
            // Subclass content loads here, on the loading thread, after the shared assets above
            // exist.
            GameSpecificLoadContent();

            LoadDebugMessage = "Second renderer load";
            renderer.Load2();

            // Set last, so Update starts running the game only after every step above has
            // finished.
            LoadStatus = LoadStatuses.Ready;
        }

        public void NudgeWindowBackOnscreen()
        {
            Window.Position = new Point(50, 50);
        }

        /// <summary>
        /// Adds the effect to soundeffects, records the file's last write time and loads it at
        /// once. The asset manager receives it only if this happens before ManualLoad's
        /// registration loop.
        /// </summary>
        public static void AddSoundEffect(AutoReloadedSoundEffect newEffect)
        {
            soundeffects.Add(newEffect);
            newEffect.FileWriteDate = File.GetLastWriteTime(newEffect.FilePath);
            newEffect.Load(null);
        }

        /// <summary>
        /// True only for the four opposite pairs up/down and left/right in either order; NONE is
        /// opposite to nothing.
        /// </summary>
        public static bool IsOpposite(StickDirection direction, StickDirection facingdirection)
        {
            return
                direction == StickDirection.DOWN && facingdirection == StickDirection.UP
                || direction == StickDirection.RIGHT && facingdirection == StickDirection.LEFT
                || direction == StickDirection.LEFT && facingdirection == StickDirection.RIGHT
                || direction == StickDirection.UP && facingdirection == StickDirection.DOWN;
        }

        /// <summary>
        /// Disposes the current game state before the framework disposes the rest. The menu state
        /// is disposed here only when it is the current one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (currentGameState != null)
            {
                currentGameState.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Fills a box the size of the text plus boxMargin on each side, then draws the text on
        /// top. The text turns gold while the mouse is over the box, unless the controller was used
        /// last. The return value is true when the mouse is over the box and the window is active.
        /// </summary>
        public bool DrawStringInBox(string output, Vector2 stringpos, Color textColor, Color boxColor, int boxMargin, SpriteFont font = null)
        {
            Rectangle stringRect = MakeBoxBasedOnString(output, stringpos, boxMargin, font);
            DrawColoredRectangle(stringRect, boxColor);
            DrawString(output, stringpos, stringRect.Intersects(mouseInput.MousePosition) && !LastUsedController ? Color.Gold : textColor, font);
            return stringRect.Intersects(mouseInput.MousePosition) && IsActive;
        }

        public bool DrawStringInBox(string output, Vector2 stringpos)
        {
            return DrawStringInBox(output, stringpos, Color.White, Color.Black, 4);
        }

        /// <summary>
        /// Moves the box and the text left by half the box width, margins included. For a 100-wide
        /// string with margin 4, the box is 108 wide and both move left by 54, so the box spans
        /// from stringpos.X − 58 to stringpos.X + 50.
        /// </summary>
        public bool DrawStringInBoxCentered(string output, Vector2 stringpos, Color textColor, Color boxColor, int boxMargin, SpriteFont font = null)
        {
            Rectangle stringRect = MakeBoxBasedOnString(output, stringpos, boxMargin, font);
            stringRect.X -= (stringRect.Width) / 2;
            stringpos.X -= (stringRect.Width) / 2;
            DrawColoredRectangle(stringRect, boxColor);
            DrawString(output, stringpos, stringRect.Intersects(mouseInput.MousePosition) && !LastUsedController ? Color.Gold : textColor, font);
            return stringRect.Intersects(mouseInput.MousePosition) && IsActive;
        }

        /// <summary>
        /// Moves the box and the text left by the full box width, so the box's right edge lands at
        /// stringpos.X minus the margin.
        /// </summary>
        public bool DrawStringInBoxRJ(string output, Vector2 stringpos, Color textColor, Color boxColor, int boxMargin, SpriteFont font = null)
        {
            Rectangle stringRect = MakeBoxBasedOnString(output, stringpos, boxMargin, font);
            stringRect.X -= stringRect.Width;
            stringpos.X -= stringRect.Width;
            DrawColoredRectangle(stringRect, boxColor);
            DrawString(output, stringpos, stringRect.Intersects(mouseInput.MousePosition) && !LastUsedController ? Color.Gold : textColor, font);
            return stringRect.Intersects(mouseInput.MousePosition) && IsActive;
        }

        /// <summary>
        /// Tests against MouseRelativePosition, the world-space mouse, instead of the screen mouse,
        /// so it suits boxes placed in world coordinates.
        /// </summary>
        public bool DrawStringInBoxRelative(string output, Vector2 stringpos, Color textColor, Color boxColor, int boxMargin, SpriteFont font = null)
        {
            Rectangle stringRect = MakeBoxBasedOnString(output, stringpos, boxMargin, font);
            DrawColoredRectangle(stringRect, boxColor);
            DrawString(output, stringpos, stringRect.Intersects(MouseRelativePosition) && !LastUsedController ? Color.Gold : textColor, font);
            return stringRect.Intersects(MouseRelativePosition) && IsActive;
        }
        /// <summary>
        /// While the mouse is over the box, this adds an outline in highlightColor; unlike the gold
        /// text and the return value, the outline ignores LastUsedController and IsActive.
        /// </summary>
        public bool DrawStringInBox(string output, Vector2 stringpos, Color textColor, Color boxColor, Color highlightColor, int boxMargin, SpriteFont font = null)
        {
            Rectangle stringRect = MakeBoxBasedOnString(output, stringpos, boxMargin, font);
            DrawColoredRectangle(stringRect, boxColor);
            DrawString(output, stringpos, stringRect.Intersects(mouseInput.MousePosition) && !LastUsedController ? Color.Gold : textColor, font);
            if (stringRect.Intersects(mouseInput.MousePosition))
            {
                DrawRectOutline(highlightColor, stringRect);
            }
            return stringRect.Intersects(mouseInput.MousePosition) && IsActive;
        }
        /// <summary>
        /// Grows the measured text by boxMargin on every side, using GUIFont when no font is given.
        /// With text 50x12 at (10,20) and margin 4, the result is (6,16,58,20).
        /// </summary>
        public static Rectangle MakeBoxBasedOnString(string output, Vector2 stringpos, int boxMargin, SpriteFont font = null)
        {
            Vector2 measuredString = font != null ? font.MeasureString(output) : GlobalFonts.GUIFont.MeasureString(output);
            return new Rectangle((int)(stringpos.X - boxMargin), (int)(stringpos.Y - boxMargin), (int)(measuredString.X + boxMargin * 2), (int)(measuredString.Y + boxMargin * 2));
        }
        /// <summary>
        /// Measures with GUIFont when no font is given and truncates the width to whole pixels.
        /// </summary>
        public static int GetStringWidth(string output, SpriteFont font = null)
        {
            return (int)(font != null ? font.MeasureString(output) : GlobalFonts.GUIFont.MeasureString(output)).X;
        }
        public static int GetStringHeight(string output, SpriteFont font = null)
        {
            return (int)(font != null ? font.MeasureString(output) : GlobalFonts.GUIFont.MeasureString(output)).Y;
        }

        /// <summary>
        /// At most one of the three Ctrl shortcuts acts per frame, and each fires when the key is
        /// released (see WasKeyPressed). Zooming in by 1.5 and then out by 0.75 gives 1.125, so
        /// Ctrl+0 is the way back to exactly 1.
        /// </summary>
        public static void CheckCameraZoomControls()
        {
            if (IsCtrlDown(true) && WasKeyPressed(Keys.OemPlus))
            {
                camera.Zoom *= IsShiftDown(true) ? 2 : 1.5f;
            }
            else if (IsCtrlDown(true) && WasKeyPressed(Keys.OemMinus))
            {
                camera.Zoom *= IsShiftDown(true) ? 0.5f : 0.75f;
            }
            else if (IsCtrlDown(true) && WasKeyPressed(Keys.D0))
            {
                camera.Zoom = 1f;
            }
        }

        /// <summary>
        /// Empty by default, so a game without its own sounds needs no override. ManualLoad calls
        /// it after soundeffects exists.
        /// </summary>
        protected virtual void AddPrototypeSpecificSoundEffects()
        {

        }

        /// <summary>
        /// The base version throws, so every game has to override this to add its textures.
        /// </summary>
        protected virtual void AddPrototypeSpecificBackgroundTextures()
        {
            throw new Exception("This should be overriden to choose appropriate textures");
        }

        /// <summary>
        /// Also unticks the debug menu toggle with the same label that SetupConfigDebugMenuItems
        /// added, so the menu stays in step with the flag.
        /// </summary>
        internal static void TurnOffCameraPlaybackMode()
        {
            CameraPlaybackMode = false;
            debugmenu.ToggleOffOption("Camera Playback Editor");
        }

        public void AddSpriteList(SpriteList splist)
        {
            spriteListEditor.AddSpriteList(splist);
        }

        /// <summary>
        /// Opens the combo editor on a given combo sprite and tile map, without the debug check
        /// that ToggleComboSpriteEditorMode applies.
        /// </summary>
        public static void OpenComboEditor(int comboSpriteIdx, Dictionary<Point, int> tiles)
        {
            comboSpriteEditorMode = true;
            comboEditor.Setup(comboSpriteData, comboSpriteIdx, tiles);
            camera.ResetToScreenSize();
        }

        /// <summary>
        /// Does nothing unless debug is enabled. Opening hands the current BackgroundColor to the
        /// editor, and closing copies the editor's colour back, so a colour chosen in the editor
        /// becomes the game's background.
        /// </summary>
        public static void ToggleSpriteListEditorMode()
        {
            if (IsDebugEnabled)
            {
                spriteListEditorMode = !spriteListEditorMode;

                if (spriteListEditorMode)
                {
                    allSprites.CheckCompactImageSizes();
                    spriteListEditor.Backcolor = BackgroundColor;
                    ShowMouseCursor_MaybeRedundant = true;
                    camera.ResetToScreenSize();
                    spriteListEditor.AdjustForScreensize();
                    spriteListEditor.SetPurpose("");
                    spriteListEditor.MoveCameraToCurrentSprite();
                }
                else
                {
                    spriteListEditor.Cleanup();
                    returningFromEditorMode = true;
                    BackgroundColor = spriteListEditor.Backcolor;
                    mouseInput.ResetMouseCursorState();
                }
            }
        }


        /// <summary>
        /// Draws only the first open editor, checked in the same order that Update uses to pick
        /// which editor to update.
        /// </summary>
        public void DrawEditors()
        {
            if (spriteListEditorMode)
            {
                spriteListEditor.Draw(this);
            }
            else if (timelineEditorMode)
            {
                timelineEditor.Draw(gametime, this);
            }
            else if (comboSpriteEditorMode)
            {
                comboEditor.Draw(this);
            }
            else if (soundEditorMode)
            {
                soundEditor.Draw(this);
            }
        }
        public bool ShouldDrawEditor()
        {
            return spriteListEditorMode || timelineEditorMode || comboSpriteEditorMode || soundEditorMode;
        }
        /// <summary>
        /// Returns whether an overlay was drawn; only the sprite list editor has one.
        /// </summary>
        public bool DrawEditorOverlays()
        {
            if (spriteListEditorMode)
            {
                spriteListEditor.DrawOverlay(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hands drawing to the renderer with the static gametime from Update, not the gameTime
        /// argument, and times the call for the debug manager and the profiler. It does not call
        /// base.Draw; DrawExtras does.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            profilingAssistance.BEGIN_TIMING(ReportSection.GameDraw);
            drawSw.Start();
            renderer.Draw(gametime, currentGameState, false, null);
            gameInstance.EndDrawStopWatch();
            profilingAssistance.END_TIMING(ReportSection.GameDraw, ReportSection.GameDraw);
        }

        /// <summary>
        /// Draws the overlays inside one Begin/End pair with default settings, so no camera
        /// transform applies and positions are in render pixels. Later draws sit on top. The order
        /// is: pause notice, debug info, temporary text, banners, debug menu, session time,
        /// profiling, then the exit prompt last.
        /// </summary>
        internal void DrawExtras(GameTime gameTime)
        {
            spriteBatch.Begin();
            if (IsPaused && ShowPauseNotice)
            {
                DrawStyledString("GAME PAUSED", new Vector2(GameWindowWidth / 2, GameWindowHeight / 2), TextStyleEnum.OUTLINED_ERROR, GUI.TextAlignment.Centre, GlobalFonts.HeadingsFont);
            }
            if (IsDebugEnabled)
            {
                debugmanager.Draw(gameTime, this);
                if (!IsActive)
                {
                    DrawStyledString("Window not active", new Vector2(GameWindowWidth - 250, 20), TextStyleEnum.OUTLINED_ERROR);
                }
                // The list is cleared after drawing, so code that wants a line shown must add it
                // again every frame. Lines are right-aligned, 22 pixels apart, starting at y 70.
                if (DebugStrings.Count > 0)
                {
                    for (int a = 0; a < DebugStrings.Count; a++)
                    {
                        DrawStyledString(DebugStrings[a], new Vector2(GameWindowWidth - 20, 70 + a * 22), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.MiddleRightJ);
                    }
                    DebugStrings.Clear();
                }
                Command.Draw(this);
                if (ShowUIDebug)
                {
                    uiDebug.Draw(this);
                }
            }
            // Temporary text and banners are drawn from newest to oldest, so older entries end up
            // on top.
            for (int a = temptextlist.Count - 1; a >= 0; a--)
            {
                temptextlist[a].Draw(this);
            }
            for (int a = Banners.Count - 1; a >= 0; a--)
            {
                Banners[a].Draw(this, TextStyleEnum.BODY, null);
            }
            if (DebugMenuActive) debugmenu.Draw(this);
            if (DrawTimeFromStart)
            {
                DrawSmallString(gametime.TotalGameTime.TotalSeconds.ToString("N2"), new Vector2(5, 5), Color.White);
            }
            if (DrawProfilingInfo)
            {
                profilingAssistance.Draw(this);
            }
            if (DrawProfilingHistory)
            {
                // The history view first covers the whole window in dark grey, hiding the overlays
                // drawn before it.
                DrawColoredRectangle(GameWindowRect, Color.DarkGray);
                profilingAssistance.DrawHistory(this);
            }
            if (AwaitingExitConfirmation)
            {
                DrawColoredRectangle(new Rectangle(CameraWindowRect.Width / 3, CameraWindowRect.Height / 2 - 50, CameraWindowRect.Width / 3, 100), Color.DarkRed);
                DrawString("Y to Exit, N to Return", new Vector2(CameraWindowRect.Width / 3, CameraWindowRect.Height / 2), Color.Yellow);
            }
            spriteBatch.End();
            // Draws the framework's drawable components after the overlay batch has ended.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Reports the draw time only when debug is on, but resets the stopwatch on every call so
        /// the next frame starts from zero.
        /// </summary>
        public void EndDrawStopWatch()
        {
            if (IsDebugEnabled)
            {
                debugmanager.SendDrawElapsed(drawSw.Elapsed.TotalMilliseconds);
            }
            drawSw.Reset();
        }

        /// <summary>
        /// Switches to the given target and begins an immediate-mode, point-wrap batch; the caller
        /// must End it and set the back buffer again. The parameter hides the static minimap field
        /// inside this method.
        /// </summary>
        public void SetRenderTarget(RenderTarget2D minimap)
        {
            GraphicsDevice.SetRenderTarget(minimap);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointWrap);
        }

        /// <summary>
        /// Ends the open batch and begins a new one with scissor testing. Setting ScissorRectangle
        /// after Begin still takes effect, because a deferred batch submits its sprites at End. The
        /// new batch has no camera transform.
        /// </summary>
        public void SetupScissorRect(Rectangle scissors)
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, scissorTestState);
            GraphicsDevice.ScissorRectangle = scissors;
        }

        /// <summary>
        /// Restarts a plain deferred, alpha-blended batch with no scissor and no camera transform.
        /// </summary>
        public void EndScissorRectAndReturnToNormal()
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        }

        /// <summary>
        /// Restarts the batch with a different blend state and no camera transform.
        /// </summary>
        public void EndAndStartBlend(BlendState blendstate)
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, blendstate);
        }

        public virtual void GameSpecificDraw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Marks shutdown and disposes the queued music containers, but only if ShuttingDown was
        /// still false. A second call, or a call after RecordTimeTakenAndExit, skips the disposal.
        /// </summary>
        protected override void UnloadContent()
        {
            if (!ShuttingDown)
            {
                ShuttingDown = true;
                foreach (NAudioContainer container in NAudioMusicManager.ContainersToDispose)
                {
                    container.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps the longer of the running and the requested freeze. With 6 frames left, HitStop(3)
        /// keeps 6, and HitStop() raises it to 10.
        /// </summary>
        public static void HitStop(int frames = 10)
        {
            hitStop = Math.Max(frames, hitStop);
        }

        /// <summary>
        /// Before loading finishes, a frame only updates Steam and the inactive-time stamp. After
        /// that, a frozen frame only calls UpdateEvenDuringHitStop and decrements the counter,
        /// while a full frame runs everything below.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            SteamManager.Update();
            // Stamped on every frame that the window lacks focus, during loading too.
            if (!IsActive) lastTimeWindowInactive = gameTime.TotalGameTime;
            switch (LoadStatus)
            {
                case LoadStatuses.AwaitingSplashScreen:
                    {
                        // Loading begins only after the renderer has drawn at least one frame, so
                        // the splash screen is showing before the loading thread starts.
                        if (Renderer.FramesDrawn > 0)
                        {
                            LoadStatus = LoadStatuses.Loading;
                            // ManualLoad runs on its own thread, so the main loop keeps updating
                            // and drawing frames while it works.
                            new Thread(ManualLoad) { Name = "Loading" }.Start();
                        }
                    }
                    break;
                // Nothing else is updated while the loading thread is working.
                case LoadStatuses.Loading:
                    {
                    }
                    break;
                default:
                    {

                        // Called before the hit stop check, so it also runs on frozen frames.
                        currentGameState?.UpdateEvenDuringHitStop(gametime, this);
                        // On frozen frames, input is not polled and gametime is not refreshed, so
                        // a key pressed and released entirely within a freeze is not seen.
                        if (hitStop > 0)
                        {
                            hitStop--;
                        }
                        else
                        {
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            // Saves the previous frame's profile when past frames are being kept
                            // or one frame was requested; the one-frame request is then cleared.
                            if (profilingAssistance.StorePastFrames || profilingAssistance.StoreThisFrame)
                            {
                                profilingAssistance.StoreLastFrame();
                                profilingAssistance.StoreThisFrame = false;
                            }
                            if (DrawProfilingHistory)
                            {
                                profilingAssistance.UpdateHistory();
                            }

                            mPreKeys = mKeys;
                            mKeys = Keyboard.GetState();

                            oldGamePadState = currentGamePadState;
                            // A state that disables the gamepad gets an empty, disconnected state.
                            // Otherwise players 0 to 3 are tried in order and the first connected
                            // pad is used. If none is connected, player 3's disconnected state is
                            // kept.
                            if (currentGameState.GamepadDisabled()) currentGamePadState = default(GamePadState);
                            else
                            {
                                currentGamePadState = GamePad.GetState(0);
                                if (!currentGamePadState.IsConnected)
                                {
                                    currentGamePadState = GamePad.GetState(1);
                                }
                                if (!currentGamePadState.IsConnected)
                                {
                                    currentGamePadState = GamePad.GetState(2);
                                }
                                if (!currentGamePadState.IsConnected)
                                {
                                    currentGamePadState = GamePad.GetState(3);
                                }
                            }
                            // Later rules override earlier ones. No pad gives false; a pad that
                            // has just connected gives true. Any button down, a stick past 0.2 or
                            // a trigger past 0.2 gives true. A game keybinding pressed this frame
                            // gives false.
                            if (!currentGamePadState.IsConnected)
                            {
                                LastUsedController = false;
                            }
                            else if (!oldGamePadState.IsConnected)
                            {
                                LastUsedController = true;
                            }

                            foreach (Buttons b in InputManager.AllButtons) if (currentGamePadState.IsButtonDown(b)) LastUsedController = true;
                            if (currentGamePadState.ThumbSticks.Left.X < -MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Left.X > MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Left.Y < -MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Left.Y > MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Right.X < -MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Right.X > MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Right.Y < -MINIMUM_THUMBSTICK_SENSITIVITY || currentGamePadState.ThumbSticks.Right.Y > MINIMUM_THUMBSTICK_SENSITIVITY)
                            {
                                LastUsedController = true;
                            }
                            if (currentGamePadState.Triggers.Left > MINIMUM_TRIGGER_SENSITIVITY || currentGamePadState.Triggers.Right > MINIMUM_TRIGGER_SENSITIVITY) LastUsedController = true;
                            if (CheckKeybindingPressed())
                            {
                                LastUsedController = false;
                            }


                            // gametime is assigned only here, after the input polling above.
                            gametime = gameTime;

                            // The input manager is not updated while a text field, the console or
                            // the variable editor is taking the keyboard.
                            if (!IsInputtingText && !Command.Active && !debugmanager.VariableEditMode)
                            {
                                inputManager.Update();
                            }

                            // Because && binds tighter than ||, this is two alternatives.
                            // Shift+Escape exits when debug is on or a debugger is attached, and
                            // TimeToShutdown exits in every case.
                            if ((IsDebugEnabled || Debugger.IsAttached) && IsKeyDown(Keys.Escape, true) && IsShiftDown(true) || TimeToShutdown)
                            {
                                RecordTimeTakenAndExit();
                            }
                            // Toggles fullscreen when Enter is released while Alt is held.
                            if (IsAltDown(true) && WasKeyPressed(Keys.Enter))
                            {
                                ToggleFullscreen();
                            }

                            if (AwaitingExitConfirmation)
                            {
                                if (WasKeyPressed_Old(Keys.Y))
                                {
                                    RecordTimeTakenAndExit();
                                }
                                else if (WasKeyPressed_Old(Keys.N))
                                {
                                    AwaitingExitConfirmation = false;
                                }
                            }
                            mouseInput.Update(this);
                            // When the mouse has not moved this frame, the left stick moves the
                            // cursor instead, unless the left trigger is held past 0.2.
                            if (EnableFakeMouseChange && mouseInput.GetPositionChange() == Vector2.Zero)
                            {
                                if (currentGamePadState.ThumbSticks.Left != Vector2.Zero && currentGamePadState.Triggers.Left < .2)
                                {
                                    mouseInput.FakeMouseChange(currentGamePadState.ThumbSticks.Left);
                                }
                            }

                            // While paused, Escape or Start unpauses, and the rest of this frame,
                            // including camera, renderer and components, is skipped. Start counts
                            // on release.
                            if (paused && (WasKeyPressed(Keys.Escape, true) || WasButtonPressed(Buttons.Start)))
                            {
                                TogglePaused();
                            }
                            else
                            {
                                // Debug-only controls: the console, P to pause, Numpad plus to
                                // step one frame while paused, F12 for the debug menu, F11 for the
                                // sprite list editor, Shift+F11 for the combo editor, and F10 for
                                // the timeline editor.
                                if (IsDebugEnabled)
                                {
                                    Command.Update(mKeys);
                                    CheckForPause();

                                    if (paused && WasKeyPressed(Keys.Add, true))
                                    {
                                        // Steps the current game state once while paused; editors
                                        // are not stepped this way.
                                        currentGameState.Update(gameTime, this);
                                    }

                                    if (WasKeyPressed(Keys.F12, true))
                                    {
                                        DebugMenuActive = !DebugMenuActive;
                                    }
                                    if (spriteListEditor != null && CanAccessSpriteListEditor)
                                    {
                                        if (WasKeyPressed_Old(Keys.F11))
                                        {
                                            if (IsShiftDown(false))
                                            {
                                                ToggleComboSpriteEditorMode();
                                            }
                                            else
                                            {
                                                ToggleSpriteListEditorMode();
                                            }
                                        }
                                    }
                                    // The timeline editor cannot be toggled while the sprite list
                                    // editor is open.
                                    if (!spriteListEditorMode && CanAccessSpriteListEditor && WasKeyPressed(Keys.F10))
                                    {
                                        timelineEditorMode = !timelineEditorMode;
                                    }

                                    if (DebugMenuActive) debugmenu.Update(gameTime);
                                    debugmanager.Update(gameTime);
                                    currentGameState.UpdateDebug(gameTime);
                                    if (CameraPlaybackMode) { cameraPlaybackManager.Update(); }

                                }

                                // Catches any change to configIdx, whether it comes from the debug
                                // menu or from AddNewConfig. The debug variables are cleared
                                // before listeners reload their settings.
                                if (configIdx.Value != currentConfig)
                                {
                                    currentConfig = configIdx.Value;
                                    debugmanager.ClearVariables();
                                    CallConfigChanged();
                                }

                                // The game state or an open editor updates only when the game is
                                // unpaused, no debug variable is being edited, and either the
                                // window is active or RunInForegroundOnly is off.
                                if (!paused && !debugmanager.VariableEditMode && (!RunInForegroundOnly || IsActive))
                                {
                                    renderer.EarlyUpdate();
                                    // An open editor takes the game state's place in this update;
                                    // the first open editor in this order wins.
                                    if (spriteListEditorMode)
                                    {
                                        spriteListEditor.Update(gameTime, this);
                                    }
                                    else if (timelineEditorMode)
                                    {

                                        timelineEditor.Update(gametime);
                                    }
                                    else if (comboSpriteEditorMode)
                                    {
                                        comboEditor.Update();
                                    }
                                    else if (soundEditorMode)
                                    {
                                        soundEditor.Update();
                                    }
                                    else
                                    {

                                        currentGameState.Update(gameTime, this);
                                    }

                                    // uiManager is not created in this class, so it must be
                                    // assigned before the first frame that reaches this line.
                                    uiManager.Update(this);
                                    // Fades, delayed starts and disposing finished sounds; the
                                    // framework has no reverb areas.
                                    SoundManager.Update(false);


                                    UpdateFrames++;
                                }
                                // In foreground-only mode, an unfocused window gets
                                // UpdateWhileInactive instead of a normal update.
                                if (!IsActive && RunInForegroundOnly)
                                {
                                    currentGameState.UpdateWhileInactive(gameTime);
                                }

                                // Escape leaves variable edit mode, which otherwise blocks the
                                // game update above.
                                if (debugmanager.VariableEditMode)
                                {
                                    if (WasKeyPressed_Old(Keys.Escape))
                                    {
                                        debugmanager.ToggleAlterVariableMode();
                                    }
                                }
                                // The camera rectangle is refreshed before MouseRelativePosition
                                // is computed from it. Both read the camera as it was before
                                // camera.Update moves it this frame. base.Update then updates
                                // components such as the asset manager.
                                UpdateOnscreenInfo(gameTime);

                                UpdateCameraWindow();
                                UpdateMouseRelativePosition();
                                camera.Update();
                                renderer.Update();
                                base.Update(gameTime);
                                sw.Stop();

                                if (IsDebugEnabled) debugmanager.SendUpdateElapsed(sw.Elapsed.TotalMilliseconds);
                            }
                        }

                    }break;
            }
            
        }

        /// <summary>
        /// Does nothing unless debug is enabled. Opening starts with combo sprite -1 and no tiles;
        /// closing cleans up and sets returningFromComboSpriteEditor.
        /// </summary>
        internal static void ToggleComboSpriteEditorMode()
        {
            if (IsDebugEnabled)
            {
                comboSpriteEditorMode = !comboSpriteEditorMode;
                if (comboSpriteEditorMode)
                {
                    comboEditor.Setup(comboSpriteData, -1, null);
                    camera.ResetToScreenSize();
                }
                else
                {
                    comboEditor.Cleanup();
                    returningFromComboSpriteEditor = true;
                }
            }
        }

        /// <summary>
        /// With no current state, no keybinding counts as pressed.
        /// </summary>
        private bool CheckKeybindingPressed()
        {
            return currentGameState != null ? currentGameState.CheckKeybindings() : false;
        }

        /// <summary>
        /// Toggles pause when P is released, except while typing, while the console is open or
        /// while the window is unfocused.
        /// </summary>
        public void CheckForPause()
        {
            if (!IsInputtingText && !Command.Active && IsActive && WasKeyPressed(Keys.P, true))
            {
                paused = !paused;
            }
        }

        /// <summary>
        /// Saves last frame's rectangle, reads the new visible area, and then calls
        /// camera.GetTransformation(null) without using the returned matrix.
        /// </summary>
        public static void UpdateCameraWindow()
        {
            PreviousCameraWindowRect = CameraWindowRect;
            CameraWindowRect = camera.GetVisibleArea();
            camera.GetTransformation(null);
        }

        /// <summary>
        /// With debug on, this appends the user name, the current time and the seconds played to
        /// ..\TimeRecord.txt, but only if that file already exists; it is not created here. It then
        /// shuts the music down and asks the game to exit.
        /// </summary>
        public static void RecordTimeTakenAndExit()
        {
            if (IsDebugEnabled)
            {
                string filepath = UtilityFunctions.PlatformPath("..\\TimeRecord.txt");
                if (File.Exists(filepath))
                {
                    using (StreamWriter sw = File.AppendText(filepath))
                    {
                        sw.WriteLine(Environment.UserName + ": " + DateTime.Now.ToString() + " " + gametime.TotalGameTime.TotalSeconds.ToString("N2"));
                    }
                }
            }

            // Shutdown all music
            ShuttingDown = true;
            NAudioMusicManager.Shutdown();

            
            gameInstance.Exit();
        }
        /// <summary>
        /// Walks both lists backwards so that RemoveAt does not skip the next entry. A finished
        /// banner is removed without a final update, and a moving text is removed once its Update
        /// returns false.
        /// </summary>
        private static void UpdateOnscreenInfo(GameTime gameTime)
        {
            for (int a = Banners.Count - 1; a >= 0; a--)
            {
                if (Banners[a].IsFinished())
                {
                    Banners.RemoveAt(a);
                }
                else
                {
                    Banners[a].Update();
                }
            }
            for (int a = temptextlist.Count - 1; a >= 0; a--)
            {
                if (!temptextlist[a].Update(gameTime))
                {
                    temptextlist.RemoveAt(a);

                }
            }
        }
        /// <summary>
        /// Flips fixed timestep and vertical sync together and applies both with one ApplyChanges
        /// call.
        /// </summary>
        public void ToggleFixedTimestep()
        {
            IsFixedTimeStep = !IsFixedTimeStep;
            graphics.SynchronizeWithVerticalRetrace = !graphics.SynchronizeWithVerticalRetrace;
            graphics.ApplyChanges();
        }
        /// <summary>
        /// ApplyChanges is called only when the setting actually changes.
        /// </summary>
        public void SetVsyncMode(bool vSync)
        {
            if (graphics.SynchronizeWithVerticalRetrace != vSync)
            {
                graphics.SynchronizeWithVerticalRetrace = vSync;
                graphics.ApplyChanges();
            }
        }

        public void ToggleFullscreen()
        {
            SetFullScreen(!graphics.IsFullScreen);
        }


        /// <summary>
        /// Does nothing when already in the requested mode. Otherwise it flips the flag and
        /// reapplies the current render size, and the ApplyChanges call there performs the switch.
        /// </summary>
        public void SetFullScreen(bool value)
        {
            if (graphics.IsFullScreen == value) return;
            graphics.IsFullScreen = !graphics.IsFullScreen;
            SetAndApplyWindowDimensions(GameWindowWidth, GameWindowHeight, false, false, false, renderer.scalingMode);
        }

        /// <summary>
        /// In Native scaling, or when forced, the back buffer only grows: with a 1920x1080 buffer,
        /// a request for 1280x720 leaves it at 1920x1080. Otherwise the buffer is set to the
        /// current render size. Render targets are adjusted before ApplyChanges and again
        /// afterwards with the requested size, and the camera is reset last.
        /// </summary>
        private void SetAndApplyWindowDimensions(int width, int height, bool ResetCameraScreenPosition,bool KeepWindowCentred, bool forceWindowSize, Renderer.ScalingModes scalingMode)
        {
            // The window centre is the window position plus half the render size; for example,
            // position (300,50) with 1280x720 gives (940,410).
            Point oldCentre = Window.Position + GameWindowRect.Size / new Point(2);

            Console.WriteLine("Set dimensions to " + width + " by " + height);

            // Check position on screen is still good
            if (KeepWindowCentred && !graphics.IsFullScreen)
            {
                Window.Position = new Point(Math.Max(0, oldCentre.X - GameWindowRect.Size.X / 2), Math.Max(0, oldCentre.Y - GameWindowRect.Size.Y / 2));
            }

            if (scalingMode == Renderer.ScalingModes.Native | forceWindowSize)
            {
                if (graphics.PreferredBackBufferWidth < width) graphics.PreferredBackBufferWidth = width;
                if (graphics.PreferredBackBufferHeight < height) graphics.PreferredBackBufferHeight = height;

                renderer.AdjustRenderTargets(scalingMode, new Point(width,height));
            }
            else
            {
                graphics.PreferredBackBufferWidth = GameWindowWidth;
                graphics.PreferredBackBufferHeight = GameWindowHeight;
                renderer.AdjustRenderTargets(scalingMode, new Point(GameWindowWidth, GameWindowHeight));
            }

            

            graphics.ApplyChanges();
            renderer.AdjustRenderTargets(scalingMode, new Point(width,height));

            if (ResetCameraScreenPosition)
            {
                camera.ResetToScreenSize();
            }
            else
            {
                camera.Reset();
            }
        }
        /// <summary>
        /// Uses the renderer's default scaling mode.
        /// </summary>
        public void SetResolution(ResolutionPresets selectedResolution, bool ResetScreenPosition, bool KeepWindowCentred, bool forceWindowSize)
        {
            SetResolution(selectedResolution, ResetScreenPosition, KeepWindowCentred, forceWindowSize, renderer.scalingModeDefault);
        }

        /// <summary>
        /// Each preset maps to its pixel size. A preset not listed in the switch leaves everything
        /// unchanged.
        /// </summary>
        public void SetResolution(ResolutionPresets selectedResolution, bool ResetScreenPosition, bool KeepWindowCentred, bool forceWindowSize, Renderer.ScalingModes scalingMode)
        {
            switch (selectedResolution)
            {
                case ResolutionPresets.RES_640x480: SetAndApplyWindowDimensions(640, 480, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_800x600: SetAndApplyWindowDimensions(800, 600, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_960x540: SetAndApplyWindowDimensions(960, 540, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_1024x768: SetAndApplyWindowDimensions(1024, 768, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_1280x720: SetAndApplyWindowDimensions(1280, 720, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_1920x1080: SetAndApplyWindowDimensions(1920, 1080, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_1280x920: SetAndApplyWindowDimensions(1280, 920, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_2560x1440: SetAndApplyWindowDimensions(2560, 1440, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
                case ResolutionPresets.RES_3840x1600: SetAndApplyWindowDimensions(3840, 1600, ResetScreenPosition, KeepWindowCentred, forceWindowSize, scalingMode);
                    break;
            }
        }
        /// <summary>
        /// Forces the window size, so the back buffer grows to at least width by height even
        /// outside Native scaling. The camera gets a plain Reset, not ResetToScreenSize.
        /// </summary>
        public void SetCustomResolution(int width, int height)
        {
            SetAndApplyWindowDimensions(width, height, false, false, true, renderer.scalingModeDefault);
        }
        /// <summary>
        /// Scales the right stick by 20 and truncates to whole units, so a deflection of 0.04 gives
        /// 0.8, which becomes 0. Y is negated because the stick reads up as positive.
        /// </summary>
        public static void CheckControllerCameraMove(Rectangle midPointExtents)
        {
            camera.Move(new Vector2((int)(ControllerCameraMovementSpeed * (currentGamePadState.ThumbSticks.Right.X)), 0), midPointExtents);
            camera.Move(new Vector2(0, (int)(ControllerCameraMovementSpeed * (-currentGamePadState.ThumbSticks.Right.Y))), midPointExtents);
        }
        /// <summary>
        /// Applies keys, right stick, right-mouse drag, Ctrl zoom and wheel zoom in that order,
        /// passing midPointExtents along to each camera move.
        /// </summary>
        public static void CheckCameraAndZoomInput(Rectangle midPointExtents)
        {
            CheckKeyCameraMove(midPointExtents);
            CheckControllerCameraMove(midPointExtents);
            CheckRightMouseCameraMove(midPointExtents);
            CheckCameraZoomControls();
            CheckMouseWheelZoom();
        }


        public static void TogglePaused()
        {
            paused = !paused;

        }
        /// <summary>
        /// Each arrow moves the camera 2 per frame, or 9 with Shift, and opposite arrows held
        /// together cancel out. IsKeyDown is called without alwaysgettruth, so the arrows are
        /// ignored while the debug menu is open.
        /// </summary>
        public static void CheckKeyCameraMove(Rectangle midPointExtents)
        {

            float speed = IsShiftDown(true) ? CameraMovementSpeed * CameraSpeedShiftMultiplier : CameraMovementSpeed;
            if (IsKeyDown(Keys.Up))
            {
                camera.Move(new Vector2(0, -speed), midPointExtents);
            }
            if (IsKeyDown(Keys.Down))
            {
                camera.Move(new Vector2(0, speed), midPointExtents);
            }
            if (IsKeyDown(Keys.Left))
            {
                camera.Move(new Vector2(-speed, 0), midPointExtents);
            }
            if (IsKeyDown(Keys.Right))
            {
                camera.Move(new Vector2(speed, 0), midPointExtents);
            }

        }

        /// <summary>
        /// Scrolls when the mouse is within 50 pixels of an edge, while the mouse is on screen and
        /// MOUSE_CAMERA_MOVE_ENABLED is set. XScreenExtent gives the right edge, and the bottom
        /// edge uses GameWindowHeight.
        /// </summary>
        public static void CheckMouseCameraMove(int XScreenExtent, Rectangle midPointExtents)
        {
            if (mouseInput.isOnscreen && MOUSE_CAMERA_MOVE_ENABLED)
            {
                if ((mouseInput.MousePosition.X < 50))
                {
                    camera.Move(new Vector2(-CameraMovementSpeed, 0), midPointExtents);
                }
                if ((mouseInput.MousePosition.X > XScreenExtent - 50))
                {
                    camera.Move(new Vector2(CameraMovementSpeed, 0), midPointExtents);
                }
                if ((mouseInput.MousePosition.Y < 50))
                {
                    camera.Move(new Vector2(0, -CameraMovementSpeed), midPointExtents);
                }
                if ((mouseInput.MousePosition.Y > GameWindowHeight - 50))
                {
                    camera.Move(new Vector2(0, CameraMovementSpeed), midPointExtents);
                }
            }
        }

        /// <summary>
        /// Drags only while right is held and left is not. The mouse delta is divided by zoom so
        /// the view follows the cursor: at zoom 2, a 10-pixel move shifts the camera by -5.
        /// </summary>
        public static void CheckRightMouseCameraMove(Rectangle midPointExtents)
        {
            if (mouseInput.mouseRightPressed && !mouseInput.mouseLeftPressed)
            {
                camera.Move(-mouseInput.GetPositionChange() * (1 / camera.Zoom), midPointExtents);
            }
        }

        /// <summary>
        /// Zooms by ×1.2 up or ×0.8 down once per frame, whatever the size of the wheel delta. One
        /// step up and one step down give 0.96, not 1.
        /// </summary>
        public static void CheckMouseWheelZoom()
        {
            if (mouseInput.GetScrollWheelDifference() > 0)
            {
                camera.Zoom = camera.Zoom * 1.2f;
            }
            else if (mouseInput.GetScrollWheelDifference() < 0)
            {
                camera.Zoom = camera.Zoom * 0.8f;
            }
        }

        /// <summary>
        /// While right is held, the cursor is hidden and the midpoint moves by the mouse's offset
        /// from its anchor divided by 32 on each call; 64 pixels right of the anchor moves it 2 per
        /// frame. On release, the midpoint and the anchor are captured again.
        /// </summary>
        public static void CheckRightMouseCameraMove_Acceleration(Rectangle midPointExtents)
        {
            if (mouseInput.mouseRightPressed)
            {
                ForceHideCursor = true;
                accelerationDebugCamera -= (accelerationDebugCameraCentre - mouseInput.MousePosition.Location.ToVector2()) / 32;
                camera.SetNewMidPoint((int)accelerationDebugCamera.X, (int)accelerationDebugCamera.Y, false);
            }
            else
            {
                ForceHideCursor = false;
                accelerationDebugCamera = camera.MidPoint;
                accelerationDebugCameraCentre = mouseInput.MousePosition.Location.ToVector2();
            }
        }

        /// <summary>
        /// The camera midpoint and the mouse anchor, captured while the right button is up and used
        /// while it is held.
        /// </summary>
        private static Vector2 accelerationDebugCamera;
        private static Vector2 accelerationDebugCameraCentre;

        public void EndSpriteBatch()
        {
            spriteBatch.End();
        }

        public void DrawSmallString(string output, Vector2 position, Color color)
        {
            DrawString(output, position, color, GlobalFonts.GUIFontSmall);

        }

        public void DrawSmallString(string output, Vector2 position, Color color, bool centertext)
        {
            DrawString(output, position, color, GlobalFonts.GUIFontSmall, centertext);
        }
        /// <summary>
        /// When centring, the text is drawn from position minus half its measured size, so position
        /// becomes the text's centre.
        /// </summary>
        public void DrawString(string output, Vector2 position, Color color, SpriteFont font, bool centertext)
        {
            if (centertext)
            {
                Vector2 midPoint = GetMidPoint(output, font);
                DrawString(output, position - midPoint, color, font);
            }
            else
            {
                DrawString(output, position, color, font);
            }

        }

        /// <summary>
        /// Half the measured size, truncated to whole pixels: text 101x21 gives (50,10). If
        /// measuring throws, a red banner reports the text, which also records the error, and zero
        /// is returned, so the text draws uncentred.
        /// </summary>
        private static Vector2 GetMidPoint(string output, SpriteFont font)
        {
            try
            {
                Vector2 midPoint = font.MeasureString(output) / 2;
                midPoint.X = (int)midPoint.X;
                midPoint.Y = (int)midPoint.Y;
                return midPoint;
            }
            catch (Exception)
            {
                AddBanner("Failed to get midpoint of text:" + output, Color.Red);
                return Vector2.Zero;
            }
        }
        /// <summary>
        /// Moves the draw position by the measured size and rounds it to whole pixels. With Centre,
        /// a 100x20 string at (200,50) is drawn from (150,40); BottomLeftJ leaves the position as
        /// it is. Default skips both the measuring and the rounding.
        /// </summary>
        public void DrawString(string output, Vector2 position, Color color, GUI.TextAlignment alignment, SpriteFont overrideFont = null)
        {
            SpriteFont fontToUse = (overrideFont != null) ? overrideFont : GlobalFonts.GUIFont;
            if (alignment != MonoProtoFramework.GUI.TextAlignment.Default)
            {
                Vector2 measuredString = fontToUse.MeasureString(output);
                switch (alignment)
                {
                    case MonoProtoFramework.GUI.TextAlignment.TopLeftJ: position.Y -= measuredString.Y; break;
                    case MonoProtoFramework.GUI.TextAlignment.MiddleLeftJ: position.Y -= measuredString.Y / 2; break;
                    case MonoProtoFramework.GUI.TextAlignment.BottomLeftJ: break;
                    case MonoProtoFramework.GUI.TextAlignment.TopMiddle: position.X -= measuredString.X / 2; position.Y -= measuredString.Y; break;
                    case MonoProtoFramework.GUI.TextAlignment.Centre: position.X -= measuredString.X / 2; position.Y -= measuredString.Y / 2; break;
                    case MonoProtoFramework.GUI.TextAlignment.BottomMiddle: position.X -= measuredString.X / 2; break;
                    case MonoProtoFramework.GUI.TextAlignment.TopRightJ: position.X -= measuredString.X; position.Y -= measuredString.Y; break;
                    case MonoProtoFramework.GUI.TextAlignment.MiddleRightJ: position.X -= measuredString.X; position.Y -= measuredString.Y / 2; break;
                    case MonoProtoFramework.GUI.TextAlignment.BottomRightJ: position.X -= measuredString.X; break;
                }
                position.X = (int)position.X; position.Y = (int)position.Y;
            }
            DrawString(output, position, color, fontToUse);
        }

        public void DrawString(string output, Vector2 position, Color color, SpriteFont font)
        {
            try
            {
                // With DefaultCharacter set, SpriteFont draws '?' for characters it lacks instead
                // of throwing. A null font falls back to GUIFont without this setting and can
                // still land in the catch.
                if (font != null && font.DefaultCharacter == null)
                {
                    font.DefaultCharacter = '?';
                }
                spriteBatch.DrawString(font == null ? GlobalFonts.GUIFont : font, output, position, color);
            }
            catch (Exception)
            {
                // Drops every character that has no glyph in the font and draws what remains, if
                // anything remains.
                List<char> invalidcharacters = new List<char>();
                string updatedoutput = CheckCharactersInFont(output, font == null ? GlobalFonts.GUIFont : font, invalidcharacters);
                if (!String.IsNullOrEmpty(updatedoutput))
                {
                    spriteBatch.DrawString(font == null ? GlobalFonts.GUIFont : font, updatedoutput, position, color);
                }
            }
        }

        /// <summary>
        /// Returns output with the missing-glyph characters removed, in order, and appends each
        /// removed character to invalidcharacters, repeats included.
        /// </summary>
        private string CheckCharactersInFont(string output, SpriteFont spriteFont, List<char> invalidcharacters)
        {
            Dictionary<char, SpriteFont.Glyph> glyphs = spriteFont.GetGlyphs();
            StringBuilder valid = new StringBuilder();
            for (int a = 0; a < output.Length; a++)
            {
                if (!glyphs.ContainsKey(output[a]))
                {
                    invalidcharacters.Add(output[a]);
                }
                else
                {
                    valid.Append(output[a]);
                }
            }
            return valid.ToString();
        }

        /// <summary>
        /// Draws at layer depth 0.5 with the midpoint as the origin when centring, so scale grows
        /// around the text's centre. If drawing throws, for example with a null font, GUIFont is
        /// substituted and the filtered text is drawn, re-centred on its own size.
        /// </summary>
        public void DrawString(string output, Vector2 position, Color color, SpriteFont font, bool centertext, float scale)
        {
            try
            {
                Vector2 midpoint = Vector2.Zero;
                if (centertext)
                {
                    midpoint = GetMidPoint(output, font);
                }
                spriteBatch.DrawString(font, output, position, color, 0, midpoint, scale, SpriteEffects.None, 0.5f);
            }
            catch (Exception)
            {
                List<char> invalidcharacters = new List<char>();
                font = font == null ? GlobalFonts.GUIFont : font;
                string updatedoutput = CheckCharactersInFont(output, font, invalidcharacters);
                if (!String.IsNullOrEmpty(updatedoutput))
                {
                    spriteBatch.DrawString(font, updatedoutput, position, color, 0, centertext ? GetMidPoint(updatedoutput, font) : Vector2.Zero, scale, SpriteEffects.None, 0.5f);
                }

            }
        }

        public void DrawString(string output, Vector2 position, Color color, SpriteFont font, float scale)
        {
            DrawString(output, position, color, font, false, scale);
        }


        public void DrawString(string output, Vector2 position, Color color)
        {
            DrawString(output, position, color, GlobalFonts.GUIFont);
        }

        public void DrawNumberString(string output, Vector2 position, Color color)
        {
            DrawString(output, position, color, GlobalFonts.NumbersFont);
        }

        /// <summary>
        /// Splits on single spaces and keeps adding words, each followed by a space, while the line
        /// stays under maxLineWidth; otherwise it starts a new line. With a line width of 100,
        /// 40-wide words and 10-wide spaces, two words fit (50, then 100), and the third starts a
        /// new line at 50.
        /// </summary>
        public static string WrapText(SpriteFont font, string text, float maxLineWidth)
        {
            if (String.IsNullOrWhiteSpace(text) || maxLineWidth < 0)
            {
                return "";
            }
            string[] words = text.Split(new Char[] { ' ' });
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = font.MeasureString(" ").X;
            // A width of 20 or less returns an empty string.
            if (maxLineWidth <= 20)//No point continuing
            {
                return "";
            }
            foreach (string word in words)
            {
                Vector2 size = font.MeasureString(word);

                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    // A word that contains a newline resets the line width to the part from the
                    // newline onward, so the next word is measured against the new line.
                    if (word.Contains("\n"))
                    {
                        string whatsAfterTheNewLine = word.Substring(word.IndexOf("\n"));
                        size = font.MeasureString(whatsAfterTheNewLine);
                        lineWidth = size.X + spaceWidth;
                    }
                    else
                    {
                        lineWidth += size.X + spaceWidth;

                    }
                }
                else
                {
                    // A word wider than a whole line is cut in half with an inserted space and
                    // wrapped on its own. It goes on a fresh line unless nothing has been written
                    // yet; a 12-letter word becomes two 6-letter halves.
                    if (size.X > maxLineWidth)//Cut the baby
                    {
                        if (sb.ToString() == "")
                        {
                            sb.Append(WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                        }
                        else
                        {
                            sb.Append("\n" + WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                        }
                    }
                    else
                    {
                        sb.Append("\n" + word + " ");
                        lineWidth = size.X + spaceWidth;
                    }
                }
            }

            return sb.ToString();
        }
        /// <summary>
        /// Wraps the same way as WrapText and also reports where the text ends. cursorPos.Y grows
        /// by a word's height at each new line, and cursorPos.X is the width of the last line,
        /// trailing space included. A null text counts as empty, and there is no minimum-width
        /// check here.
        /// </summary>
        public static string WrapTextAndGetCursorPos(SpriteFont font, string text, float maxLineWidth, out Vector2 cursorPos)
        {
            if (text == null)
            {
                text = "";
            }
            string[] words = text.Split(new Char[] { ' ' });
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = font.MeasureString(" ").X;
            cursorPos.X = 0;
            cursorPos.Y = 0;
            foreach (string word in words)
            {
                Vector2 size = font.MeasureString(word);
                if (word.Contains("\n"))
                {
                    //Cursor position is the cursorpos BEFORE the new text should get appended
                    sb.Append(word + " ");
                    // Y advances by the whole word's height, measured before size is replaced by
                    // the part after the newline.
                    cursorPos.Y += size.Y;
                    string whatsAfterTheNewLine = word.Substring(word.IndexOf("\n"));
                    size = font.MeasureString(whatsAfterTheNewLine);
                    lineWidth = size.X + spaceWidth;
                }
                else
                {
                    if (lineWidth + size.X < maxLineWidth)
                    {
                        sb.Append(word + " ");
                        lineWidth += size.X + spaceWidth;
                    }
                    else
                    {
                        if (size.X > maxLineWidth)//Cut the baby
                        {
                            if (sb.ToString() == "")
                            {
                                sb.Append(WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                            }
                            else
                            {
                                sb.Append("\n" + WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                            }
                        }
                        else
                        {
                            sb.Append("\n" + word + " ");
                            lineWidth = size.X + spaceWidth;
                            cursorPos.Y += size.Y;
                        }
                    }
                }
            }
            cursorPos.X = lineWidth;
            return sb.ToString();
        }

        /// <summary>
        /// Cleans up the old state, then initialises the new one unless skipInit is set, and only
        /// then makes it current. Initialise therefore runs while currentGameState still refers to
        /// the old state.
        /// </summary>
        public void SetGameState(GameStateBase newstate, bool skipInit = false)
        {
            if (currentGameState != null)
            {
                currentGameState.Cleanup();
            }
            if (!skipInit)
            {
                newstate.Initialise(this);
            }
            currentGameState = newstate;
        }

        /// <summary>
        /// Makes the stored menu current, re-initialises it and sets 1280x720 with the camera reset
        /// to screen size. The previous state's Cleanup is not called here.
        /// </summary>
        public void ReturnToMenu()
        {
            currentGameState = gameStateMenu;
            gameStateMenu.Initialise(this);
            SetResolution(ResolutionPresets.RES_1280x720, true, false, false);
        }

        /// <summary>
        /// Restarts the batch with the given blend state, with the camera transform by default or
        /// in screen space when usetransform is false.
        /// </summary>
        public void SetSpriteBatchState(BlendState blendstate, bool usetransform = true)
        {
            spriteBatch.End();
            if (usetransform)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, blendstate, null, null, null, null, camera.GetTransformation(GraphicsDevice));
            }
            else
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, blendstate);
            }
        }

        /// <summary>
        /// Next(100) gives 0 to 99, so a percent of 30 succeeds for 30 of the 100 values. A percent
        /// of 0 or less never succeeds, and 100 or more always does.
        /// </summary>
        public static bool ReturnTrueAPercentOfTheTime(int percent)
        {
            return randgenerator.Next(100) < percent;
        }

        /// <summary>
        /// Maps the screen mouse into the camera's world area. With a 1280x720 render, a 640x360
        /// view at (100,50) and the mouse at (640,360), the result is (420,230).
        /// </summary>
        private void UpdateMouseRelativePosition()
        {
            MouseRelativePosition.X = (int)((float)mouseInput.MousePosition.X * CameraWindowRect.Width / GameWindowWidth) + CameraWindowRect.X;
            MouseRelativePosition.Y = (int)((float)mouseInput.MousePosition.Y * CameraWindowRect.Height / GameWindowHeight) + CameraWindowRect.Y;
        }

        public static List<string> DebugStrings = new List<string>();

        private static List<MovingText> temptextlist = new List<MovingText>();

        /// <summary>
        /// A new banner's vertical offset is the count of banners at the moment it is added, times
        /// GUIControlBanner.Height.
        /// </summary>
        private static List<GUIControlBanner> Banners = new List<GUIControlBanner>();

        /// <summary>
        /// Tests the box at pos for overlap with the camera's world area, and touching edges count
        /// as on screen. With the view starting at X 100, a 20-wide box at X 80 counts, because 80
        /// + 20 is not less than 100.
        /// </summary>
        public bool IsOnScreen(Vector2 pos, int width, int height)
        {
            if (pos.X + width < CameraWindowRect.X) return false;
            if (pos.X > CameraWindowRect.X + CameraWindowRect.Width) return false;
            if (pos.Y + height < CameraWindowRect.Y) return false;
            if (pos.Y > CameraWindowRect.Y + CameraWindowRect.Height) return false;
            else return true;
        }

        /// <summary>
        /// True when the stick now points the requested way and its vector last frame was zero.
        /// Sweeping from one direction to another without passing through zero does not count.
        /// </summary>
        internal static bool IsDirectionJustDown(StickDirectionType stick)
        {
            switch (stick)
            {
                case StickDirectionType.L_LEFT:
                    return GetLeftStickAsDirection() == StickDirection.LEFT && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Left) == StickDirection.NONE;
                case StickDirectionType.L_RIGHT:
                    return GetLeftStickAsDirection() == StickDirection.RIGHT && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Left) == StickDirection.NONE;
                case StickDirectionType.L_UP:
                    return GetLeftStickAsDirection() == StickDirection.UP && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Left) == StickDirection.NONE;
                case StickDirectionType.L_DOWN:
                    return GetLeftStickAsDirection() == StickDirection.DOWN && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Left) == StickDirection.NONE;
                case StickDirectionType.R_LEFT:
                    return GetRightStickAsDirection() == StickDirection.LEFT && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Right) == StickDirection.NONE;
                case StickDirectionType.R_RIGHT:
                    return GetRightStickAsDirection() == StickDirection.RIGHT && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Right) == StickDirection.NONE;
                case StickDirectionType.R_UP:
                    return GetRightStickAsDirection() == StickDirection.UP && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Right) == StickDirection.NONE;
                case StickDirectionType.R_DOWN:
                    return GetRightStickAsDirection() == StickDirection.DOWN && GetDirectionFromVectorInverseY(oldGamePadState.ThumbSticks.Right) == StickDirection.NONE;
                default:
                    return false;

            }
        }

        /// <summary>
        /// There is no threshold: any non-zero deflection counts, in whichever 90-degree sector its
        /// angle falls.
        /// </summary>
        internal static bool IsStickInDirection(StickDirectionType stick)
        {
            switch (stick)
            {
                case StickDirectionType.L_LEFT:
                    return GetLeftStickAsDirection() == StickDirection.LEFT;
                case StickDirectionType.L_RIGHT:
                    return GetLeftStickAsDirection() == StickDirection.RIGHT;
                case StickDirectionType.L_UP:
                    return GetLeftStickAsDirection() == StickDirection.UP;
                case StickDirectionType.L_DOWN:
                    return GetLeftStickAsDirection() == StickDirection.DOWN;
                case StickDirectionType.R_LEFT:
                    return GetRightStickAsDirection() == StickDirection.LEFT;
                case StickDirectionType.R_RIGHT:
                    return GetRightStickAsDirection() == StickDirection.RIGHT;
                case StickDirectionType.R_UP:
                    return GetRightStickAsDirection() == StickDirection.UP;
                case StickDirectionType.R_DOWN:
                    return GetRightStickAsDirection() == StickDirection.DOWN;
                default:
                    return false;

            }
        }


        public static StickDirection GetLeftStickAsDirection()
        {
            if (currentGamePadState.ThumbSticks.Left == Vector2.Zero)
            {
                return StickDirection.NONE;
            }
            else return GetDirectionFromVectorInverseY(currentGamePadState.ThumbSticks.Left);
        }
        public static StickDirection GetRightStickAsDirection()
        {
            if (currentGamePadState.ThumbSticks.Right == Vector2.Zero)
            {
                return StickDirection.NONE;
            }
            else return GetDirectionFromVectorInverseY(currentGamePadState.ThumbSticks.Right);
        }

        /// <summary>
        /// Four sectors from VectorMath's angle: 135 up to 225 is LEFT, 315 and above or below 45
        /// is RIGHT, 225 up to 315 is DOWN, and 45 up to 135 is UP. The zero vector returns NONE.
        /// </summary>
        public static StickDirection GetDirectionFromVectorInverseY(Vector2 vector)
        {
            if (vector == Vector2.Zero)
            {
                return StickDirection.NONE;
            }

            float degrees = VectorMath.GetAngleForVectorInDegrees(vector, false);
            if (degrees >= 135 && degrees < 225)
            {
                return StickDirection.LEFT;
            }
            else if (degrees >= 315 || degrees < 45)
            {
                return StickDirection.RIGHT;
            }
            else if (degrees >= 225 && degrees < 315)
            {
                return StickDirection.DOWN;
            }
            else if (degrees >= 45 && degrees < 135)
            {
                return StickDirection.UP;
            }

            return StickDirection.NONE;

        }

        /// <summary>
        /// Uses the same sectors with UP and DOWN swapped. Exactly 45, 135, 225 and 315 degrees go
        /// to LEFT or RIGHT here because those bounds are inclusive.
        /// </summary>
        public static StickDirection GetDirectionFromVector(Vector2 vector)
        {
            if (vector == Vector2.Zero)
            {
                return StickDirection.NONE;
            }

            float degrees = VectorMath.GetAngleForVectorInDegrees(vector, false);
            if (degrees >= 135 && degrees <= 225)
            {
                return StickDirection.LEFT;
            }
            else if (degrees >= 315 || degrees <= 45)
            {
                return StickDirection.RIGHT;
            }
            else if (degrees > 225 && degrees < 315)
            {
                return StickDirection.UP;
            }
            else if (degrees > 45 && degrees < 135)
            {
                return StickDirection.DOWN;
            }

            return StickDirection.NONE;

        }

        /// <summary>
        /// LEFT spans 120 to 240 and RIGHT spans 300 through 30, leaving 240 to 300 for UP and 30
        /// to 120 for DOWN. A vector at 35 degrees, which GetDirectionFromVector calls RIGHT, is
        /// DOWN here.
        /// </summary>
        public static StickDirection GetBiasedDirectionFromVector(Vector2 vector)
        {
            if (vector == Vector2.Zero)
            {
                return StickDirection.NONE;
            }

            float degrees = VectorMath.GetAngleForVectorInDegrees(vector, false);
            if (degrees >= 120 && degrees <= 240)
            {
                return StickDirection.LEFT;
            }
            else if (degrees >= 300 || degrees <= 30)
            {
                return StickDirection.RIGHT;
            }
            else if (degrees > 240 && degrees < 300)
            {
                return StickDirection.UP;
            }
            else if (degrees > 30 && degrees < 120)
            {
                return StickDirection.DOWN;
            }

            return StickDirection.NONE;
        }

        /// <summary>
        /// When the controller was used last, or force is set, this hides the OS cursor and draws a
        /// sprite, looked up by a fixed id, at twice its source size at the fake cursor position.
        /// It uses its own point-clamped batch, so no batch may be open when it is called. Without
        /// that sprite it raises a banner; on the mouse path the OS cursor shows unless
        /// ForceHideCursor is set.
        /// </summary>
        public static void DrawMouseCursor(BaseGame game, bool force = false)
        {
            if (LastUsedController || force)
            {
                if (allSprites == null || allSprites.GetExpandedSprite(25212) == null)
                {
                    AddBanner("Not found sprite");

                }
                else
                {
                    game.IsMouseVisible = false;
                    if (!ShowMouseCursor_MaybeRedundant) return;
                    Point dims = allSprites.GetExpandedSprite(25212).sourceSize * new Point(2);
                    game.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
                    game.DrawSprite(allSprites.GetExpandedSprite(25212), new Rectangle(mouseInput.MousePosition_FakeDraw.ToPoint(), dims), Color.White);
                    game.spriteBatch.End();

                }
            }
            else
            {
                game.IsMouseVisible = !ForceHideCursor;
            }
        }

        /// <summary>
        /// Fills first and then outlines, so the outline sits on top of the fill.
        /// </summary>
        public void DrawColoredRectangleWithOutline(Rectangle dest, Color outer, Color inner, float outline = 1)
        {
            DrawColoredRectangle(dest, inner);
            DrawRectOutline(outer, dest, outline);

        }

        public void DrawColoredRectangle(Rectangle dest, Color color)
        {
            spriteBatch.Draw(blank, dest, color);
        }

        /// <summary>
        /// Converts a world rectangle to screen space first, for batches drawn without the camera
        /// transform.
        /// </summary>
        public void DrawColoredRectangleScreenRelative(Rectangle dest, Color color)
        {
            spriteBatch.Draw(blank, ConvertToScreenSpace(dest), color);
        }

        /// <summary>
        /// Scales from render pixels to screen pixels: with a 1280-wide render and a 1920-wide
        /// screen, x 640 becomes 960.
        /// </summary>
        public static Point ConvertFixedToScreenSize(Point loc)
        {
            return new Point((int)(loc.X / (float)Renderer.RenderSize.X * Renderer.ScreenSize.X), (int)(loc.Y / (float)Renderer.RenderSize.Y * Renderer.ScreenSize.Y));
        }

        /// <summary>
        /// Subtracts the view's top-left and multiplies by zoom. At zoom 2 with the view at X 100,
        /// X 150 maps to 100.
        /// </summary>
        public Rectangle ConvertToScreenSpace(Rectangle dest)
        {
            Rectangle relative = new Rectangle();
            if (camera.Zoom != 1)
            {
                relative.X = (int)((dest.X - CameraWindowRect.X) * camera.Zoom);
                relative.Y = (int)((dest.Y - CameraWindowRect.Y) * camera.Zoom);
                relative.Width = (int)(dest.Width * camera.Zoom);
                relative.Height = (int)(dest.Height * camera.Zoom);
            }
            else
            {
                relative.X = dest.X - CameraWindowRect.X;
                relative.Y = dest.Y - CameraWindowRect.Y;
                relative.Width = dest.Width;
                relative.Height = dest.Height;
            }
            return relative;
        }

        public Point ConvertToScreenSpace(Point dest)
        {
            Point relative = new Point();
            if (camera.Zoom != 1)
            {
                relative.X = (int)((dest.X - CameraWindowRect.X) * camera.Zoom);
                relative.Y = (int)((dest.Y - CameraWindowRect.Y) * camera.Zoom);
            }
            else
            {
                relative.X = dest.X - CameraWindowRect.X;
                relative.Y = dest.Y - CameraWindowRect.Y;
            }
            return relative;
        }

        public Vector2 ConvertToScreenSpace(Vector2 dest)
        {
            Vector2 relative = new Vector2();
            if (camera.Zoom != 1)
            {
                relative.X = ((dest.X - CameraWindowRect.X) * camera.Zoom);
                relative.Y = ((dest.Y - CameraWindowRect.Y) * camera.Zoom);
            }
            else
            {
                relative.X = dest.X - CameraWindowRect.X;
                relative.Y = dest.Y - CameraWindowRect.Y;
            }
            return relative;
        }

        /// <summary>
        /// Inverse of ConvertToScreenSpace: at zoom 2 with the view at X 100, screen X 100 maps
        /// back to 150.
        /// </summary>
        public Vector2 ConvertToWorldSpace(Vector2 screenPos)
        {
            Vector2 world = new Vector2();
            if (camera.Zoom != 1)
            {
                world.X = (screenPos.X / camera.Zoom) + CameraWindowRect.X;
                world.Y = (screenPos.Y / camera.Zoom) + CameraWindowRect.Y;

            }
            else
            {
                world.X = screenPos.X + CameraWindowRect.X;
                world.Y = screenPos.Y + CameraWindowRect.Y;
            }
            return world;
        }
        /// <summary>
        /// Same mapping as the Vector2 version, truncated to whole units.
        /// </summary>
        public Point ConvertToWorldSpace(Point screenPos)
        {
            Point world = new Point();
            if (camera.Zoom != 1)
            {
                world.X = (int)((screenPos.X / camera.Zoom) + CameraWindowRect.X);
                world.Y = (int)((screenPos.Y / camera.Zoom) + CameraWindowRect.Y);

            }
            else
            {
                world.X = screenPos.X + CameraWindowRect.X;
                world.Y = screenPos.Y + CameraWindowRect.Y;
            }
            return world;
        }

        /// <summary>
        /// Draws a full-width and a full-height line through (x, y) at 60% of the colour, forming a
        /// crosshair.
        /// </summary>
        public void DrawFocusLine(int x, int y, Color color, int width = 2)
        {
            DrawLine(color * .6f, new Vector2(0, y), new Vector2(GameWindowWidth, y), width);
            DrawLine(color * .6f, new Vector2(x, 0), new Vector2(x, GameWindowHeight), width);

        }

        /// <summary>
        /// Rotation is given in degrees, and dest.X and dest.Y mark the rectangle's centre because
        /// the origin is midBlank.
        /// </summary>
        public void DrawColoredRectangle(Rectangle dest, Color color, float rotation)
        {
            spriteBatch.Draw(blank, dest, null, color, VectorMath.ConvertAngleToRadians(rotation), midBlank, SpriteEffects.None, 0);

        }

        /// <summary>
        /// origin is in texel units of the 1x1 blank texture, so (0,0) to (1,1) spans the whole
        /// rectangle.
        /// </summary>
        public void DrawColoredRectangle(Rectangle dest, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(blank, dest, null, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);

        }

        /// <summary>
        /// Converts the rectangle's origin into a fraction of its size, which is the texel origin
        /// the 1x1 texture needs, and shifts the destination so the origin point lands at X and Y.
        /// </summary>
        public void DrawColoredRectangle(RotatedRectangle dest, Color color)
        {
            Rectangle destRect = new Rectangle((int)(dest.X + dest.Origin.X / dest.Width * dest.Width), (int)(dest.Y + dest.Origin.Y / dest.Height * dest.Height), dest.Width, dest.Height);
            spriteBatch.Draw(blank, destRect, null, color, dest.Rotation, new Vector2(dest.Origin.X / dest.Width, dest.Origin.Y / dest.Height), SpriteEffects.None, 0);

        }

        /// <summary>
        /// Same placement as the rotated rectangle, drawing the sprite fetched from its sprite list
        /// by spriteIdx.
        /// </summary>
        public void DrawSprite(RotatedSprite dest, Color color)
        {
            Rectangle destRect = new Rectangle((int)(dest.X + dest.Origin.X / dest.Width * dest.Width), (int)(dest.Y + dest.Origin.Y / dest.Height * dest.Height), dest.Width, dest.Height);
            Sprite drawnSprite = dest.associatedSpriteList.GetExpandedSprite(dest.spriteIdx);
            DrawSprite(drawnSprite, destRect, color, dest.Rotation, new Vector2(dest.Origin.X / dest.Width, dest.Origin.Y / dest.Height), false);
        }

        /// <summary>
        /// Source rectangles are in GUITexture's pixels. This overload takes the source first,
        /// while the rotated overload takes the destination first.
        /// </summary>
        public void DrawGUITexture(Rectangle sourcerect, Rectangle destrect, Color color)
        {
            spriteBatch.Draw(GUITexture, destrect, sourcerect, color);
        }

        public void DrawGUITexture(Rectangle sourcerect, Vector2 dest, Color color)
        {
            spriteBatch.Draw(GUITexture, dest, sourcerect, color);
        }

        public void DrawGUITexture(Rectangle destrect, Rectangle sourcerect, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(GUITexture, destrect, sourcerect, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);

        }
        public void DrawBaseGUITexture(Rectangle sourcerect, Rectangle destrect, Color color)
        {
            spriteBatch.Draw(BaseGUITexture, destrect, sourcerect, color);
        }

        public void DrawBaseGUITexture(Rectangle sourcerect, Vector2 dest, Color color)
        {
            spriteBatch.Draw(BaseGUITexture, dest, sourcerect, color);
        }

        public void DrawBaseGUITexture(Rectangle destrect, Rectangle sourcerect, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(BaseGUITexture, destrect, sourcerect, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Converts a world position to screen space, then draws the styled text.
        /// </summary>
        public void DrawStyledStringRelative(string output, Vector2 position, TextStyleEnum textstyle, GUI.TextAlignment alignment = GUI.TextAlignment.Default, SpriteFont fontToDraw = null, int maxLineWidth = 0, float alpha = 1f)
        {
            DrawStyledString(output, ConvertToScreenSpace(position), textstyle, alignment, fontToDraw, maxLineWidth, alpha);
        }

        /// <summary>
        /// Looks the style up by the enum's numeric value. Its font is used unless one is passed,
        /// and the text is wrapped first when maxLineWidth is non-zero.
        /// </summary>
        public void DrawStyledString(string output, Vector2 position, TextStyleEnum textstyle, GUI.TextAlignment alignment = GUI.TextAlignment.Default, SpriteFont fontToDraw = null, int maxLineWidth = 0, float alpha = 1f)
        {
            TextStyle style = TextStyleManager.NormalStyles[(int)textstyle];
            if (fontToDraw == null)
            {
                fontToDraw = style.Font;
            }
            if (maxLineWidth != 0)
            {
                output = WrapText(fontToDraw, output, maxLineWidth);
            }
            Color color = style.Inner;
            Color outlinecolor = style.Outer;
            // Alpha scales both colours, so the outline fades together with the text.
            if (alpha != 1)
            {
                color = color * alpha;
                outlinecolor = outlinecolor * alpha;
            }
            int outlineoffset = 1;
            // OUTLINE draws a single copy one pixel down and left; FULLOUTLINE draws four diagonal
            // copies. The main text is drawn last in each case so that it sits on top.
            switch (style.OutlineOption)
            {
                case TextOutlineOption.NONE:
                    DrawString(output, position, color, alignment, fontToDraw);
                    break;
                case TextOutlineOption.OUTLINE:
                    DrawString(output, new Vector2(position.X - outlineoffset, position.Y + outlineoffset), outlinecolor, alignment, fontToDraw);
                    DrawString(output, position, color, alignment, fontToDraw);
                    break;
                case TextOutlineOption.FULLOUTLINE:
                    DrawString(output, new Vector2(position.X - outlineoffset, position.Y + outlineoffset), outlinecolor, alignment, fontToDraw);
                    DrawString(output, new Vector2(position.X + outlineoffset, position.Y + outlineoffset), outlinecolor, alignment, fontToDraw);
                    DrawString(output, new Vector2(position.X + outlineoffset, position.Y - outlineoffset), outlinecolor, alignment, fontToDraw);
                    DrawString(output, new Vector2(position.X - outlineoffset, position.Y - outlineoffset), outlinecolor, alignment, fontToDraw);
                    DrawString(output, position, color, alignment, fontToDraw);
                    break;
            }
        }

        /// <summary>
        /// Backs the text with an 80% black box padded by 2 pixels on each side.
        /// </summary>
        public void DrawTooltip(string name, Vector2 location)
        {
            Vector2 measured = GlobalFonts.GUIFont.MeasureString(name);
            DrawColoredRectangle(new Rectangle((int)location.X - 2, (int)location.Y - 2, (int)measured.X + 4, (int)measured.Y + 4), Color.Black * .8f);
            DrawStyledString(name, location, TextStyleEnum.OUTLINED_PARTIAL);
        }

        public static void ClearTempText()
        {
            temptextlist.Clear();
        }

        public static void AddTempText(MovingText movingtext)
        {
            temptextlist.Add(movingtext);
        }

        /// <summary>
        /// Without a position, the text starts at (80,40) and moves down; the positioned overloads
        /// move it up.
        /// </summary>
        public static void AddTempText(string text, TextStyleEnum style, double duration = 3)
        {
            temptextlist.Add(new MovingText(text, new Vector2(80, 40), TextDirection.DOWN, duration,FadeSetting.FADE_OUT, style));
        }

        public static void AddTempText(string text, TextStyleEnum style, Vector2 position, double duration = 3)
        {
            temptextlist.Add(new MovingText(text, position, TextDirection.UP, duration, FadeSetting.FADE_OUT, style));
        }
        public static void AddTempText(string text, TextStyleEnum style, Vector2 position, double duration, SpriteFont font)
        {
            temptextlist.Add(new MovingText(text, position, TextDirection.UP, duration, FadeSetting.FADE_OUT, style, font));
        }


        public static void AddBanner(string text)
        {
            AddBanner(text, Color.White);
        }

        /// <summary>
        /// Ignores a text that is already showing. A red banner also goes through RecordError, and
        /// each banner is stacked below the ones already listed.
        /// </summary>
        public static void AddBanner(string text, Color color)
        {
            for (int a = 0; a < Banners.Count; a++)
            {
                if (Banners[a].DisplayText == text)
                {
                    return;
                }
            }
            if (color == Color.Red)
            {
                RecordError(text);
            }
            Banners.Add(new GUIControlBanner(text, Banners.Count * GUIControlBanner.Height, color));
        }

        /// <summary>
        /// Notifies ErrorDetected listeners, if any, and prints the text to the command console.
        /// </summary>
        public static void RecordError(string text)
        {
            ErrorDetected?.Invoke(text);
            Command.Print(text);
        }

        /// <summary>
        /// Loads the texture on demand when it has not loaded yet, first allowing it to load.
        /// </summary>
        private static void CheckBackgroundTexture(int index)
        {
            if (backgroundtextures[index].Texture == null)
            {
                backgroundtextures[index].CanLoad = true;
                backgroundtextures[index].Load(assetManager.GraphicsDevice);
            }
        }

        #region SpriteDraws
        /// <summary>
        /// Draws by the sprite's UID and type through the sprite sheets, not through
        /// backgroundtextures.
        /// </summary>
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, destrect, color);
        }

        /// <summary>
        /// The top stays in place and the height shrinks, so rows are cut from the bottom. The
        /// source loses half as much as the destination: with a 32-tall source, a 64-tall
        /// destination and 16 cut, they become 24 and 48. Nothing is drawn when the destination
        /// height reaches zero, and a sprite with no texture draws red.
        /// </summary>
        public void DrawSpritePartial(Sprite sprite, Rectangle Location, Color color, int HeightFromTop)
        {
            Rectangle sourceRect = new Rectangle(sprite.sourcerect.Location, sprite.sourcerect.Size);
            Rectangle destRect = new Rectangle(Location.Location, Location.Size);
            sourceRect.Height -= HeightFromTop / 2;
            destRect.Height -= HeightFromTop;
            if (destRect.Height <= 0)//Can't draw cos can't do negative height
            {
                return;
            }
            if (GetSpriteTexture(sprite) == -1)
            {
                DrawColoredRectangle(destRect, Color.Red);
            }
            else
            {
                spriteBatch.Draw(backgroundtextures[GetSpriteTexture(sprite)], destRect, sourceRect, color);
            }
        }
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, bool horizontalFlip)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, destrect, color, 0, null, SpriteSheets.BoolToFlipHorizontally(horizontalFlip));
        }


        /// <summary>
        /// Draws as SpriteTypes.Old whatever the sprite's own type is.
        /// </summary>
        public void DrawOldSprite(Sprite sprite, Rectangle destrect, Color color, bool horizontalFlip)
        {
            SpriteSheets.DrawFrame(sprite.UID, SpriteTypes.Old, destrect, color, 0, null, SpriteSheets.BoolToFlipHorizontally(horizontalFlip));
        }

        public void DrawSprite(Sprite sprite, Vector2 destrect, Color color)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, destrect, color, 0);
        }

        /// <summary>
        /// The flip byte is turned into sprite effects by SpriteSheets.ByteToSpriteEffect.
        /// </summary>
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, byte flip)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, destrect, color, 0, null, SpriteSheets.ByteToSpriteEffect(flip));
        }

        public void DrawOldSprite(Sprite sprite, Rectangle destrect, Color color, byte flip)
        {
            SpriteSheets.DrawFrame(sprite.UID, SpriteTypes.Old, destrect, color, 0, null, SpriteSheets.ByteToSpriteEffect(flip));

        }

        /// <summary>
        /// Rotation is given in degrees and converted to radians for the sprite sheets.
        /// </summary>
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, float rotationInDegrees)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, destrect, color, MathHelper.ToRadians(rotationInDegrees), null);
        }

        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, float rotationInDegrees, Vector2 origin, bool horizontalFlip = false)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, destrect, color, MathHelper.ToRadians(rotationInDegrees), origin, SpriteSheets.BoolToFlipHorizontally(horizontalFlip));
        }


        public void DrawSprite(Sprite sprite, Vector2 dest, Color color, float degrees)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, dest, color, MathHelper.ToRadians(degrees), null);
        }
        public void DrawSprite(Sprite sprite, Vector2 dest, Color color, float degrees, Vector2 origin)
        {
            SpriteSheets.DrawFrame(sprite.UID, sprite.Type, dest, color, MathHelper.ToRadians(degrees), origin);
        }

        #endregion

        /// <summary>
        /// Stretches the 1x1 texture to the line's length and width and rotates it by atan2. From
        /// (0,0) to (3,4) the length is 5. The thickness extends to the right of the direction of
        /// travel.
        /// </summary>
        public void DrawLine(Color color, Vector2 point1, Vector2 point2, float width = 2)
        {
            float angle = (float)Math.Atan2(
                                    point2.Y - point1.Y,
                                    point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            spriteBatch.Draw(blank, point1, null, color,
                             angle, Vector2.Zero, new Vector2(length, width),
                             SpriteEffects.None, 0);
        }
        /// <summary>
        /// Draws a 20-long red line from startpoint at the given angle.
        /// </summary>
        public void ShowAngleFromPoint(Vector2 startpoint, float rotation)
        {
            DrawLine(Color.Red, startpoint, startpoint + VectorMath.GetVectorForAngleInDegreesAndLength(20, rotation), 2);
        }

        /// <summary>
        /// Goes round clockwise, so each line's thickness falls inside the rectangle instead of
        /// outside it.
        /// </summary>
        public void DrawRectOutline(Color color, Rectangle rect, float width = 1)
        {
            DrawLine(color, new Vector2(rect.X, rect.Y), new Vector2(rect.X + rect.Width, rect.Y), width);
            DrawLine(color, new Vector2(rect.X + rect.Width, rect.Y), new Vector2(rect.X + rect.Width, rect.Y + rect.Height), width);
            DrawLine(color, new Vector2(rect.X + rect.Width, rect.Y + rect.Height), new Vector2(rect.X, rect.Y + rect.Height), width);
            DrawLine(color, new Vector2(rect.X, rect.Y + rect.Height), new Vector2(rect.X, rect.Y), width);
        }

        public void DrawRectOutlineRelative(Color color, Rectangle rect, float width = 1)
        {
            DrawRectOutline(color, ConvertToScreenSpace(rect), width);
        }

        /// <summary>
        /// Draws a line from the centre to the start, then chords along the arc, then a line from
        /// the centre to the last point. Each chord covers totaldegrees / segments.
        /// </summary>
        public void DrawArc(Vector2 center, float radius, Color color, int startdegrees, int totaldegrees, int thickness = 2, int segments = 24)
        {
            Vector2 startpoint = VectorMath.GetPositionOnCircle(center, startdegrees, radius);
            DrawLine(color, center, startpoint, thickness);
            for (int a = 1; a <= segments + 1; a++)
            {
                Vector2 nextpoint = VectorMath.GetPositionOnCircle(center, startdegrees + a * ((float)totaldegrees / segments), radius);
                if (a == segments + 1)
                {
                    DrawLine(color, center, nextpoint, thickness);
                }
                DrawLine(color, nextpoint, startpoint, thickness);
                startpoint = nextpoint;
            }
        }

        /// <summary>
        /// Approximates the circle with chords of 360 / segments degrees each, 15 with the default
        /// 24. The loop draws one chord past a full turn, retracing the first.
        /// </summary>
        public void DrawCircle(Vector2 center, float radius, Color color, int thickness = 2, int segments = 24)
        {
            Vector2 startpoint = VectorMath.GetPositionOnCircle(center, 0, radius);
            for (int a = 1; a <= segments + 1; a++)
            {
                Vector2 nextpoint = VectorMath.GetPositionOnCircle(center, a * (360f / segments), radius);
                DrawLine(color, nextpoint, startpoint, thickness);
                startpoint = nextpoint;
            }
        }

        /// <summary>
        /// Offsets the centre by VectorMath.Move for each step's angle, scaled per axis by radius,
        /// and joins consecutive points.
        /// </summary>
        public void DrawOval(Vector2 center, Vector2 radius, Color color, int thickness = 2, int segments = 24)
        {
            Vector2 startpoint = center;
            startpoint += VectorMath.Move(0, 1) * radius;
            for (int a = 0; a <= segments + 1; a++)
            {
                Vector2 nextpoint = center;
                nextpoint += VectorMath.Move(a * MathHelper.ToRadians(360f / segments), 1) * radius;
                DrawLine(color, nextpoint, startpoint, thickness);
                startpoint = nextpoint;
            }
        }

        /// <summary>
        /// Draws the chords in white scaled by alpha.
        /// </summary>
        public void DrawCircle(Vector2 center, float radius, float alpha, int thickness = 2, int segments = 24)
        {
            Vector2 startpoint = VectorMath.GetPositionOnCircle(center, 0, radius);
            for (int a = 1; a <= segments + 1; a++)
            {
                Vector2 nextpoint = VectorMath.GetPositionOnCircle(center, a * (360 / segments), radius);
                DrawLine(Color.White * alpha, nextpoint, startpoint, thickness);
                startpoint = nextpoint;
            }
        }
        /// <summary>
        /// Reflects each circle point through the centre and scales it per axis. For a whole
        /// ellipse, the reflection does not change the shape.
        /// </summary>
        public void DrawEllipse(Vector2 center, float radius, Color color, Vector2 scale, int thickness = 2, int segments = 24)
        {
            Vector2 startpoint = VectorMath.GetPositionOnCircle(center, 0, radius);
            startpoint.X = (center.X - startpoint.X) * scale.X + center.X;
            startpoint.Y = (center.Y - startpoint.Y) * scale.Y + center.Y;
            for (int a = 1; a <= segments + 1; a++)
            {
                Vector2 nextpoint = VectorMath.GetPositionOnCircle(center, a * (360 / segments), radius);
                nextpoint.X = (center.X - nextpoint.X) * scale.X + center.X;
                nextpoint.Y = (center.Y - nextpoint.Y) * scale.Y + center.Y;
                DrawLine(color, nextpoint, startpoint, thickness);
                startpoint = nextpoint;
            }
        }

        /// <summary>
        /// Loads "Config" plus the current index and returns the settings that were loaded.
        /// </summary>
        public static ConfigSettings GetGameVarSettings()
        {
            configManager.LoadConfig("Config" + configIdx.Value);
            return configManager.currentSettings;
        }

        /// <summary>
        /// Raises configChanged for every subscriber, or does nothing when there are none.
        /// </summary>
        internal static void CallConfigChanged()
        {
            if (configChanged != null)
                configChanged.Invoke();
        }

        public void SaveGameVarSettings()
        {
            configManager.SaveConfig("Config" + configIdx.Value);
        }

        /// <summary>
        /// Counts the Config*.xml files in DataPath and saves the current settings to Config1 up to
        /// ConfigN. The names are rebuilt from the count, not taken from the file names that were
        /// found.
        /// </summary>
        public void SaveToAllConfigs()
        {
            string[] fileArray = Directory.GetFiles(DataPath, "Config*.xml");
            for (int a = 1; a <= fileArray.Length; a++)
            {
                configManager.SaveConfig("Config" + a);
            }
        }
        /// <summary>
        /// Raises the highest index, selects it and saves, which writes the new config file. Update
        /// then sees the index change and raises configChanged.
        /// </summary>
        public void AddNewConfig()
        {
            configIdx.MaxValue++;
            configIdx.Value = configIdx.MaxValue;
            SaveGameVarSettings();
        }
        /// <summary>
        /// Sets the highest config index to the number of config files, adds the debug menu toggles
        /// and config items, and registers two commands. It subscribes the callback and calls it
        /// once right away.
        /// </summary>
        public void SetupConfigDebugMenuItems(MenuCallbackHandler callbackevent)
        {
            configIdx.MaxValue = Directory.GetFiles(DataPath, "Config*.xml").Length;
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Fixed Timestep", delegate () { ToggleFixedTimestep(); }, true, IsFixedTimeStep));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Sound Editor", delegate () { ToggleSoundEditor(); }, true, soundEditorMode));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Session Time", ToggleSessionTime, true, DrawTimeFromStart));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Camera Playback Editor", ToggleCameraPlaybackMode, true, CameraPlaybackMode));
            debugmenu.AddMenuItem("Config ->", new MenuCallback("Save Current Config", delegate () { SaveGameVarSettings(); }, false));
            debugmenu.AddMenuItem("Config ->", new MenuCallback("Save to All Configs", delegate () { SaveToAllConfigs(); }, false));
            debugmenu.AddMenuItem("Config ->", new MenuCallback("Add New Config", AddNewConfig, false));
            debugmenu.AddMenuItem("Config ->", new MenuVariable("Current Config", configIdx));
            Command.AddCommand("ShowUIDebug", delegate (string[] arguments) { ShowUIDebug = !ShowUIDebug; }, "");
            Command.AddCommand("ToggleOnlyRunWhenActive", delegate (string[] arguments) { RunInForegroundOnly = !RunInForegroundOnly; }, "");
            configChanged += callbackevent;
            callbackevent();
        }

        private void ToggleCameraPlaybackMode()
        {
            CameraPlaybackMode = !CameraPlaybackMode;
        }

        private void ToggleSessionTime()
        {
            DrawTimeFromStart = !DrawTimeFromStart;
        }

        /// <summary>
        /// Has no debug check. Opening sets the editor up and resets the camera to screen size;
        /// closing sets returningFromEditorMode.
        /// </summary>
        public static void ToggleSoundEditor()
        {
            soundEditorMode = !soundEditorMode;
            if (soundEditorMode)
            {
                soundEditor.Setup();
                camera.ResetToScreenSize();
            }
            else
            {
                returningFromEditorMode = true;
            }
        }

        public static string GetConfigName()
        {
            return "Config" + configIdx.Value;
        }

        /// <summary>
        /// Acts only on keys that are down now and were up last frame. Delete removes the character
        /// at insertPos, or with Ctrl everything through the next space: "hello world" at 0 becomes
        /// "world". Escape clears the text when escapeclears is set. At maxlength, the remaining
        /// keys of that frame are ignored.
        /// </summary>
        public static string CheckForTextInput(string currentvalue, out bool changed, bool escapeclears, int maxlength = 32, int insertPos = -1)
        {
            Keys[] keys = mKeys.GetPressedKeys();
            changed = false;
            for (int a = 0; a < keys.Length; a++)
            {
                if (!mPreKeys.IsKeyDown(keys[a]))
                {
                    if (IsSpecialKey(keys[a]))
                    {
                        if (keys[a] == Keys.Delete && insertPos != -1 && currentvalue.Length > insertPos)
                        {
                            if (IsCtrlDown(true))
                            {
                                int spacePos = currentvalue.IndexOf(" ", insertPos);
                                if (spacePos != -1)
                                {
                                    currentvalue = currentvalue.Remove(insertPos, spacePos - insertPos + 1);
                                }
                                else
                                {
                                    currentvalue = currentvalue.Remove(insertPos);
                                }
                            }
                            else
                            {
                                currentvalue = currentvalue.Remove(insertPos, 1);
                            }
                        }
                        else if (keys[a] == Keys.Back)
                        {
                            if (IsCtrlDown(true))
                            {
                                if (currentvalue.Length > 0)
                                {
                                    if (insertPos == -1)
                                    {

                                        // With no cursor, Ctrl+Backspace cuts from the last space
                                        // to the end: "hello world" becomes "hello".
                                        int lastSpace = currentvalue.LastIndexOf(" ");
                                        if (lastSpace != -1)
                                        {
                                            currentvalue = currentvalue.Remove(lastSpace);
                                            changed = true;
                                        }
                                        else
                                        {
                                            changed = true;
                                            currentvalue = "";
                                        }

                                    }
                                    else if (insertPos > 0)
                                    {
                                        // With a cursor, Ctrl+Backspace removes from the previous
                                        // space up to the cursor, space included: "hello world" at
                                        // 8 becomes "hellorld".
                                        int prevSpace = currentvalue.LastIndexOf(' ', insertPos - 1);
                                        if (prevSpace != -1)
                                        {
                                            changed = true;
                                            currentvalue = currentvalue.Remove(prevSpace, insertPos - prevSpace);
                                        }
                                        else
                                        {
                                            changed = true;
                                            currentvalue = currentvalue.Remove(0, insertPos);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (currentvalue.Length > 0 && insertPos != 0)
                                {
                                    changed = true;
                                    // Without Ctrl, a cursor of -1 removes the last character, a
                                    // cursor above 0 removes the character before it, and a cursor
                                    // at 0 removes nothing.
                                    currentvalue = currentvalue.Remove(insertPos < 1 ? currentvalue.Length - 1 : insertPos - 1, 1);
                                }
                            }
                        }
                        else if (keys[a] >= Keys.NumPad0 && keys[a] <= Keys.NumPad9)
                        {
                            if (currentvalue.Length < maxlength)
                            {
                                changed = true;
                                // Numpad digits are appended at the end, ignoring insertPos.
                                currentvalue += Command.KeyToChar(keys[a], IsShiftDown(true));
                            }
                            else
                            {
                                changed = true;
                                return currentvalue;
                            }

                        }
                        else if (keys[a] == Keys.Escape & escapeclears)
                        {
                            changed = true;
                            return "";
                        }
                    }
                    else
                    {
                        if (currentvalue.Length < maxlength)
                        {
                            changed = true;
                            // A cursor of -1, or one past the end, appends; otherwise the
                            // character is inserted at the cursor.
                            if (insertPos == -1 || currentvalue.Length < insertPos)
                                currentvalue += Command.KeyToChar(keys[a], IsShiftDown(true));
                            else
                            {
                                currentvalue = currentvalue.Insert(insertPos, Command.KeyToChar(keys[a], IsShiftDown(true)).ToString());
                            }
                        }
                        else
                        {
                            return currentvalue;
                        }

                    }
                }
            }
            return currentvalue;
        }
        /// <summary>
        /// Same editing rules as CheckForTextInput, except that letters and other typeable keys are
        /// ignored and only top-row or numpad digits are added. Escape with escapeclears returns
        /// "0", and an empty result is returned as "0": deleting the only digit of "5" gives "0".
        /// </summary>
        public static string CheckForNumberInput(string currentvalue, out bool changed, bool escapeclears, int maxlength = 32, int insertPos = -1)
        {
            Keys[] keys = mKeys.GetPressedKeys();
            changed = false;
            for (int a = 0; a < keys.Length; a++)
            {
                if (!mPreKeys.IsKeyDown(keys[a]))
                {
                    // Letters are routed into the special-key branch, where none of the cases
                    // match them, so they change nothing.
                    if (IsSpecialKey(keys[a]) || IsAlphabetKey(keys[a]))
                    {
                        if (keys[a] == Keys.Delete && insertPos != -1 && currentvalue.Length > insertPos)
                        {
                            if (IsCtrlDown(true))
                            {
                                int spacePos = currentvalue.IndexOf(" ", insertPos);
                                if (spacePos != -1)
                                {
                                    currentvalue = currentvalue.Remove(insertPos, spacePos - insertPos + 1);
                                }
                                else
                                {
                                    currentvalue = currentvalue.Remove(insertPos);
                                }
                            }
                            else
                            {
                                currentvalue = currentvalue.Remove(insertPos, 1);
                            }
                        }
                        else if (keys[a] == Keys.Back)
                        {
                            if (IsCtrlDown(true))
                            {
                                if (currentvalue.Length > 0)
                                {
                                    if (insertPos == -1)
                                    {

                                        int lastSpace = currentvalue.LastIndexOf(" ");
                                        if (lastSpace != -1)
                                        {
                                            currentvalue = currentvalue.Remove(lastSpace);
                                            changed = true;
                                        }
                                        else
                                        {
                                            changed = true;
                                            currentvalue = "";
                                        }

                                    }
                                    else if (insertPos > 0)
                                    {
                                        int prevSpace = currentvalue.LastIndexOf(' ', insertPos - 1);
                                        if (prevSpace != -1)
                                        {
                                            changed = true;
                                            currentvalue = currentvalue.Remove(prevSpace, insertPos - prevSpace);
                                        }
                                        else
                                        {
                                            changed = true;
                                            currentvalue = currentvalue.Remove(0, insertPos);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (currentvalue.Length > 0 && insertPos != 0)
                                {
                                    changed = true;
                                    currentvalue = currentvalue.Remove(insertPos < 1 ? currentvalue.Length - 1 : insertPos - 1, 1);
                                }
                            }
                        }
                        else if (keys[a] >= Keys.NumPad0 && keys[a] <= Keys.NumPad9)
                        {
                            if (currentvalue.Length < maxlength)
                            {
                                if (insertPos == -1)
                                {
                                    currentvalue += Command.KeyToChar(keys[a], IsShiftDown(true));
                                }
                                else
                                {
                                    currentvalue = currentvalue.Insert(insertPos, Command.KeyToChar(keys[a], IsShiftDown(true)).ToString());
                                }
                                changed = true;
                            }
                            else
                            {
                                return currentvalue;
                            }

                        }
                        else if (keys[a] == Keys.Escape & escapeclears)
                        {
                            changed = true;
                            return "0";
                        }
                    }
                    else
                    {
                        // D0 to D9 are the top-row digits.
                        if (keys[a] >= Keys.D0 && keys[a] <= Keys.D9)
                        {
                            if (currentvalue.Length < maxlength)
                            {
                                if (insertPos == -1)
                                {
                                    currentvalue += Command.KeyToChar(keys[a], IsShiftDown(true));
                                }
                                else
                                {
                                    currentvalue = currentvalue.Insert(insertPos, Command.KeyToChar(keys[a], IsShiftDown(true)).ToString());
                                }
                                changed = true;
                            }
                            else
                            {
                                return currentvalue;
                            }

                        }
                    }
                }
            }
            if (currentvalue.Length == 0)
            {
                return "0";
            }
            return currentvalue;
        }

        public static bool IsSpecialKey(Keys key)
        {
            // The letters A to Z, the digits D0 to D9 and the listed punctuation keys count as
            // typeable, and everything else is "special".
            if (key >= Keys.A && key <= Keys.Z || key >= Keys.D0 && key <= Keys.D9 || key == Keys.Space || key == Keys.OemTilde || key == Keys.OemMinus || key == Keys.OemPipe || key == Keys.OemOpenBrackets || key == Keys.OemCloseBrackets || key == Keys.OemSemicolon || key == Keys.OemQuotes || key == Keys.OemComma || key == Keys.OemPeriod || key == Keys.OemQuestion || key == Keys.OemPlus)
            {
                return false;
            }
            return true;
        }

        public static bool IsAlphabetKey(Keys key)
        {
            if (key >= Keys.A && key <= Keys.Z)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Replaces MediaPlayPause with Keys.None in the returned array and, with debug on, raises
        /// a banner saying that key is held.
        /// </summary>
        public static Keys[] GetPressedKeys()
        {
            Keys[] pressed = mKeys.GetPressedKeys();
            for (int a = 0; a < pressed.Length; a++) if (pressed[a] == Keys.MediaPlayPause)
                {
                    pressed[a] = Keys.None;
                    if (IsDebugEnabled) AddBanner("MediaPlayPause is stuck down");
                }
            return pressed;
        }


        public static bool WasButtonPressed_Old(Buttons button)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED WasButtonPressed_Old(" + button + ")");
            return oldGamePadState.IsButtonDown(button) && currentGamePadState.IsButtonUp(button);
        }
        /// <summary>
        /// True on the frame the button is released: down last frame and up now.
        /// </summary>
        public static bool WasButtonPressed(Buttons button)
        {
            return oldGamePadState.IsButtonDown(button) && currentGamePadState.IsButtonUp(button);
        }

        public static bool IsKeyDown_Old(Keys key, bool alwaysgettruth = false)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED IsKeyDown_Old(" + key + ")");
            if (!alwaysgettruth && DebugMenuActive)
            {
                return false;
            }
            return mKeys.IsKeyDown(key);
        }
        /// <summary>
        /// Reads false while the debug menu is open, unless alwaysgettruth is set, so the menu
        /// takes keys away from the game.
        /// </summary>
        public static bool IsKeyDown(Keys key, bool alwaysgettruth = false)
        {
            if (!alwaysgettruth && DebugMenuActive)
            {
                return false;
            }
            return mKeys.IsKeyDown(key);
        }

        public static bool IsKeyDownLastFrame(Keys key)
        {
            return mPreKeys.IsKeyDown(key);
        }

        public static bool IsKeyUp_Old(Keys key)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED IsKeyUp_Old(" + key + ")");
            return mKeys.IsKeyUp(key);
        }
        public static bool IsKeyUp(Keys key)
        {
            return mKeys.IsKeyUp(key);
        }

        public static bool WasKeyPressed_Old(Keys key, bool alwaysgettruth = false)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED WasKeyPressed_Old(" + key + ")");
            if (!alwaysgettruth && DebugMenuActive)
            {
                return false;
            }
            return mPreKeys.IsKeyDown(key) && mKeys.IsKeyUp(key);
        }
        /// <summary>
        /// True on the frame the key is released, not the frame it goes down. Use IsKeyJustDown for
        /// the press edge.
        /// </summary>
        public static bool WasKeyPressed(Keys key, bool alwaysgettruth = false)
        {
            if (!alwaysgettruth && DebugMenuActive)
            {
                return false;
            }
            return mPreKeys.IsKeyDown(key) && mKeys.IsKeyUp(key);
        }

        public static bool IsKeyJustDown_Old(Keys key)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED IsKeyJustDown_Old(" + key + ")");
            return mPreKeys.IsKeyUp(key) && mKeys.IsKeyDown(key);
        }

        /// <summary>
        /// True on the frame the key goes down.
        /// </summary>
        public static bool IsKeyJustDown(Keys key)
        {
            return mPreKeys.IsKeyUp(key) && mKeys.IsKeyDown(key);
        }

        /// <summary>
        /// Compares only how many keys are held. Going from A and B held to A alone gives true,
        /// while going from A to B gives false.
        /// </summary>
        public static bool WasAnyKeyPressed()
        {
            return mPreKeys.GetPressedKeys().Length > mKeys.GetPressedKeys().Length;
        }

        /// <summary>
        /// Raises a banner when editor access is off, unless the caller passes
        /// allowedInGameForDebugReasons; the result is the same either way.
        /// </summary>
        public static bool IsShiftDown(bool allowedInGameForDebugReasons = false)
        {
            if (!CanAccessSpriteListEditor && !allowedInGameForDebugReasons) AddBanner("OLD INPUT METHOD DETECTED IsShiftDown()");
            return mKeys.IsKeyDown(Keys.LeftShift) || mKeys.IsKeyDown(Keys.RightShift);
        }
        public static bool IsAltDown(bool allowedInGameForDebugReasons = false)
        {
            if (!CanAccessSpriteListEditor && !allowedInGameForDebugReasons) AddBanner("OLD INPUT METHOD DETECTED IsAltDown()");
            return mKeys.IsKeyDown(Keys.LeftAlt) || mKeys.IsKeyDown(Keys.RightAlt);
        }
        public static bool IsCtrlDown(bool allowedInGameForDebugReasons = false)
        {
            if (!CanAccessSpriteListEditor && !allowedInGameForDebugReasons) AddBanner("OLD INPUT METHOD DETECTED IsCtrlDown()");
            return mKeys.IsKeyDown(Keys.LeftControl) || mKeys.IsKeyDown(Keys.RightControl);
        }

        /// <summary>
        /// Virtual thumbstick buttons are tested with the 0.2 dominant-axis rule on both snapshots;
        /// other buttons use the gamepad state directly.
        /// </summary>
        public static bool IsButtonJustDown(Buttons b)
        {
            if (IsThumbstickDirection(b)) return !IsThumbstickDirectionPressed(b, oldGamePadState) && IsThumbstickDirectionPressed(b, currentGamePadState);
            else return !oldGamePadState.IsButtonDown(b) && currentGamePadState.IsButtonDown(b);
        }

        public static bool IsButtonJustDown_Old(Buttons b)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED IsButtonJustDown_Old(" + b + ")");
            if (IsThumbstickDirection(b)) return !IsThumbstickDirectionPressed(b, oldGamePadState) && IsThumbstickDirectionPressed(b, currentGamePadState);
            else return !oldGamePadState.IsButtonDown(b) && currentGamePadState.IsButtonDown(b);
        }

        public static bool IsButtonDown(Buttons b)
        {
            if (IsThumbstickDirection(b)) return IsThumbstickDirectionPressed(b, currentGamePadState);
            else return currentGamePadState.IsButtonDown(b);
        }
        public static bool IsButtonDownLastFrame(Buttons b)
        {
            if (IsThumbstickDirection(b)) return IsThumbstickDirectionPressed(b, oldGamePadState);
            else return oldGamePadState.IsButtonDown(b);
        }

        public static bool IsButtonDown_Old(Buttons b)
        {
            if (!CanAccessSpriteListEditor) AddBanner("OLD INPUT METHOD DETECTED IsButtonDown_Old(" + b + ")");
            if (IsThumbstickDirection(b)) return IsThumbstickDirectionPressed(b, currentGamePadState);
            else return currentGamePadState.IsButtonDown(b);

        }

        /// <summary>
        /// True for the eight thumbstick direction values that IsThumbstickDirectionPressed
        /// handles.
        /// </summary>
        public static bool IsThumbstickDirection(Buttons thumbstickDirectionButton)
        {
            switch (thumbstickDirectionButton)
            {
                case Buttons.LeftThumbstickDown:
                case Buttons.LeftThumbstickUp:
                case Buttons.LeftThumbstickLeft:
                case Buttons.LeftThumbstickRight:
                case Buttons.RightThumbstickDown:
                case Buttons.RightThumbstickUp:
                case Buttons.RightThumbstickLeft:
                case Buttons.RightThumbstickRight:
                    return true;

            }
            return false;
        }

        public virtual bool ThumbsticksSwapped()
        {
            return false;
        }

        /// <summary>
        /// A direction counts when its axis dominates the other and passes 0.2. A left stick at
        /// (0.5, 0.3) reads as right but not up.
        /// </summary>
        private static bool IsThumbstickDirectionPressed(Buttons thumbstickDirectionButton, GamePadState state)
        {
            Vector2 left = state.ThumbSticks.Left;
            Vector2 right = state.ThumbSticks.Right;
            switch (thumbstickDirectionButton)
            {
                case Buttons.LeftThumbstickUp: return (Math.Abs(left.Y) > Math.Abs(left.X) && left.Y > MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.LeftThumbstickDown: return (Math.Abs(left.Y) > Math.Abs(left.X) && left.Y < -MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.LeftThumbstickLeft: return (Math.Abs(left.X) > Math.Abs(left.Y) && left.X < -MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.LeftThumbstickRight: return (Math.Abs(left.X) > Math.Abs(left.Y) && left.X > MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.RightThumbstickUp: return (Math.Abs(right.Y) > Math.Abs(right.X) && right.Y > MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.RightThumbstickDown: return (Math.Abs(right.Y) > Math.Abs(right.X) && right.Y < -MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.RightThumbstickLeft: return (Math.Abs(right.X) > Math.Abs(right.Y) && right.X < -MINIMUM_THUMBSTICK_SENSITIVITY);
                case Buttons.RightThumbstickRight: return (Math.Abs(right.X) > Math.Abs(right.Y) && right.X > MINIMUM_THUMBSTICK_SENSITIVITY);

            }
            return false;
        }



        protected virtual void GameSpecificLoadContent()
        {
            //Load stuff you would normally in Content.Load
            //This gives us an easier way to tell whether things are ready yet and use less memory between the splash screen and game
        }

        /// <summary>
        /// Uses the same backslash-and-dot matching as HasBackgroundTextureCalled, and returns the
        /// index of the first match in list order. With no match it returns 0, the first texture,
        /// or -1 when the result need not be a valid index.
        /// </summary>
        public static int GetBackgroundTextureIndex(string filename, bool hasToBeValid = true, bool excludeDoublePngs = false)
        {
            if (filename.EndsWith(".png"))
            {
                filename = filename.Replace(".png", "");
            }
            // The backslash before the name and the dot after it keep "tree" from matching
            // "bigtree.png" or "trees.png".
            string matching = @"\" + filename + ".";
            int returnvalue = hasToBeValid ? 0 : -1;
            for (int a = 0; a < backgroundtextures.Count; a++)
            {
                // Skips paths ending in ".png.png", which match the same "\name." pattern as the
                // plain ".png" file.
                if (excludeDoublePngs && backgroundtextures[a].FilePath.EndsWith(".png.png"))
                {
                    continue;
                }
                if (backgroundtextures[a].FilePath.Contains(matching))
                {
                    return a;
                }
            }

            return returnvalue;
        }

        #region signals
        /// <summary>
        /// Subscribed to by SetupConfigDebugMenuItems and raised by CallConfigChanged when Update
        /// sees the config index change.
        /// </summary>
        public static event MenuCallbackHandler configChanged;
        #endregion
    }
}
