/*
 * Checks that a just-down left-stick binding fires when the gamepad goes from both sticks at rest
 * to the left stick pushed fully left, saving and restoring the shared gamepad states around it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class KeyBindingTests
    {
        /// <summary>
        /// A just-down stick binding fires when the stick is pushed from its rest position.
        /// </summary>
        [Fact]
        public void AStickPushedFromRestFiresItsJustDownBinding()
        {
            // These are static BaseGame fields that other tests also read, so they are put back in
            // finally.
            GamePadState current = BaseGame.currentGamePadState;
            GamePadState old = BaseGame.oldGamePadState;
            try
            {
                BaseGame.oldGamePadState = new GamePadState(new GamePadThumbSticks(Vector2.Zero, Vector2.Zero), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
                // Only this frame has the left stick at full left, so the stick changed from rest
                // between the two frames.
                BaseGame.currentGamePadState = new GamePadState(new GamePadThumbSticks(new Vector2(-1, 0), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
                Assert.True(new KeyBinding(0, StickDirectionType.L_LEFT, KeyBindingType.JUST_DOWN).ShouldActionHappen());
            }
            finally
            {
                BaseGame.currentGamePadState = current;
                BaseGame.oldGamePadState = old;
            }
        }
    }
}
