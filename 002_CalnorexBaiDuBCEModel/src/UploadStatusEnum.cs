/*
 * Four upload states: unstart, running, pause and stop.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public enum UploadStatusEnum
    {
        unstart,
        running,
        pause,
        stop
    }
}
