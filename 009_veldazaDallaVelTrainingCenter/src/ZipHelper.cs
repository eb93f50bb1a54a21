namespace veldaza.DallaVel.TrainingCenter
{
    /// <summary>
    /// Unpacks the downloaded zip files. It stands in this namespace so that the program's calls
    /// reach it before the base library's instance ZipHelper of the global namespace.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>Unzips zipFile into folder, creating it when missing and replacing the files already there.</summary>
        public static void UnZip(string zipFile, string folder)
        {
            new global::ZipHelper().UnZip(zipFile, folder, null, true);
        }
    }
}
