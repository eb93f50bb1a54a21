namespace veldaza.ResLibrary
{
    public enum MediaType
    {
        Null,
        Flash,
        U3d,
        Video,
        Picture,
        Document,
        Other
    }
}
