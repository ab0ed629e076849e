/*
 * Public struct with two public float fields, x and y.
 */
namespace MonoProtoFramework.NewSprites
{
	public struct TPVector
	{
		public float x;
		public float y;
	}
}
