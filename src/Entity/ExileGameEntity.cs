/*
 * An entity whose health component receives the effects of player actions. AffectedByAction reads
 * the action's type and calls the matching HealthComponent method.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// This class was designed for the template, it has its own self damage method.
    /// </summary>
    public class ExileGameEntity: Entity
    {
        /// <summary>
        /// AffectedByAction uses this field without a null check, so it has to be assigned before
        /// any action reaches the entity. Nothing in this class assigns it.
        /// </summary>
        protected HealthComponent healthcomponent;

        public void AffectedByAction(PlayerAction playerAction)
        {
            // Action types without a case here do nothing. HEAL reuses RawDamage as the amount
            // healed.
            switch (playerAction.TypeOfAction)
            {
                case ActionType.DAMAGE:
                    healthcomponent.ProcessDamage(new DamageComponent(playerAction.RawDamage));
                    break;
                case ActionType.DOT:
                    healthcomponent.AddDOT(new DmgOverTime(playerAction));
                    break;
                case ActionType.HEAL:
                    healthcomponent.ProcessHealing(new DamageComponent(playerAction.RawDamage));
                    break;
                case ActionType.STATUS:
                    healthcomponent.AddStatusEffect(new StatusEffect(playerAction));
                    break;
            }
           
          
        }

    }
}
