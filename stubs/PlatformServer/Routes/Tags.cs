// Stand-in for the teaching platform's web API: resource tags (VECTag) and their types (VECTagType).
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class Tags
    {
        /// <summary>The tag types of a major and enterprise, each with its tags in VECTags.</summary>
        [Route("api/VECTag/GetFullDataVECTags", Reply.Base64)]
        static object GetFullDataVECTags(Call call)
        {
            int majorId = call.IntArg("vecMajorId"), enterpriseId = call.IntArg("enterpriseId");
            return Server.Data.List("tagTypes").OfType<JObject>()
                .Where(t => (int)t["MajorId"] == majorId && (int)t["EnterpriseId"] == enterpriseId && !(bool)t["IsDeleted"])
                .Select(t =>
                {
                    var type = (JObject)t.DeepClone();
                    type["VECTags"] = new JArray(Server.Data.List("tags").Where(g => (int)g["TagTypeId"] == (int)t["Id"]));
                    return type;
                });
        }

        /// <summary>Adds a tag type {Name, MajorId, EnterpriseId}; returns its id.</summary>
        [Route("api/VECTagType/AddTagType", Reply.Base64)]
        static object AddTagType(Call call)
        {
            return Server.Data.Add("tagTypes", new JObject
            {
                ["Name"] = call.Body["Name"],
                ["MajorId"] = call.Body["MajorId"],
                ["EnterpriseId"] = call.Body["EnterpriseId"],
                ["IsDeleted"] = false
            });
        }

        /// <summary>Adds a tag {typeId, name} to an existing tag type; returns its id.</summary>
        [Route("api/VECTag/AddVECTag", Reply.Base64)]
        static object AddVECTag(Call call)
        {
            int typeId = (int)call.Body["typeId"];
            if (!Server.Data.List("tagTypes").Any(t => (int)t["Id"] == typeId))
                throw new ApiError(HttpStatusCode.InternalServerError, "标签分类不存在");
            return Server.Data.Add("tags", new JObject { ["Name"] = call.Body["name"], ["TagTypeId"] = typeId });
        }
    }
}
