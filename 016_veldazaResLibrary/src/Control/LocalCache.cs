using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ssk.Serializer;
using veldaza.ResLibrary.Model;

namespace veldaza.ResLibrary.Control
{
    /// <summary>The library's files in Globals.appCachePath: lists kept between runs, and the major tree.</summary>
    public static class LocalCache
    {
        private static string FileOf(string name)
        {
            Directory.CreateDirectory(Globals.appCachePath);
            return Globals.appCachePath + "\\" + name;
        }

        private static readonly object gate = new object();

        /// <summary>
        /// Stores data under name. Downloads that finish at once store the list one after the other,
        /// each as it is then, so the last one stored holds them all finished.
        /// </summary>
        public static void Cache(string name, object data)
        {
            lock (gate)
                File.WriteAllBytes(FileOf(name), Binary.BinarySerialize(data));
        }

        /// <summary>What Cache stored under name, or null.</summary>
        public static object Load(string name)
        {
            string file = FileOf(name);
            return File.Exists(file) ? Binary.BinaryDeserialize(File.ReadAllBytes(file)) : null;
        }

        public static void CacheJson(string name, string json)
        {
            File.WriteAllText(FileOf(name), json);
        }

        /// <summary>Adds the majors of a JSON list to list.</summary>
        public static void PushDataList(ObservableCollection<VECMajorViewInfo> list, string json)
        {
            foreach (VECMajorViewInfo major in Parse(json))
                list.Add(major);
        }

        /// <summary>Puts the majors of a JSON list into list, each in place of the one with its Id.</summary>
        public static void UpdatePushToList(string json, ObservableCollection<VECMajorViewInfo> list)
        {
            foreach (VECMajorViewInfo major in Parse(json))
            {
                VECMajorViewInfo old = list.FirstOrDefault(m => m.Id == major.Id);
                if (old == null)
                    list.Add(major);
                else
                    list[list.IndexOf(old)] = major;
            }
        }

        private static IEnumerable<VECMajorViewInfo> Parse(string json)
        {
            return JsonConvert.DeserializeObject<List<VECMajorViewInfo>>(json) ?? new List<VECMajorViewInfo>();
        }
    }
}
