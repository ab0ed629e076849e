/*
 * Checks how ComboSprite edits its component list and how ComboSpriteData saves and loads. The
 * first test follows one ComboSprite through adds, selection, moves, reorders and removals, and
 * after each step checks that the current index still points at the right component. The other two
 * tests point the static BaseGame.DataPath at a new temporary folder, so Save and Load use only
 * that folder. They restore the old path in finally because the static outlives the test.
 */
using System.IO;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class ComboSpriteTests
    {
        [Fact]
        public void ComponentsAreAddedMovedReorderedAndRemoved()
        {
            // The constructor argument is the component's sprite index, which GetCurrentSprite and
            // SpriteIdx return; the values 3, 4 and 5 keep the three components apart.
            ComboSprite combo = new ComboSprite();
            ComboSpriteComponent first = new ComboSpriteComponent(3);
            ComboSpriteComponent second = new ComboSpriteComponent(4);
            ComboSpriteComponent inserted = new ComboSpriteComponent(5);
            combo.AddComponent(first);
            combo.AddComponent(second);
            // Adding a component selects it: after two adds the current index is 1, the second
            // one.
            Assert.Equal(1, combo.currentComponent);

            // Inserting at index 0 shifts first and second up to 1 and 2 and makes the inserted
            // component current, so GetCurrentSprite gives its index, 5.
            combo.AddComponent(inserted, 0);
            Assert.Equal(new[] { inserted, first, second }, combo.components);
            Assert.Equal(5, combo.GetCurrentSprite());

            combo.SelectComponent(1);
            // Both overloads add an offset to the current component only: (0,0) + (4,-2) + (1,1) =
            // (5,-1) for first, while second stays at zero.
            combo.MoveComponent(new Point(4, -2));
            combo.MoveComponent(1, 1);
            Assert.Equal(new Point(5, -1), first.RelativeLocation);
            Assert.Equal(Point.Zero, second.RelativeLocation);

            // first sits at index 1 and swaps with the component at 2; the current index moves
            // with it to 2.
            combo.MoveComponentDown();
            Assert.Equal(new[] { inserted, second, first }, combo.components);
            Assert.Equal(2, combo.currentComponent);
            // Swapping positions 2 and 0 carries the current index along with first, from 2 to 0.
            combo.SwitchComponentPosition(2, 0);
            Assert.Equal(new[] { first, inserted, second }, combo.components);
            Assert.Equal(0, combo.currentComponent);

            combo.SelectComponent(2);
            // Removing a component that comes before the current one lowers the current index from
            // 2 to 1, so it still points at second.
            combo.RemoveComponent(0);
            Assert.Equal(new[] { inserted, second }, combo.components);
            Assert.Same(second, combo.components[combo.currentComponent]);
            // With second removed only inserted is left, and the current index falls back to 0.
            combo.RemoveCurrentComponent();
            Assert.Equal(new[] { inserted }, combo.components);
            Assert.Equal(0, combo.currentComponent);
        }

        /// <summary>
        /// The editor saves with Save and the program loads the same file at start.
        /// </summary>
        [Fact]
        public void SavedDataLoadsBackWithItsComponents()
        {
            string dataPath = BaseGame.DataPath;
            BaseGame.DataPath = Directory.CreateTempSubdirectory().FullName;
            try
            {
                ComboSpriteData saved = new ComboSpriteData();
                ComboSprite tree = new ComboSprite();
                tree.AddComponent(new ComboSpriteComponent(0) { RelativeLocation = new Point(48, 80) });
                // An AnimComboSpriteComponent is used here so that the round trip must keep each
                // component's runtime type, not only its fields.
                tree.AddComponent(new AnimComboSpriteComponent(2) { RelativeLocation = new Point(-6, 4), Flip = 3 });
                tree.Tags.Add("Tree");
                saved.comboSprites.Add(tree);
                // An empty ComboSprite is saved too, to check that it loads back with an empty
                // component list.
                saved.comboSprites.Add(new ComboSprite());
                saved.Save();

                ComboSpriteData loaded = ComboSpriteData.Load();
                Assert.Equal(2, loaded.comboSprites.Count);
                Assert.Equal(new[] { "Tree" }, loaded.comboSprites[0].Tags);
                Assert.Empty(loaded.comboSprites[1].components);
                ComboSpriteComponent trunk = loaded.comboSprites[0].components[0];
                ComboSpriteComponent leaves = loaded.comboSprites[0].components[1];
                Assert.IsType<ComboSpriteComponent>(trunk);
                // trunk never had Flip set, so it loads back with the default 0.
                Assert.Equal((0, new Point(48, 80), 0), (trunk.SpriteIdx, trunk.RelativeLocation, trunk.Flip));
                Assert.IsType<AnimComboSpriteComponent>(leaves);
                Assert.Equal((2, new Point(-6, 4), 3), (leaves.SpriteIdx, leaves.RelativeLocation, leaves.Flip));
            }
            finally
            {
                BaseGame.DataPath = dataPath;
            }
        }

        /// <summary>
        /// Before the first save there is no file; the program then starts with no combo sprites.
        /// </summary>
        [Fact]
        public void LoadingWithoutAFileGivesNoComboSprites()
        {
            string dataPath = BaseGame.DataPath;
            BaseGame.DataPath = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The temporary folder is new and empty, so Load finds no saved file.
                Assert.Empty(ComboSpriteData.Load().comboSprites);
            }
            finally
            {
                BaseGame.DataPath = dataPath;
            }
        }
    }
}
