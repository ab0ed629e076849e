/*
 * Nine alignments go column by column, left, middle, then right, each top to bottom, followed by
 * Default; MAX comes last, so its value 10 equals the count of members before it.
 */
namespace MonoProtoFramework.GUI
{
	public enum TextAlignment
	{
		TopLeftJ,
		MiddleLeftJ,
		BottomLeftJ,
		TopMiddle,
		Centre, 
		BottomMiddle, 
		TopRightJ,
		MiddleRightJ,
		BottomRightJ,
		Default,
		MAX
	}
}
