using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// UIElement that represent a Texture2D.
    /// NOTE: Do not use unless it is for development only. Standard sprites should always be used in favor of this.
    /// </summary>
    public class UITexture : UIElementBase {
        private Texture2D texture;
        public UITexture(UIElementBase parent, Texture2D texture, Rectangle location) : base(parent, location, false) {
            this.texture = texture;
        }

        protected override void DrawUnique(BaseGame game, Color color) {
            // Restart
            game.renderer.SpriteBatch.End();
            // The batch is restarted with linear filtering for this texture, and point clamp is
            // restored afterwards; any other settings from the outer batch are not kept.
            game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null);

            // Draw texture
            game.renderer.SpriteBatch.Draw(texture, new Rectangle(Position.Location * new Point(2), Position.Size * new Point(2)), color);

            // We have to restart this at the end
            game.renderer.SpriteBatch.End();
            game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
        }
    }
}
