/*
 * Names whether a command reads or writes, with None as the zero default.
 */
namespace veldaza.Communication
{
    public enum EnumCommandAction
    {
        None = 0,
        Read = 1,
        Write = 2
    }
}
