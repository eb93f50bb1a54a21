/*
 * Converts model objects of a fixed type parameter into JSON bytes or URL-encoded form strings,
 * and parses JSON back into that type. The JSON methods use DataContractJsonSerializer over an
 * in-memory stream and UTF-8 text. The form builders read public property values by reflection, or
 * the entries of a string dictionary, and join them as name=value pairs. All members are static
 * and keep no shared state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace veldaza.ResLibrary
{
    public class JsonEmploy<T>
    {
        public JsonEmploy()
        {
        }

        /// <summary>
        /// 对象转成JSON字符 Json序列化
        /// </summary>
        /// <param name="model"></param>
        public static byte[] ModelToJson(T model)
        {

            // The serializer is built for the declared type T, so the output follows T's data
            // contract and not the runtime type of the model.
            DataContractJsonSerializer serializer1 = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();
            serializer1.WriteObject(ms, model);
            // The returned bytes are taken here, before the stream is read again below for
            // tracing, so the trace does not change the result.
            byte[] bytes = ms.ToArray();

            byte[] json = new byte[ms.Length];
            // The stream must be rewound after WriteObject, otherwise Read would start at the end
            // and copy nothing.
            ms.Position = 0;
            ms.Read(json, 0, (int)ms.Length);
            string jsonText = Encoding.UTF8.GetString(json);
            Trace.WriteLine("JSON string is:");
            Trace.WriteLine(jsonText);
            ms.Close();

            return bytes;
        }

        /// <summary>
        /// 为Http请求将实体类转为拼接的Post数据，如 a=123,b=".."
        /// </summary>
        /// <param name="model"></param>
        public static StringBuilder ModelToUrlParms(T model)
        {
            // Returns an empty builder when model is null.
            StringBuilder strBuild = new StringBuilder();
            int idex = 0;
            if (model != null)
            {
                Type t = model.GetType();
                // GetProperties does not promise any fixed order, so the order of the pairs
                // follows whatever reflection returns.
                PropertyInfo[] props = t.GetProperties();

                foreach (PropertyInfo prop in props)
                {
                    string name = prop.Name;
                    string value = "";

                    // A null property becomes an empty value; for example, A=1 and B=null give
                    // "A=1&B=".
                    if (prop.GetValue(model, null) != null)
                    {
                        value = prop.GetValue(model, null).ToString();
                    }
                    if (idex > 0)
                    {
                        // Only the value is escaped here; the property name is written as it is.
                        strBuild.AppendFormat("&{0}={1}", name, Uri.EscapeDataString(value));
                    }
                    else
                    {
                        strBuild.AppendFormat("{0}={1}", name, Uri.EscapeDataString(value));
                    }
                    idex++;
                }
            }
            return strBuild;
        }


        public static StringBuilder ModelToUrlParmsDictionary(IDictionary<string, string> parameters)
        {
            StringBuilder strBuild = new StringBuilder();
            
            if (parameters != null && parameters.Count > 0 )
            {
                int idex = 0;
                foreach (var k in parameters.Keys)
                {
                    if (idex > 0)
                    {
                        // Unlike ModelToUrlParms, the key is escaped as well as the value, and a
                        // null value is written as an empty string.
                        strBuild.AppendFormat("&{0}={1}", Uri.EscapeDataString(k), Uri.EscapeDataString(parameters[k] ?? ""));
                    }
                    else
                    {
                        strBuild.AppendFormat("{0}={1}", Uri.EscapeDataString(k), Uri.EscapeDataString(parameters[k] ?? ""));
                    }
                    idex++;
                }
            }
            return strBuild;
        }

        /// <summary>
        /// JSON 反序列化 jsonToBean
        /// </summary>
        /// <param name="datajson"></param>
        public static T JsonToModel(string datajson)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            // The input is decoded as UTF-8, so a null datajson throws before any parsing starts.
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(datajson));
            T model = (T)serializer.ReadObject(ms);
            ms.Close();
            return model;
        }
    }
}
