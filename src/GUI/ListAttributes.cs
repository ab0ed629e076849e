/*
 * Declares two empty attributes, GamepadSpecific and PCSpecific, with no members.
 */
using System;
namespace MonoProtoFramework.GUI {
    public class GamepadSpecific : Attribute {
    }

    public class PCSpecific : Attribute {
    }
}
