namespace veldaza.ResPlayer.Control
{
    /// <summary>
    /// The player's helpers are the resource library's (016): SaveLog writes to its log.
    /// </summary>
    public class Common : veldaza.ResLibrary.Control.Common
    {
    }
}
