/*
 * A status effect is built from a player action. It takes an absolute expiry time from the current
 * game time plus the action's duration, uses the action's RawDamage as its modifier, and is always
 * of type DMG_IN.
 */
namespace MonoProtoFramework.Entity
{
    public class StatusEffect
    {
        public StatusEffectType typeofstatuseffect;
         public double Duration = -1;
        public double modifier = 1;

        public StatusEffect(PlayerAction playerAction)
        {
            if(playerAction.Duration != -1)
            {
            this.Duration = playerAction.Duration + BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
            this.modifier = playerAction.RawDamage;
            typeofstatuseffect = StatusEffectType.DMG_IN;
        }

    }
}
