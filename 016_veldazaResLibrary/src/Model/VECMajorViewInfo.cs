using System;
using System.Text;
using veldaza.ResLibrary.Interface;

namespace veldaza.ResLibrary.Model
{
    /// <summary>A major (专业) of the tree the library shows its resources under.</summary>
    [Serializable]
    public class VECMajorViewInfo : BaseInfo
    {
        /// <summary>The majors under a parent ({0}) changed since an update time ({1}).</summary>
        public static readonly string _PrivateApi_Major_SubMember = Globals.WebApiAddress2 + "api/VECMajor/GetVECMajorsByParentId?ParentId={0}&UpdateTime={1}";

        public string Name { get; set; }

        public int ParentId { get; set; }

        /// <summary>The JSON list of the majors under parentId that Uri answers (in Base64).</summary>
        public static string GetMyJson(int parentId, IWebApiRequest request, string Uri)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(request.GetJsonString(Uri).Replace("\"", "")));
        }
    }
}
