/*
 * Player queries taking a parent or key, two of them with a timestamp.
 */
namespace veldaza.ResLibrary.Interface
{
    public interface IResPlayer
    {
        void getDir(string parent, double TimeStamp);
        void getMetaData(string Key, double TimeStamp);
        void getUrl(string Key);
    }
}
