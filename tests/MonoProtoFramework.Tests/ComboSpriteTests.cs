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
            ComboSprite combo = new ComboSprite();
            ComboSpriteComponent first = new ComboSpriteComponent(3);
            ComboSpriteComponent second = new ComboSpriteComponent(4);
            ComboSpriteComponent inserted = new ComboSpriteComponent(5);
            combo.AddComponent(first);
            combo.AddComponent(second);
            Assert.Equal(1, combo.currentComponent);

            combo.AddComponent(inserted, 0);
            Assert.Equal(new[] { inserted, first, second }, combo.components);
            Assert.Equal(5, combo.GetCurrentSprite());

            combo.SelectComponent(1);
            combo.MoveComponent(new Point(4, -2));
            combo.MoveComponent(1, 1);
            Assert.Equal(new Point(5, -1), first.RelativeLocation);
            Assert.Equal(Point.Zero, second.RelativeLocation);

            combo.MoveComponentDown();
            Assert.Equal(new[] { inserted, second, first }, combo.components);
            Assert.Equal(2, combo.currentComponent);
            combo.SwitchComponentPosition(2, 0);
            Assert.Equal(new[] { first, inserted, second }, combo.components);
            Assert.Equal(0, combo.currentComponent);

            combo.SelectComponent(2);
            combo.RemoveComponent(0);
            Assert.Equal(new[] { inserted, second }, combo.components);
            Assert.Same(second, combo.components[combo.currentComponent]);
            combo.RemoveCurrentComponent();
            Assert.Equal(new[] { inserted }, combo.components);
            Assert.Equal(0, combo.currentComponent);
        }
    }
}
