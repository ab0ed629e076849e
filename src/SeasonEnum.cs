/*
 * Four seasons plus NONE, with plain sequential values.
 */
namespace MonoProtoFramework
{
    public enum SeasonEnum
    {
        SPRING, SUMMER, AUTUMN, WINTER, NONE
    }
}
