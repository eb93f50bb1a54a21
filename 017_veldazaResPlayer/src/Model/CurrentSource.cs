namespace veldaza.ResPlayer.Model
{
    /// <summary>
    /// A resource as the player keeps it: its file, its media type and the position (seconds) it was left at.
    /// </summary>
    public class CurrentSource
    {
        public string file = "";

        public MediaType mt;

        public double pos;
    }
}
