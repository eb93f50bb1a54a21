// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
// The work is handed on to SharpZipLib. ZipHelper sits in the global namespace: its callers
// (011 PPTHelper, 016 InitUnity, 017 ControlPlayer among them) import no namespace that could hold it.
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Packs a folder into a zip file and unpacks a zip file into a folder.
/// </summary>
public class ZipHelper
{
    /// <summary>
    /// Zips every file under directory, sub folders included, with paths relative to it.
    /// An existing zip file is replaced.
    /// </summary>
    public static void ZipFileDirectory(string directory, string zipFile)
    {
        new FastZip().CreateZip(zipFile, directory, true, null);
    }

    /// <summary>
    /// Unzips into directory, creating it when missing. An empty or null password reads an
    /// unencrypted zip; overwrite false keeps the files that already exist.
    /// </summary>
    public void UnZip(string zipFile, string directory, string password, bool overwrite)
    {
        var zip = new FastZip { Password = string.IsNullOrEmpty(password) ? null : password };
        zip.ExtractZip(zipFile, directory, overwrite ? FastZip.Overwrite.Always : FastZip.Overwrite.Never, null, null, null, true);
    }
}
