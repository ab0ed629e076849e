/*
 * Maps one input source (a keyboard key, mouse button, gamepad button or stick direction) to a UID
 * and decides each frame whether that binding fires. ShouldActionHappen checks the sources in a
 * fixed order: mouse, gamepad button, stick, then key. It returns on the first one that fires,
 * reading input state held statically by BaseGame. Each source is tested by the binding type:
 * pressed this frame, repeating while held at a set interval, or released after a press. The held
 * repeat relies on NextHeldTime, one deadline shared by every source on the instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework {
    public class KeyBinding {
        public Keys key = Keys.None;
        public MouseButton mousebutton = MouseButton.NONE;
        /// <summary>
        /// BigButton acts as the unset marker for the gamepad source, and ShouldActionHappen skips
        /// the gamepad check while it holds this value.
        /// </summary>
        public Buttons button = Buttons.BigButton;
        public StickDirectionType stick = StickDirectionType.NONE;
        /// <summary>
        /// Not compared in Equals, so two bindings that differ only in UID are equal.
        /// </summary>
        public int UID = 0;

        KeyBindingType bindingtype = KeyBindingType.PRESSED;
        double HELD_INTERVAL = 0.2;
        /// <summary>
        /// Game time in seconds before which a held DOWN binding may not fire again. Starting at -1
        /// lets the first held frame fire at once. E.g. firing at 3.0 s with interval 0.2 sets it
        /// to 3.2, so the next firing is on the first frame past 3.2 s.
        /// </summary>
        double NextHeldTime = -1;

        /// <summary>
        /// Each constructor sets one source and leaves the others at their unset markers, so
        /// ShouldActionHappen tests only that source.
        /// </summary>
        public KeyBinding(int UID, Keys inKey, KeyBindingType intype, double HeldInterval = 0.2) {
            this.UID = UID;
            key = inKey;
            bindingtype = intype;
            HELD_INTERVAL = HeldInterval;
        }

        public KeyBinding(int UID, MouseButton button, KeyBindingType intype, double HeldInterval = 0.2) {
            this.UID = UID;
            this.mousebutton = button;
            bindingtype = intype;
            HELD_INTERVAL = HeldInterval;
        }

        public KeyBinding(int UID, Buttons button, KeyBindingType intype, double HeldInterval = 0.2) {
            this.UID = UID;
            this.button = button;
            bindingtype = intype;
            HELD_INTERVAL = HeldInterval;
        }

        public KeyBinding(int UID, StickDirectionType stick, KeyBindingType intype, double HeldInterval = 0.2) {
            this.UID = UID;
            this.stick = stick;
            bindingtype = intype;
            HELD_INTERVAL = HeldInterval;
        }

        /// <summary>
        /// Prints only the key, so a binding on another source shows the unset key value.
        /// </summary>
        public override string ToString() {
            return $"{key.ToString()} {bindingtype.ToString()}:{UID}";
        }

        /// <summary>
        /// A firing DOWN binding also moves NextHeldTime forward, so a second call in the same
        /// frame can return false where the first returned true.
        /// </summary>
        internal bool ShouldActionHappen() {
            if (mousebutton != MouseButton.NONE) {
                if (CheckMouseUpdate()) return true;
            }

            if (button != Buttons.BigButton) {
                if (CheckButtonUpdate()) return true;
            }

            if (stick != StickDirectionType.NONE) {
                if (CheckStickUpdate()) return true;
            }

            if (key != Keys.None) {
                switch (bindingtype) {
                    case KeyBindingType.JUST_DOWN:
                        if (BaseGame.IsKeyJustDown(key))
                            return true;
                        break;
                    case KeyBindingType.DOWN:
                        // Fires only when the key is held and the deadline has strictly passed,
                        // then pushes the deadline HELD_INTERVAL seconds ahead of the current
                        // total game time.
                        if (BaseGame.IsKeyDown(key, false) && NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
                            NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                            return true;
                        }
                        break;
                    case KeyBindingType.PRESSED:
                        if (BaseGame.WasKeyPressed(key, false))
                            return true;
                        break;
                }
            }
            return false;
        }

        private bool CheckStickUpdate() {
            switch (bindingtype) {
                case KeyBindingType.JUST_DOWN:
                    if (BaseGame.IsDirectionJustDown(stick))
                        return true;
                    break;
                case KeyBindingType.DOWN:
                    if (BaseGame.IsStickInDirection(stick) && NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
                        NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                        return true;
                    }
                    break;
                case KeyBindingType.PRESSED:
                    break;
            }
            return false;
        }

        private bool CheckButtonUpdate() {
            switch (bindingtype) {
                case KeyBindingType.JUST_DOWN:
                    if (BaseGame.IsButtonJustDown(button))
                        return true;
                    break;
                case KeyBindingType.DOWN:
                    if (BaseGame.currentGamePadState.IsButtonDown(button) && NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
                        NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                        return true;
                    }
                    break;
                case KeyBindingType.PRESSED:
                    if (BaseGame.WasButtonPressed(button))
                        return true;
                    break;
            }
            return false;
        }

        private bool CheckMouseUpdate() {
            switch (bindingtype) {
                case KeyBindingType.JUST_DOWN:
                    // Only the left button's tracked state is read, and only when the binding's
                    // mouse button is LEFT.
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed && mousebutton == MouseButton.LEFT) return true;
                    break;
                case KeyBindingType.DOWN:
                    if (BaseGame.mouseInput.mouseLeftPressed && mousebutton == MouseButton.LEFT && NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
                        NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                        return true;
                    }
                    break;
                case KeyBindingType.PRESSED:
                    if (BaseGame.mouseInput.mouseLeftClicked && mousebutton == MouseButton.LEFT) return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Compares all four sources and the binding type, but not UID or the interval. Hashing
        /// only the key keeps equal bindings hashing alike.
        /// </summary>
        public override bool Equals(object obj) {
            KeyBinding other = (KeyBinding)obj;
            return other.key == key && other.mousebutton == mousebutton && other.button == button && other.stick == stick && other.bindingtype == bindingtype;
        }

        public override int GetHashCode() {
            return key.GetHashCode();
        }

        /// <summary>
        /// A deadline already stored in NextHeldTime keeps its old value; the new interval applies
        /// from the next firing.
        /// </summary>
        public void SetInterval(double value) { HELD_INTERVAL = value; }
    }
}
