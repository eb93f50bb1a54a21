namespace veldaza.ResPlayer.Model
{
    /// <summary>
    /// What SouceLoad found in a packaged file: the kind of what it holds.
    /// </summary>
    public class Source
    {
        public MediaType Stype { get; set; }
    }
}
