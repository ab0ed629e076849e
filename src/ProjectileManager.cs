/*
 * Projectiles each own a movement component that moves them every frame and records the segment
 * travelled, from Start to End. ProjectileManager steps each projectile, passes that segment and
 * its damage to the collision manager, and drops projectiles that hit something or whose movement
 * reports it is finished. A debug counter shows how many remain.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using MonoProtoFramework.Entity;

namespace MonoProtoFramework
{
	public class Projectile
	{
		public DamageComponent DamageComp;
		ProjectileMovementComponent pmcomp;
		CollisionComponent colcomp;

		public Vector3 Start;
		public Vector3 End;

		/// <summary>
		/// Bullets use range-limited movement, which starts with a range of 100.
		/// </summary>
		public static Projectile CreateBullet(Vector3 startpos, Vector3 velocity, int damage )
		{
			Projectile proj = new Projectile();
			proj.colcomp = new CollisionComponent();
			proj.DamageComp = new DamageComponent(damage);
			proj.pmcomp = new SimpleRangedProjectileMovementComponent(startpos, velocity);

			return proj;
		}

		/// <summary>
		/// Start and End bracket the movement step, so collision tests the swept segment rather
		/// than a single point. Returns true when the movement is finished.
		/// </summary>
		public bool Update()
		{
			Start = pmcomp.position;
			bool killproj = pmcomp.Update();
			End = pmcomp.position;

			return killproj;
		}

		public void Draw()
		{
			pmcomp.Draw();
		}


	}

	//handles managing projectiles and the various modes of movement
	public class ProjectileManager
	{
		List<Projectile> projectiles;
		CollisionManager colmanager;

		public ProjectileManager(CollisionManager collisionmanager)
		{
			colmanager = collisionmanager;

			projectiles = new List<Projectile>();
			BaseGame.debugmanager.InitCounter("ProjectileCount", "ProjectileCount:{0}", projectiles.Count);
		}

		public void AddProjectile(Projectile proj)
		{
			projectiles.Add(proj);
		}

		public void Update()
		{
			// Walks backward so that removing index i does not shift entries not yet visited.
			for (int i = projectiles.Count - 1; i >= 0; i--)
			{
				bool kill = false;

				if (projectiles[i].Update())
				{
					kill = true;
				}

				// Collision is tested even on the frame movement ends, so the final step can still
				// hit.
				if (colmanager.CheckCollision(projectiles[i].Start, projectiles[i].End, projectiles[i].DamageComp))
				{
					//we hit something
					projectiles.Remove(projectiles[i]);
				}
				else if (kill)
				{
					projectiles.Remove(projectiles[i]);
				}
			}

			BaseGame.debugmanager.UpdateCounter("ProjectileCount", projectiles.Count);
		}

		public void Draw()
		{
			for(int i = 0; i < projectiles.Count; i++)
			{
				projectiles[i].Draw();
			}
		}
	}

	/// <summary>
	/// The base methods throw, so each subclass used must override both Update and Draw.
	/// </summary>
	internal class ProjectileMovementComponent
	{
		internal virtual bool Update()
		{
			throw new NotImplementedException();
		}

		internal virtual void Draw()
		{
			throw new NotImplementedException();
		}

		public Vector3 position;
		protected int hitcount;
	}

	internal class SimpleRangedProjectileMovementComponent : ProjectileMovementComponent
	{
		public Vector3 velocity;
		public int range;
		float angle;

		public SimpleRangedProjectileMovementComponent()
		{
			position = new Vector3();
			velocity = new Vector3(2, 0, 0);
			range = 200;
			hitcount = 1;
		}

		public SimpleRangedProjectileMovementComponent(Vector3 pos, Vector3 vel)
		{
			position = pos;
			velocity = vel;
			angle = VectorMath.GetAngleForVectorInDegrees(new Vector2(vel.X, vel.Z));
			range = 100;
			hitcount = 1;
		}

		internal override void Draw()
		{
		}

		internal override bool Update()
		{
			Debug3DLines.AddNewBox(position, 1, 5, 1, angle);
			Debug3DLines.AddNewLine(position, position + velocity);

			position += velocity;
			// Range drops by the speed truncated to an int. Example: range 100 at speed 30 gives
			// 70, 40, 10 and then -20, so the fourth Update returns true. A speed below 1
			// truncates to 0 and leaves the range unchanged.
			range = range - (int)(velocity.Length());

			if (range < 0)
			{
				return true;
			}
			return false;
		}
	}

	internal class SimpleLifespanProjectileMovementComponent : ProjectileMovementComponent
	{
		public Vector3 velocity;
		public float seconds;

		public SimpleLifespanProjectileMovementComponent()
		{
			position = new Vector3();
			velocity = new Vector3(2, 0, 0);
			seconds = 1;
		}

		public SimpleLifespanProjectileMovementComponent(Vector3 pos)
		{
			position = pos;
			velocity = new Vector3(1, 0, 0);
			seconds = 1;
		}

		internal override void Draw()
		{
		}

		internal override bool Update()
		{
			Debug3DLines.AddNewLine(position, position + velocity);

			position += velocity;
			seconds = seconds - (0);

			return false;
		}
	}
}
