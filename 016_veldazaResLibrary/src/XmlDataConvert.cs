/*
 * Exposes one shared XmlDataConvert instance: the private constructor blocks outside creation and
 * GetXmlDataConvert returns the static field.
 */
using veldaza.ResLibrary.Model;
using Newtonsoft.Json;
using System.Xml.Schema;

namespace veldaza.ResLibrary
{
    public class XmlDataConvert
    {
        //数据转换

        private XmlDataConvert() { }

        /// <summary>
        /// Built once when the type initializes, so every call gets the same object.
        /// </summary>
        static XmlDataConvert xdc = new XmlDataConvert();

        public static XmlDataConvert GetXmlDataConvert()
        {
            return xdc;
        }

    }
}
