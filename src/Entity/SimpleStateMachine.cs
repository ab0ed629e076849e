namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Runs one SimpleStateBase at a time: a state's Begin runs when it is entered, its Update
    /// every update, and its End when it is left or reports its end condition.
    /// </summary>
    public class SimpleStateMachine
    {
        public SimpleStateBase CurrentState;

        public void ChangeState(SimpleStateBase state)
        {
            CurrentState?.End();
            CurrentState = state;
            if (state != null)
            {
                state.Parent = this;
                state.Begin();
            }
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (CurrentState == null)
            {
                return;
            }
            CurrentState.Update(gameTime);
            if (CurrentState.CheckEndCondition())
            {
                ChangeState(null);
            }
        }
    }
}
