/*
 * Delegate taking a single InitiateMultipartUploadFinishedArgs argument and returning nothing.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public delegate void InitiateMultipartUploadFinishedEventHandler(InitiateMultipartUploadFinishedArgs args);
}
