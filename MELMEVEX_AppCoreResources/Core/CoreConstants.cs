/*
 * Holds one shared integer constant, ONE, equal to 1.
 */
namespace MELMEVEX_AppCoreResources.Core
{
    public static class CoreConstants
    {
        public const int ONE = 1;
    }
}
