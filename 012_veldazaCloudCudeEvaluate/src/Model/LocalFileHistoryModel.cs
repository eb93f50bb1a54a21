using System;

namespace veldaza.CloudCude.Evaluate.Model
{
    /// <summary>
    /// One entry of the recent-file list: the name shown (file name without its extension) and
    /// the full path. Stored with the list in the cache file EditorBrowserList.
    /// </summary>
    [Serializable]
    public class LocalFileHistoryModel
    {
        public LocalFileHistoryModel(string fileName, string filePath)
        {
            FileName = fileName;
            FilePath = filePath;
        }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
