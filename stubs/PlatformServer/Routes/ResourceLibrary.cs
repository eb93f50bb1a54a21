// Stand-in for the teaching platform's web API: the resource libraries of the teacher client (011).
// A library resource is a record of the store's "resources" (VECResourcesPageModel, registered by
// api/DallaVel/AddVECResources after its upload): the school library lists those of the user's
// school, the public (cloud) library those of the platform's owner (ResOwner "CALNOREX"), by major
// (MajorId2), type (ResType), tags (VECTagModels), keyword and page. Majors ("majors"), tags and tag
// types ("tags", "tagTypes") are edited here too. A public resource may be downloaded only by a
// school that holds the paid client right "00012" (cloud resources); no seed grants it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class ResourceLibrary
    {
        const string PublicOwner = "CALNOREX";

        public static JObject Resource(int id)
        {
            return Server.Data.List("resources").OfType<JObject>().FirstOrDefault(r => (int)r["Id"] == id);
        }

        /// <summary>
        /// A resource's address, made absolute against the server's address: its HttpPath (seeded), else
        /// its Url (016's upload, whose ServerPath is the object's key), else its ServerPath (020's upload).
        /// </summary>
        public static string Address(Call call, JObject resource)
        {
            string path = new[] { "HttpPath", "Url", "ServerPath" }.Select(name => (string)resource[name]).FirstOrDefault(p => !string.IsNullOrEmpty(p));
            return path == null ? null : new Uri(call.Url, path).AbsoluteUri;
        }

        public static bool CanBeDownloaded(Call call, JObject resource)
        {
            if ((string)resource["ResOwner"] == PublicOwner)
                return call.User["EnterpriseAuthClients"].Any(c => (string)c == "00012");
            return (int?)resource["EnterpriseId"] == (int)call.User["EnterpriseId"];
        }

        static JObject Major(int id)
        {
            return Server.Data.List("majors").OfType<JObject>().FirstOrDefault(m => (int)m["Id"] == id);
        }

        /// <summary>The major and those below it.</summary>
        static IEnumerable<int> MajorAndBelow(int id)
        {
            return new[] { id }.Concat(Server.Data.List("majors").OfType<JObject>().Where(m => (int)m["ParentId"] == id).SelectMany(m => MajorAndBelow((int)m["Id"])));
        }

        /// <summary>{Count, List} of one page of resources that pass the search (majorId 0: all majors).</summary>
        static object Page(Call call, Func<JObject, bool> library)
        {
            int majorId = call.IntArg("majorId"), customerId = call.IntArg("customerId"), pageSize = call.IntArg("pageSize");
            List<int> majors = majorId == 0 ? null : MajorAndBelow(majorId).ToList();
            List<int> tagIds = (call.Query["tagIds"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            List<JObject> found = Server.Data.List("resources").OfType<JObject>().Where(library)
                .Where(r => majors == null || majors.Contains((int?)r["MajorId2"] ?? 0))
                .Where(r => string.IsNullOrEmpty(call.Query["resType"]) || (string)r["ResType"] == call.Query["resType"])
                .Where(r => string.IsNullOrEmpty(call.Query["keyword"]) || ((string)r["Name"] ?? "").Contains(call.Query["keyword"]))
                .Where(r => tagIds.All(t => (r["VECTagModels"] as JArray ?? new JArray()).Any(g => (int)g["Id"] == t)))
                .Where(r => customerId == 0 || (int?)r["Creator"] == customerId)
                .OrderByDescending(r => (int)r["Id"]).ToList();
            var list = found.Skip(call.IntArg("pageIndex") * pageSize).Take(pageSize).Select(r =>
            {
                var row = (JObject)r.DeepClone();
                row["HttpPath"] = Address(call, r);
                return row;
            });
            return new { Count = found.Count, List = list };
        }

        [Route("api/YunLiFangSchoolResourceLibraryV3/GetYunLiFangSchoolResourceLibrary", Reply.Base64)]
        static object SchoolLibrary(Call call)
        {
            return Page(call, r => (string)r["ResOwner"] != PublicOwner && (int?)r["EnterpriseId"] == call.IntArg("enterpriseId"));
        }

        [Route("api/VECResource/GetVECResourcesList", Reply.Base64)]
        static object PublicLibrary(Call call)
        {
            return Page(call, r => (string)r["ResOwner"] == PublicOwner);
        }

        [Route("api/VECResourcesPackage/IsCanBeDownload", Reply.Base64)]
        static object IsCanBeDownload(Call call)
        {
            JObject resource = Resource(call.IntArg("vecresourcesId"));
            return resource != null && CanBeDownloaded(call, resource);
        }

        /// <summary>Deletes a resource that the user added; 1, else 0.</summary>
        [Route("api/DallaVel/DeleteVECResourcesBase64", Reply.Base64)]
        static object DeleteVECResources(Call call)
        {
            JObject resource = Resource(call.IntArg("id"));
            if (resource == null || (int?)resource["Creator"] != (int)call.User["CustomerId"])
                return 0;
            resource.Remove();
            return 1;
        }

        /// <summary>Saves a resource's name, type, major, tags and picture (VECResourcesPageModel); 1, else 0.</summary>
        [Route("api/VECResourcesPackage/UpdateVECResourcesFromLibrary", Reply.Base64)]
        [Route("api/DallaVel/UpdateVECResources", Reply.Base64)]
        static object UpdateVECResources(Call call)
        {
            JObject resource = Resource((int)call.Body["Id"]);
            if (resource == null)
                return 0;
            foreach (string name in new[] { "Name", "ResType", "MajorId", "MajorId2", "PicturePath", "VECTagModels" })
                if (call.Body[name] != null && call.Body[name].Type != JTokenType.Null)
                    resource[name] = call.Body[name];
            return 1;
        }

        /// <summary>The ids of a resource's tags.</summary>
        [Route("api/VECTag/GetResourceTagList", Reply.Base64)]
        static object GetResourceTagList(Call call)
        {
            return (Resource(call.IntArg("resId"))?["VECTagModels"] as JArray ?? new JArray()).Select(t => (int)t["Id"]).ToList();
        }

        static bool NameTaken(JObject major)
        {
            return Server.Data.List("majors").OfType<JObject>().Any(m => (int)m["ParentId"] == (int)major["ParentId"] && (string)m["Name"] == (string)major["Name"] && (int)m["Id"] != (int)major["Id"]);
        }

        /// <summary>Adds a major (VECMajorModel) under its ParentId; its Id, 0 when the name is taken there.</summary>
        [Route("api/VECResource/AddVECMajorBase64", Reply.Base64)]
        static object AddVECMajor(Call call)
        {
            var major = new JObject { ["Id"] = 0, ["Name"] = call.Body["Name"], ["ParentId"] = call.Body["ParentId"], ["EnterpriseId"] = call.User["EnterpriseId"] };
            return NameTaken(major) ? 0 : Server.Data.Add("majors", major);
        }

        /// <summary>Renames a major; 1, or 0 when the name is taken beside it.</summary>
        [Route("api/VECResource/UpdateVECMajor", Reply.Base64)]
        static object UpdateVECMajor(Call call)
        {
            JObject major = Major((int)call.Body["Id"]);
            if (major == null || NameTaken(new JObject { ["Id"] = major["Id"], ["ParentId"] = major["ParentId"], ["Name"] = call.Body["Name"] }))
                return 0;
            major["Name"] = call.Body["Name"];
            return 1;
        }

        /// <summary>Deletes a major and those below it; 1, or 0 when there is none.</summary>
        [Route("api/VECResource/DeleteVECMajor", Reply.Base64)]
        static object DeleteVECMajor(Call call)
        {
            if (Major(call.IntArg("id")) == null)
                return 0;
            foreach (int id in MajorAndBelow(call.IntArg("id")).ToList())
                Major(id).Remove();
            return 1;
        }

        /// <summary>Renames a tag {id, name}; 1, else 0.</summary>
        [Route("api/VECTag/UpdateVECTag", Reply.Base64)]
        static object UpdateVECTag(Call call)
        {
            JObject tag = Server.Data.List("tags").OfType<JObject>().FirstOrDefault(t => (int)t["Id"] == (int)call.Body["id"]);
            if (tag == null)
                return 0;
            tag["Name"] = call.Body["name"];
            return 1;
        }

        /// <summary>Deletes a tag {Id}: its Id, or -1 while a resource carries it.</summary>
        [Route("api/VECTag/DeleteVECTag", Reply.Base64)]
        static object DeleteVECTag(Call call)
        {
            int id = (int)call.Body["Id"];
            if (Server.Data.List("resources").OfType<JObject>().Any(r => (r["VECTagModels"] as JArray ?? new JArray()).Any(t => (int)t["Id"] == id)))
                return -1;
            Server.Data.List("tags").OfType<JObject>().Where(t => (int)t["Id"] == id).ToList().ForEach(t => t.Remove());
            return id;
        }

        /// <summary>Renames a tag type {Id, Name}; 1, else 0.</summary>
        [Route("api/VECTagType/UpdateTagType", Reply.Base64)]
        static object UpdateTagType(Call call)
        {
            JObject type = Server.Data.List("tagTypes").OfType<JObject>().FirstOrDefault(t => (int)t["Id"] == (int)call.Body["Id"]);
            if (type == null)
                return 0;
            type["Name"] = call.Body["Name"];
            return 1;
        }

        /// <summary>Deletes a tag type {Id}: its Id, or -1 while it has tags.</summary>
        [Route("api/VECTagType/DeleteTagTypeCheckTags", Reply.Base64)]
        static object DeleteTagType(Call call)
        {
            int id = (int)call.Body["Id"];
            if (Server.Data.List("tags").Any(t => (int)t["TagTypeId"] == id))
                return -1;
            Server.Data.List("tagTypes").OfType<JObject>().Where(t => (int)t["Id"] == id).ToList().ForEach(t => t.Remove());
            return id;
        }
    }
}
