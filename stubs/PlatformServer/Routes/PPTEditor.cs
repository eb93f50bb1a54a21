// Stand-in for the teaching platform's web API: the resource library's search (api/VECResource/*),
// which the PowerPoint add-in (015) pages through: the resources of the store ("resources": those
// seeded and those that AddVECResources registered) of a type, under a major, whose name holds the
// keyword, either published or the school's, each with its address (ResourceLibrary.Address) as HttpPath.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class PPTEditor
    {
        /// <summary>Page pageIndex (from 1) of the resources found, pageSize a page.</summary>
        [Route("api/VECResource/GetVECResources", Reply.Base64)]
        static object GetVECResources(Call call)
        {
            int size = call.IntArg("pageSize");
            return Found(call).Skip((call.IntArg("pageIndex") - 1) * size).Take(size).Select(r =>
            {
                var resource = (JObject)r.DeepClone();
                resource["HttpPath"] = ResourceLibrary.Address(call, r);
                return resource;
            }).ToList();
        }

        [Route("api/VECResource/GetVECResourcesCount", Reply.Base64)]
        static object GetVECResourcesCount(Call call)
        {
            return Found(call).Count();
        }

        /// <summary>
        /// Of the type resType ("" any), under majorId and majorId2 (0 any), with keyword in the name,
        /// and published (isPublic) or else of the school enterpriseId.
        /// </summary>
        static IEnumerable<JObject> Found(Call call)
        {
            string type = call.Query["resType"] ?? "", keyword = call.Query["keyword"] ?? "";
            bool isPublic = string.Equals(call.Query["isPublic"], "true", StringComparison.OrdinalIgnoreCase);
            return Server.Data.List("resources").OfType<JObject>().Where(r =>
                (type == "" || (string)r["ResType"] == type)
                && (call.IntArg("majorId") == 0 || (int?)r["MajorId"] == call.IntArg("majorId"))
                && (call.IntArg("majorId2") == 0 || (int?)r["MajorId2"] == call.IntArg("majorId2"))
                && ((string)r["Name"] ?? "").Contains(keyword)
                && (isPublic ? (bool?)r["IsPublish"] == true : (int?)r["EnterpriseId"] == call.IntArg("enterpriseId")));
        }
    }
}
