using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// Reads a binary file that may come from another party (an exercise, test or training file, an
    /// imported download list). Only the programs' own types, plain values and the generic
    /// collections of them are bound; a file that names any other type is refused, so it can build
    /// no other object.
    /// </summary>
    public class OwnTypesBinder : SerializationBinder
    {
        public static T Deserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return (T)new BinaryFormatter { Binder = new OwnTypesBinder() }.Deserialize(stream);
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsOwn(type))
            {
                throw new SerializationException("文件中的类型不可读取：" + type.FullName);
            }
            return type;
        }

        private static bool IsOwn(Type type)
        {
            if (type.IsArray)
            {
                return IsOwn(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsOwn))
            {
                return false;
            }
            string assembly = type.Assembly.GetName().Name;
            return assembly.StartsWith("veldaza", StringComparison.Ordinal) || assembly == "ssk"
                || type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                || type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)
                    || type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel");
        }
    }
}
