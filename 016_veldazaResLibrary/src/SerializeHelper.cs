/*
 * Wraps the binary, SOAP and XML serializers of .NET behind static methods for one type parameter.
 * The binary methods write to and read from byte arrays or a new file, and the SOAP methods turn
 * an object into a string and back. The XML methods differ in the type they serialize: some use T,
 * and others use the object's runtime type or a type the caller passes in. ModelToXML builds a
 * flat XML document from public property values by reflection instead. Each call creates its own
 * formatter and stream, so no state is shared between calls.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;
//二进制序列化
using System.Runtime.Serialization.Formatters.Binary;
//SOAP序列化
using System.Runtime.Serialization.Formatters.Soap;
//XML序列化
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;


namespace veldaza.ResLibrary
{        /// <summary>  
             ///  序列化助手类  
             /// </summary>  
    public static class SerializeHelper<T>
    {


        /// <summary>  
        ///序列化--二进制（数据类型->byte[]）  
        /// </summary>  
        /// <param name="obj">需要</param>  
        ///  
        public static byte[] SerializeObject(T obj)
        {
            var bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();

            // BinaryFormatter requires the object graph to be marked serializable, otherwise
            // Serialize throws.
            bf.Serialize(ms, obj);
            byte[] buff = ms.ToArray();

            ms.Close();

            return buff;
        }

        /// <summary>
        /// The buffer must already hold at least offset plus the serialized length. If it is too
        /// short, the loop throws partway through, after the earlier bytes have already been
        /// written.
        /// </summary>
        public static void SerializeObject(T obj, ref byte[] buff, int offset)
        {
            byte[] buffTemp = SerializeObject(obj);
            for (int i = 0; i < buffTemp.Length; i++)
            {
                buff[offset + i] = buffTemp[i];
            }
        }

        /// <summary>  
        /// 反序列化（byte[] -> object） 
        /// </summary>  
        public static object DeserializeBytes(byte[] buff, int index, int count)
        {
            var bf = new BinaryFormatter();
            // Only count bytes starting at index are read, so a buffer filled by the offset
            // overload can be decoded by passing that same offset.
            MemoryStream ms = new MemoryStream(buff, index, count);
            object obj = bf.Deserialize(ms);
            ms.Close();
            return obj;
        }



        /// <summary>  
        ///  序列化对象 SOAP (Simple Object Access Protocol) 序列化--相对于Binary和XML之间的一种序列化方式， 
        ///  SOAP序列化功能的结果比Binary序列化功能的结果大、比XML序列化功能的结果为小。  序列化  
        /// </summary>  

        public static string SerializeObjectToString(T obj)
        {
            var f = new SoapFormatter();

            MemoryStream ms = new MemoryStream();
            f.Serialize(ms, obj);

            // The stream is rewound so the reader starts at the beginning of the SOAP output
            // rather than at its end.
            ms.Position = 0;
            string sr = new StreamReader(ms).ReadToEnd();

            ms.Close();
            return sr;
        }

        /// <summary>  
        ///  反序列对象  
        /// </summary>  
        public static object DeserializeString(string str, Encoding ecnoding)
        {
            // The caller's encoding must match the one the SOAP text is read back with, or the
            // parser receives different bytes.
            byte[] strBytes = ecnoding.GetBytes(str);
            var f = new SoapFormatter();

            var ms = new MemoryStream(strBytes, 0, strBytes.Length);
            object obj = f.Deserialize(ms);
            ms.Close();
            return obj;
        }

        /// <summary>  
        ///  序列化对象 XML (eXtensible Markup Language)序列化--XML序列化功能不集成二进制序列化、SOAP序列化功能的丰富类型系统，  
        ///  它仅被设计为序列化数据，而不是方法或类型，从而忽略对象图形中对象的类型信息。  序列化对象到XML  
        /// </summary>  

        public static string XmlObject(T obj)
        {
            // The runtime type of obj is used here, so a null obj throws at this call. A derived
            // instance is also written with its own element name.
            var f = new XmlSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            f.Serialize(ms, obj);

            ms.Position = 0;
            string sr = new StreamReader(ms).ReadToEnd();

            ms.Close();
            return sr;
        }

        /// <summary>  
        ///  反序列对象  
        /// </summary>  
        public static object ObjectXml(string str, Type targetType, Encoding ecnoding)
        {
            byte[] strBytes = ecnoding.GetBytes(str);
            // targetType must match the root element written by XmlObject, otherwise Deserialize
            // throws.
            var f = new XmlSerializer(targetType);

            var ms = new MemoryStream(strBytes, 0, strBytes.Length);
            object obj = f.Deserialize(ms);
            ms.Close();
            return obj;
        }

        /// <summary>  
        ///序列化到文件  
        /// </summary>  
        public static void SaveToFile(T obj, string filePath)
        {
            // CreateNew throws an IOException if the file already exists, so this method never
            // overwrites an existing file.
            FileStream fileStream = new FileStream(filePath, FileMode.CreateNew);

            BinaryFormatter binaryFmt = new BinaryFormatter();
            binaryFmt.Serialize(fileStream, obj);

            fileStream.Flush();
            fileStream.Close();
        }


        /// <summary>
        /// 序列化实体生成对应的XMl
        /// </summary>
        public static string XmlMemoryStreamSerialize(T obj)
        {
            string strResult = string.Empty;
            // This method uses typeof(T) rather than the runtime type, unlike XmlObject.
            XmlSerializer serialize = new XmlSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serialize.Serialize(stream, obj);
                // The bytes are decoded as UTF-8 to match the stream output of XmlSerializer.
                strResult = Encoding.UTF8.GetString(stream.ToArray());
            }
            return strResult;
        }


        public static string XMLSerialize(T entity)
        {
            StringBuilder sb = new StringBuilder();

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // A StringWriter reports UTF-16, so the XML declaration in this result names utf-16,
            // even though the text is an ordinary .NET string.
            using (TextWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, entity);
            }

            return sb.ToString();
        }




        /// <summary>  
        /// Model转xml（无Model嵌套）  
        /// </summary>  
        /// <param name="model">Model</param>  
        /// <returns>ModelXml</returns>  
        public static string ModelToXML(T model)
        {
            //创建XML文档对象  
            XmlDocument xmlDoc = new XmlDocument();
            //创建根节点root  
            XmlElement rootEle = xmlDoc.CreateElement(model != null ? model.GetType().Name : typeof(T).Name);
            // The root is named after the runtime type, or after T when model is null, in which
            // case the result is just an empty root element.
            xmlDoc.AppendChild(rootEle);

            if (model != null)
            {
                Type t = model.GetType();
                foreach (PropertyInfo prop in t.GetProperties())
                {
                    string name = prop.Name;
                    XmlElement xe = xmlDoc.CreateElement(name);
                    // Each property becomes one child element holding its ToString text. Nested
                    // objects are therefore flattened to that text, for example, a property Id=5
                    // gives <Id>5</Id>.
                    if (prop.GetValue(model, null) != null)
                    {
                        //有值则赋值  
                        xe.InnerText = prop.GetValue(model, null).ToString();
                    }
                    else
                    {
                        //无论则标识 空  
                        xe.InnerText = "[Null]";
                    }
                    //将新建节点添加到root节点下  
                    rootEle.AppendChild(xe);
                }
            }
            // OuterXml carries no XML declaration, only the root element and its children.
            return xmlDoc.OuterXml;
        }
    }
}
