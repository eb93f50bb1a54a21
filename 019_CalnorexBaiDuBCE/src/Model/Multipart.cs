/*
 * Lists four upload states and declares the delegate signatures for multipart upload callbacks.
 * The signature callback takes a path, query string, headers and HTTP method, returns a string,
 * and defaults expiration to 1800 seconds.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public enum UploadStatusEnum
    {
        unstart = 0,
        running = 1,
        pause = 2,
        stop = 3
    }
    public delegate void InitiateMultipartUploadFinishedEventHandler(InitiateMultipartUploadFinishedArgs args);
    public delegate void CompletedPartEventHandler(CompletedPartEventHandlerArgs args);
    public delegate void UploadedPartEventHandler(UploadedPartEventHandlerArgs args);
    public delegate void FaultEventHandler(FaultEventHandlerArgs args);
    public delegate string CreateSignatureEventHandler(string path, string queryString, string headers, string httpMethod, int expiration_in_seconds = 1800);

}
