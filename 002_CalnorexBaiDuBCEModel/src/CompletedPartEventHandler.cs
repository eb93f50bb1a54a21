/*
 * Delegate taking a single CompletedPartEventHandlerArgs argument and returning nothing.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public delegate void CompletedPartEventHandler(CompletedPartEventHandlerArgs args);
}
