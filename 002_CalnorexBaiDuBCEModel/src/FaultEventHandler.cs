/*
 * Delegate taking a single FaultEventHandlerArgs argument and returning nothing.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public delegate void FaultEventHandler(FaultEventHandlerArgs args);
}
