namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Simple state class, that ends when the provided timer is up, but can have other ways to end too.
    /// </summary>
    public class SimpleStateTimedBase : SimpleStateBase
    {
        /// <summary>
        /// Counted down in milliseconds, e.g. 500 lasts about 30 Updates at 16.7 ms each.
        /// </summary>
        public float Duration;

        public SimpleStateTimedBase(string name) : base(name)
        {

        }

        public override void Begin()
        {
            base.Begin();

        }
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            Duration -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Duration keeps falling below 0, so EndDuration runs on every Update after expiry,
            // not just once.
            if (Duration <= 0f)
                this.EndDuration();
        }
        public override void End()
        {
            base.End();
        }

        public virtual void EndDuration()
        {
     
       }

    }
}
