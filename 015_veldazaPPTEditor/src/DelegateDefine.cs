/*
 * Declares a void callback delegate that takes two integers, x and y.
 */
namespace veldaza.PPTEditor
{
    public delegate void DownDelegate(int x, int y);
}
