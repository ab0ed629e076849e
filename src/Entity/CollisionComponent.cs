/*
 * Tests a line segment against the parent's axis-aligned box and passes incoming damage on to the
 * parent's health components.
 */
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    public class CollisionComponent : ComponentBase
    {
        public bool CollidesWith(Vector3 linestart, Vector3 lineend)
        {
           Vector3 hitpoint = Vector3.Zero;
           // The box runs from leftcorner, which is the position minus half the size, to
           // leftcorner plus Size. The hit point is filled in but thrown away, so only the yes or
           // no result is returned.
           return VectorMath.CheckLineBox(this.parent.leftcorner , this.parent.leftcorner + this.parent.Size , linestart, lineend,ref hitpoint);
        }
        public override void Draw(BaseGame game)
        {
           
        }

        public override void Update()
        {
           
        }

        public override void Init()
        {
           
        }
        internal void CollisionDamageToProcess(DamageComponent dmgcomp)
        {
             // Sends the damage to every HealthComponent on the parent, not only the first, so an
             // entity with two health components loses health on both.
             foreach(ComponentBase comp in parent.components)
             {
                 if(comp is HealthComponent)
                 {
                     ((HealthComponent)comp).ProcessDamage(dmgcomp);
                 }
             }
        }

    }
}
