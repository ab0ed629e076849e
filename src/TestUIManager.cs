/*
 * Maps each menu action of the UI base to one keyboard key and one gamepad button. The constructor
 * registers every Actions value except None, using the enum's integer value as the mapping number.
 * JustDown, Down and Up later cast that number back to Actions. They look up the key and the
 * button, and an action counts as active when either input is. For example, Accept is pressed by
 * Enter or by the A button.
 */
using System;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewUI;

namespace MonoProtoFramework
{
    /// <summary>
    /// The test game's UI manager. Each action is its own game specific mapping, read from one key
    /// and one gamepad button.
    /// </summary>
    class TestUIManager : UIManagerBase
    {
        /// <summary>
        /// Registration happens before EndRegistration, so no mapping is added after the list is
        /// closed.
        /// </summary>
        public TestUIManager()
        {
            foreach (Actions action in Enum.GetValues(typeof(Actions)))
            {
                if (action != Actions.None)
                {
                    // The mapping number is the action's own value, which is why the query methods
                    // can cast it straight back.
                    RegisterGameSpecificMapping(action, (int)action);
                }
            }
            EndRegistration();
        }

        /// <summary>
        /// None and any action not listed here map to Keys.None, and so to no key.
        /// </summary>
        public override Keys KeyMapping(Actions action)
        {
            switch (action)
            {
                case Actions.Up: return Keys.Up;
                case Actions.Down: return Keys.Down;
                case Actions.Left: return Keys.Left;
                case Actions.Right: return Keys.Right;
                case Actions.Accept: return Keys.Enter;
                case Actions.Cancel: return Keys.Escape;
                case Actions.Alt1: return Keys.Space;
                case Actions.Alt2: return Keys.Tab;
                case Actions.Help: return Keys.H;
                case Actions.TabPrev: return Keys.Q;
                case Actions.TabNext: return Keys.E;
                case Actions.SecondaryTabPrev: return Keys.Z;
                case Actions.SecondaryTabNext: return Keys.C;
                default: return Keys.None;
            }
        }

        public override Buttons ButtonMapping(Actions action)
        {
            switch (action)
            {
                case Actions.Up: return Buttons.DPadUp;
                case Actions.Down: return Buttons.DPadDown;
                case Actions.Left: return Buttons.DPadLeft;
                case Actions.Right: return Buttons.DPadRight;
                case Actions.Accept: return Buttons.A;
                case Actions.Cancel: return Buttons.B;
                case Actions.Alt1: return Buttons.X;
                case Actions.Alt2: return Buttons.Y;
                case Actions.Help: return Buttons.Back;
                case Actions.TabPrev: return Buttons.LeftShoulder;
                case Actions.TabNext: return Buttons.RightShoulder;
                case Actions.SecondaryTabPrev: return Buttons.LeftTrigger;
                case Actions.SecondaryTabNext: return Buttons.RightTrigger;
                default: return Buttons.None;
            }
        }

        protected override bool JustDown(int gameSpecificMapping)
        {
            // Either input is enough: a just-pressed key or a just-pressed button makes the action
            // just down.
            return BaseGame.IsKeyJustDown(KeyMapping((Actions)gameSpecificMapping)) || BaseGame.IsButtonJustDown(ButtonMapping((Actions)gameSpecificMapping));
        }

        protected override bool Down(int gameSpecificMapping)
        {
            return BaseGame.IsKeyDown(KeyMapping((Actions)gameSpecificMapping)) || BaseGame.IsButtonDown(ButtonMapping((Actions)gameSpecificMapping));
        }

        protected override bool Up(int gameSpecificMapping)
        {
            // An action is up only when both its key and its button are released, because this
            // negates Down.
            return !Down(gameSpecificMapping);
        }

        /// <summary>
        /// The test game has no nine-slice art, so no element of it can have a shadow.
        /// </summary>
        public override UINineSliceBase GetShadowNineSlice(bool small)
        {
            // Both the small and the large request throw, so asking for a shadow at run time
            // fails.
            throw new NotSupportedException("The test game has no shadow nine-slice.");
        }
    }
}
