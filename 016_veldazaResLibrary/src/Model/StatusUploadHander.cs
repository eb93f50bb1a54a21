/*
 * Callback reporting an upload's status together with its upload record.
 */
namespace veldaza.ResLibrary.Model
{
    public delegate void StatusUploadHander(UploadStatus ss, VECResourcesUpload Info);
}
