namespace veldaza.ResLibrary
{
    public enum MediaType
    {
        /// <summary>
        /// Null is 0, and None has the same value, so they compare equal.
        /// </summary>
        Null,
        /// <summary>No type: what a lookup of an unknown extension gives.</summary>
        None = Null,
        Flash,
        U3d,
        Video,
        Picture,
        Document,
        Other
    }
}
