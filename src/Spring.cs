/*
 * Simulates a damped spring whose end, EndPos, is pulled back toward the anchor Pos while pushes
 * add velocity. Update steps it at most once per rendered frame and keeps the end within Limit of
 * the anchor.
 */
namespace MonoProtoFramework
{
	using Microsoft.Xna.Framework;

	public class Spring
	{
		public float Limit { get; set; }
		public Vector2 EndPos { get; set; }
		public Vector2 DistanceVector { get { return Pos - EndPos; } }
		public Vector2 Pos { get; set; }
		public float BounceMultiplier { get; set; }
		public float Tension { get; set; }
		public float Dampening { get; set; }

		private Vector2 velocity;

		private Vector2 lastOffset;

		private int frameLastUpdated;

		public Spring()
		{
			Tension = 0.05f;
			Dampening = 0.08f;
			// Limit starts at 0, so both constructors give it 1000; a caller may set it
			// afterwards.
			if (Limit == 0) Limit = 1000;
		}

		public void HaltBounce()
		{
			// Puts the end back on the anchor with no remaining motion.
			velocity = Vector2.Zero;
			EndPos = Pos;
		}

		public Spring(Vector2 pos, float tension, float dampening)
		{
			Tension = tension;
			Dampening = dampening;
			if (Limit == 0) Limit = 1000;
			Pos = pos;
			EndPos = pos;
		}

		public void Push(Vector2 push)
		{
			velocity += push;
		}

		/// <summary>
		/// Sets the velocity
		/// </summary>
		public void SetVelocity(Vector2 velocity)
		{
			this.velocity = velocity;
		}

		/// <summary>
		/// Updates the spring once per frame. Will not update again if it is run once this frame
		/// </summary>
		public void Update()
		{
			// Guards against a double step when several owners update the same spring in one
			// frame.
			if (frameLastUpdated == Renderer.Frames) return;
			frameLastUpdated = Renderer.Frames;
			
			lastOffset = EndPos;
			// With Pos (0,0), EndPos (10,0), zero velocity and Tension 0.04, velocity becomes
			// (-0.4, 0) and EndPos moves to (9.6, 0).
			velocity += Tension * (Pos - EndPos) - velocity * Dampening;

			EndPos += new Vector2(velocity.X, 0);
			lastOffset = EndPos;
			EndPos += new Vector2(0, velocity.Y);

			// Past Limit, the end is recomputed from Pos using the angle between the two points
			// and Limit, and the motion is stopped.
			if (Vector2.Distance(Pos, EndPos) > Limit)
			{
				EndPos = Pos + VectorMath.Move(VectorMath.AngleBetween(Pos, EndPos), Limit);
				velocity = Vector2.Zero;
			}
		}
	}
}
