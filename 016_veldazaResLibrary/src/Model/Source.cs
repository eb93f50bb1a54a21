namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// What SouceLoad found at the head of a resource file: its first 8 KB, the kind it sniffed
    /// and the length of the header that stays in clear (-1 when it knows none).
    /// </summary>
    public class Source
    {
        public string Path { get; set; }

        public byte[] Buffer { get; set; }

        public int Len { get; set; }

        public MediaType Stype { get; set; }

        /// <summary>Whether the head is one of the sniffed kinds (zip, SWF, Unity, MP4).</summary>
        public bool _boolType { get; set; }
    }
}
