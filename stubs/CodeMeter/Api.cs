// Stands in for the CodeMeter .NET API (the licence dongle's runtime, not served here). There is
// no CodeMeter runtime and no box on this machine: opening a session finds none (null), and a box
// has no entries. Nothing here grants a licence.
namespace CodeMeter
{
    public class CmAccess
    {
        public enum Option : uint
        {
            NoUserLimit = 0x100
        }
    }

    public enum CmAccessOption : uint
    {
        LanLocal = 0x3
    }

    public enum CmGetBoxContentsOption : uint
    {
        AllEntries = 0
    }

    /// <summary>What a session asks for: the firm code of the licence and access options.</summary>
    public class CmAccess2
    {
        public CmAccess.Option Ctrl { get; set; }
        public uint FirmCode { get; set; }
    }

    /// <summary>An open session with a box.</summary>
    public class HCMSysEntry
    {
    }

    public class CmBoxInfo
    {
    }

    public class CmBoxEntry
    {
        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
    }

    public class Api
    {
        /// <summary>A session with a box holding a licence of the firm code: none, as no box is attached.</summary>
        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            return null;
        }

        /// <summary>The licence entries of the box of the session: none without a box.</summary>
        public CmBoxEntry[] CmGetBoxContents(HCMSysEntry session, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo boxInfo)
        {
            return new CmBoxEntry[0];
        }
    }
}
