namespace veldaza.Transmission
{
    /// <summary>The type of a course resource's ShowState; no caller names a value of it.</summary>
    public enum ShowStateEnum
    {
    }
}
