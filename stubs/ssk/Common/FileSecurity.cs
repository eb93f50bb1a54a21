// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
namespace ssk.Common
{
    /// <summary>
    /// 013's TerminalPool creates one and calls nothing on it, so the stand-in holds nothing.
    /// </summary>
    public class FileSecurity
    {
    }
}
