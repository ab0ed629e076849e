/*
 * Default sits at value zero, followed by Spring, Summer, Autumn and Winter.
 */
namespace MonoProtoFramework.NewSprites
{
	public enum Seasons
	{
		Default,
		Spring,
		Summer,
		Autumn,
		Winter
	}
}
