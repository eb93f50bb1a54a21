namespace veldaza.CloudCude.Evaluate.Properties
{
    /// <summary>
    /// The files that the program carries inside itself: the updater and the zip library it
    /// needs (see the project file).
    /// </summary>
    internal class Resources
    {
        internal static byte[] jg_ResUpdate
        {
            get { return Read("jg_ResUpdate"); }
        }

        internal static byte[] ICSharpCode_SharpZipLib
        {
            get { return Read("ICSharpCode_SharpZipLib"); }
        }

        static byte[] Read(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            {
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                return data;
            }
        }
    }
}
