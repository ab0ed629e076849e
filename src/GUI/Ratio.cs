/*
 * Two aspect ratio choices, Ratio_4_3 and Ratio_16_9, numbered zero and one.
 */
namespace MonoProtoFramework.GUI
{
	public enum Ratio
	{
		Ratio_4_3,
		Ratio_16_9,
	}
}
