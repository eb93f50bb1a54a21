/*
 * Delegate signatures for load progress: a name with a maximum, a progress value, and completion
 * callbacks.
 */
using System.Windows.Controls;

namespace veldaza.ResPlayer.Control
{
    public delegate void InitLoad(string name,long max);
    public delegate void DownLoadChanged(double value);
    public delegate void SetupCompled();
    public delegate void DownLoadCompled();
}
