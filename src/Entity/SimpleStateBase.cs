namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Simple state class, implementors will write their own versions of this.
    /// </summary>
    public class SimpleStateBase
    {
        public string Name;
        public SimpleStateMachine Parent;

        public SimpleStateBase(string name)
        {
            this.Name = name;
        }
        public virtual void Begin()
        { }
        public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {}
        public virtual void End()
        { }

        /// <summary>
        /// The base never reports an end condition. Override it to end a state by a condition.
        /// </summary>
        public virtual bool CheckEndCondition()
        {
            return false;
        }

    }
}
