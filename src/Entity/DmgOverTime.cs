namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Dmg over time/ HoT class
    /// </summary>
    public class DmgOverTime
    {
        /// <summary>
        /// The damage each tick
        /// </summary>
        public int damage;
        /// <summary>
        /// Absolute game time in seconds at which it expires, e.g. Duration 10 applied at 5 s gives
        /// 15. Stays -1 when the action's Duration is -1.
        /// </summary>
        public double Duration = -1;

        public DmgOverTime(PlayerAction playerAction)
        {
            if (playerAction.Duration != -1)
            {
                this.Duration = playerAction.Duration + BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
            damage = playerAction.RawDamage;
        }
    }
}
