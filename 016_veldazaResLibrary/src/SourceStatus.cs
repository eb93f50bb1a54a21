/*
 * Filters resources by origin: all, public only or private only.
 */
namespace veldaza.ResLibrary
{
    public enum SourceStatus
    {
        ALL,
        PUBLIC,
        PRIVATE
    }
}
