// Stand-in for the teaching platform's web API: the teacher's own cloud space (备课空间) of the
// teacher client (011). Its folders (Type 0) and files (Type 1) are CubeResourceModel records in the
// store's "spaceItems", each owned by the customer that added it and placed under a folder
// (ParentId, 0 for the top). A file's object is in object storage (its Url, set by the upload).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class CourseSpace
    {
        const string PublicOwner = "CALNOREX";

        static IEnumerable<JObject> Items(Call call)
        {
            return Server.Data.List("spaceItems").OfType<JObject>().Where(i => (int)i["CustomerId"] == (int)call.User["CustomerId"]);
        }

        static JObject Item(Call call, int id)
        {
            return Items(call).FirstOrDefault(i => (int)i["Id"] == id);
        }

        static IEnumerable<JObject> Children(Call call, int parentId)
        {
            return Items(call).Where(i => (int)i["ParentId"] == parentId).OrderBy(i => (int)i["Type"]).ThenBy(i => (int)i["Id"]);
        }

        /// <summary>The folder's items and every item below them.</summary>
        static IEnumerable<JObject> Subtree(Call call, int parentId)
        {
            return Children(call, parentId).SelectMany(i => new[] { i }.Concat((int)i["Type"] == 0 ? Subtree(call, (int)i["Id"]) : new JObject[0])).ToList();
        }

        /// <summary>Adds a copy of item (of the user) under parentId; returns it.</summary>
        static JObject Add(Call call, JObject item, int parentId)
        {
            var copy = (JObject)item.DeepClone();
            copy["ParentId"] = parentId;
            copy["CustomerId"] = call.User["CustomerId"];
            copy["EnterpriseId"] = call.User["EnterpriseId"];
            Server.Data.Add("spaceItems", copy);
            return copy;
        }

        /// <summary>Copies folder (with all it holds) under parentId, named name; returns the new folder.</summary>
        static JObject CopyFolder(Call call, JObject folder, int parentId, string name)
        {
            List<JObject> inside = Children(call, (int)folder["Id"]).ToList();
            JObject copy = Add(call, folder, parentId);
            copy["Name"] = name;
            foreach (JObject item in inside)
            {
                if ((int)item["Type"] == 0)
                    CopyFolder(call, item, (int)copy["Id"], (string)item["Name"]);
                else
                    Add(call, item, (int)copy["Id"]);
            }
            return copy;
        }

        [Route("api/dallavel/GetCubeCourseDirtectoryContentByParentId", Reply.Base64)]
        static object GetContentByParentId(Call call)
        {
            return Children(call, call.IntArg("cubeCourseDirtectoryId")).ToList();
        }

        /// <summary>The items below parentId (0: the whole space) whose name holds the keyword.</summary>
        [Route("api/DallaVel/SearchVECResources", Reply.Base64)]
        static object SearchVECResources(Call call)
        {
            string keyword = call.Query["keyword"] ?? "";
            return Subtree(call, call.IntArg("parentId")).Where(i => ((string)i["Name"] ?? "").Contains(keyword)).ToList();
        }

        /// <summary>Adds a folder or a file (CubeResourceModel) of the user; returns its Id, 0 when its folder is not the user's.</summary>
        [Route("api/DallaVel/InsertCubeResource", Reply.Base64)]
        static object InsertCubeResource(Call call)
        {
            var item = (JObject)call.Body;
            int parentId = (int)item["ParentId"];
            if (parentId != 0 && Item(call, parentId)?.Value<int>("Type") != 0)
                return 0;
            return (int)Add(call, item, parentId)["Id"];
        }

        /// <summary>Saves an item's name (a rename); 1, or 0 when it is not the user's.</summary>
        [Route("api/DallaVel/UpdateCubeResource", Reply.Base64)]
        static object UpdateCubeResource(Call call)
        {
            JObject item = Item(call, (int)call.Body["Id"]);
            if (item == null)
                return 0;
            item["Name"] = call.Body["Name"];
            item["UpdateDate"] = DateTime.Now;
            return 1;
        }

        /// <summary>Deletes a file (Id, with type=1) or a folder and all it holds; 1, or 0 when it is not the user's.</summary>
        [Route("api/DallaVel/DeleteCubeResource", Reply.Base64)]
        [Route("api/DallaVel/DeleteDirectory", Reply.Base64)]
        static object Delete(Call call)
        {
            JObject item = Item(call, call.IntArg("Id"));
            if (item == null)
                return 0;
            foreach (JObject inside in (int)item["Type"] == 0 ? Subtree(call, (int)item["Id"]) : new JObject[0])
                inside.Remove();
            item.Remove();
            return 1;
        }

        /// <summary>Copies a folder with all it holds under parentId as newName; the new folder's Id, 0 when the target is inside it.</summary>
        [Route("api/DallaVel/AsyncCopyResource", Reply.Base64)]
        static object AsyncCopyResource(Call call)
        {
            JObject folder = Item(call, call.IntArg("resourceId"));
            int parentId = call.IntArg("parentId");
            if (folder == null || parentId == (int)folder["Id"] || Subtree(call, (int)folder["Id"]).Any(i => (int)i["Id"] == parentId))
                return 0;
            return (int)CopyFolder(call, folder, parentId, call.Query["newName"])["Id"];
        }

        /// <summary>
        /// Imports {CloudResOrDirs: [{Id, Type}], ParentDirId}: a library resource (Type 1, see
        /// ResourceLibrary.cs) as a new file, a space folder (Type 0) as a copy; the new items.
        /// </summary>
        [Route("api/DallaVel/CloudResOrDirsImportSpace", Reply.Base64)]
        static object CloudResOrDirsImportSpace(Call call)
        {
            int parentId = (int)call.Body["ParentDirId"];
            var added = new List<JObject>();
            foreach (JToken chosen in call.Body["CloudResOrDirs"])
            {
                if ((int)chosen["Type"] == 0)
                {
                    JObject folder = Item(call, (int)chosen["Id"]);
                    if (folder != null)
                        added.Add(CopyFolder(call, folder, parentId, (string)folder["Name"]));
                    continue;
                }
                JObject resource = ResourceLibrary.Resource((int)chosen["Id"]);
                if (resource == null || !ResourceLibrary.CanBeDownloaded(call, resource))
                    continue;
                added.Add(Add(call, new JObject
                {
                    ["Name"] = resource["Name"],
                    ["Type"] = 1,
                    ["FileName"] = (string)resource["Name"] + resource["Type"],
                    ["FileType"] = resource["Type"],
                    ["Url"] = ResourceLibrary.Address(call, resource),
                    ["Size"] = (long?)resource["Size"] ?? 0,
                    ["Hash"] = resource["Hash"],
                    ["ResOwner"] = resource["ResOwner"],
                    ["ResType"] = resource["ResType"],
                    ["VECResourcesId"] = resource["Id"],
                    ["CreateDate"] = DateTime.Now
                }, parentId));
            }
            return added;
        }

        /// <summary>
        /// Copies a resource of a course shared in the school ({PackageDirId, SpaceDirId, DirOrResId,
        /// DirOrResType 1}) into a folder of the space; the new file as a ProjectResourceModel, null
        /// when there is no such resource or the folder is not the user's.
        /// </summary>
        [Route("api/coursepackage/CopyPackageResToSpace", Reply.Base64)]
        static object CopyPackageResToSpace(Call call)
        {
            int parentId = (int)call.Body["SpaceDirId"];
            JObject resource = CloudLibraries.SharedResource(call, (int)call.Body["PackageDirId"], (int)call.Body["DirOrResId"]);
            if (resource == null || (int)call.Body["DirOrResType"] != 1 || parentId != 0 && Item(call, parentId)?.Value<int>("Type") != 0)
                return null;
            JObject file = Add(call, new JObject
            {
                ["Name"] = resource["Name"],
                ["Type"] = 1,
                ["FileName"] = (string)resource["Name"] + resource["Type"],
                ["FileType"] = resource["Type"],
                ["Url"] = resource["Url"],
                ["Size"] = resource["Size"],
                ["Hash"] = resource["HashCode"],
                ["ResOwner"] = resource["ResOwner"],
                ["ResType"] = resource["ResType"],
                ["UpdateDate"] = DateTime.Now
            }, parentId);
            var copy = (JObject)resource.DeepClone();
            copy["Id"] = file["Id"];
            copy["ParentId"] = parentId;
            copy["UpdateDate"] = file["UpdateDate"];
            return copy;
        }

        /// <summary>The names of the folders above an item (type 0: a file, 1: a folder), the nearest first.</summary>
        [Route("api/dallavel/GetCubeCourseDirtectoryResParents", Reply.Base64)]
        static object GetResParents(Call call)
        {
            var names = new List<string>();
            JObject item = Item(call, call.IntArg("resIdOrDirId"));
            while (item != null && (item = Item(call, (int)item["ParentId"])) != null)
                names.Add((string)item["Name"]);
            return names;
        }

        /// <summary>A folder with its files (VECResources) and, in turn, its folders (CubeCourseDirtectoryContent).</summary>
        [Route("api/dallavel/GetCubeCourseDirtectoryRecursionContentByParentId", Reply.Base64)]
        static object GetRecursionContent(Call call)
        {
            JObject folder = Item(call, call.IntArg("cubeCourseDirtectoryId"));
            if (folder == null)
                throw new ApiError(HttpStatusCode.NotFound, "文件夹不存在");
            return Content(call, folder);
        }

        static JObject Content(Call call, JObject folder)
        {
            List<JObject> items = Children(call, (int)folder["Id"]).ToList();
            var folders = new JArray(items.Where(i => (int)i["Type"] == 0).Select(f => Content(call, f)));
            var files = new JArray(items.Where(i => (int)i["Type"] == 1).Select(f => new JObject
            {
                ["ID"] = f["Id"],
                ["Name"] = f["Name"],
                ["Type"] = f["FileType"],
                ["ResType"] = f["ResType"],
                ["FileName"] = f["FileName"],
                ["Size"] = (long?)f["Size"] ?? 0,
                ["Url"] = f["Url"],
                ["Hash"] = f["Hash"],
                ["ResOwner"] = f["ResOwner"]
            }));
            return new JObject
            {
                ["Id"] = folder["Id"],
                ["Name"] = folder["Name"],
                ["IsContainsCalnorexRes"] = Subtree(call, (int)folder["Id"]).Any(i => (string)i["ResOwner"] == PublicOwner),
                ["VECResources"] = files,
                ["CubeCourseDirtectoryContents"] = folders
            };
        }
    }
}
