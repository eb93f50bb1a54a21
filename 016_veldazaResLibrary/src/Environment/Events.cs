/*
 * Callback signatures for download progress and completion, for the start of a load with a
 * maximum, and for setup completion.
 */
namespace veldaza.ResLibrary.Environment
{
    using System;

    public delegate void DownLoadChanged(double value);

    public delegate void DownLoadCompled();

    public delegate void InitLoad(string name, long max);

    public delegate void SetupCompled();
}
