/*
 * Loads the renderer's and UILabel's effects on a real GraphicsDevice and checks them in two ways.
 * WithLoadedGame supplies the sprite frames UILabel needs, makes a game and its device, loads the
 * effects and hands the game to the test. The first test runs the Renderer methods that set
 * parameters themselves and checks a few values they leave behind. It then sets the remaining
 * parameters through Set, which picks the SetValue overload by the value's runtime type and reads
 * each value back. The second test draws one known 4×4 texture through each effect and compares
 * every pixel drawn.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The effects the program loads are the placeholders that stubs/EffectPlaceholders writes into the
    /// output's Content folder at build time. These tests load them as the program does, on a real
    /// GraphicsDevice (run under Xvfb, e.g. xvfb-run -a dotnet test), and check that every parameter
    /// the code sets takes the value type the code gives it and that a placeholder draws the texture.
    /// </summary>
    public class EffectTests
    {
        private sealed class EffectTestGame : BaseGame
        {
            // The default loads the test game's sprite list; none is needed here.
            protected override void GameSpecificInit() { }
        }

        /// <summary>Creates the game and its GraphicsDevice, then loads as BaseGame does: Renderer.Load and UILabel.Load.</summary>
        private static void WithLoadedGame(Action<EffectTestGame> test)
        {
            Games.ForgetEarlierGame();
            // UILabel's statics look up these two frames, which the game's sprite sheets provide.
            SpriteSheets.SpritesByName ??= new Dictionary<string, Dictionary<string, SpriteFrame>>();
            // The sheet is created only when missing, and TryAdd skips frames already present, so
            // frames left by an earlier test are kept and repeated runs never throw on a duplicate
            // key.
            if (!SpriteSheets.SpritesByName.ContainsKey("Pixel"))
                SpriteSheets.SpritesByName["Pixel"] = new Dictionary<string, SpriteFrame>();
            SpriteSheets.SpritesByName["Pixel"].TryAdd("Pixel", new SpriteFrame());
            SpriteSheets.SpritesByName["Pixel"].TryAdd("DoublePixel", new SpriteFrame());

            // The device is created directly through IGraphicsDeviceManager.CreateDevice, so
            // GraphicsDevice exists without running the game loop.
            EffectTestGame game = Games.Keep(new EffectTestGame());
            ((IGraphicsDeviceManager)BaseGame.graphics).CreateDevice();
            // Both loads build effects from game.Content, and effects need the device created just
            // above.
            game.renderer.Load(game.Content);
            UILabel.Load(game.Content);
            test(game);
        }

        [Fact]
        public void EveryParameterTheCodeSetsTakesTheCodesValueType()
        {
            WithLoadedGame(game =>
            {
                Renderer renderer = game.renderer;
                GraphicsDevice device = game.GraphicsDevice;
                using Texture2D texture = SolidTexture(device, 8, 4, Color.White);
                using RenderTarget2D target = new RenderTarget2D(device, 8, 4);

                // Code paths that set parameters themselves.
                using (RenderTarget2D blurSource = new RenderTarget2D(device, Renderer.RenderSize.X, Renderer.RenderSize.Y))
                using (RenderTarget2D blurOutput = new RenderTarget2D(device, Renderer.RenderSize.X, Renderer.RenderSize.Y))
                    Blurer.GaussianBlur(game, PrivateEffect(renderer, "lightEffect"), renderer.SpriteBatch, device, blurSource, blurOutput, 0.2f);
                // GaussianBlur works through lightEffect, so this checks which technique is left
                // selected after the blur.
                Assert.Equal("Technique1", PrivateEffect(renderer, "lightEffect").CurrentTechnique.Name);

                // The enum value MaskAgainst.G reaches the shader as the int 1, and FlipMask reads
                // back as a bool, so both kept the types the method gave them.
                Renderer.MaskTexture(texture, target, texture, BlendState.Opaque, Color.Black, Renderer.MaskAgainst.G, true, false, true);
                Assert.Equal(1, Renderer.EffectMask.Parameters["MaskAgainst"].GetValueInt32());
                Assert.True(Renderer.EffectMask.Parameters["FlipMask"].GetValueBoolean());

                // The RestartSpriteBatch_ calls are made between a Begin and an End of the
                // renderer's SpriteBatch with the 8×4 target bound; setting the target to null
                // afterwards returns drawing to the back buffer.
                device.SetRenderTarget(target);
                renderer.SpriteBatch.Begin();
                Renderer.RestartSpriteBatch_WaterBob(false, 1.5f, new Rectangle(0, 0, 4, 4), texture, 2f);
                Renderer.RestartSpriteBatch_Banshee(1f, 2f, 3f, 4, 1, new Point(8, 4), false);
                Renderer.RestartSpriteBatch_TreeSway(0.5f, 4, 4, 2, 0, new Point(8, 4), false);
                Renderer.RestartSpriteBatch_Outline(Color.Red, true, texture, false, null, true);
                Renderer.RestartSpriteBatch_CookingSquish(new Rectangle(1, 1, 2, 2), texture, 0.5f, 0.25f, false);
                Renderer.RestartSpriteBatch_SolidColor(false);
                Renderer.RestartSpriteBatch_PaletteSwap(null, false);
                renderer.SpriteBatch.End();
                device.SetRenderTarget(null);
                // The texture is 8 by 4, so WaterBob's textureHeight reads 4 and Outline's
                // textureSize reads (8, 4); PaletteSwap, called with null and false, leaves
                // enablePaletteSwap off.
                Assert.Equal(4f, Renderer.EffectWaterBob.Parameters["textureHeight"].GetValueSingle());
                Assert.Equal(new Vector2(8, 4), Renderer.EffectOutline.Parameters["textureSize"].GetValueVector2());
                Assert.False(Renderer.EffectPaletteSwap.Parameters["enablePaletteSwap"].GetValueBoolean());

                // The rest are set inside larger draw methods; set them here with the types the code gives.
                Set(Renderer.EffectHaze, ("HazeIntensity", 0.5f), ("BlizzardIntensity", 0.25f), ("Brightness", 0.1f), ("Time", 2f), ("SlowTime", 0.5f),
                    ("WindDirection", -90f), ("HazeCoordOffset", new Vector2(0.1f, 0.2f)), ("HazeTexture", texture));
                // RenderTarget2D derives from Texture2D, so the target goes through Set's
                // Texture2D case just as a plain texture does.
                Set(Renderer.EffectWater, ("Time", 1f), ("DisplaceTexture", target), ("MaskTexture", target), ("FloatersTexture", target),
                    ("HazeCoordOffset", new Vector2(0.3f, 0.4f)));
                Set(Renderer.EffectLighting, ("LightTexture", target), ("ShadowTexture", texture), ("LUTLerp", 0.5f), ("LightningLerp", 0.75f),
                    ("LUTDefault", texture), ("LUTA", texture), ("LUTB", texture));
                Set(Renderer.EffectBloom, ("power", 0.8f));
                Set(PrivateEffect(renderer, "effectTransition"), ("value", 0.5f), ("direction", true));
                // Applying the first pass pushes the values just set into the device state, one
                // step past SetValue and reading them back.
                PrivateEffect(renderer, "effectTransition").CurrentTechnique.Passes[0].Apply();
                // value is set to -0.5 here, so a negative float must also read back unchanged.
                Set(PrivateEffect(renderer, "effectBlurTransition"), ("value", -0.5f), ("OtherTexture", texture), ("twister", true), ("zoomIn", true),
                    ("zoomOut", false), ("toBlack", true), ("fadeOut", false), ("spinMultiplier", 4f), ("zoomMultiplier", 0.5f));
                Set(Renderer.EffectDoor, ("open", 0.5f), ("texSize", new Vector2(8, 4)), ("sourcePos", new Vector2(1, 2)), ("sourceSize", new Vector2(3, 4)),
                    ("leftHinge", true), ("rightHinge", false));
                // Set has no case for Color, so outlineColor is passed as a Vector4;
                // Color.Red.ToVector4() gives (1, 0, 0, 1).
                Set(Renderer.EffectPaletteSwap, ("DissolveTexture", texture), ("enablePaletteSwap", true), ("LUT", texture), ("outline", true),
                    ("outlineColor", Color.Red.ToVector4()), ("textureSize", new Vector2(8, 4)), ("dissolve_value", 0.5f),
                    ("dissolve_spriteSize", new Vector2(0.5f, 1f)), ("dissolve_scale", new Vector2(2f, 1f)), ("dissolve_randomOffset", new Vector2(0.5f, 7.3f)),
                    ("dissolve_colorSet", 2f));
                // pixel is one texel of a 256×128 texture in texture coordinates: (1/256, 1/128) =
                // (0.00390625, 0.0078125).
                Set(UILabel.effect, ("pixel", new Vector2(1f / 256, 1f / 128)), ("antiAliasValue", 0.5f), ("outline", Vector4.One), ("bold", true));
                Assert.True(UILabel.effect.Parameters["bold"].GetValueBoolean());
                // Setting bold back to false checks that a later SetValue overwrites the earlier
                // true.
                UILabel.effect.Parameters["bold"].SetValue(false);
                Assert.False(UILabel.effect.Parameters["bold"].GetValueBoolean());
                UILabel.effect.CurrentTechnique.Passes[0].Apply();
            });
        }

        [Fact]
        public void SpriteBatchWithAPlaceholderEffectDrawsTheTexture()
        {
            WithLoadedGame(game =>
            {
                GraphicsDevice device = game.GraphicsDevice;
                // Every pixel gets a different colour, so a shifted, flipped or recoloured draw
                // cannot match by chance; for example i = 7 gives (112, 199, 259 % 256 = 3, 255).
                Color[] pixels = new Color[4 * 4];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = new Color(i * 16, 255 - i * 8, (i * 37) % 256, 255);
                using Texture2D texture = new Texture2D(device, 4, 4);
                texture.SetData(pixels);
                using RenderTarget2D target = new RenderTarget2D(device, 4, 4);
                using SpriteBatch spriteBatch = new SpriteBatch(device);

                // The three private Renderer effects are fetched by reflection; the others are
                // public statics.
                List<Effect> effects = new List<Effect>
                {
                    PrivateEffect(game.renderer, "lightEffect"), PrivateEffect(game.renderer, "effectTransition"), PrivateEffect(game.renderer, "effectBlurTransition"),
                    Renderer.EffectSmokeWave, Renderer.EffectGrayscale, Renderer.EffectSolidColor, Renderer.EffectBanshee, Renderer.EffectTreeSway,
                    Renderer.EffectWaterBob, Renderer.EffectPortal, Renderer.EffectOutline, Renderer.EffectPaletteSwap, Renderer.EffectMask,
                    Renderer.EffectLighting, Renderer.EffectHaze, Renderer.EffectWater, Renderer.EffectRainbow, Renderer.EffectCookingSquish,
                    Renderer.EffectBloom, Renderer.EffectXBR, Renderer.EffectDoor, Renderer.EffectWaveTail, Renderer.EffectVoide, UILabel.effect,
                };
                foreach (Effect effect in effects)
                {
                    device.SetRenderTarget(target);
                    // Clearing to transparent first keeps pixels drawn by the previous effect from
                    // making this comparison pass.
                    device.Clear(Color.Transparent);
                    // Opaque blending writes the shader's output unchanged and PointClamp samples
                    // exact texels, so with a White tint the output matches only if the pixel
                    // shader returns the texture sample as it is.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null, effect);
                    spriteBatch.Draw(texture, Vector2.Zero, Color.White);
                    spriteBatch.End();
                    // The target is unbound before GetData reads it back.
                    device.SetRenderTarget(null);

                    Color[] drawn = new Color[pixels.Length];
                    target.GetData(drawn);
                    // SequenceEqual compares every Color in order; the message names the effect
                    // that failed.
                    Assert.True(pixels.AsSpan().SequenceEqual(drawn), effect.Name + " did not draw the texture");
                }
            });
        }

        private static Effect PrivateEffect(Renderer renderer, string field)
        {
            // GetField returns null for an unknown field name and GetValue then throws; NotNull
            // catches a field that exists but was never loaded.
            Effect effect = (Effect)typeof(Renderer).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderer);
            Assert.NotNull(effect);
            return effect;
        }

        /// <summary>Sets each parameter through the SetValue overload of the value's type and reads it back.</summary>
        private static void Set(Effect effect, params (string Name, object Value)[] values)
        {
            foreach ((string name, object value) in values)
            {
                // The null check turns a misspelled or missing parameter into a failure that names
                // the effect.
                EffectParameter parameter = effect.Parameters[name];
                Assert.True(parameter != null, $"{effect.Name} has no parameter {name}");
                // Matching on the boxed value picks the SetValue overload: ("direction", true)
                // takes the bool case, and a float must be written as 0.5f or it would box as a
                // double and reach the default.
                switch (value)
                {
                    case bool b: parameter.SetValue(b); Assert.Equal(b, parameter.GetValueBoolean()); break;
                    case int i: parameter.SetValue(i); Assert.Equal(i, parameter.GetValueInt32()); break;
                    case float f: parameter.SetValue(f); Assert.Equal(f, parameter.GetValueSingle()); break;
                    case Vector2 v: parameter.SetValue(v); Assert.Equal(v, parameter.GetValueVector2()); break;
                    case Vector4 v: parameter.SetValue(v); Assert.Equal(v, parameter.GetValueVector4()); break;
                    // Textures are compared by reference, since GetValueTexture2D should hand back
                    // the same object that was set.
                    case Texture2D t: parameter.SetValue(t); Assert.Same(t, parameter.GetValueTexture2D()); break;
                    // Any other type, Color for example, fails here instead of being set through a
                    // guessed overload.
                    default: throw new ArgumentException("no case for " + value.GetType());
                }
            }
        }

        /// <summary>
        /// Fills every pixel with the one colour and returns the texture; the caller disposes it.
        /// </summary>
        private static Texture2D SolidTexture(GraphicsDevice device, int width, int height, Color color)
        {
            Texture2D texture = new Texture2D(device, width, height);
            Color[] pixels = new Color[width * height];
            Array.Fill(pixels, color);
            texture.SetData(pixels);
            return texture;
        }
    }
}
