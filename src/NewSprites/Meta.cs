/*
 * A public struct with one public string field, image, and nothing else.
 */
namespace MonoProtoFramework.NewSprites
{
	public struct Meta
	{
		public string image;
	}
}
