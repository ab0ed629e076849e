/*
 * Internal struct with two public integer fields, w and h.
 */
namespace MonoProtoFramework.NewSprites
{
	struct Size
	{
		public int w;
		public int h;
	}
}
