namespace veldaza.DallaVel.Model.Common
{
    /// <summary>The Type numbers of the platform's resource records.</summary>
    public static class ResourceClass
    {
        public const int Folder = 0;
    }
}
