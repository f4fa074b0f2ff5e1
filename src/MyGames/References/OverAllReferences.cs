/*
 * Holds a static class with no members in this namespace.
 */
namespace MyGames.References
{
    public static class OverAllReferences
    {
    }
}
