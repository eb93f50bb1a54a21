/*
 * States a resource download can be in, from none through error.
 */
namespace veldaza.ResLibrary
{
    public enum DownloadStatus
    {
        Null,
        Pause,
        Process,
        Complete,
        Wait,
        Error
    }
}
