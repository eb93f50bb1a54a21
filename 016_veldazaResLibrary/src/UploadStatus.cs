/*
 * States of an upload, from none through uploading to complete or faulted.
 */
namespace veldaza.ResLibrary
{
    public enum UploadStatus
    {
        Null,
        Pause,
        Uploading,
        Complete,
        Wait,
        Faulted
    }
}
