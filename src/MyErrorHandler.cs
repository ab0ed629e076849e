using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework {
    /// <summary>
    /// Stand-alone Game that only renders the error screen. The public text fields are read every
    /// frame, so they can be set after construction; until then ErrorText shows "No Error Found".
    /// </summary>
    public class MyErrorHandler : Microsoft.Xna.Framework.Game {
        Exception e;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        SpriteFont ErrorFont;

        public string ErrorText = "No Error Found";
        public string StackTrace = "";
        public string InnerErrorText = "";
        public string InnerStackTrace = "";
        public string Version = "";

        Color backcolor = new Color(132, 16, 0);

        /// <summary>
        /// The exception is only stored here; the screen draws the public string fields, never this
        /// object.
        /// </summary>
        public MyErrorHandler(Exception inexception) {
            // GraphicsDeviceManager has to be created in the constructor so the graphics device
            // exists before LoadContent runs.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            e = inexception;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            // Needs a compiled "BroadwaySmall" sprite font under the Content root; ContentManager
            // throws if it is missing.
            ErrorFont = Content.Load<SpriteFont>("BroadwaySmall");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent() {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            GraphicsDevice.Clear(backcolor);
                        
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
            spriteBatch.DrawString(ErrorFont, "Please email bugs@game.example with a screenshot of this so we can chat further and investigate...  Thanks!", Vector2.Zero, Color.White);
            spriteBatch.DrawString(ErrorFont, "Encountered error in "+Version+" as below:", new Vector2(10,40), Color.White);
            // Wrap width is the preferred back buffer width less 20 pixels.
            DrawWrappedNumberString(ErrorText, new Vector2(0, 60), Color.White, graphics.PreferredBackBufferWidth-20);


            // Stack traces are drawn as they are, without wrapping.
            spriteBatch.DrawString(ErrorFont, StackTrace, new Vector2(0, 140), Color.White);


            // The inner block is shown only when InnerErrorText is non-empty; InnerStackTrace on
            // its own is never drawn.
            if (InnerErrorText != "") {
                // Inner text is placed from the measured height of the outer trace. If that trace
                // measures 300 pixels, the inner message starts at y=430 and its trace at y=490,
                // leaving 60 pixels for the wrapped message.
                Vector2 v = ErrorFont.MeasureString(StackTrace);

                DrawWrappedNumberString(InnerErrorText, new Vector2(5, v.Y + 130), Color.White, graphics.PreferredBackBufferWidth - 20);
                spriteBatch.DrawString(ErrorFont, InnerStackTrace, new Vector2(5, v.Y + 190), Color.White);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }


        /// <summary>Wraps text by adding newlines so text fits within a specific width when rendered.</summary>
        /// <param name="output">the text to be wrapped.</param>
        /// <param name="position">The position to draw the string in the sprite batch.</param>
        /// <param name="color">The color of the text.</param>
        /// <param name="maxLineWidth">The maximum line width for the text.</param>
        public void DrawWrappedNumberString(string output, Vector2 position, Color color, float maxLineWidth) {
            // The same font is passed to WrapText and DrawString, so wrapping is measured with the
            // font that renders it.
            spriteBatch.DrawString(ErrorFont, BaseGame.WrapText(ErrorFont, output, maxLineWidth), position, color);
        }
    }
}
