/*
 * An enemy behaviour is run as a small state machine on its parent entity, once per Update. It
 * starts in IDLE from Init. It becomes aware of the player once the player comes within 300 units,
 * and that awareness is never cleared. From then on it switches between ATTACKING, which fires
 * bullets at the player while within 100 units, and MOVING, which walks toward the player while
 * further away. Draw writes a state label at the parent's health display, whose position
 * HealthComponent.Draw updates from the entity's projected screen point.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.Entity
{
    public class BehaviourComponent:ComponentBase
    {
        private string BehaviourStateDesc = "Attacking";
        private BehaviourState state;
        /// <summary>
        /// Counts the updates left before the next shot. Zero means a shot can be fired.
        /// </summary>
        private int reloadtimer = 0;
        private bool awareofplayer = false;
        public override void Draw(BaseGame game)
        {
            //Debug print state as text on screenspace
            game.DrawStyledString(this.BehaviourStateDesc,new Vector2(parent.HealthDisplay.X,parent.HealthDisplay.Y),TextStyleEnum.EDITOR_BODY);
        }

        public override void Update()
        {
            //If we are not aware of the player run perception test
            if(awareofplayer == false)
            if(Vector3.Distance(BaseGame.PlayerPos, this.parent.Position) < 300)
            {
               
                awareofplayer = true;
            }

            
            switch(state)
            {
                
                case BehaviourState.ATTACKING:
                    {
                            
                            
                            // The 100-unit boundary is the same one MOVING uses with <=. At
                            // exactly 100 units the entity stays in ATTACKING, so the two states
                            // never switch back and forth on that value.
                            if (Vector3.Distance(BaseGame.PlayerPos, this.parent.Position) > 100)
                            {
                                state = BehaviourState.MOVING;
                            }
                            else
                            {
                                // A shot sets the timer to 15. It then counts down once per
                                // update, so the next shot comes 16 updates later: one shot on the
                                // update the timer is 0, then 15 updates counting down.
                                if (reloadtimer == 0)
                                {
                                    Vector3 vectortotarget = BaseGame.PlayerPos - this.parent.Position;
                                    vectortotarget.Normalize();
                                    // The bullet starts 10 units from the entity's centre along
                                    // the direction to the player, so it does not begin at the
                                    // entity's own position.
                                    BaseGame.projmanager.AddProjectile(Projectile.CreateBullet(this.parent.Position + vectortotarget * 10, vectortotarget, 2));

                                    reloadtimer = 15;


                                }
                                else if (reloadtimer > 0)
                                {
                                    reloadtimer--;
                                }
                            }
                           
                            break;


                }
                case BehaviourState.MOVING:
                    {

                        if (Vector3.Distance(BaseGame.PlayerPos, this.parent.Position) <= 100)
                        {
                            state = BehaviourState.ATTACKING;
                        }
                        else
                        {
                            Vector3 vectortotarget = BaseGame.PlayerPos - this.parent.Position;
                            vectortotarget.Normalize();
                            // Moves 0.2 units per update along the unit direction, so each step
                            // has the same length whatever the distance to the player.
                            parent.Position += vectortotarget * 0.2f;
                        }

                        break;
                    }
                case BehaviourState.IDLE:
                    {
                        // The IDLE state leads only to ATTACKING. If the player is then beyond 100
                        // units, the next update switches to MOVING.
                        if (awareofplayer == true)
                        {
                            state = BehaviourState.ATTACKING;
                        }
                        break;
                    }

            }

        }

        public override void Init()
        {
            this.state = BehaviourState.IDLE;
        }
    }
}
