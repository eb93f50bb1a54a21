namespace veldaza.Communication
{
    /// <summary>A write kept by a terminal while offline, replayed by TerminalPool.Sync.</summary>
    public class LocalCacheInfo
    {
        public CommandInfo Command { get; set; }
    }
}
