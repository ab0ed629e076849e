using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Tests projectile paths against the entities that can be hit.
    /// </summary>
    public class CollisionManager
    {
        public List<Entity> entities = new List<Entity>();

        /// <summary>
        /// The first entity whose collision box the segment crosses takes the damage; true when
        /// one was hit.
        /// </summary>
        public bool CheckCollision(Vector3 start, Vector3 end, DamageComponent damage)
        {
            foreach (Entity entity in entities)
            {
                foreach (ComponentBase comp in entity.components)
                {
                    if (comp is CollisionComponent collision && collision.CollidesWith(start, end))
                    {
                        collision.CollisionDamageToProcess(damage);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
