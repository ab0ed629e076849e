using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using Xunit;

namespace MonoProtoFramework.Tests
{
    /// <summary>
    /// The combo sprite editor as Shift+F11 opens it, driven by its key bindings: each test frame
    /// sets the keyboard state BaseGame reads and runs the input manager, as BaseGame.Update does.
    /// </summary>
    public class ComboSpriteEditorTests
    {
        private sealed class EditorTestGame : BaseGame
        {
            // The default loads the sprite list; the test gives the editor its own data.
            protected override void GameSpecificInit() { }
        }

        private static readonly FieldInfo KeysNow = typeof(BaseGame).GetField("mKeys", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly FieldInfo KeysBefore = typeof(BaseGame).GetField("mPreKeys", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ComboSpriteData));
        private static double seconds = 1000;

        private static void Frame(params Keys[] down)
        {
            KeysBefore.SetValue(null, KeysNow.GetValue(null));
            KeysNow.SetValue(null, new KeyboardState(down));
            BaseGame.inputManager.Update();
        }

        /// <summary>One press of key with the modifiers held: a frame with it down, then one with it released.</summary>
        private static void Press(Keys key, params Keys[] held)
        {
            BaseGame.gametime = new GameTime(TimeSpan.FromSeconds(seconds += 1), TimeSpan.FromSeconds(1 / 60.0));
            Frame(held.Append(key).ToArray());
            Frame(held);
            Frame();
        }

        private static string Saved(ComboSpriteData data)
        {
            using StringWriter writer = new StringWriter();
            Serializer.Serialize(writer, data);
            return writer.ToString();
        }

        private static T EditorField<T>(string name)
        {
            return (T)typeof(ComboSpriteEditor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BaseGame.comboEditor);
        }

        /// <summary>
        /// Every step that pushes an undo entry is taken, then Ctrl+Z: the data is as it was before
        /// the step and the undo history is back to its length.
        /// </summary>
        [Fact]
        public void EachUndoRestoresWhatItsStepChanged()
        {
            SpriteList allSprites = BaseGame.allSprites;
            ComboSpriteData comboSpriteData = BaseGame.comboSpriteData;
            MouseInput mouseInput = BaseGame.mouseInput;
            bool debug = BaseGame.isDebugEnabled;
            GameTime gametime = BaseGame.gametime;
            EditorTestGame game = Games.Keep(new EditorTestGame());
            ((IGraphicsDeviceManager)BaseGame.graphics).CreateDevice();
            try
            {
                AutoReloadedTexture2D cursor = new AutoReloadedTexture2D("Graphics/Singles/Effects/MouseCursor.png", false) { CanLoad = true };
                cursor.Load(game.GraphicsDevice);
                BaseGame.mouseInput = new MouseInput(game, cursor);
                BaseGame.isDebugEnabled = true;
                // The sprite picker lists the hand-made sprites by tag.
                BaseGame.allSprites = new SpriteList();
                BaseGame.allSprites.tagNames.Add("Tree_PartsAll");
                for (int i = 0; i < 4; i++)
                    BaseGame.allSprites.sprites.Add(new Sprite(new Rectangle(i * 16, 0, 16, 16), 0) { Tags = { 0 } });
                ComboSpriteData data = new ComboSpriteData();
                ComboSprite tree = new ComboSprite();
                tree.AddComponent(new ComboSpriteComponent(0) { RelativeLocation = new Point(48, 80) });
                tree.AddComponent(new ComboSpriteComponent(1));
                tree.SelectComponent(0);
                data.comboSprites.Add(tree);
                BaseGame.comboSpriteData = data;

                BaseGame.ToggleComboSpriteEditorMode();
                UndoManager undo = BaseGame.comboEditor.undoManager;
                SpritePicker picker = EditorField<SpritePicker>("picker");
                GUIControlCounter counter = EditorField<GUIControlCounter>("currentComboSpriteCounter");
                Action[] steps =
                {
                    () => Press(Keys.N),
                    () => Press(Keys.Right),
                    () => Press(Keys.Back),
                    () => Press(Keys.Up, Keys.LeftAlt),
                    () => picker.RightClickedSprite(3),
                    () => Press(Keys.OemPlus),
                    () => Press(Keys.C),
                };
                foreach (Action step in steps)
                {
                    string before = Saved(data);
                    step();
                    Assert.NotEqual(before, Saved(data));
                    Assert.Equal(1, undo.UndoCount);

                    Press(Keys.Z, Keys.LeftControl);
                    Assert.Equal(before, Saved(data));
                    Assert.Equal(0, undo.UndoCount);
                    // The counter that picks the combo sprite stays within the list and shows the
                    // one being edited.
                    Assert.Equal(data.comboSprites.Count - 1, counter.MaxValue);
                    Assert.Equal(0, counter.CounterValue);
                }

                BaseGame.ToggleComboSpriteEditorMode();
            }
            finally
            {
                KeysBefore.SetValue(null, new KeyboardState());
                KeysNow.SetValue(null, new KeyboardState());
                BaseGame.allSprites = allSprites;
                BaseGame.comboSpriteData = comboSpriteData;
                BaseGame.mouseInput = mouseInput;
                BaseGame.isDebugEnabled = debug;
                BaseGame.gametime = gametime;
            }
        }
    }
}
