/*
 * An empty static class with no members.
 */
namespace CommonLib
{
    public static class GameEnums
    {
    }
}
