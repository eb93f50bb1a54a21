/*
 * Public enumeration listing six sources a signature key can come from.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public enum SignatureKeyFromEnum
    {
        auto,
        custom,
        ClientCusKey,
        PrivateDataServer,
        SERVER,
        WebApi
    }
}
