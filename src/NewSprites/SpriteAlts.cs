/*
 * Byte-backed enum: None at zero, then Spring to Winter at one through four.
 */
namespace MonoProtoFramework.NewSprites
{
	public enum SpriteAlts : byte
	{
		None,
		Spring,
		Summer,
		Autumn,
		Winter
	}
}
