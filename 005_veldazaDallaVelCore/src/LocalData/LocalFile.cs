using System.IO;
using Newtonsoft.Json;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// The local caches kept between runs, each a JSON file under calnorex\Data\Cache.
    /// </summary>
    internal static class LocalFile
    {
        private static string PathOf(string name)
        {
            return Globals.UserDataPath + "\\Data\\Cache\\" + name;
        }

        /// <summary>The value written under name, or null when there is none yet.</summary>
        public static T Read<T>(string name) where T : class
        {
            string path = PathOf(name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        public static void Write(string name, object value)
        {
            string path = PathOf(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
