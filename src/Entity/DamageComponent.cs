namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Class to hold a value of damage to be applied to a specific entity.
    /// </summary>
    public class DamageComponent
    {
        /// <summary>
        /// Also carries healing amounts, since ProcessHealing adds it to health.
        /// </summary>
        public int DamageAmount;

        /// <summary>
        /// Creates a new damage component with the damage set to dmg
        /// </summary>
        public DamageComponent(int dmg)
        {
            this.DamageAmount = dmg;
        }

    }
}
