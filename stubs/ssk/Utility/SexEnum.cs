// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
namespace ssk.Utility
{
    /// <summary>
    /// The sex of a user, as the server sends it (a number). No line names a value.
    /// </summary>
    public enum SexEnum
    {
    }
}
