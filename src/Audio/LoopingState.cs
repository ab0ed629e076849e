/*
 * Three looping modes whose values zero to two are set explicitly, so reordering the members would
 * not change their numbers.
 */
namespace MonoProtoFramework.Audio
{
	public enum LoopingState
	{
		NO_LOOPING = 0,
		FULL_LOOPING = 1,
		INTERVAL_LOOPING = 2
	}
}
