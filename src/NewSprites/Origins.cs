/*
 * Four origin choices for sprites, with Default first at value zero.
 */
namespace MonoProtoFramework.NewSprites
{
	public enum Origins
	{
		Default,
		Pivot,
		Middle,
		BottomMiddle
	}
}
