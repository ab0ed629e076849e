/*
 * Provides a plain UI element that works as an invisible container or spacer. Each constructor
 * turns its offset into a rectangle, and a Point becomes a zero-sized one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI
{
	public class UIEmpty : UIElementBase
	{
		public UIEmpty(UIElementBase parent) : base(parent, Rectangle.Empty, false)
		{ }

		public UIEmpty(UIElementBase parent, Rectangle offset) : base(parent, offset, false)
		{ }

		public UIEmpty(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset, Point.Zero), false)
		{ }

		protected override void DrawUnique(BaseGame game, Color color)
		{
			// While FillColor is null nothing is drawn; otherwise the Pixel frame is drawn over
			// ScaledPosition in that colour.
			if (FillColor != null)
			{
				SpriteSheets.GetSpriteFrame("Pixel", "Pixel")
					.Draw(ScaledPosition, FillColor.Value);
			}
		}

		public Color? FillColor;
	}
}
