// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ssk.Serializer
{
    /// <summary>
    /// BinaryFormatter reading and writing of the files the programs keep (login and window
    /// settings, task and exercise files, upload and download lists). The stream forms take the
    /// stream over and close it, as their callers hand it on and never close it themselves.
    /// </summary>
    public static class Binary
    {
        public static byte[] BinarySerialize(object obj)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static void BinarySerialize(this Stream stream, object obj)
        {
            using (stream)
            {
                new BinaryFormatter().Serialize(stream, obj);
            }
        }

        public static object BinaryDeserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(ms);
            }
        }

        public static T BinaryDeserialize<T>(this byte[] data)
        {
            return (T)BinaryDeserialize(data);
        }

        public static T BinaryDeserialize<T>(Stream stream)
        {
            using (stream)
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
