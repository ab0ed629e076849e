/*
 * Mutable struct of four public integer fields, x, y, w and h, itself internal because it has no
 * access modifier.
 */
namespace MonoProtoFramework.NewSprites
{
	struct Rect
	{
		public int x;
		public int y;
		public int w;
		public int h;
	}
}
