/*
 * Owns the game's render targets and shader effects, and builds each frame from them. The scene is
 * lit through a lights mask, optionally bloomed and blurred, colour graded through LUT textures,
 * overlaid with UI layers and covered by screen-wipe or blur-circle transitions. The constructor
 * registers the singleton and a window-resize handler. Load creates the device objects, targets
 * and effects, and Load2 must follow once sprite sheets can be queried. Update advances transition
 * timing and blur state. Draw holds the static lock while it runs the UI, lighting and final
 * passes in a fixed order, then clears the per-frame lists and flags. Static helpers restart the
 * shared SpriteBatch with a chosen effect, mask textures against the lights mask, and queue extra
 * layers drawn after the world or the UI.
 */
using ColorGrading_Sample.Filters.ColorGrading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.IO;

namespace MonoProtoFramework
{
    public class Renderer
    {
        /// <summary>
        /// Set by the constructor, so the last Renderer constructed wins. Every static member that
        /// goes through Instance (StaticGraphicsDevice, StaticSpriteBatch, the mask and
        /// sprite-batch helpers) needs a Renderer to exist first.
        /// </summary>
        public static Renderer Instance;

        /// <summary>
        /// Draw holds this lock for the whole frame. Code on another thread that takes the same
        /// lock waits for the frame to finish, and while it holds the lock the next frame waits.
        /// </summary>
        public static readonly object Render_Lock = new object();
        /// <summary>
        /// Stays false until Load has finished. While it is false, Draw returns at once, and
        /// AdjustRenderTargets recreates every target whatever the sizes compare as.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// scalingMode is the mode AdjustRenderTargets last applied, and the resize handler reuses
        /// it. scalingModeDefault is what Load applies; the constructor sets it to Lock16x9.
        /// </summary>
        public ScalingModes scalingMode, scalingModeDefault;

        /// <summary>
        /// Colour-grading choice returned by the game state for the frame. LUTA and LUTB name
        /// frames in the Color Grading sheet, lerp is passed to the lighting effect as LUTLerp, and
        /// darkness drives bloom strength in FinalDraw. A null name leaves that effect parameter at
        /// whatever it was last set to.
        /// </summary>
        public struct LUTPair
        {
            public string LUTA;
            public string LUTB;
            public float lerp;
            public float darkness;
            /// <summary>
            /// Single-LUT form: LUTB is null and lerp is 0, so only LUTA and the darkness value
            /// matter.
            /// </summary>
            public LUTPair(string LUT, float precalculatedDarkness) { LUTA = LUT; LUTB = null; lerp = 0; darkness = precalculatedDarkness; }
            public LUTPair(string LUTA, string LUTB, float lerp, float precalculatedDarkness) { this.LUTA = LUTA; this.LUTB = LUTB; this.lerp = lerp; darkness = precalculatedDarkness; }
        }

        private BaseGame game;
        public SpriteBatch SpriteBatch;
        /// <summary>
        /// Copied from BaseGame.camera in Load. Every helper that asks for a camera transform reads
        /// it, so those helpers need Load to have run.
        /// </summary>
        private static Camera2d camera;
        /// <summary>
        /// Sampler for the screen-space composite draws. AdjustRenderTargets picks point or linear
        /// filtering from the output width.
        /// </summary>
        public SamplerState samplerState { get; private set; } = SamplerState.PointClamp;

        public GraphicsDevice GraphicsDevice { get; private set; }
        /// <summary>
        /// Goes through Instance, so it throws a NullReferenceException until a Renderer has been
        /// constructed, and returns null until Load has set the device.
        /// </summary>
        public static GraphicsDevice StaticGraphicsDevice => Instance.GraphicsDevice;

        private Texture2D colorGraded;
        private ColorGradingFilter _colorGradingFilter;
        private PaletteSwapInstance LivePaletteSwapInstance = null;

        private Effect lightEffect;
        private Effect effectTransition;
        private Effect effectBlurTransition;

        /// <summary>
        /// A ContentManager kept apart from the main one, so LoadShaders can unload and reload
        /// every effect without unloading any other content. It is static and so shared by all
        /// Renderer instances.
        /// </summary>
        private static ContentManager effectsContent;

        /// <summary>
        /// Read by FinalDraw and DrawLighting. 0 turns bloom or emission off, 1 draws only
        /// non-black emission sprites, and 2 or more also draws black emission sprites, which use
        /// alpha blending and so darken what lies under them.
        /// </summary>
        public static int BloomQuality = 2;
        public static int EmissionQuality = 2;

        /// <summary>
        /// Backing value for Brightness. The setter only raises it during a frame, and EarlyUpdate
        /// sets it back to 0.
        /// </summary>
        private static float brightness;

        /// <summary>
        /// Update invokes this once, on the first update where the transition lerp is at least 1,
        /// and then sets it to null, so an action assigned later in the same transition runs on the
        /// next update.
        /// </summary>
        public Action MidTransitionAction;

        public static bool FlowingWater = true;
        /// <summary>
        /// When true, Transition replaces every blur-circle transition with Circle.
        /// </summary>
        public static bool NoWarping = false;

        public static Point PixelScale { get; private set; } = new Point(2);

        /// <summary>
        /// Gates emission drawing in DrawLighting and emission bloom in FinalDraw. DrawLocked sets
        /// it back to false after each drawn frame, so it has to be set again every frame that
        /// emission sprites are added.
        /// </summary>
        public bool HasAddedActualEmissionSprite = false;

        /// <summary>
        /// Multiplied into the lit world image when FinalDraw draws mainTarget through the lighting
        /// effect.
        /// </summary>
        public Color TintWorld = Color.White;

        public static RasterizerState NoCullState = new RasterizerState() { CullMode = CullMode.None };

        /// <summary>
        /// Which pass DrawLocked is running. It is set before the UI, world and final passes and
        /// back to None at the end of the frame, so other code can tell which pass it is drawing
        /// in.
        /// </summary>
        public static States State { get; private set; }

        /// <summary>
        /// Sets a 1280x720 RenderSize before any device exists and hooks the resize event. No
        /// render target exists until Load; a resize before that reaches AdjustRenderTargets, which
        /// returns early because GraphicsDevice is still null.
        /// </summary>
        public Renderer(BaseGame game)
        {
            this.game = game;
            scalingModeDefault = ScalingModes.Lock16x9;

            RenderSize = new Point(1280, 720);

            game.Window.ClientSizeChanged += EventAdjustRenderTargets;

            postGameLayerTargets = new List<RenderLayer>(4);
            postUILayerTargets = new List<RenderLayer>(4);

            EmissionSprites = new List<SpriteFrame.DrawData>(16);
            LightingMaskSprites = new List<SpriteFrame.DrawData>(16);

            Instance = this;
        }

        /// <summary>
        /// Order matters here. The device and SpriteBatch must exist before AdjustRenderTargets,
        /// which does nothing without a device. loaded is still false during that call, so every
        /// target is created. Shaders load after the targets, and loaded is set last so Draw skips
        /// frames until all of this is done.
        /// </summary>
        public void Load(ContentManager content)
        {
            camera = BaseGame.camera;
            GraphicsDevice = game.GraphicsDevice;

            SpriteBatch = new SpriteBatch(GraphicsDevice);
            _colorGradingFilter = new ColorGradingFilter(GraphicsDevice, content, @"ColorGrading");

            AdjustRenderTargets(scalingModeDefault, new Point(1280, 720));

            LoadShaders(content);

            loaded = true;
        }

        /// <summary>
        /// The first call creates a ContentManager that shares the main content's services and root
        /// directory. Later calls unload the earlier effects first, so every Effect field below
        /// gets a fresh instance. All the effect properties are static, so every user sees the
        /// reloaded effects.
        /// </summary>
        public void LoadShaders(ContentManager content)
        {
            if (effectsContent == null)
                effectsContent = new ContentManager(content.ServiceProvider, content.RootDirectory);
            else
                effectsContent.Unload();

            lightEffect =
                effectsContent.Load<Effect>("lighteffect");
            effectTransition =
                effectsContent.Load<Effect>("transitioneffect");
            effectBlurTransition =
                effectsContent.Load<Effect>("blurtransition");
            EffectSmokeWave =
                effectsContent.Load<Effect>("smokewave");
            EffectGrayscale =
                effectsContent.Load<Effect>("grayscale");
            EffectSolidColor =
                effectsContent.Load<Effect>("solidcolor");
            EffectBanshee =
                effectsContent.Load<Effect>("banshee");
            EffectTreeSway =
                effectsContent.Load<Effect>("treesway");
            EffectWaterBob =
                effectsContent.Load<Effect>("waterbob");
            EffectPortal =
                effectsContent.Load<Effect>("portal");
            EffectOutline =
                effectsContent.Load<Effect>("outline");
            EffectPaletteSwap =
                effectsContent.Load<Effect>("paletteswap");
            EffectMask =
                effectsContent.Load<Effect>("mask");
            EffectLighting =
                effectsContent.Load<Effect>("lighting");
            EffectHaze =
                effectsContent.Load<Effect>("haze");
            EffectWater =
                effectsContent.Load<Effect>("water");
            EffectRainbow =
                effectsContent.Load<Effect>("rainbow");
            EffectCookingSquish =
                effectsContent.Load<Effect>("cookingsquish");
            EffectBloom =
                effectsContent.Load<Effect>("bloom");
            EffectXBR =
               effectsContent.Load<Effect>("xbr");
            EffectDoor =
               effectsContent.Load<Effect>("door");
            EffectWaveTail =
               effectsContent.Load<Effect>("wavetail");
            EffectVoide =
               effectsContent.Load<Effect>("voide");
        }
        /// <summary>
        /// Needs EffectPaletteSwap from LoadShaders and a loaded FullScreens sheet. It binds the
        /// dissolve texture once. A later LoadShaders call replaces the effect, and the new effect
        /// gets the texture only if this runs again.
        /// </summary>
        public void Load2()
        {
            EffectPaletteSwap.Parameters["DissolveTexture"].SetValue(SpriteSheets.GetSpriteFrame("FullScreens", "Dissolve64").Texture);
        }

        /// <summary>
        /// In Native mode AdjustRenderTargets sizes everything from the back buffer. Other modes
        /// pass the current ScreenSize as the requested resolution. Lock16x9 recomputes its size
        /// from the back buffer anyway, so the passed value matters only for Stretch.
        /// </summary>
        private void EventAdjustRenderTargets(object sender, EventArgs e)
        {
            if (scalingMode == ScalingModes.Native)
                AdjustRenderTargets(scalingMode);
            else
                AdjustRenderTargets(scalingMode, ScreenSize);
        }

        /// <summary>The resolution the game is being rendered at.</summary>
        public static Point RenderSize { get; private set; }
        /// <summary>
        /// RenderSize as a rectangle at the origin, built fresh on each read.
        /// </summary>
        public static Rectangle RenderRectangle { get => new Rectangle(0, 0, RenderSize.X, RenderSize.Y); }

        /// <summary>The resolution of the actual window.</summary>
        public static Point ScreenSize { get; private set; }
        /// <summary>
        /// Top-left corner of the letterboxed or pillarboxed image inside the back buffer. It is
        /// zero in every mode except Lock16x9, and it is applied when drawing straight to the
        /// screen.
        /// </summary>
        public static Point ScreenOffset { get; private set; }

        /// <summary>
        /// Works out the on-screen image size (ScreenSize) and the internal resolution (RenderSize)
        /// for the mode, and rebuilds only the targets whose size depends on a value that changed.
        /// It always stores the mode, Scale and sampler. ChangedResolution is raised only when
        /// targets were rebuilt.
        /// </summary>
        public void AdjustRenderTargets(ScalingModes scalingMode, Point? renderResolution = null)
        {
            if (GraphicsDevice == null)
                return;

            bool shouldUpdateContent = false;

            // The back-buffer size. renderResolution is used instead when given, but Lock16x9
            // replaces it below.
            Point screenSize = new Point(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
            Point screenResWithAspectRatio = renderResolution != null ? (Point)renderResolution : screenSize;

            ScreenOffset = Point.Zero;

            // Fits the largest 16:9 rectangle into the back buffer and centres it. With 2560x1080,
            // 2560/1.7778 = 1440 exceeds 1080, so the image is 1920x1080 with offset (320,0). With
            // 1920x1200 the else branch gives 1920x1080 with offset (0,60).
            if (scalingMode == ScalingModes.Lock16x9)
            {
                if (screenSize.X / 1.7777778f > screenSize.Y)
                {
                    screenResWithAspectRatio.Y = screenSize.Y;
                    screenResWithAspectRatio.X = (int)(((float)screenSize.Y / 9) * 16);
                }
                else
                {
                    screenResWithAspectRatio.X = screenSize.X;
                    screenResWithAspectRatio.Y = (int)(((float)screenSize.X / 16) * 9);
                }
                // The offset is taken before the even rounding below. With 1366x768 the width
                // comes out as 1365, the offset is (1366-1365)/2 = 0.5, truncated to 0, and the
                // width is then rounded up to 1366.
                ScreenOffset = ((screenSize - screenResWithAspectRatio).ToVector2() / 2).ToPoint();
            }

            // Odd sizes are rounded up to the next even number, so halving them for blurTarget1
            // and the half-resolution targets loses no pixel.
            if (screenResWithAspectRatio.X % 2 == 1) screenResWithAspectRatio.X += 1;
            if (screenResWithAspectRatio.Y % 2 == 1) screenResWithAspectRatio.Y += 1;

            // Rebuilds when the on-screen size changed, when Load has not finished, or when the
            // mode changed. Otherwise only the mode, Scale and sampler below are refreshed.
            if (screenResWithAspectRatio != ScreenSize || !loaded || this.scalingMode != scalingMode)
            {
                ScreenSize = screenResWithAspectRatio;
                blurTarget1?.Dispose();
                // Half of ScreenSize, for example 960x540 on a 1920x1080 image.
                blurTarget1 = new RenderTarget2D(GraphicsDevice, ScreenSize.X / 2, ScreenSize.Y / 2);

                // Lock16x9 keeps 1280x720. Native renders at ScreenSize. Stretch keeps one side
                // and widens the other to the screen ratio: 2560x1080 (ratio 2.37) gives 1706x720,
                // and 1920x1200 (ratio 1.6) gives 1280x800.
                Point renderTargetSize = new Point(1280, 720);
                switch (scalingMode)
                {
                    case ScalingModes.Native:
                        renderTargetSize = ScreenSize;
                        break;
                    case ScalingModes.Lock16x9:
                        break;
                    case ScalingModes.Stretch:
                        float screenResolutionRatio = (float)ScreenSize.X / (float)ScreenSize.Y;
                        if (renderTargetSize.X < renderTargetSize.Y * screenResolutionRatio)
                            renderTargetSize.X = (int)(renderTargetSize.Y * screenResolutionRatio);
                        else
                            renderTargetSize.Y = (int)((float)renderTargetSize.X / screenResolutionRatio);
                        break;
                }

                // These targets depend only on RenderSize, so a resize that keeps it, as any
                // Lock16x9 resize does, keeps them and their contents.
                if (renderTargetSize != RenderSize || !loaded)
                {
                    RenderSize = renderTargetSize;
                    mainTarget?.Dispose();
                    bloomTarget?.Dispose();
                    uiTarget?.Dispose();
                    uiBlurTarget?.Dispose();
                    waterTarget?.Dispose();
                    waterFullResTarget?.Dispose();
                    waterFloaters?.Dispose();
                    waterTargetMask?.Dispose();
                    lightsTarget?.Dispose();
                    lightsMaskTarget?.Dispose();
                    uiTextTarget?.Dispose();

                    // PreserveContents keeps a target's pixels when another target is bound and
                    // this one is bound again. Passes rely on that, for example lightsTarget,
                    // which is written during emission and again during both light passes.
                    mainTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    bloomTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    uiTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    uiBlurTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    lightsTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    // lightsMaskTarget and uiTextTarget use the default usage, so their contents
                    // may be lost whenever another target is bound.
                    lightsMaskTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y);
                    // The water target and water mask are half of RenderSize, 640x360 at the
                    // default 1280x720, while the displacement and floaters targets are full size.
                    waterTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X / 2, RenderSize.Y / 2, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    waterFullResTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    waterFloaters = new RenderTarget2D(GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    waterTargetMask = new RenderTarget2D(GraphicsDevice, RenderSize.X / 2, RenderSize.Y / 2, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    uiTextTarget = new RenderTarget2D(GraphicsDevice, RenderSize.X / 2, RenderSize.Y / 2);
                }

                // Sized to ScreenSize rather than RenderSize, so it is rebuilt on every on-screen
                // size change even when RenderSize stays the same.
                transitionTarget?.Dispose();
                transitionTarget = new RenderTarget2D(GraphicsDevice, ScreenSize.X, ScreenSize.Y);

                shouldUpdateContent = true;
            }

            this.scalingMode = scalingMode;

            // Render pixels per screen pixel. At 1280x720 on a 1920x1080 image this is about 0.667
            // on each axis.
            Scale = RenderSize.ToVector2() / ScreenSize.ToVector2();

            // Point sampling when the on-screen width is a multiple of 640, such as 1280, 1920 or
            // 2560. Any other width, such as 1366, uses linear filtering.
            samplerState = ScreenSize.X % 640 == 0 ? SamplerState.PointClamp : SamplerState.LinearClamp;
            // Raised only when targets were rebuilt, so handlers can recreate content sized to the
            // new resolution.
            if (shouldUpdateContent)
                game.ChangedResolution?.Invoke();
        }

        /// <summary>Factor that multiplies the native resolution to find scaling factor of the screen.</summary>
        public static Vector2 Scale { get; private set; }

        /// <summary>
        /// Checked after the final pass: the target bound at that point is cleared to black and the
        /// flag is reset, so one request affects one frame.
        /// </summary>
        public bool RenderNextFrameBlack { get; set; }

        /// <summary>Should we be excluding things that aren't visible to us from the render (useful when doing screenshots).</summary>
        public bool RenderingEntireMap { get; private set; } = false;
        /// <summary>
        /// When set, DrawLighting is skipped for one frame and mainTarget keeps its preserved
        /// contents from the previous frame. DrawLocked sets it back to false afterwards.
        /// </summary>
        public bool BypassDrawingMainTarget { get; set; } = false;
        /// <summary>
        /// One-frame request to draw uiTextTarget over the UI in FinalDraw. It is reset after each
        /// drawn frame.
        /// </summary>
        public bool DrawUITextTarget { get; set; } = false;

        public static int WaterSourcesDrawn { get; set; }

        public static SpriteBatch StaticSpriteBatch => Instance.SpriteBatch;

        /// <summary>The color of the haze effect based on lighting. Multiplied by ambient light color.</summary>
        public static float HazeIntensity { get; set; }
        /// <summary>The intensity of the blizzard effect.</summary>
        public static float BlizzardIntensity { get; set; }
        /// <summary>The direction of the wind, in degrees. 0 is leftward wind, 90 is upward wind.</summary>
        public static float WindDirection { get; set; }

        /// <summary>Brightness to be applied over the whole final render.</summary>
        public static float Brightness
        {
            // Returns the highest value set since the last EarlyUpdate. The haze pass scales it by
            // 0.2 and FinalDraw turns it into bloom strength.
            get { return Renderer.brightness; }
            // A setter that only raises the value. With brightness 0.3, setting 0.1 keeps 0.3 and
            // setting 0.5 gives 0.5, so several sources can each ask for brightness and the
            // largest wins.
            set { brightness = Math.Max(brightness, value); }
        }
        /// <summary>All the emission sprites that have been passed to Renderer.MaskTextureAgainstLightsMask. SHOULD NOT BE REUSED.</summary>
        public List<SpriteFrame.DrawData> EmissionSprites { get; private set; }
        /// <summary>
        /// Added to through AddLightingMaskSprite and cleared at the end of each drawn frame.
        /// </summary>
        public List<SpriteFrame.DrawData> LightingMaskSprites { get; private set; }

        public static Effect EffectPortal { get; private set; }
        public static Effect EffectWaterBob { get; private set; }
        public static Effect EffectGrayscale { get; private set; }
        public static Effect EffectSolidColor { get; private set; }
        public static Effect EffectBanshee { get; private set; }
        public static Effect EffectTreeSway { get; private set; }
        public static Effect EffectSmokeWave { get; private set; }
        public static Effect EffectOutline { get; private set; }
        public static Effect EffectPaletteSwap { get; private set; }
        public static Effect EffectMask { get; private set; }
        public static Effect EffectLighting { get; private set; }
        public static Effect EffectHaze { get; private set; }
        public static Effect EffectWater { get; private set; }
        public static Effect EffectRainbow { get; private set; }
        public static Effect EffectCookingSquish { get; private set; }
        public static Effect EffectBloom { get; private set; }
        public static Effect EffectXBR { get; private set; }
        public static Effect EffectDoor { get; private set; }
        public static Effect EffectWaveTail { get; private set; }
        public static Effect EffectVoide { get; private set; }

        /// <summary>
        /// True from the first update of a transition until Update resets transitionLerp to 0 after
        /// it passes 2.
        /// </summary>
        public bool Transitioning => transitionLerp > 0;
        /// <summary>
        /// True while the lerp is at 1 or above, which includes the hold at 1 and the whole second
        /// half.
        /// </summary>
        public bool TransitionOutComplete => transitionLerp >= 1;
        /// <summary>
        /// True only for the one update in which the lerp passed 2 and the transition was reset;
        /// false on every other update.
        /// </summary>
        public bool TransitionTotallyComplete { get; private set; } = false;
        public float TransitionLerp { get => transitionLerp; }

        /// <summary>
        /// Jumps the transition to its midpoint. The next Update runs MidTransitionAction, and the
        /// hold at 1 applies unless FinishTransition has been called.
        /// </summary>
        public void InstantMaxTransitionLerp()
        {
            transitionLerp = 1;
        }


        public static float LightningFlash { get; set; }
        /// <summary>
        /// True only when colour grading is enabled and a LUT id other than -1 is selected.
        /// </summary>
        private bool EnableColorGradingAndLUT => BaseGame.EnableColorGrading && BaseGame.LUTID != -1;

        /// <summary>
        /// True when the most recent Transition call stored any of the six blur-circle kinds. That
        /// stored kind comes after the NoWarping remap, so it is Circle when warping is off.
        /// </summary>
        public bool LastTransitionWasBlurTransition()
        {
            return !(lastTransition != Transitions.BlurCircleGoddess && lastTransition != Transitions.BlurCircleRootway && lastTransition != Transitions.BlurCircleZoomBlack && lastTransition != Transitions.BlurCircleZoomIn && lastTransition != Transitions.BlurCircleZoomOut && lastTransition != Transitions.BlurCircleOuthouse);
        }

        /// <summary>
        /// How the back buffer maps to the internal resolution: a 16:9 image at 1280x720, a
        /// 1280x720 base widened to the screen ratio, or one render pixel per screen pixel.
        /// </summary>
        public enum ScalingModes
        {
            Lock16x9,
            Stretch,
            Native
        }

        public enum States
        {
            None,
            UI,
            World,
            Final,
        }

        #region Draw-related Variables
        /// <summary>
        /// Targets sized to RenderSize or ScreenSize are owned by AdjustRenderTargets, which
        /// disposes and recreates them. References kept by other code go stale after a resolution
        /// change.
        /// </summary>
        public RenderTarget2D mainTarget;
        public RenderTarget2D bloomTarget;
        public RenderTarget2D uiTarget;
        public RenderTarget2D uiBlurTarget;
        public RenderTarget2D uiTextTarget;
        /// <summary>
        /// waterTarget is half resolution. The full-resolution displacement and the floaters are
        /// bound to the water effect in DrawWaterFlow.
        /// </summary>
        public RenderTarget2D waterTarget, waterFullResTarget, waterFloaters; //water
        public RenderTarget2D emissionTarget;
        /// <summary>
        /// Receives the light-mask sprites. Its R channel is what every
        /// MaskTextureAgainstLightsMask call masks against.
        /// </summary>
        RenderTarget2D lightsMaskTarget;
        RenderTarget2D lightsTarget;
        RenderTarget2D waterTargetMask;
        /// <summary>
        /// Half of ScreenSize. Holds the composed world when the world is being blurred, before
        /// PauseBlur processes it.
        /// </summary>
        RenderTarget2D blurTarget1; //for transitions n shit
        /// <summary>
        /// Full ScreenSize. Holds the composed world during blur-circle transitions, and
        /// BlurTransition draws it to the screen through the transition effect.
        /// </summary>
        RenderTarget2D transitionTarget; //for transitions n shit

        /// <summary>
        /// Not a render target owned here. SetShadowOverlay supplies it and FinalDraw passes it to
        /// the lighting effect.
        /// </summary>
        Texture2D shadowTarget;

        /// <summary>
        /// Shared RenderSize scratch target created by CreateTempRenderTarget and reused by several
        /// passes. Each user clears it or overwrites it before reading.
        /// </summary>
        public static RenderTarget2D tempRenderTarget;

        public static RenderTarget2D MainTarget => Instance.mainTarget;
        public static RenderTarget2D LightsTarget => Instance.lightsTarget;

        /// <summary>
        /// Counted in Update and skipped while full-screen text waits for a key. Haze and water
        /// animation time derive from it, so they stop in that case.
        /// </summary>
        public static int Frames { get; private set; }
        /// <summary>
        /// Counted on every DrawLocked call after Load, including frames that only show the splash
        /// loader.
        /// </summary>
        public static int FramesDrawn { get; private set; }
        #endregion

        /// <summary>
        /// Must run before any code sets Brightness for the frame, since the setter only keeps the
        /// maximum.
        /// </summary>
        public void EarlyUpdate()
        {
            brightness = 0;
        }

        public void Update()
        {
            // While full-screen text waits for a key, nothing else here runs: no frame count, no
            // transition progress and no blur update.
            if (FullScreenTextOutput.AwaitingKey)
            {
                FullScreenTextOutput.AwaitKeyPress();
            }
            else
            {
                Frames++;
                // Transitions advance only while the game window is active, so they pause when
                // focus is lost.
                if (transition != Transitions.None && game.IsActive)
                {
                    var oldTL = transitionLerp;
                    transitionLerp += transitionSpeed;

                    // Blur-circle kinds skip a middle range. At speed 0.005 the lerp goes 0.700,
                    // then 0.705, which is jumped to 1.2; the hold below then pulls it back to 1.
                    // After the hold is released, 1.005 jumps to 1.2 again, so the range around 1
                    // is passed over in both halves.
                    switch (transition)
                    {
                        case Transitions.BlurCircleZoomIn:
                        case Transitions.BlurCircleZoomOut:
                        case Transitions.BlurCircleGoddess:
                        case Transitions.BlurCircleOuthouse:
                            if (TransitionLerp > 0.7f && TransitionLerp < 1.2f)
                                transitionLerp = 1.2f;
                            break;
                        // ZoomBlack skips a wider range, from 0.4 to 1.5, using the same jump and
                        // hold as above.
                        case Transitions.BlurCircleZoomBlack:
                            if (TransitionLerp > 0.4f && TransitionLerp < 1.5f)
                                transitionLerp = 1.5f;
                            break;
                    }

                    // Holds the lerp at 1 until FinishTransition has set
                    // transitionContinueFromBlack. The first update at or past 1 with that flag
                    // set marks the hold as done, and from the next update the lerp moves past 1.
                    if (transitionLerp >= 1 && transitionWaitWhileBlack < 1)
                    {
                        if (transitionContinueFromBlack)
                        {
                            transitionWaitWhileBlack = 1;
                        }
                        transitionLerp = 1;
                    }
                    // When the lerp first crosses 1, the direction flips, so the wipe effects play
                    // their second half in reverse. oldTL makes the flip happen only on the
                    // crossing update.
                    if (transitionLerp > 1)
                    {
                        if (oldTL <= 1)
                            transitionDirection = !transitionDirection;
                    }
                }
                // MidTransitionAction is a public field. Assigning it while the lerp is already at
                // or above 1 makes it run on the next Update.
                if (transitionLerp >= 1 && MidTransitionAction != null)
                {
                    MidTransitionAction?.Invoke();
                    MidTransitionAction = null;
                }

                // Past 2 the transition is over: the kind goes back to None, the lerp to 0, and
                // TransitionTotallyComplete is raised for this update.
                if (transitionLerp > 2)
                {
                    transition = Transitions.None;
                    transitionLerp = 0;
                    TransitionTotallyComplete = true;
                }
                else TransitionTotallyComplete = false;

                // Folds both halves onto 0 to 1. A lerp of 1.5 gives 0.5, the same as 0.5 in the
                // first half.
                float halfLerp = transitionLerp > 1 ? transitionLerp - 1 : transitionLerp;
                // Reassigned on every update before the switch, so the easing passed to Transition
                // does not reach this switch.
                transitionEasing = Easings.EaseStart;
                switch (transitionEasing)
                {
                    case Easings.None:
                        transitionValue = MathHelper.SmoothStep(halfLerp, 0, 1);
                        break;
                    case Easings.EaseStart:
                        // With halfLerp from 0 to 1, this yields SmoothStep(0,2,t/2), which goes
                        // from 0 to 1 and ends steeper than it starts.
                        transitionValue = MathHelper.SmoothStep(0, 2, halfLerp / 2);
                        break;
                    case Easings.EaseEnd:
                        // Maps the half lerp onto the upper half of a -1 to 1 curve: 0 gives
                        // amount 0.5 and a value of 0, and 1 gives amount 1 and a value of 1.
                        transitionValue = MathHelper.SmoothStep(-1, 1, 0.5f + halfLerp / 2);
                        break;
                    case Easings.EaseBoth:
                        transitionValue = MathHelper.SmoothStep(0, 1, halfLerp);
                        break;
                }

                // A blur mode requested by the UI takes priority. Otherwise blurring is Normal
                // when the blur setting is on, or when transitions are enabled with a nonzero
                // slider.
                if (UIManagerBase.Instance.ShouldBlurGameWorld != Blurer.Modes.Off)
                    Blurer.Update(UIManagerBase.Instance.ShouldBlurGameWorld);
                else Blurer.Update(BaseGame.EnableBlur || (BaseGame.EnableTransition && BaseGame.TransitionSlider != 0) ? Blurer.Modes.Normal : Blurer.Modes.Off);
            }
        }
    
        /// <summary>
        /// Serialises frame drawing against anything else that locks Render_Lock.
        /// </summary>
        public void Draw(GameTime gameTime, GameStateBase state, bool forFullMapRender, RenderTarget2D finalTarget)
        {
            lock (Render_Lock)
            {
                DrawLocked(gameTime, state, forFullMapRender, finalTarget);
            }
        }

        /// <summary>
        /// Frame order: the state's buffers, the blurred UI layer, the UI, then the lit world into
        /// mainTarget, then late text and the final composite. FinalDraw reads the targets the
        /// earlier passes filled. The per-frame lists and flags are cleared afterwards, so anything
        /// queued for a frame has to be queued again for the next one.
        /// </summary>
        private void DrawLocked(GameTime gameTime, GameStateBase state, bool forFullMapRender, RenderTarget2D finalTarget)
        {
            if (!loaded)
                return;
            FramesDrawn++;
            // Until loading is ready, only the splash loader draws, and the rest of the frame,
            // including the per-frame reset below, is skipped.
            if (BaseGame.LoadStatus != BaseGame.LoadStatuses.Ready)
            {
                SplashLoader.Draw();
            }
            else if (FullScreenTextOutput.AwaitingKey)
            {
                FullScreenTextOutput.AwaitKeyPress();
            }
            else
            {
                state.DrawToBuffer(game);

                State = States.UI;
                DrawBlurLevelUI(gameTime, state, forFullMapRender);
                BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawBlurLayerUI);
                DrawUI(gameTime, state, forFullMapRender);
                BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawMainLayerUI);
                State = States.World;
                if (!BypassDrawingMainTarget)
                    DrawLighting(gameTime, state, forFullMapRender);
                UILabel.RenderQueuedText(game, UILabel.TextLayer.AfterUI, false, Color.White);
                State = States.Final;
                FinalDraw(finalTarget, state, forFullMapRender);
                // Runs after FinalDraw so a queued screenshot captures the finished frame in
                // finalTarget.
                ScreenShotter.TakeScreenshotIfQueued(finalTarget);
                postGameLayerTargets.Clear();
                postUILayerTargets.Clear();

                EmissionSprites.Clear();
                LightingMaskSprites.Clear();
                HasAddedActualEmissionSprite = false;
                BypassDrawingMainTarget = false;
                DrawUITextTarget = false;
                CurrentEffect = default;
                State = States.None;

                if (RenderNextFrameBlack)
                {
                    GraphicsDevice.Clear(Color.Black);
                    RenderNextFrameBlack = false;
                }
            }
        }

        /// <summary>
        /// Grows the rectangle upwards by 8% of its height times scale and keeps its bottom edge. A
        /// height of 1000 at scale 1 moves Y up by 80 and gives a height of 1080.
        /// </summary>
        public Rectangle OffsetCloudBoundary(Rectangle boundary, float scale)
        {
            int off = (int)(boundary.Height * 0.08f * scale);
            boundary.Y -= off;
            boundary.Height += off;
            return boundary;
        }

        /// <summary>
        /// Creates the scratch target lazily and recreates it when RenderSize has changed.
        /// DiscardContents means its pixels may be lost once another target is bound.
        /// </summary>
        public static void CreateTempRenderTarget()
        {
            if (tempRenderTarget == null || tempRenderTarget.Width != RenderSize.X || tempRenderTarget.Height != RenderSize.Y)
            {
                tempRenderTarget?.Dispose();
                tempRenderTarget = new RenderTarget2D(Instance.GraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            }
        }

        /// <summary>
        /// Renders one screen-sized tile of the map, whose view starts at world position (x,y),
        /// into renderTargetLand at a uniform scale that fits the whole map. It also draws that
        /// tile's cloud overlay into renderTargetCloudFill and appends the cloud edge points in
        /// land-target pixels. The scale and offset computed here come back through the ref
        /// parameters. RenderingEntireMap is set for the duration, so water flow is skipped, and
        /// the camera is restored afterwards.
        /// </summary>
        public void DrawPortionOfMap(RenderTarget2D renderTargetLand, RenderTarget2D renderTargetCloudFill, Polygon cloudBoundary, Vector2 mapSizePixels, int x, int y, List<Vector2> cloudEdgePoints, ref float cloudEdgePointsScale, ref Vector2 renderTargetOffset, Color cloudCoverColor, bool hasNorthExit)
        {
            RenderingEntireMap = true;

            CreateTempRenderTarget();

            GameTime gameTime = new GameTime();

            Rectangle actualMapRectangle = OffsetCloudBoundary(cloudBoundary.Bounds, 1);

            int cloudTopOverhang;

            // With a north exit the area grows upwards by a further tenth of its height. Bounds
            // 1000 high become 1080 from the 8% offset and then 1188, so cloudTopOverhang is 188.
            if (hasNorthExit)
            {
                int trim = actualMapRectangle.Height / 10;
                actualMapRectangle.Height += trim;
                actualMapRectangle.Y -= trim;
            }

            cloudTopOverhang = actualMapRectangle.Height - cloudBoundary.Bounds.Height;

            // Land-target pixels per render pixel, for example 2048/1280 = 1.6.
            float cloudBoundaryOffsetPixelScale = (float)renderTargetLand.Width / RenderSize.X;

            // Uses the smaller of the two axis scales so the whole map fits. A 2048x1024 target
            // and a 4000x1000 map give (0.512, 1.024), which becomes 0.512 on both axes.
            Vector2 scale = new Vector2((float)renderTargetLand.Width / actualMapRectangle.Width, (float)renderTargetLand.Height / actualMapRectangle.Height);
            if (scale.X < scale.Y)
                scale.Y = scale.X;
            else if (scale.Y < scale.X)
                scale.X = scale.Y;

            // Scale for the cloud pass, in render pixels. With the numbers above it is 0.512/1.6 =
            // 0.32.
            cloudEdgePointsScale = scale.X / cloudBoundaryOffsetPixelScale;

            // Centres the scaled map and then cancels the map's own origin. In the example the Y
            // margin is (1024 - 1000 × 0.512)/2 = 256, and X has no margin.
            renderTargetOffset = new Vector2((renderTargetLand.Width - (actualMapRectangle.Width * scale.X)) / 2, (int)((renderTargetLand.Height - (actualMapRectangle.Height * scale.Y)) / 2));
            renderTargetOffset.X -= actualMapRectangle.X * scale.X;
            renderTargetOffset.Y -= actualMapRectangle.Y * scale.Y;

            Vector2 cloudCoverDrawOffset = new Vector2((renderTargetCloudFill.Width - (actualMapRectangle.Width * cloudEdgePointsScale)) / 2, (int)((renderTargetCloudFill.Height - (actualMapRectangle.Height * cloudEdgePointsScale)) / 2));
            cloudCoverDrawOffset.X -= actualMapRectangle.X * cloudEdgePointsScale;
            cloudCoverDrawOffset.Y -= actualMapRectangle.Y * cloudEdgePointsScale;

            Vector2 priormidpoint = BaseGame.camera.MidPoint;
            List<Vector2> tempCloudEdgePoints = new List<Vector2>(32);

            // Centres the camera on the tile so a normal Draw renders exactly that view.
            BaseGame.camera.SetNewMidPoint((int)(x + RenderSize.X * 0.5f), (int)(y + RenderSize.Y * 0.5f), false);
            game.currentGameState.PrepForCameraMove();

            // A tile is drawn only if it overlaps the map area: its left edge may start up to one
            // screen before the map and must start before the map ends. Tiles outside still get
            // the cloud pass below.
            if (x >= actualMapRectangle.Left - RenderSize.X && y >= actualMapRectangle.Top - RenderSize.Y)
            {
                if (x < actualMapRectangle.Right && y < actualMapRectangle.Bottom)
                {
                    // Draw with forFullMapRender true skips UI, emission, haze and transitions,
                    // and finalTarget is null. mainTarget then holds the lit view that is copied
                    // into the land target.
                    Draw(gameTime, game.currentGameState, true, null);

                    GraphicsDevice.SetRenderTarget(renderTargetLand);
                    SpriteBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend, samplerState: SamplerState.LinearClamp);
                    SpriteBatch.Draw(mainTarget, new Vector2(x, y) * scale + renderTargetOffset, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    SpriteBatch.End();
                }
            }

            GraphicsDevice.SetRenderTarget(tempRenderTarget);
            GraphicsDevice.Clear(Color.Transparent);

            // The game state draws clouds into the cleared scratch target and fills
            // tempCloudEdgePoints, which are then mapped with the land scale and offset into
            // land-target pixels.
            game.currentGameState.DrawCloudOverlay(game, tempCloudEdgePoints, cloudEdgePointsScale);

            GraphicsDevice.SetRenderTarget(renderTargetCloudFill);
            SpriteBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend, samplerState: SamplerState.LinearClamp);
            SpriteBatch.Draw(tempRenderTarget, new Vector2(x, y) * cloudEdgePointsScale + cloudCoverDrawOffset, null, cloudCoverColor, 0, Vector2.Zero, cloudEdgePointsScale, SpriteEffects.None, 0);
            SpriteBatch.End();

            foreach (var pt in tempCloudEdgePoints)
            {
                cloudEdgePoints.Add((pt * scale + renderTargetOffset));
            }
            tempCloudEdgePoints.Clear();

            // Four render-sized rectangles in the cloud colour cover everything left of, right of,
            // below and above the map on the cloud target. The top one also allows for
            // cloudTopOverhang.
            SpriteBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend, samplerState: SamplerState.LinearClamp);
            game.DrawColoredRectangle(new Rectangle((int)(actualMapRectangle.Left * cloudEdgePointsScale + cloudCoverDrawOffset.X - RenderSize.X), 0, RenderSize.X, RenderSize.Y), cloudCoverColor);
            game.DrawColoredRectangle(new Rectangle((int)((actualMapRectangle.Right) * cloudEdgePointsScale + cloudCoverDrawOffset.X), 0, RenderSize.X, RenderSize.Y), cloudCoverColor);
            game.DrawColoredRectangle(new Rectangle(0, (int)((actualMapRectangle.Bottom) * cloudEdgePointsScale + cloudCoverDrawOffset.Y), RenderSize.X, RenderSize.Y), cloudCoverColor);
            game.DrawColoredRectangle(new Rectangle(0, (int)((actualMapRectangle.Top + cloudTopOverhang) * cloudEdgePointsScale + cloudCoverDrawOffset.Y - RenderSize.Y), RenderSize.X, RenderSize.Y), cloudCoverColor);
            SpriteBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            BaseGame.camera.SetNewMidPoint((int)priormidpoint.X, (int)priormidpoint.Y, false);

            RenderingEntireMap = false;
        }

        private void DrawColorFilter()
        {
        }

        /// <summary>
        /// Builds the lit world in three parts. mainTarget gets the scene, lightsMaskTarget gets
        /// the mask that decides where light shows, and lightsTarget gets emission plus two masked
        /// light passes. Haze and brightness are then folded back into mainTarget. FinalDraw reads
        /// mainTarget and lightsTarget.
        /// </summary>
        private void DrawLighting(GameTime gameTime, GameStateBase state, bool forFullMapRender)
        {
            GraphicsDevice.SetRenderTarget(mainTarget);
            GraphicsDevice.Clear(Color.Black);
            SpriteBatch.Begin(transformMatrix: camera.GetTransformation(GraphicsDevice), sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp);
            state.DrawSceneToLight(gameTime, game);
            SpriteBatch.End();

            GraphicsDevice.SetRenderTarget(lightsMaskTarget);
            GraphicsDevice.Clear(Color.Black);

            // The returned count decides whether the mask is blurred in place at 0.25. Sprites the
            // state draws after this stay sharp.
            int howManybloomed = state.DrawLightingMask_PreBlur(game);
            if (howManybloomed > 0)
                Blurer.GaussianBlur(game, lightEffect, SpriteBatch, GraphicsDevice, lightsMaskTarget, lightsMaskTarget, 0.25f);
            state.DrawLightingMask_PostBlur(game);
            state.DrawShadowLayer();
        
            CreateTempRenderTarget();

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawScene_PostWater);

            bool cleared = false;
            // Emission is skipped during full-map renders, when nothing was added this frame, and
            // at quality 0. cleared records whether lightsTarget was wiped here, so the first
            // light pass knows not to wipe it again.
            if (!forFullMapRender && HasAddedActualEmissionSprite && EmissionQuality > 0)
            {
                GraphicsDevice.SetRenderTarget(lightsTarget);
                GraphicsDevice.Clear(Color.Black);
                cleared = true;

                BlendState defbs = BlendState.Additive;
                SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: defbs, samplerState: SamplerState.PointClamp);
                // Non-black sprites add light, while black ones use alpha blending and darken it.
                // The batch restarts only when the blend mode changes, so runs of the same kind
                // share one batch and drawing order is kept.
                foreach (var emission in EmissionSprites)
                {
                    if (EmissionQuality < 2 && emission.color == Color.Black)
                        continue;
                    if (emission.color == Color.Black && defbs == BlendState.Additive)
                    {
                        defbs = BlendState.AlphaBlend;
                        SpriteBatch.End();
                        SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: defbs, samplerState: SamplerState.PointClamp);
                    }
                    if (emission.color != Color.Black && defbs == BlendState.AlphaBlend)
                    {
                        defbs = BlendState.Additive;
                        SpriteBatch.End();
                        SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: defbs, samplerState: SamplerState.PointClamp);
                    }
                    emission.Draw(true, emission.BanFurtherEmission);
                }
                SpriteBatch.End();
                BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawEmission);
            }

            // Two passes. Each draws the state's lights for that pass into the scratch target and
            // adds them onto lightsTarget through the R channel of the lights mask. The mask is
            // flipped on pass 0 only, and lightsTarget is cleared on pass 0 only if emission did
            // not already clear it.
            for (int lightPass = 0; lightPass < 2; lightPass++)
            {
                GraphicsDevice.SetRenderTarget(tempRenderTarget);
                GraphicsDevice.Clear(Color.Black);
                SpriteBatch.Begin(transformMatrix: camera.GetTransformation(), sortMode: SpriteSortMode.Deferred, blendState: BlendState.Additive, samplerState: SamplerState.LinearClamp);
                state.DrawLighting(game, lightPass);
                SpriteBatch.End();
                MaskTextureAgainstLightsMask(tempRenderTarget, lightsTarget, BlendState.Additive, !cleared && lightPass == 0, Renderer.MaskAgainst.R, lightPass == 0, false);
            }

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawLighting);

            if (!forFullMapRender)
            {
                // The scratch target is cleared to red and then fully covered by mainTarget drawn
                // through the haze effect. The result is alpha-blended back onto mainTarget
                // through the flipped lights mask. Time advances 1 unit per 300 frames and
                // SlowTime 1 unit per 1000 frames, and the wind angle is negated for the shader.
                if ((HazeIntensity > 0 || Brightness > 0) || BlizzardIntensity > 0)
                {
                    var hazeTexture = SpriteSheets.GetSpriteFrame("FullScreens", "Haze").Texture;

                    GraphicsDevice.SetRenderTarget(tempRenderTarget);
                    GraphicsDevice.Clear(Color.Red);
                    EffectHaze.Parameters["HazeIntensity"].SetValue(HazeIntensity);
                    EffectHaze.Parameters["BlizzardIntensity"].SetValue(BlizzardIntensity);
                    EffectHaze.Parameters["Brightness"].SetValue(brightness * 0.2f);
                    EffectHaze.Parameters["Time"].SetValue((Frames) / 300f);
                    EffectHaze.Parameters["SlowTime"].SetValue((Frames) / 1000f);
                    EffectHaze.Parameters["WindDirection"].SetValue(-WindDirection);
                    EffectHaze.Parameters["HazeCoordOffset"].SetValue(HazeOffset());
                    EffectHaze.Parameters["HazeTexture"].SetValue(hazeTexture);
                    SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectHaze);
                    SpriteBatch.Draw(mainTarget, new Rectangle(0, 0, tempRenderTarget.Width, tempRenderTarget.Height), Color.White);
                    SpriteBatch.End();

                    MaskTextureAgainstLightsMask(tempRenderTarget, mainTarget, BlendState.AlphaBlend, false, Renderer.MaskAgainst.R, true, false);

                    BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawHazeAndBrightness);
                }
            }
        }

        /// <summary>
        /// Camera position as a fraction of the render size, so haze and water textures scroll with
        /// the view. A camera X of 640 at a width of 1280 gives 0.5.
        /// </summary>
        private Vector2 HazeOffset()
        {
            return new Vector2((float)BaseGame.CameraWindowRect.X / RenderSize.X, (float)BaseGame.CameraWindowRect.Y / RenderSize.Y);
        }

        /// <summary>
        /// Must be called inside an active SpriteBatch that is drawing to mainTarget. It ends that
        /// batch, rebuilds the water inputs, runs mainTarget through the water effect via the
        /// scratch target, and copies the result back. It then leaves a camera-transformed batch
        /// open on mainTarget. It returns early, leaving the caller's batch alone, during full-map
        /// renders or when no water source is on screen.
        /// </summary>
        public void DrawWaterFlow(GameStateBase state)
        {
            if (RenderingEntireMap || state.WaterSourcesOnScreen() == 0)
                return;

            SpriteBatch.End();

            DrawWaterFlowTexture(state);

            // A render target cannot be sampled while it is bound, so the water pass writes into
            // the scratch target first and then copies the result back over mainTarget.
            GraphicsDevice.SetRenderTarget(tempRenderTarget);

            EffectWater.Parameters["Time"].SetValue(Frames / 500f);
            EffectWater.Parameters["DisplaceTexture"].SetValue(waterFullResTarget);
            EffectWater.Parameters["MaskTexture"].SetValue(waterTargetMask);
            EffectWater.Parameters["FloatersTexture"].SetValue(waterFloaters);
            EffectWater.Parameters["HazeCoordOffset"].SetValue(HazeOffset());
            SpriteBatch.Begin(samplerState: SamplerState.PointClamp, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, effect: EffectWater);
            SpriteBatch.Draw(mainTarget, Vector2.Zero, Color.White);
            SpriteBatch.End();

            GraphicsDevice.SetRenderTarget(mainTarget);
            SpriteBatch.Begin(samplerState: SamplerState.PointClamp, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend);
            SpriteBatch.Draw(tempRenderTarget, Vector2.Zero, Color.White);
            SpriteBatch.End();

            SpriteBatch.Begin(samplerState: SamplerState.PointClamp, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, transformMatrix: BaseGame.camera.GetTransformation());
        }

        /// <summary>
        /// Binds and clears the half-resolution mask before the state draws. Where the mask and
        /// flow drawing go after that is up to the state.
        /// </summary>
        private void DrawWaterFlowTexture(GameStateBase state)
        {
            GraphicsDevice.SetRenderTarget(waterTargetMask);
            GraphicsDevice.Clear(Color.Black);

            state.DrawWaterFlowMask(game);
            state.DrawWaterFlow(game);
        }

        /// <summary>
        /// Writes several targets as PNG files into a folder three levels above the working
        /// directory, replacing files of the same name. The lights images are saved at the scratch
        /// target's size, so tempRenderTarget must exist. A null shadowTarget still creates an
        /// empty shadowTarget.png.
        /// </summary>
        public void OutputDebugTextures()
        {
            #region Lights debug
            Stream stream = File.Create("../../../lightsTarget.png");
            lightsTarget.SaveAsPng(stream, tempRenderTarget.Width, tempRenderTarget.Height);
            stream.Dispose();

            stream = File.Create("../../../lightMaskTarget.png");
            lightsMaskTarget.SaveAsPng(stream, tempRenderTarget.Width, tempRenderTarget.Height);
            stream.Dispose();
            #endregion
            #region Water debug
            stream = File.Create("../../../water.png");
            waterTarget.SaveAsPng(stream, waterTarget.Width, waterTarget.Height);
            stream.Dispose();
            stream = File.Create("../../../waterMask.png");
            waterTargetMask.SaveAsPng(stream, waterTargetMask.Width, waterTargetMask.Height);
            stream.Dispose();
            stream = File.Create("../../../waterFullRes.png");
            waterFullResTarget.SaveAsPng(stream, waterFullResTarget.Width, waterFullResTarget.Height);
            stream.Dispose();
            #endregion

            stream = File.Create("../../../shadowTarget.png");
            shadowTarget?.SaveAsPng(stream, tempRenderTarget.Width, tempRenderTarget.Height);
            stream.Dispose();

            stream = File.Create("../../../bloom.png");
            bloomTarget?.SaveAsPng(stream, bloomTarget.Width, bloomTarget.Height);
            stream.Dispose();

            stream = File.Create("../../../mainTarget.png");
            MainTarget?.SaveAsPng(stream, MainTarget.Width, MainTarget.Height);
            stream.Dispose();

            stream = File.Create("../../../temp.png");
            tempRenderTarget?.SaveAsPng(stream, tempRenderTarget.Width, tempRenderTarget.Height);
            stream.Dispose();

            stream = File.Create("../../../transition.png");
            transitionTarget?.SaveAsPng(stream, transitionTarget.Width, transitionTarget.Height);
            stream.Dispose();
        }

        /// <summary>
        /// Wraps MaskTexture with the lights mask as the mask, linear mask sampling, and an
        /// optional black clear.
        /// </summary>
        public static void MaskTextureAgainstLightsMask(Texture2D textureToDraw, RenderTarget2D outputTarget, BlendState blend, bool clearTarget, MaskAgainst maskAgainst, bool flipMask, bool countBAsTwoChannels)
        {
            Color? cc = null;
            if (clearTarget) cc = Color.Black;
            MaskTexture(textureToDraw, outputTarget, Instance.lightsMaskTarget, blend, cc, maskAgainst, flipMask, countBAsTwoChannels, true);
        }
        /// <summary>
        /// Draws through the mask effect, which gets both textures, the channel to mask against,
        /// the flip, and the sampling flags. It binds outputTarget unless that is null or disposed,
        /// in which case the drawing goes to whatever target is already bound. It begins and ends
        /// the shared batch, so it must not be called while that batch is open.
        /// </summary>
        public static void MaskTexture(Texture2D textureToDraw, RenderTarget2D outputTarget, Texture2D mask, BlendState blend, Color? clearColor, MaskAgainst maskAgainst, bool flipMask, bool countBAsTwoChannels, bool linearSampler, float scale = 1)
        {
            if (outputTarget != null && !outputTarget.IsDisposed)
                StaticGraphicsDevice.SetRenderTarget(outputTarget);
            if (clearColor != null)
                StaticGraphicsDevice.Clear((Color)clearColor);

            EffectMask.Parameters["Mask"].SetValue(mask);
            EffectMask.Parameters["Texture"].SetValue(textureToDraw);
            EffectMask.Parameters["FlipMask"].SetValue(flipMask);
            EffectMask.Parameters["SampleMaskLinear"].SetValue(linearSampler);
            EffectMask.Parameters["MaskAgainst"].SetValue((int)maskAgainst);
            EffectMask.Parameters["TreatBAsTwoTextures"].SetValue(countBAsTwoChannels);

            StaticSpriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: blend, effect: EffectMask);
            // The quad drawn is the mask texture centred on the output, with its origin at half of
            // textureToDraw's size. When both textures match the output size, for example both at
            // RenderSize, the quad covers the output exactly, and scale enlarges it about the
            // centre.
            StaticSpriteBatch.Draw(mask, (outputTarget == null ? RenderSize.ToVector2() : outputTarget.Bounds.Size.ToVector2()) * 0.5f, null, Color.White, 0, textureToDraw.Bounds.Size.ToVector2() * 0.5f, scale, SpriteEffects.None, 0);
            StaticSpriteBatch.End();
        }

        /// <summary>
        /// Clears uiBlurTarget even for full-map renders, so FinalDraw never composites a stale
        /// blurred layer. It draws in screen space with wrap sampling.
        /// </summary>
        private void DrawBlurLevelUI(GameTime gameTime, GameStateBase state, bool forFullMapRender)
        {
            GraphicsDevice.SetRenderTarget(uiBlurTarget);
            GraphicsDevice.Clear(Color.Transparent);

            if (forFullMapRender)
                return;

            SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointWrap);
            state.DrawBlurLevelOverlay(game);
            BaseGame.uiManager.DrawOverlays(game, UIRoot.OverlayLayers.Blurred);
            SpriteBatch.End();
        }

        /// <summary>
        /// Clears uiTarget first. The state, or the editors, draw with the camera transform, and
        /// overlays and UI roots draw in screen space. The screen-space batch is skipped while
        /// variable edit mode is on, and UI manager drawing is skipped while loading runs on
        /// another thread.
        /// </summary>
        private void DrawUI(GameTime gameTime, GameStateBase state, bool forFullMapRender)
        {
            GraphicsDevice.SetRenderTarget(uiTarget);
            GraphicsDevice.Clear(Color.Transparent);

            if (forFullMapRender)
                return;

            if (!game.ShouldDrawEditor())
            {
                SpriteBatch.Begin(transformMatrix: camera.GetTransformation(GraphicsDevice), sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointWrap);
                state.Draw(gameTime, game);
                SpriteBatch.End();
            }
            else
            {
                SpriteBatch.Begin(transformMatrix: camera.GetTransformation(GraphicsDevice), sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointWrap);
                game.DrawEditors();
                SpriteBatch.End();
            }

            if(!BaseGame.debugmanager.VariableEditMode)
            {
                SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointWrap);
                if(!game.ShouldDrawEditor())
                    state.DrawOverlay(game);
                if (!BaseGame.LoadingOnOtherThread)
                {
                    BaseGame.uiManager.DrawOverlays(game, UIRoot.OverlayLayers.AboveBlurred);
                    BaseGame.uiManager.Draw(game);
                    BaseGame.uiManager.DrawOverlays(game, UIRoot.OverlayLayers.AboveRoots);
                }
                game.DrawEditorOverlays();
                if (BaseGame.CameraPlaybackMode)
                    BaseGame.cameraPlaybackManager.DrawOverlay(game);
                SpriteBatch.End();
            }

            if (!forFullMapRender)
                game.DrawExtras(gameTime);
        }

        /// <summary>
        /// Composites the frame. mainTarget is drawn through the lighting effect into a target
        /// chosen by which later passes are active, optionally bloomed, then overlaid with
        /// post-game layers, the blurred UI, the UI and post-UI layers. It ends on the screen with
        /// transitions, the HD UI and the cursor.
        /// </summary>
        public void FinalDraw(RenderTarget2D finalTarget, GameStateBase state, bool forFullMapRender)
        {
            Rectangle finalScreenRect = new Rectangle(ScreenOffset.X, ScreenOffset.Y, ScreenSize.X, ScreenSize.Y);

            RenderTarget2D target;
            LUTPair lutPair = state.GetLUTPair();

            bool forceTargetNull = true;


            // Only darkness above 0.6 counts. darkness 0.8 gives a loss of 0.2; brightness 0.1
            // then gives clamp(0.1 - 0.2) × 4 = 0, and the loss gives 0.2 × 5 = 1, so the strength
            // is 1. darkness 0.5 with brightness 0.2 gives 0.8, and the brightness term alone tops
            // out at 1.2.
            float darknessLoss = MathHelper.Clamp(lutPair.darkness - 0.6f, 0, 1);
            float bloomStrength = MathHelper.Clamp(brightness - darknessLoss, 0, 0.3f) * 4;
            bloomStrength = Math.Max(bloomStrength, darknessLoss * 5);
            if (forFullMapRender) bloomStrength = 0;

            // Blur-circle transitions are drawn via transitionTarget and take precedence over
            // world blurring, so the two are never combined.
            bool transitioning = !forFullMapRender && (transition == Transitions.BlurCircleZoomOut || transition == Transitions.BlurCircleZoomIn || transition == Transitions.BlurCircleZoomBlack || transition == Transitions.BlurCircleGoddess || transition == Transitions.BlurCircleRootway || transition == Transitions.BlurCircleOuthouse);
            bool blurringWorld = Blurer.Active && !transitioning;

            if (blurringWorld)
                forceTargetNull = false;

            // The first destination follows priority: bloom needs the scratch target, then a blur
            // transition needs transitionTarget, then world blur needs blurTarget1, and otherwise
            // the lit world goes straight to finalTarget. A null finalTarget means the back
            // buffer.
            if (bloomStrength > 0 && BloomQuality > 0)
            {
                target = tempRenderTarget;
            }
            else if (transitioning)
            {
                target = transitionTarget;
            }
            else if (blurringWorld)
            {
                target = blurTarget1;
            }
            else target = finalTarget;

            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Black);

            EffectLighting.Parameters["LightTexture"].SetValue(lightsTarget);
            EffectLighting.Parameters["ShadowTexture"].SetValue(shadowTarget);
            EffectLighting.Parameters["LUTLerp"].SetValue(lutPair.lerp);
            EffectLighting.Parameters["LightningLerp"].SetValue(LightningFlash);
            // Daylight is bound on every frame as the default LUT. LUTA and LUTB are rebound only
            // when named, so a null name leaves the texture from an earlier frame in place.
            EffectLighting.Parameters["LUTDefault"].SetValue(SpriteSheets.GetSpriteFrame("Color Grading", "daylight").Texture);
            if (lutPair.LUTA != null)
                EffectLighting.Parameters["LUTA"].SetValue(SpriteSheets.GetSpriteFrame("Color Grading", lutPair.LUTA).Texture);
            if (lutPair.LUTB != null)
                EffectLighting.Parameters["LUTB"].SetValue(SpriteSheets.GetSpriteFrame("Color Grading", lutPair.LUTB).Texture);
            SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: samplerState, effect: EffectLighting);
            // When drawing to the back buffer the image goes at ScreenOffset and ScreenSize. Into
            // an intermediate target it fills that target's bounds, and the offset is dropped when
            // the world is blurred because blurTarget1 has no letterbox.
            Rectangle screenRectCorrectLocationForPostBlur = new(forceTargetNull ? ScreenOffset.X : 0, forceTargetNull ? ScreenOffset.Y : 0, target == null ? ScreenSize.X : target.Width, target == null ? ScreenSize.Y : target.Height);
            SpriteBatch.Draw(mainTarget, target == null ? screenRectCorrectLocationForPostBlur : target.Bounds, TintWorld);

            if (bloomStrength > 0 && BloomQuality > 0)
            {
                SpriteBatch.End();

                GraphicsDevice.SetRenderTarget(bloomTarget);
                GraphicsDevice.Clear(Color.Black);

                // Emission sprites feed bloom only when the scene is darker than 0.6, and only at
                // bloom quality 2 or more for black ones, with the same blend switching as in
                // DrawLighting.
                if (HasAddedActualEmissionSprite && BloomQuality > 0 && darknessLoss > 0)
                {
                    BlendState defbs = BlendState.Additive;
                    SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: defbs, samplerState: SamplerState.PointClamp);
                    foreach (var emission in EmissionSprites)
                    {
                        if (BloomQuality < 2 && emission.color == Color.Black)
                            continue;
                        if (emission.color == Color.Black && defbs == BlendState.Additive)
                        {
                            defbs = BlendState.AlphaBlend;
                            SpriteBatch.End();
                            SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: defbs, samplerState: SamplerState.PointClamp);
                        }
                        if (emission.color != Color.Black && defbs == BlendState.AlphaBlend)
                        {
                            defbs = BlendState.Additive;
                            SpriteBatch.End();
                            SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: defbs, samplerState: SamplerState.PointClamp);
                        }
                        SpriteFrame.DrawData emission2 = emission;
                        // Scales each sprite's colour towards black by the bloom strength. A
                        // strength of 0.5 turns (200,100,0) into (100,50,0). The copy keeps the
                        // stored sprite unchanged.
                        emission2.color = Color.Lerp(Color.Black, emission.color, bloomStrength);
                        emission2.Draw(true, emission2.BanFurtherEmission);
                    }
                    SpriteBatch.End();
                }

                EffectBloom.Parameters["power"].SetValue(bloomStrength);
                SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.Additive, samplerState: SamplerState.PointClamp, effect: EffectBloom);
                // The lit world from the scratch target is added on top of the emission through
                // the bloom effect, with power set to the bloom strength.
                SpriteBatch.Draw(target, Vector2.Zero, Color.White);
                SpriteBatch.End();

                // Blurs the bloom into mainTarget, so from here mainTarget holds the blurred glow
                // and the lit world is only in target.
                Blurer.GaussianBlur(game, lightEffect, SpriteBatch, GraphicsDevice, bloomTarget, mainTarget, 0.2f);

                // Adds the world and the glow into the next destination: blurTarget1,
                // transitionTarget, or the back buffer at the letterboxed rectangle. target is
                // then updated and a batch is left open so the steps below continue on it.
                GraphicsDevice.SetRenderTarget(blurringWorld ? blurTarget1 : transitioning ? transitionTarget : null);
                SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.Additive, samplerState: SamplerState.PointClamp);
                if (blurringWorld)
                {
                    SpriteBatch.Draw(target, new Rectangle(0, 0, blurTarget1.Width, blurTarget1.Height), Color.White);
                    SpriteBatch.Draw(mainTarget, new Rectangle(0, 0, blurTarget1.Width, blurTarget1.Height), Color.White);
                }
                else if (transitioning)
                {
                    SpriteBatch.Draw(target, new Rectangle(0, 0, transitionTarget.Width, transitionTarget.Height), Color.White);
                    SpriteBatch.Draw(mainTarget, new Rectangle(0, 0, transitionTarget.Width, transitionTarget.Height), Color.White);
                }
                else
                {
                    SpriteBatch.Draw(target, finalScreenRect, Color.White);
                    SpriteBatch.Draw(mainTarget, finalScreenRect, Color.White);
                }
                SpriteBatch.End();
                target = blurringWorld ? blurTarget1 : transitioning ? transitionTarget : null;
                SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp);
                BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawBloom);
            }

            // Post-main layers go onto target after the world and bloom, before the blurred UI.
            // When the list is not empty, the scissor rectangle limits them to the on-screen area.
            DrawRenderTargetList(postGameLayerTargets, new Rectangle(ScreenOffset, ScreenSize), target);

            SpriteBatch.End();

            // transitions
            if (transitioning)
            {
                BlurTransition(finalScreenRect);
            }
            else
            {
                // blur shit from the UI


                SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: samplerState);
                // When the world is blurred, target is blurTarget1, so the blurred UI fills it and
                // goes through the same blur. Otherwise the blurred UI is drawn at the letterboxed
                // rectangle.
                if (blurringWorld)
                    SpriteBatch.Draw(uiBlurTarget, new Rectangle(0, 0, target.Width, target.Height), Color.White);
                else
                    SpriteBatch.Draw(uiBlurTarget, finalScreenRect, Color.White);
                SpriteBatch.End();
            }

            if (blurringWorld && !forFullMapRender)
            {
                // Runs after the blurred UI layer has been added to blurTarget1, so the UI drawn
                // into uiBlurTarget gets the same blur as the world.
                Blurer.PauseBlur(game, lightEffect, SpriteBatch, GraphicsDevice, blurTarget1);
            }
            SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: samplerState);

            SpriteBatch.Draw(uiTarget, finalScreenRect, Color.White);
            if (DrawUITextTarget) SpriteBatch.Draw(uiTextTarget, finalScreenRect, Color.White);

            // Post-UI layers are drawn to finalTarget after the sharp UI, so they cover it.
            DrawRenderTargetList(postUILayerTargets, finalScreenRect, finalTarget);

            SpriteBatch.End();

            // Screen wipes use transitionValue from Update. Blur-circle transitions are excluded
            // because BlurTransition has already drawn them.
            if (transitionValue > 0 && !forFullMapRender && !transitioning)
            {
                effectTransition.Parameters["value"].SetValue(transitionValue);
                effectTransition.Parameters["direction"].SetValue(transitionDirection);

                effectTransition.CurrentTechnique.Passes[0].Apply();
                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, effectTransition);
                Rectangle finalScreenRectAccountingForOffsets = new Rectangle(ScreenOffset.X, ScreenOffset.Y, ScreenSize.X, ScreenSize.Y);
                switch (transition)
                {
                    case Transitions.Circle:
                        SpriteBatch.Draw(BaseGame.GetBackgroundTexture(BaseGame.GetBackgroundTextureIndex("transitionCircle", true)), finalScreenRectAccountingForOffsets, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
                        break;
                    case Transitions.Book:
                        SpriteBatch.Draw(BaseGame.GetBackgroundTexture(BaseGame.GetBackgroundTextureIndex("transitionBook", true)), finalScreenRectAccountingForOffsets, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
                        break;
                    case Transitions.Up:
                    case Transitions.Down:
                        // Up and Down share the vertical wipe texture; Down flips it on both axes.
                        SpriteBatch.Draw(BaseGame.GetBackgroundTexture(BaseGame.GetBackgroundTextureIndex("transitionV", true)), finalScreenRectAccountingForOffsets, null, Color.White, 0, Vector2.Zero, transition == Transitions.Down ? SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically : SpriteEffects.None, 0);
                        break;
                    default:
                        // Every other kind, including Left, Right and Instant, uses the horizontal
                        // wipe; Right flips it on both axes.
                        SpriteBatch.Draw(BaseGame.GetBackgroundTexture(BaseGame.GetBackgroundTextureIndex("transitionH", true)), finalScreenRectAccountingForOffsets, null, Color.White, 0, Vector2.Zero, transition == Transitions.Right ? SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically : SpriteEffects.None, 0);
                        break;
                }
                SpriteBatch.End();
            }

            UIManagerBase.Instance.HDDraw();

            // Drawn last and at screen resolution, so the cursor sits above every layer and is not
            // affected by the render scaling.
            BaseGame.DrawMouseCursor(game, false); // ONLY Mouse Cursor that draws at screen resolution

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.GameDraw, ReportSection.DrawFinal);
        }

        /// <summary>
        /// Draws transitionTarget to the back buffer through the blur-transition effect, with the
        /// settings for the active kind.
        /// </summary>
        private void BlurTransition(Rectangle finalScreenRect)
        {
            GraphicsDevice.SetRenderTarget(null);

            // Runs a curve through each half. Going out, 1 - cos(lerp × π/2) rises from 0 at lerp
            // 0 to 1 at lerp 1. Coming back, with the direction flipped, -1 + cos((2 - lerp) ×
            // π/2) goes from -1 at lerp 1 to 0 at lerp 2.
            effectBlurTransition.Parameters["value"].SetValue(transitionDirection ? -1 + (float)Math.Sin(MathHelper.PiOver2 + (-2 + TransitionLerp) * -MathHelper.PiOver2) : 1 - (float)Math.Sin(MathHelper.PiOver2 + TransitionLerp * MathHelper.PiOver2));
            effectBlurTransition.Parameters["OtherTexture"].SetValue(SpriteSheets.GetSpriteFrame("FullScreens", "Haze").Texture);
            effectBlurTransition.Parameters["twister"].SetValue(false);

            // The kinds differ in zoom direction per half, in whether they pass through black or
            // fade, and in their spin and zoom multipliers. twister is reset to false above each
            // frame, so only Outhouse turns it on.
            switch (transition)
            {
                case Transitions.BlurCircleZoomBlack:
                    effectBlurTransition.Parameters["zoomIn"].SetValue(TransitionLerp < 1);
                    effectBlurTransition.Parameters["zoomOut"].SetValue(TransitionLerp >= 1);
                    effectBlurTransition.Parameters["toBlack"].SetValue(true);
                    effectBlurTransition.Parameters["fadeOut"].SetValue(false);
                    effectBlurTransition.Parameters["spinMultiplier"].SetValue(4f);
                    effectBlurTransition.Parameters["zoomMultiplier"].SetValue(4f);
                    break;
                case Transitions.BlurCircleZoomIn:
                    effectBlurTransition.Parameters["zoomIn"].SetValue(true);
                    effectBlurTransition.Parameters["zoomOut"].SetValue(false);
                    effectBlurTransition.Parameters["toBlack"].SetValue(false);
                    effectBlurTransition.Parameters["fadeOut"].SetValue(false);
                    effectBlurTransition.Parameters["spinMultiplier"].SetValue(1f);
                    effectBlurTransition.Parameters["zoomMultiplier"].SetValue(1f);
                    break;
                case Transitions.BlurCircleOuthouse:
                    effectBlurTransition.Parameters["zoomIn"].SetValue(TransitionLerp < 1);
                    effectBlurTransition.Parameters["zoomOut"].SetValue(TransitionLerp >= 1);
                    effectBlurTransition.Parameters["toBlack"].SetValue(true);
                    effectBlurTransition.Parameters["fadeOut"].SetValue(true);
                    effectBlurTransition.Parameters["spinMultiplier"].SetValue(4f);
                    effectBlurTransition.Parameters["zoomMultiplier"].SetValue(1f);
                    effectBlurTransition.Parameters["twister"].SetValue(true);
                    break;
                case Transitions.BlurCircleZoomOut:
                    effectBlurTransition.Parameters["zoomIn"].SetValue(false);
                    effectBlurTransition.Parameters["zoomOut"].SetValue(true);
                    effectBlurTransition.Parameters["toBlack"].SetValue(false);
                    effectBlurTransition.Parameters["fadeOut"].SetValue(false);
                    effectBlurTransition.Parameters["spinMultiplier"].SetValue(1f);
                    effectBlurTransition.Parameters["zoomMultiplier"].SetValue(1f);
                    break;
                case Transitions.BlurCircleGoddess:
                    effectBlurTransition.Parameters["zoomIn"].SetValue(TransitionLerp >= 1);
                    effectBlurTransition.Parameters["zoomOut"].SetValue(TransitionLerp < 1);
                    effectBlurTransition.Parameters["toBlack"].SetValue(false);
                    effectBlurTransition.Parameters["fadeOut"].SetValue(false);
                    effectBlurTransition.Parameters["spinMultiplier"].SetValue(1f);
                    effectBlurTransition.Parameters["zoomMultiplier"].SetValue(1f);
                    break;
                case Transitions.BlurCircleRootway:
                    effectBlurTransition.Parameters["zoomIn"].SetValue(TransitionLerp < 1);
                    effectBlurTransition.Parameters["zoomOut"].SetValue(TransitionLerp >= 1);
                    effectBlurTransition.Parameters["toBlack"].SetValue(true);
                    effectBlurTransition.Parameters["fadeOut"].SetValue(true);
                    effectBlurTransition.Parameters["spinMultiplier"].SetValue(0f);
                    effectBlurTransition.Parameters["zoomMultiplier"].SetValue(0.5f);
                    break;
            }

            SpriteBatch.Begin(transformMatrix: null, sortMode: SpriteSortMode.Deferred, effect: effectBlurTransition, blendState: BlendState.AlphaBlend, samplerState: samplerState);
            SpriteBatch.Draw(transitionTarget, finalScreenRect,
                Color.White);
            SpriteBatch.End();
        }

        #region Rendering Static Operations
        /// <summary>
        /// Stores the texture passed to the lighting effect each frame. A null value is passed to
        /// the effect as given.
        /// </summary>
        public static void SetShadowOverlay(Texture2D target)
        {
            Instance.shadowTarget = target;
        }

        /// <summary>
        /// One static slot. A second SetRenderTargetAndStoreCurrent before
        /// RestorePreviousRenderTarget overwrites the first saved binding, so the pair does not
        /// nest.
        /// </summary>
        static RenderTargetBinding[] renderTargetBinding_temp;
        /// <summary>
        /// Saves the current bindings, reusing the array unless the bound target count changed, and
        /// binds the new target. A null target binds the back buffer.
        /// </summary>
        public static void SetRenderTargetAndStoreCurrent(RenderTarget2D andSetNewRenderTarget)
        {
            if (renderTargetBinding_temp == null || renderTargetBinding_temp.Length != StaticGraphicsDevice.RenderTargetCount)
                renderTargetBinding_temp = new RenderTargetBinding[StaticGraphicsDevice.RenderTargetCount];
            StaticGraphicsDevice.GetRenderTargets(renderTargetBinding_temp);
            StaticGraphicsDevice.SetRenderTarget(andSetNewRenderTarget);
        }

        /// <summary>
        /// Rebinds whatever the last SetRenderTargetAndStoreCurrent saved.
        /// </summary>
        public static void RestorePreviousRenderTarget()
        {
            StaticGraphicsDevice.SetRenderTargets(renderTargetBinding_temp);
        }

        /// <summary>
        /// Begins without ending, so the batch must be closed. It clears the recorded palette swap
        /// but not CurrentEffect.
        /// </summary>
        public static void StartSpriteBatch(bool useCameraTransform, SpriteBatch spriteBatch = null)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation());
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp);
            Instance.LivePaletteSwapInstance = null;
        }

        /// <summary>
        /// Ends the open batch unless told not to, then begins a plain alpha-blend batch with the
        /// scissor rasterizer, with or without the camera, and marks no effect or palette swap as
        /// active.
        /// </summary>
        public static void RestartSpriteBatch(bool useCameraTransform, SpriteBatch spriteBatch = null, BlendState blendState = null, bool endExistingSpriteBatch = true)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            if (endExistingSpriteBatch) spriteBatch.End();
            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: blendState != null ? blendState : BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, rasterizerState: BaseGame.scissorTestState, transformMatrix: camera.GetTransformation());
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: blendState != null ? blendState : BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, rasterizerState: BaseGame.scissorTestState);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        /// <summary>
        /// The restart helpers end the batch before setting parameters. In deferred mode queued
        /// sprites are drawn when End flushes them, so ending first keeps earlier sprites on the
        /// old parameters and later ones on the new.
        /// </summary>
        public static void RestartSpriteBatch_Door(float lerp, SpriteFrame frame, bool useCameraTransform, bool leftHinge, bool rightHinge, SpriteBatch spriteBatch = null)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            spriteBatch.End();

            // The shader gets raw pixel sizes and positions here, not 0 to 1 fractions.
            EffectDoor.Parameters["open"].SetValue(lerp);
            EffectDoor.Parameters["texSize"].SetValue(frame.Texture.Bounds.Size.ToVector2());
            EffectDoor.Parameters["sourcePos"].SetValue(frame.Frame.Location.ToVector2());
            EffectDoor.Parameters["sourceSize"].SetValue(frame.Frame.Size.ToVector2());
            EffectDoor.Parameters["leftHinge"].SetValue(leftHinge);
            EffectDoor.Parameters["rightHinge"].SetValue(rightHinge);

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectDoor);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectDoor);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        /// <summary>
        /// Begins with EffectSolidColor and sets no parameter, so the effect keeps whatever values
        /// were set on it last.
        /// </summary>
        public static void RestartSpriteBatch_SolidColor(bool useCameraTransform, SpriteBatch spriteBatch = null, bool endPreviousBatch = true)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            if (endPreviousBatch) spriteBatch.End();

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectSolidColor);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectSolidColor);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        public static void RestartSpriteBatch_WaterBob(bool useCameraTransform, float time, Rectangle source, Texture2D texture, float additionalSink, SpriteBatch spriteBatch = null)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            spriteBatch.End();

            // Converts the source rectangle to 0 to 1 texture coordinates. A (32,64,16,16) source
            // in a 128x128 texture gives (0.25, 0.5, 0.125, 0.125).
            Vector4 vibSource = new Vector4((float)source.X / texture.Width, (float)source.Y / texture.Height, (float)source.Width / texture.Width, (float)source.Height / texture.Height);
            EffectWaterBob.Parameters["source"].SetValue(vibSource);
            EffectWaterBob.Parameters["textureHeight"].SetValue((float)texture.Height);
            EffectWaterBob.Parameters["time"].SetValue(time);
            EffectWaterBob.Parameters["sink"].SetValue(additionalSink);

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectWaterBob);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectWaterBob);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        public static void RestartSpriteBatch_Banshee(float time, float waveAmount, float frequency, int sourceWidth, int sourceY, Point textureSize, bool useCameraTransform, SpriteBatch spriteBatch = null)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            spriteBatch.End();

            EffectBanshee.Parameters["time"].SetValue(time);
            // The wave amount is scaled by the frame's share of the texture width. 0.5 with a
            // 32-pixel frame in a 256-pixel texture gives 0.0625, and sourceY is turned into a
            // fraction of the height in the same way.
            float widthRatio = (float)sourceWidth / textureSize.X;
            EffectBanshee.Parameters["wave"].SetValue(waveAmount * widthRatio);
            EffectBanshee.Parameters["frequency"].SetValue(frequency);
            EffectBanshee.Parameters["sourceY"].SetValue((float)sourceY / textureSize.Y);

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectBanshee);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectBanshee);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        public static void RestartSpriteBatch_TreeSway(float sway, int sourceWidth, int sourceHeight, int sourceX, int sourceY, Point textureSize, bool useCameraTransform, SpriteBatch spriteBatch = null)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            spriteBatch.End();

            // Unlike the water-bob and banshee helpers, the tree sway gets pixel values and the
            // texture size, not normalised coordinates.
            EffectTreeSway.Parameters["sourceSize"].SetValue(new Vector2(sourceWidth, sourceHeight));
            EffectTreeSway.Parameters["sourcePos"].SetValue(new Vector2(sourceX, sourceY));
            EffectTreeSway.Parameters["texSize"].SetValue(textureSize.ToVector2());
            EffectTreeSway.Parameters["sway"].SetValue(sway);

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectTreeSway);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectTreeSway);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        public static void RestartSpriteBatch_Outline(Color outlineColor, bool solidFlash, Texture2D texture, bool useCameraTransform, SpriteBatch spriteBatch = null, bool antiAlias = false)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            spriteBatch.End();

            // The texture size is passed so the shader can work out the size of one texel when it
            // samples neighbouring pixels.
            EffectOutline.Parameters["textureSize"].SetValue(new Vector2(texture.Width, texture.Height));
            EffectOutline.Parameters["outlineColor"].SetValue(outlineColor.ToVector4());
            EffectOutline.Parameters["solidFlash"].SetValue(solidFlash);
            EffectOutline.Parameters["antiAlias"].SetValue(antiAlias);

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectOutline);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectOutline);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        public static void RestartSpriteBatch_CookingSquish(Rectangle source, Texture2D texture, float position, float amount, bool useCameraTransform, SpriteBatch spriteBatch = null, bool antiAlias = false)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            spriteBatch.End();

            EffectCookingSquish.Parameters["textureSize"].SetValue(new Vector2(texture.Width, texture.Height));
            EffectCookingSquish.Parameters["sourcePosition"].SetValue(source.Location.ToVector2());
            EffectCookingSquish.Parameters["sourceSize"].SetValue(source.Size.ToVector2());
            EffectCookingSquish.Parameters["bendPosition"].SetValue(position);
            EffectCookingSquish.Parameters["bendAmount"].SetValue(amount);

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, transformMatrix: camera.GetTransformation(), effect: EffectCookingSquish);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, effect: EffectCookingSquish);
            Instance.LivePaletteSwapInstance = null;
            CurrentEffect = default;
        }

        /// <summary>
        /// Sets the palette-swap parameters only when paletteSwap is given, and disables the swap
        /// otherwise. Dissolve settings apply when dissolveValue is above 0, in which case
        /// dissolveFrame must not be null. CurrentEffect records every argument so other code can
        /// see them.
        /// </summary>
        public static void RestartSpriteBatch_PaletteSwap(PaletteSwapInstance paletteSwap, bool useCameraTransform, SpriteBatch spriteBatch = null, bool outline = false, Color? outlineColor = null, Vector2? textureSize = null, bool endExistingSpritebatch = true, float dissolveValue = 0, int dissolveId = 0, int dissolveColorSet = 0, SpriteFrame dissolveFrame = null)
        {
            if (spriteBatch == null) spriteBatch = Instance.SpriteBatch;
            if (endExistingSpritebatch) spriteBatch.End();

            if (paletteSwap != null)
            {
                EffectPaletteSwap.Parameters["enablePaletteSwap"].SetValue(true);
                EffectPaletteSwap.Parameters["LUT"].SetValue(paletteSwap.Texture);
                EffectPaletteSwap.Parameters["outline"].SetValue(outline);
                EffectPaletteSwap.Parameters["outlineColor"].SetValue(outlineColor != null ? ((Color)outlineColor).ToVector4() : Color.Transparent.ToVector4());
                // A null texture size passes (1,1).
                EffectPaletteSwap.Parameters["textureSize"].SetValue(textureSize != null ? (Vector2)textureSize : Vector2.One);
            }
            else EffectPaletteSwap.Parameters["enablePaletteSwap"].SetValue(false);

            if (dissolveValue > 0)
            {
                EffectPaletteSwap.Parameters["dissolve_value"].SetValue(dissolveValue);
                // Both sizes are fractions: the frame's share of its own texture, and the frame
                // measured against the dissolve texture. A 32-pixel frame against a 128-pixel
                // dissolve texture gives 0.25.
                EffectPaletteSwap.Parameters["dissolve_spriteSize"].SetValue(dissolveFrame.Frame.Size.ToVector2() / dissolveFrame.Texture.Bounds.Size.ToVector2());
                Vector2 dissolveTex = SpriteSheets.GetSpriteFrame("FullScreens", "Dissolve64").Texture.Bounds.Size.ToVector2();
                EffectPaletteSwap.Parameters["dissolve_scale"].SetValue(dissolveFrame.Frame.Size.ToVector2() / dissolveTex);
                // A per-id offset into the dissolve texture: id 10 gives (0.5, 7.3).
                EffectPaletteSwap.Parameters["dissolve_randomOffset"].SetValue(new Vector2(dissolveId * 0.05f, dissolveId * 0.73f));
                EffectPaletteSwap.Parameters["dissolve_colorSet"].SetValue((float)dissolveColorSet);
            }
            else
            {
                // With no dissolve only the value is reset to 0, and the other dissolve parameters
                // keep their last values.
                EffectPaletteSwap.Parameters["dissolve_value"].SetValue(dissolveValue);
            }

            if (useCameraTransform)
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, rasterizerState: BaseGame.scissorTestState, transformMatrix: camera.GetTransformation(), effect: EffectPaletteSwap);
            else
                spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend, samplerState: SamplerState.PointClamp, rasterizerState: BaseGame.scissorTestState, effect: EffectPaletteSwap);
            Instance.LivePaletteSwapInstance = null;
            // Recorded as Dissolve on every call, even with no palette swap or with a dissolve
            // value of 0.
            CurrentEffect = new() { Effect = CurrentEffectData.Effects.Dissolve, DissolveOutline = outline, DissolveOutlineColor = outlineColor, DissolveTextureSize = textureSize, DissolveValue = dissolveValue, DissolveId = dissolveId, DissolveColorSet = dissolveColorSet, DissolveFrame = dissolveFrame };
        }

        /// <summary>
        /// Returns without touching the batch when paletteSwap equals the recorded live instance.
        /// Otherwise it records it and restarts the batch with or without the swap, which assumes a
        /// batch is open to end.
        /// </summary>
        public static void ToggleSpriteBatch_PaletteSwap(PaletteSwapInstance paletteSwap, bool useCameraTransform)
        {
            if (paletteSwap == Instance.LivePaletteSwapInstance)
                return;
            Instance.LivePaletteSwapInstance = paletteSwap;
            if (paletteSwap == null)
                RestartSpriteBatch(useCameraTransform);
            else
                RestartSpriteBatch_PaletteSwap(paletteSwap, useCameraTransform, null, false, null, null);
        }

        /// <summary>
        /// Expects an open batch on entry and leaves one open with the default sampler. It restarts
        /// the batch on the first layer and whenever a layer's sampler differs from the previous
        /// one, rebinding target and clipping to the on-screen area. An empty list leaves the
        /// caller's batch untouched.
        /// </summary>
        private void DrawRenderTargetList(List<RenderLayer> list, Rectangle screenRect, RenderTarget2D target)
        {
            if (list.Count == 0) return;
            SamplerState ss = samplerState;
            bool first = true;
            foreach (var pgr in list)
            {
                RenderLayer cpgr = pgr;
                if (first || ss != cpgr.samplerState)
                {
                    ss = cpgr.samplerState;
                    SpriteBatch.End();
                    GraphicsDevice.SetRenderTarget(target);
                    SpriteBatch.Begin(samplerState: ss, sortMode: SpriteSortMode.Deferred, rasterizerState: BaseGame.scissorTestState);
                    GraphicsDevice.ScissorRectangle = new Rectangle(ScreenOffset.X, ScreenOffset.Y, ScreenSize.X, ScreenSize.Y);
                    first = false;
                }
                if (cpgr.borderColor != null)
                    game.DrawColoredRectangle(screenRect, (Color)cpgr.borderColor);
                // Stretches the layer to fill screenRect, then applies its own scale. A 640x360
                // layer in a 1920x1080 rectangle at scale 1 gets 3x. The layer is centred and its
                // offset moves the origin, so a positive offset shifts the image left and up.
                Vector2 imageScale = screenRect.Size.ToVector2() / cpgr.renderTarget.Bounds.Size.ToVector2() * cpgr.scale;
                SpriteBatch.Draw(cpgr.renderTarget, screenRect.Center.ToVector2(), null, Color.White * cpgr.alpha, 0, cpgr.renderTarget.Bounds.Center.ToVector2() + cpgr.offset, imageScale, default, default);
            }
            SpriteBatch.End();
            SpriteBatch.Begin(samplerState: samplerState, sortMode: SpriteSortMode.Deferred);
        }

        /// <summary>Define a texture to draw after the world has been drawn. Will respect the state of UI/Water boxes.</summary>
        /// <param name="target">The texture you want to draw.</param>
        /// <param name="state">The SamplerState of the texture (interpolation method).</param>
        /// <param name="scale">Scale of the texture from the center.</param>
        /// <param name="offset">How much to shift the render target on the screen.</param>
        /// <param name="borderColor">If set, draws a rectangle behind the render target that fills in what would otherwise be transparent parts of the screen.</param>
        public void AddPostMainLayer(RenderTarget2D target, SamplerState state, float scale, Vector2 offset, float alpha, Color? borderColor = null)
        {
            // The list is cleared after every drawn frame, so a layer has to be added again each
            // frame it should appear.
            postGameLayerTargets.Add(new() { renderTarget = target, samplerState = state, scale = scale, offset = offset, alpha = alpha, borderColor = borderColor });
        }
        /// <summary>
        /// Post-UI layers are fully opaque with no border, and are also cleared after each frame.
        /// </summary>
        public void AddPostUILayer(RenderTarget2D target, SamplerState state, float scale, Vector2 offset)
        {
            postUILayerTargets.Add(new() { renderTarget = target, samplerState = state, scale = scale, offset = offset, alpha = 1 });
        }
        /// <summary>
        /// One queued layer: target, sampler, scale about the centre, origin offset, opacity and an
        /// optional backing colour.
        /// </summary>
        private struct RenderLayer
        {
            public RenderTarget2D renderTarget;
            public float scale;
            public float alpha;
            public Vector2 offset;
            public SamplerState samplerState;
            public Color? borderColor;
        }

        private List<RenderLayer> postGameLayerTargets;
        private List<RenderLayer> postUILayerTargets;

        private bool transitionDirection;
        private float transitionLerp = 0f;
        private float transitionValue;

        /// <summary>
        /// Releases the hold at lerp 1. If called before the lerp reaches 1, the hold is skipped:
        /// the lerp stops at 1 for one update and then continues.
        /// </summary>
        public void FinishTransition()
        {
            transitionContinueFromBlack = true;
        }

        private float transitionWaitWhileBlack = 0f;
        private bool transitionContinueFromBlack = false;

        /// <summary>
        /// Per-update lerp step. At the default 0.015, reaching 1 takes 67 updates and the whole
        /// transition about 134 updates plus any hold.
        /// </summary>
        private float transitionSpeed = 0.015f;
        private const float DefaultTransitionSpeed = 0.015f;
        private Easings transitionEasing = Easings.EaseStart;

        private Transitions transition = Transitions.None;
        /// <summary>
        /// Kind of the most recent Transition call, kept after the transition ends.
        /// LastTransitionWasBlurTransition reads it.
        /// </summary>
        private Transitions lastTransition = Transitions.None;

        /// <summary>Screen wipe transition effect.</summary>
        public enum Transitions { None, Left, Right, Up, Down, Circle, Book, Instant,
            BlurCircleZoomIn, BlurCircleZoomOut, BlurCircleZoomBlack, BlurCircleRootway, BlurCircleGoddess, BlurCircleOuthouse
        }
        /// <summary>Timing function to apply to the transition. Note that most easing functions will remove the jerkiness of noticeable frame stepping.</summary>
        public enum Easings { None, EaseStart, EaseEnd, EaseBoth }

        /// <summary>
        /// Starts a transition from the beginning, even if one is already running: the lerp,
        /// direction and hold state are reset. MidTransitionAction is not changed.
        /// </summary>
        public void Transition(Transitions transition, Easings easing)
        {
            // Instant reaches 1 in a single update. ZoomBlack and Goddess move at 0.0025, so 400
            // updates to 1 without skips. Rootway uses the default speed.
            if (transition == Transitions.Instant)
                transitionSpeed = 1;
            else if (transition == Transitions.BlurCircleZoomBlack)
                transitionSpeed = 0.0025f;
            else if (transition == Transitions.BlurCircleGoddess)
                transitionSpeed = 0.0025f;
            else if (transition == Transitions.BlurCircleZoomIn || transition == Transitions.BlurCircleZoomOut || transition == Transitions.BlurCircleOuthouse)
                transitionSpeed = 0.005f;
            else
                transitionSpeed = DefaultTransitionSpeed;

            // The remap to Circle happens after the speed is chosen, so a remapped ZoomBlack still
            // moves at 0.0025.
            if (NoWarping)
            {
                switch (transition)
                {
                    case Transitions.BlurCircleZoomIn:
                    case Transitions.BlurCircleZoomOut:
                    case Transitions.BlurCircleZoomBlack:
                    case Transitions.BlurCircleRootway:
                    case Transitions.BlurCircleGoddess:
                    case Transitions.BlurCircleOuthouse:
                        transition = Transitions.Circle;
                        break;
                }
            }

            this.transition = transition;
            transitionEasing = easing;
            transitionDirection = false;
            transitionLerp = 0;
            transitionWaitWhileBlack = 0;
            transitionContinueFromBlack = false;
            lastTransition = transition;
        }

        public void SkipToMidTransition()
        {
            transitionLerp = 1;
        }

        #endregion

        /// <summary>
        /// Snapshot of the dissolve arguments from the last RestartSpriteBatch_PaletteSwap call.
        /// The other restart helpers set it back to the default, which is None.
        /// </summary>
        public struct CurrentEffectData
        {
            public Effects Effect;
            public bool DissolveOutline;
            public Color? DissolveOutlineColor;
            public Vector2? DissolveTextureSize;
            public float DissolveValue;
            public int DissolveId;
            public int DissolveColorSet;
            public SpriteFrame DissolveFrame;

            public enum Effects
            {
                None,
                Dissolve,
            }
        }
        public static CurrentEffectData CurrentEffect { get; private set; }

        #region DrawHelpers

        /// <summary>
        /// Colour channel of the mask that the mask effect reads, passed as 0, 1 or 2.
        /// </summary>
        public enum MaskAgainst { R, G, B }

        /// <summary>
        /// A null frame is ignored. The sprite uses the frame's own origin and no rotation, and the
        /// list is cleared after each drawn frame.
        /// </summary>
        public static void AddLightingMaskSprite(SpriteFrame frame, Rectangle location, SpriteEffects spriteEffect, Color color)
        {
            if (frame != null)
                Instance.LightingMaskSprites.Add(new SpriteFrame.DrawData(frame, location, color, 0, frame.Origin, spriteEffect, null, false, null, false, null));
        }

        private void ScreenshotThing()
        {
        }

        /// <summary>
        /// Stretches the shared blank texture over dest in the given colour. StaticSpriteBatch must
        /// already be open.
        /// </summary>
        public static void DrawColoredRectangle(Rectangle dest, Color color)
        {
            StaticSpriteBatch.Draw(BaseGame.blank, dest, color);
        }
        #endregion
    }
}
