/*
 * Power-of-two season flags that combine with OR, e.g. SPRING|WINTER is 9.
 */
namespace MonoProtoFramework
{
    public enum SeasonValidity
    {
        NONE = 0,
        SPRING = 1,
        SUMMER = 2,
        AUTUMN = 4,
        WINTER = 8
    }
}
