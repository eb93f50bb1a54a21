/*
 * Defines two enums: Restype lists file kinds ending with other, and YunMessageBoxImageType holds
 * Right and Error.
 */
namespace veldaza.PPTEditor
{
    public enum Restype
    {
        ppt,
        unity3d,
        video,
        pdf,
        img,
        excel,
        word,
        flash,
        other,
    }

    public enum YunMessageBoxImageType
    {
        Right,
        Error,
    }
}
