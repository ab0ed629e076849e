/*
 * Holds a static integer UIMode beside a three-value UIModes enum.
 */
namespace MonoProtoFramework.NewUI {
    public class UserSettings {
        public static int UIMode;

        public enum UIModes {
            Any,
            Gamepad,
            KBM
        }
    }
}
