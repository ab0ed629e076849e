/*
 * Left-stick directions take values zero to three, NONE sits at four, and right-stick directions
 * follow at five to eight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public enum StickDirectionType { L_LEFT, L_RIGHT, L_UP, L_DOWN, NONE, R_LEFT, R_RIGHT, R_UP, R_DOWN }
}
