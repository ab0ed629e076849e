/*
 * Wraps a Spring tuned for foliage, with a 64-unit limit and soft tension and damping, exposing
 * only pushes, per-frame updates and the moving end.
 */
namespace MonoProtoFramework
{
	using Microsoft.Xna.Framework;

	public class FoliageSpring
	{
		public Vector2 EndPos { get { return spring.EndPos; } }

		// Wrapper class for a spring
		private Spring spring;

		public FoliageSpring()
		{
			spring = new Spring();
			spring.Limit = 64;
			spring.Tension = 0.04f;
			spring.Dampening = 0.03f;
		}

		public void Push(Vector2 push)
		{
			spring.Push(push);
		}

		public void Update()
		{
			spring.Update();
		}
	}
}
