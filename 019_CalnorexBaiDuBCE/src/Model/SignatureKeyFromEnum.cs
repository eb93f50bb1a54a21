/*
 * Lists two signature-key sources: auto (0) and custom (1).
 */
using Newtonsoft.Json;

namespace Calnorex.BaiDuBCE.Model
{
    public enum SignatureKeyFromEnum
    {
        auto = 0,
        custom = 1
    }
}
