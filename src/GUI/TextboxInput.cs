/*
 * Two textbox input settings, Any and WholeNumbersOnly, numbered zero and one.
 */
namespace MonoProtoFramework.GUI
{
	public enum TextboxInput
	{
		Any,
		WholeNumbersOnly
	}
}
