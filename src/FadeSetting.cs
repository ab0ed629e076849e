/*
 * Three fade choices: fade in, fade out, or no fade.
 */
namespace MonoProtoFramework
{
    public enum FadeSetting { FADE_IN, FADE_OUT, NO_FADE }
}
