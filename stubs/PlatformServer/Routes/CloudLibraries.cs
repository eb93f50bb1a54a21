// Stand-in for the teaching platform's web API: the cloud and school libraries of the teacher client
// (011). Cloud course packages ("coursePackages", each with its folders and resources as Items) reach a
// school through "schoolAuthCourses" ({EnterpriseId, CoursePackageId, TrialStatus, EndDatetime}): what
// the school has paid for. TrialStatus 0 is bought, 1 a trial, 2 refused (the trial is over); the seed
// holds trials and refusals only, and a refused package's content is not served. Cloud training
// packages ("ptPackages") reach a school only through "schoolPTPackages" ({EnterpriseId, PTPackageId}),
// which no seed fills. Shared courses ("shareCourses") hold their folders, resources and tasks (each
// task's exercise for its preview); deleting one sets its Status to -1, and the library no longer
// lists it. A course built from a package (the create-course wizard's AddCourses, then ImportProject
// for each of the package's projects) is one of ClassCourse's courses, each project a folder of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class CloudLibraries
    {
        static IEnumerable<JObject> All(string name)
        {
            return Server.Data.List(name).OfType<JObject>();
        }

        static int School(Call call)
        {
            return (int)call.User["EnterpriseId"];
        }

        /// <summary>The user's school's right to a package, or null.</summary>
        static JObject Auth(Call call, int packageId)
        {
            return All("schoolAuthCourses").FirstOrDefault(a => (int)a["EnterpriseId"] == School(call) && (int)a["CoursePackageId"] == packageId);
        }

        /// <summary>A right's TrialStatus, a trial past its EndDatetime counting as refused (2).</summary>
        static int Status(JObject auth)
        {
            return (int)auth["TrialStatus"] == 1 && (DateTime)auth["EndDatetime"] < DateTime.Now ? 2 : (int)auth["TrialStatus"];
        }

        /// <summary>The package that holds the folder (or is the package) of that id, when the school may open it.</summary>
        static JObject OpenPackage(Call call, int id)
        {
            JObject package = All("coursePackages").FirstOrDefault(p => (int)p["Id"] == id || p["Items"].Any(i => (int)i["Id"] == id));
            JObject auth = package == null ? null : Auth(call, (int)package["Id"]);
            if (auth == null || Status(auth) == 2)
                throw new ApiError(HttpStatusCode.Forbidden, "没有该课程包的权限");
            return package;
        }

        /// <summary>The school's packages by major; isFilter leaves out the refused ones.</summary>
        [Route("api/CubeCourseDirectory/GetSchoolAuthCourses", Reply.Base64)]
        static object GetSchoolAuthCourses(Call call)
        {
            bool filter = string.Equals(call.Query["isFilter"], "true", StringComparison.OrdinalIgnoreCase);
            var courses = from package in All("coursePackages")
                          let auth = Auth(call, (int)package["Id"])
                          where auth != null && !(filter && Status(auth) == 2)
                          select new
                          {
                              Major = (string)package["Major"],
                              Id = (int)package["Id"],
                              Name = (string)package["Name"],
                              ImgUrl = (string)package["ImgUrl"],
                              TrialStatus = Status(auth),
                              EndDatetime = (DateTime)auth["EndDatetime"],
                              EndDatetimeView = Status(auth) == 0 ? "" : Status(auth) == 1 ? "试用至 " + ((DateTime)auth["EndDatetime"]).ToString("yyyy-MM-dd") : "试用已过期"
                          };
            return courses.GroupBy(c => c.Major).Select(g => new { Major = g.Key, SchoolAuthCourses = g.ToList() }).ToList();
        }

        /// <summary>A package with all its folders (flat: each names its parent).</summary>
        [Route("api/CubeCourseDirectory/GetCourseAllDirectorys", Reply.Base64)]
        static object GetCourseAllDirectorys(Call call)
        {
            JObject package = OpenPackage(call, call.IntArg("parentId"));
            return new { Id = package["Id"], Name = package["Name"], Summary = package["Summary"], Children = package["Items"].Where(i => (int)i["Type"] == 0) };
        }

        /// <summary>The folders and resources in a package or one of its folders.</summary>
        [Route("api/DallaVel/GetCubeSchoolResource", Reply.Base64)]
        [Route("api/DallaVel/GetCubeSchoolResourceForTask", Reply.Base64)]
        static object GetCubeSchoolResource(Call call)
        {
            int parent = call.IntArg("parentId");
            return OpenPackage(call, parent)["Items"].Where(i => (int)i["ParentId"] == parent);
        }

        /// <summary>The training packages of the school eId ({"Result": [...], "Success"}).</summary>
        [Route("api/PTPackage/GetEPTPackages", Reply.Raw)]
        static object GetEPTPackages(Call call)
        {
            return new { Result = PTPackagesOf(call.IntArg("eId")), Success = true };
        }

        /// <summary>The training packages granted to the school (schoolPTPackages).</summary>
        internal static IEnumerable<JObject> PTPackagesOf(int school)
        {
            return All("ptPackages").Where(p => All("schoolPTPackages").Any(s => (int)s["EnterpriseId"] == school && (int)s["PTPackageId"] == (int)p["Id"]));
        }

        static IEnumerable<JObject> SharedIn(int school)
        {
            return All("shareCourses").Where(c => (int)c["EnterpriseId"] == school && (int)c["Status"] != -1);
        }

        /// <summary>The resource of that id in a folder of a course shared in the user's school, or null.</summary>
        internal static JObject SharedResource(Call call, int folderId, int id)
        {
            return SharedIn(School(call)).SelectMany(c => c["Resources"]).OfType<JObject>().FirstOrDefault(r => (int)r["Id"] == id && (int)r["ParentId"] == folderId);
        }

        /// <summary>The courses shared in the school (ShareCourseDto), newest first.</summary>
        [Route("api/Course/GetShareCourses", Reply.Base64)]
        static object GetShareCourses(Call call)
        {
            return SharedIn(call.IntArg("enterpriseId")).OrderByDescending(c => (DateTime)c["CreationTime"]).Select(c =>
            {
                var dto = (JObject)c.DeepClone();
                foreach (string content in new[] { "Directories", "Resources", "Tasks" })
                    dto.Remove(content);
                return dto;
            }).ToList();
        }

        /// <summary>
        /// Sets the Status of a course the user shared ({id, Status}; -1 deletes it): 1 when done, null when
        /// the user shared no course of that id (ClassCourse's UpdateCourseStatus then takes it).
        /// </summary>
        internal static object UpdateSharedCourseStatus(Call call)
        {
            int id = (int)call.Body["id"], user = (int)call.User["UserId"];
            JObject course = All("shareCourses").FirstOrDefault(c => (int)c["Id"] == id && (int)c["ShareUserId"] == user);
            if (course == null)
                return null;
            course["Status"] = call.Body["Status"];
            return 1;
        }

        static JObject SharedCourse(Call call, Func<JObject, bool> holds)
        {
            JObject course = SharedIn(School(call)).FirstOrDefault(holds);
            if (course == null)
                throw new ApiError(HttpStatusCode.NotFound, "课程不存在");
            return course;
        }

        /// <summary>A shared course with all its folders (flat; DirectoryType 4 holds tasks).</summary>
        [Route("api/Course/GetMyCourseAllDirectorys", Reply.Base64)]
        static object GetMyCourseAllDirectorys(Call call)
        {
            JObject course = SharedCourse(call, c => (int)c["Id"] == call.IntArg("id"));
            return new { Id = course["Id"], Name = course["Title"], TeacherName = course["ShareUserName"], Summary = course["CourseExplain"], Children = course["Directories"] };
        }

        static object Page(Call call, IEnumerable<JToken> items)
        {
            List<JToken> all = items.ToList();
            int size = call.IntArg("pagesize");
            return new { TotalCount = all.Count, Items = all.Skip(call.IntArg("pageIndex") * size).Take(size).ToList() };
        }

        /// <summary>The resources and folders in a folder of a shared course, paged; null for a folder of no shared course.</summary>
        internal static object SharedResourceList(Call call)
        {
            int parent = call.IntArg("coursePackageId");
            JObject course = SharedIn(School(call)).FirstOrDefault(c => c["Directories"].Any(d => (int)d["Id"] == parent || (int)d["ParentId"] == parent));
            return course == null ? null : Page(call, course["Resources"].Where(r => (int)r["ParentId"] == parent));
        }

        /// <summary>The tasks in a task folder of a shared course, paged; null for a folder of no shared course.</summary>
        internal static object SharedTasksInProject(Call call)
        {
            int parent = call.IntArg("parentId");
            JObject course = SharedIn(School(call)).FirstOrDefault(c => c["Directories"].Any(d => (int)d["Id"] == parent));
            if (course == null)
                return null;
            return Page(call, course["Tasks"].Where(t => (int)t["ParentId"] == parent).Select(t =>
            {
                var task = (JObject)t.DeepClone();
                task.Remove("Exercise");
                return task;
            }));
        }

        /// <summary>A shared task's exercise with its questions, to preview; null for an exercise of no shared course.</summary>
        internal static JToken SharedExercise(Call call)
        {
            int exercise = call.IntArg("exerciseid");
            JObject course = SharedIn(School(call)).FirstOrDefault(c => c["Tasks"].Any(t => (int)t["TaskId"] == exercise));
            return course?["Tasks"].First(t => (int)t["TaskId"] == exercise)["Exercise"];
        }

        /// <summary>
        /// The project of that id of a package the school bought ({OldPackageId, ProjectId}), to import
        /// into a course (a trial's builds none, as the client says); null when OldPackageId is no
        /// package (ClassCourse's ImportProject then copies a course's project).
        /// </summary>
        internal static JToken PackageProject(Call call)
        {
            if (!All("coursePackages").Any(p => (int)p["Id"] == (int)call.Body["OldPackageId"]))
                return null;
            JObject package = OpenPackage(call, (int)call.Body["OldPackageId"]);
            if (Status(Auth(call, (int)package["Id"])) != 0)
                throw new ApiError(HttpStatusCode.Forbidden, "试用和过期课程包不能生成课程");
            return package["Items"].FirstOrDefault(i => (int)i["Id"] == (int)call.Body["ProjectId"] && (int)i["Type"] == 0) ?? new JObject();
        }
    }
}
