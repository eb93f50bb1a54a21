/*
 * The three main items: player, cloud and download.
 */
namespace veldaza.ResLibrary
{
    public enum enumMainItem
    {
        Player,
        Cloud,
        Download
    }
}
