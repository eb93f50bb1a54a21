// Stand-in for the teaching platform's web API: the teacher client's (011) courses ("my courses"):
// the courses (classCourses) with their students, invite codes and groups (classCourseGroups); each
// course's project tree (classCourseDirs: projects at the top, ParentId 0, with resource folders,
// DirectoryType 3, and task folders, DirectoryType 4), the resources and tasks in its folders
// (classCourseResources, classCourseTasks), the task files a project brings along when it is imported
// (classTaskFiles), the exercises and group trainings the client posts from task files
// (classExercises, classTrainings), the courses shared to the school (CloudLibraries' shareCourses) and who
// viewed which resource (classResourceViews). What a call writes is what the next read returns.
// Replies are Base64 JSON (013's 7-argument commands) unless the route says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    /// <summary>
    /// Serves the teacher client's course routes over the shared Server.Data lists, each record
    /// found by its integer Id through All and Find, with arguments taken from the call's query
    /// (IntArg, Query) or JSON body and the caller from call.User. Lookups that must succeed go
    /// through Course, OwnCourse, Dir and Task, which throw an ApiError with the platform's message
    /// when the record is missing, the course is dissolved or the caller is not its teacher;
    /// dissolving only sets Dissolved, and Live leaves such courses out of the lists. CopyDir
    /// copies a folder tree recursively, as tasks for AddCourses and as task files for
    /// ImportProject, while ShareCourse numbers its snapshot from the new share's id times 100, so
    /// for share 3 top-level folders hang under 300 and folders take 301 onward. The resource list,
    /// task list, status change and project import routes first ask CloudLibraries and fall back to
    /// the course data only when it answers null.
    /// </summary>
    static class ClassCourse
    {
        static IEnumerable<JObject> All(string name)
        {
            return Server.Data.List(name).OfType<JObject>();
        }

        static JObject Find(string name, int id)
        {
            return All(name).FirstOrDefault(i => (int)i["Id"] == id);
        }

        static int UserId(Call call)
        {
            return (int)call.User["UserId"];
        }

        static JObject Course(int id)
        {
            JObject course = Find("classCourses", id);
            if (course == null || (bool?)course["Dissolved"] == true)
                throw new ApiError(HttpStatusCode.InternalServerError, "课群不存在");
            return course;
        }

        /// <summary>A course as CubeCourseInfo reads it, with its student count and teacher's name.</summary>
        static JObject CourseInfo(JObject course)
        {
            var info = (JObject)course.DeepClone();
            info["StudentCount"] = course["Students"].Count();
            return info;
        }

        static IEnumerable<JObject> Live(IEnumerable<JObject> courses)
        {
            return courses.Where(c => (bool?)c["Dissolved"] != true);
        }

        [Route("api/Course/GetMyCourses", Reply.Base64)]
        static object GetMyCourses(Call call)
        {
            int userId = UserId(call);
            return Live(All("classCourses")).Where(c => (int)c["TeacherId"] == userId || c["Students"].Values<int>().Contains(userId)).Select(CourseInfo).ToList();
        }

        [Route("api/Course/GetStudenCourse", Reply.Base64)]
        static object GetStudenCourse(Call call)
        {
            return Live(All("classCourses")).Where(c => c["Students"].Values<int>().Contains(UserId(call))).Select(CourseInfo).ToList();
        }

        /// <summary>
        /// Creates a course (CubeCourseInfo) of the user with its first group of students, copying
        /// the projects of another course when SelectCourseId names one; answers "code|id".
        /// </summary>
        [Route("api/MyCourseContentV3/AddCourses", Reply.Base64)]
        static object AddCourses(Call call)
        {
            var body = (JObject)call.Body;
            var students = body["GroupModels"]?.SelectMany(g => g["UserId"].Values<int>()).Union(body["SelectUserId"]?.Values<int>() ?? new int[0]).Distinct().ToList() ?? new List<int>();
            var course = new JObject
            {
                ["Title"] = body["Title"],
                ["ClassName"] = body["ClassName"],
                ["CourseExplain"] = body["CourseExplain"],
                ["CourseImg"] = body["CourseImg"],
                ["CreateUserName"] = body["CreateUserName"],
                ["Remark"] = body["Remark"],
                ["StartDate"] = body["StartDate"],
                ["EndDate"] = body["EndDate"],
                ["ClassTimeLength"] = body["ClassTimeLength"],
                ["IsEnd"] = 0,
                ["IsView"] = body["IsView"],
                ["IsJoin"] = body["IsJoin"],
                ["TeacherId"] = UserId(call),
                ["TeacherName"] = call.User["Name"],
                ["EnterpriseId"] = call.User["EnterpriseId"],
                ["CoursePackageId"] = body["CoursePackageId"],
                ["Students"] = new JArray(students)
            };
            string code;
            var random = new Random();
            do
                code = random.Next(100000, 1000000).ToString();
            while (All("classCourses").Any(c => (string)c["UniqueCode"] == code));
            course["UniqueCode"] = code;
            int id = Server.Data.Add("classCourses", course);
            foreach (JToken group in body["GroupModels"] ?? new JArray())
                Server.Data.Add("classCourseGroups", new JObject { ["CubeCourseId"] = id, ["Title"] = group["GroupName"], ["Students"] = new JArray(group["UserId"].Values<int>()) });
            foreach (int projectId in body["SelectCourseId"] != null && (int)body["SelectCourseId"] > 0 ? body["SelectCoursePackageIdList"].Values<int>() : new int[0])
                CopyDir(Find("classCourseDirs", projectId), id, 0, false);
            return code + "|" + id;
        }

        /// <summary>Copies a folder with its subfolders and resources into a course under parentId; returns the copy's id.</summary>
        static int CopyDir(JObject dir, int courseId, int parentId, bool tasksAsFiles)
        {
            if (dir == null)
                return 0;
            var copy = (JObject)dir.DeepClone();
            copy["CubeCourseId"] = courseId;
            copy["ParentId"] = parentId;
            copy["Order"] = All("classCourseDirs").Count(d => (int)d["CubeCourseId"] == courseId && (int)d["ParentId"] == parentId);
            int id = Server.Data.Add("classCourseDirs", copy);
            foreach (JObject res in All("classCourseResources").Where(r => (int)r["ParentId"] == (int)dir["Id"]).ToList())
            {
                var resCopy = (JObject)res.DeepClone();
                resCopy["ParentId"] = id;
                Server.Data.Add("classCourseResources", resCopy);
            }
            foreach (JObject task in All("classCourseTasks").Where(t => (int)t["CoursePackageDirId"] == (int)dir["Id"]).ToList())
            {
                // An imported project brings its tasks' files, which the client builds into tasks;
                // a copied course gets the tasks themselves.
                if (tasksAsFiles)
                {
                    if (!string.IsNullOrEmpty((string)task["OriginUrl"]))
                        Server.Data.Add("classTaskFiles", new JObject { ["ParentId"] = id, ["Name"] = task["Name"], ["Url"] = task["OriginUrl"], ["TaskType"] = task["TaskType"] });
                    continue;
                }
                var taskCopy = (JObject)task.DeepClone();
                taskCopy["CoursePackageDirId"] = id;
                taskCopy["TaskStatus"] = 0;
                Server.Data.Add("classCourseTasks", taskCopy);
            }
            foreach (JObject child in All("classCourseDirs").Where(d => (int)d["ParentId"] == (int)dir["Id"] && (int)d["CubeCourseId"] == (int)dir["CubeCourseId"]).ToList())
                CopyDir(child, courseId, id, tasksAsFiles);
            return id;
        }

        /// <summary>Joins the user to the course of that invite code, or refuses with the reason.</summary>
        [Route("api/Course/JoinCourse", Reply.Base64)]
        static object JoinCourse(Call call)
        {
            JObject course = Live(All("classCourses")).FirstOrDefault(c => (string)c["UniqueCode"] == call.Query["UniqueCode"]);
            if (course == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "邀请码不存在");
            if ((int)course["IsEnd"] == 1)
                throw new ApiError(HttpStatusCode.InternalServerError, "课群已结束，不能加入");
            if ((bool?)course["IsJoin"] == false)
                throw new ApiError(HttpStatusCode.InternalServerError, "该课群不允许加入");
            int userId = call.IntArg("UserId");
            if ((int)course["TeacherId"] != userId && !course["Students"].Values<int>().Contains(userId))
                ((JArray)course["Students"]).Add(userId);
            return 1;
        }

        /// <summary>{id, Status}: 0 ends the course, 1 opens it again, -1 dissolves it.</summary>
        [Route("api/Course/UpdateCourseStatus", Reply.Base64)]
        static object UpdateCourseStatus(Call call)
        {
            object shared = CloudLibraries.UpdateSharedCourseStatus(call);
            if (shared != null)
                return shared;
            JObject course = OwnCourse(call, (int)call.Body["id"]);
            int status = (int)call.Body["Status"];
            if (status == -1)
                course["Dissolved"] = true;
            else
                course["IsEnd"] = status == 0 ? 1 : 0;
            return 1;
        }

        static JObject OwnCourse(Call call, int id)
        {
            JObject course = Course(id);
            if ((int)course["TeacherId"] != UserId(call))
                throw new ApiError(HttpStatusCode.Forbidden, "只有课群的老师可以修改课群");
            return course;
        }

        /// <summary>Saves the edited course (CubeCourseInfo); answers its id.</summary>
        [Route("api/Course/UpdateCourse", Reply.Base64)]
        static object UpdateCourse(Call call)
        {
            JObject course = OwnCourse(call, (int)call.Body["Id"]);
            foreach (string name in new[] { "Title", "ClassName", "CourseExplain", "CourseImg", "Remark", "StartDate", "EndDate", "ClassTimeLength", "IsJoin", "IsView" })
                if (call.Body[name] != null)
                    course[name] = call.Body[name];
            return course["Id"];
        }

        /// <summary>The address a phone opens to join the course, drawn as its QR code.</summary>
        [Route("api/MyCourseContentV3/GenerateCourseCode", Reply.Base64)]
        static object GenerateCourseCode(Call call)
        {
            JObject course = Course(call.IntArg("CourseId"));
            return (string)call.User["EnterpriseUrl"] + "course/join?courseId=" + course["Id"] + "&code=" + Uri.EscapeDataString((string)course["UniqueCode"]);
        }

        /// <summary>
        /// Shares a course ({CourseId, Title, CourseExplain, CourseImg}) to the school's course library
        /// (CloudLibraries' "shareCourses"): a copy of its folders, resources and tasks as they are now,
        /// under ids of its own (the shared course's id times 100 and up, its root folder the first).
        /// </summary>
        [Route("api/Course/ShareCourse", Reply.Base64)]
        static object ShareCourse(Call call)
        {
            JObject course = OwnCourse(call, (int)call.Body["CourseId"]);
            var shared = new JObject
            {
                ["Title"] = call.Body["Title"],
                ["CourseExplain"] = call.Body["CourseExplain"],
                ["CourseImg"] = call.Body["CourseImg"],
                ["ClassName"] = course["ClassName"],
                ["Major"] = "",
                ["ShareUserId"] = UserId(call),
                ["ShareUserName"] = call.User["Name"],
                ["EnterpriseId"] = call.User["EnterpriseId"],
                ["CreationTime"] = DateTime.Now,
                ["Status"] = 0
            };
            int next = Server.Data.Add("shareCourses", shared) * 100, root = next;
            List<JObject> dirs = All("classCourseDirs").Where(d => (int)d["CubeCourseId"] == (int)course["Id"]).ToList();
            var ids = dirs.ToDictionary(d => (int)d["Id"], d => ++next);
            Func<JObject, int> parent = item => (int)item["ParentId"] == 0 ? root : ids[(int)item["ParentId"]];
            shared["Directories"] = new JArray(dirs.Select(d => new JObject { ["Id"] = ids[(int)d["Id"]], ["ParentId"] = parent(d), ["Name"] = d["Name"], ["DirectoryType"] = d["DirectoryType"] }));
            var resources = dirs.Where(d => (int)d["DirectoryType"] != 4).Select(d => new JObject
            {
                ["Id"] = ids[(int)d["Id"]], ["ParentId"] = parent(d), ["Name"] = d["Name"], ["Type"] = "", ["ResType"] = "", ["Url"] = "", ["resOrDirType"] = 0, ["ResOwner"] = "", ["HashCode"] = "", ["Size"] = 0
            }).ToList();
            foreach (JObject res in All("classCourseResources").Where(r => ids.ContainsKey((int)r["ParentId"])).ToList())
            {
                var copy = (JObject)res.DeepClone();
                copy["Id"] = ++next;
                copy["ParentId"] = ids[(int)res["ParentId"]];
                resources.Add(copy);
            }
            shared["Resources"] = new JArray(resources);
            shared["Tasks"] = new JArray(All("classCourseTasks").Where(t => ids.ContainsKey((int)t["CoursePackageDirId"])).ToList().Select(t => new JObject
            {
                ["Id"] = ++next, ["ParentId"] = ids[(int)t["CoursePackageDirId"]], ["TaskId"] = t["TaskId"], ["Name"] = t["Name"], ["TaskType"] = t["TaskType"],
                ["Exercise"] = new JObject
                {
                    ["CubeExerciseName"] = t["Name"], ["Score"] = 0, ["TimeLimit"] = t["TimeLimit"], ["UserName"] = call.User["Name"],
                    ["QuestionModels"] = Find("classExercises", (int)t["TaskId"])?["QuestionModels"]?.DeepClone() ?? new JArray()
                }
            }));
            return new JObject { ["Id"] = shared["Id"], ["Title"] = shared["Title"], ["CourseImg"] = shared["CourseImg"], ["CourseExplain"] = shared["CourseExplain"],
                ["ClassName"] = shared["ClassName"], ["ShareUserId"] = shared["ShareUserId"], ["ShareUserName"] = shared["ShareUserName"], ["CreationTime"] = shared["CreationTime"] };
        }

        /// <summary>The school's courses to import projects from ({Id, Title}).</summary>
        [Route("api/MyCourseContentV3/GetCoursesForImport", Reply.Base64)]
        static object GetCoursesForImport(Call call)
        {
            return Live(All("classCourses")).Where(c => (int)c["EnterpriseId"] == call.IntArg("enterpriseId")).Select(c => new { Id = (int)c["Id"], Title = (string)c["Title"] }).ToList();
        }

        static IEnumerable<JObject> DirsOf(int courseId)
        {
            return All("classCourseDirs").Where(d => (int)d["CubeCourseId"] == courseId);
        }

        /// <summary>The projects (top-level folders) of a course ({Id, Name}).</summary>
        [Route("api/MyCourseContentV3/GetCourseProjects", Reply.Base64)]
        static object GetCourseProjects(Call call)
        {
            return DirsOf(call.IntArg("courseId")).Where(d => (int)d["ParentId"] == 0).OrderBy(d => (int)d["Order"]).Select(d => new { Id = (int)d["Id"], Name = (string)d["Name"] }).ToList();
        }

        /// <summary>Every folder of the course (TreeCourseProjectModel), each with its parent.</summary>
        [Route("api/CoursePackage/DirectoryList", Reply.Base64)]
        static object DirectoryList(Call call)
        {
            return DirsOf(call.IntArg("courseId")).OrderBy(d => (int)d["ParentId"]).ThenBy(d => (int)d["Order"]).ToList();
        }

        static JObject Dir(int id)
        {
            JObject dir = Find("classCourseDirs", id);
            if (dir == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "目录不存在");
            return dir;
        }

        /// <summary>{CoursePackageId, Name, DirectoryType}: a folder at the end of the named folder's children; answers its id.</summary>
        [Route("api/CoursePackage/AddChildProjectPackage", Reply.Base64)]
        static object AddChildProjectPackage(Call call)
        {
            JObject parent = Dir((int)call.Body["CoursePackageId"]);
            int courseId = (int)parent["CubeCourseId"];
            OwnCourse(call, courseId);
            return Server.Data.Add("classCourseDirs", new JObject
            {
                ["CubeCourseId"] = courseId,
                ["ParentId"] = parent["Id"],
                ["Name"] = call.Body["Name"],
                ["DirectoryType"] = call.Body["DirectoryType"],
                ["Order"] = DirsOf(courseId).Where(d => (int)d["ParentId"] == (int)parent["Id"]).Select(d => (int)d["Order"] + 1).DefaultIfEmpty(0).Max(),
                ["IsView"] = true,
                ["CreateDate"] = DateTime.Now
            });
        }

        /// <summary>{PackageDirIds}: the new order of sibling folders, first to last.</summary>
        [Route("api/coursepackage/UpDownDirectory", Reply.Base64)]
        static object UpDownDirectory(Call call)
        {
            List<JObject> dirs = call.Body["PackageDirIds"].Values<int>().Select(Dir).ToList();
            if (dirs.Select(d => (int)d["ParentId"]).Distinct().Count() > 1)
                throw new ApiError(HttpStatusCode.InternalServerError, "只能在同一目录下排序");
            for (int i = 0; i < dirs.Count; i++)
                dirs[i]["Order"] = i;
            return 1;
        }

        /// <summary>{DirOrResId, DirOrResType (0 folder, 1 resource), NewName}: renames it.</summary>
        [Route("api/CoursePackage/ModifyDirOrRes", Reply.Base64)]
        static object ModifyDirOrRes(Call call)
        {
            int id = (int)call.Body["DirOrResId"];
            JObject item = (int)call.Body["DirOrResType"] == 0 ? Dir(id) : Find("classCourseResources", id);
            if (item == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "资源不存在");
            item["Name"] = call.Body["NewName"];
            return 1;
        }

        /// <summary>{ResourseLists: [{DirOrResId, DirOrResType}]}: deletes resources, and folders with all they hold.</summary>
        [Route("api/CoursePackage/DeleteResources", Reply.Base64)]
        static object DeleteResources(Call call)
        {
            foreach (JToken item in call.Body["ResourseLists"])
            {
                if ((int)item["DirOrResType"] == 0)
                    DeleteDir((int)item["DirOrResId"]);
                else
                    Find("classCourseResources", (int)item["DirOrResId"])?.Remove();
            }
            return 1;
        }

        static void DeleteDir(int id)
        {
            foreach (JObject child in All("classCourseDirs").Where(d => (int)d["ParentId"] == id).ToList())
                DeleteDir((int)child["Id"]);
            All("classCourseResources").Where(r => (int)r["ParentId"] == id).ToList().ForEach(r => r.Remove());
            All("classCourseTasks").Where(t => (int)t["CoursePackageDirId"] == id).ToList().ForEach(t => t.Remove());
            Find("classCourseDirs", id)?.Remove();
        }

        /// <summary>{CoursePackageDirId, IsView}: shows the folder to the students or hides it.</summary>
        [Route("api/CoursePackage/ModifyProjectPackageView", Reply.Base64)]
        static object ModifyProjectPackageView(Call call)
        {
            Dir((int)call.Body["CoursePackageDirId"])["IsView"] = call.Body["IsView"];
            return 1;
        }

        static object Page(Call call, IEnumerable<JObject> items)
        {
            List<JObject> all = items.ToList();
            int size = call.IntArg("pagesize");
            return new { TotalCount = all.Count, Items = all.Skip(call.IntArg("pageIndex") * size).Take(size).ToList() };
        }

        /// <summary>The resources of a folder (ProjectResourceModel), paged.</summary>
        [Route("api/CoursePackage/GetResourceList", Reply.Base64)]
        static object GetResourceList(Call call)
        {
            return CloudLibraries.SharedResourceList(call) ?? Page(call, All("classCourseResources").Where(r => (int)r["ParentId"] == call.IntArg("coursePackageId")));
        }

        /// <summary>The tasks of a folder (ProjectTaskModel), paged.</summary>
        [Route("api/CoursePackage/GetTasksInProject", Reply.Base64)]
        static object GetTasksInProject(Call call)
        {
            return CloudLibraries.SharedTasksInProject(call) ?? Page(call, All("classCourseTasks").Where(t => (int)t["CoursePackageDirId"] == call.IntArg("parentId")));
        }

        static JObject Task(Call call)
        {
            JObject task = Find("classCourseTasks", (int)call.Body["Id"]);
            if (task == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "任务不存在");
            return task;
        }

        /// <summary>{Id, TimeLimit}: starts the task for the students.</summary>
        [Route("api/CoursePackage/StartTaskInProject", Reply.Base64)]
        static object StartTaskInProject(Call call)
        {
            JObject task = Task(call);
            task["TaskStatus"] = 1;
            task["TimeLimit"] = call.Body["TimeLimit"];
            return 1;
        }

        [Route("api/CoursePackage/CloseTaskInProject", Reply.Base64)]
        static object CloseTaskInProject(Call call)
        {
            Task(call)["TaskStatus"] = 2;
            return 1;
        }

        [Route("api/CoursePackage/DelTaskInProject", Reply.Base64)]
        static object DelTaskInProject(Call call)
        {
            Task(call).Remove();
            return 1;
        }

        static IEnumerable<int> Subtree(int dirId)
        {
            return new[] { dirId }.Concat(All("classCourseDirs").Where(d => (int)d["ParentId"] == dirId).ToList().SelectMany(d => Subtree((int)d["Id"])));
        }

        /// <summary>The task files an imported project brought along (ProjectInTaskModel), each in its folder.</summary>
        [Route("api/CoursePackage/GetTaskResInProject", Reply.Base64)]
        static object GetTaskResInProject(Call call)
        {
            var dirs = new HashSet<int>(Subtree(call.IntArg("projectId")));
            return All("classTaskFiles").Where(f => dirs.Contains((int)f["ParentId"])).ToList();
        }

        /// <summary>{OldPackageId, ProjectId, NewCourseId}: copies a project of another course into the course; answers the copy's id (0: none).</summary>
        [Route("api/coursepackage/ImportProject", Reply.Base64)]
        static object ImportProject(Call call)
        {
            JToken fromPackage = CloudLibraries.PackageProject(call);
            JObject project = Find("classCourseDirs", (int)call.Body["ProjectId"]);
            int courseId = (int)OwnCourse(call, (int)call.Body["NewCourseId"])["Id"];
            if (fromPackage != null)
                return fromPackage["Name"] == null ? 0 : Server.Data.Add("classCourseDirs", new JObject
                {
                    ["CubeCourseId"] = courseId, ["ParentId"] = 0, ["Name"] = fromPackage["Name"], ["DirectoryType"] = 1, ["IsView"] = true, ["CreateDate"] = DateTime.Now,
                    ["Order"] = All("classCourseDirs").Count(d => (int)d["CubeCourseId"] == courseId && (int)d["ParentId"] == 0)
                });
            return project == null || (int)project["CubeCourseId"] != (int)call.Body["OldPackageId"] ? 0 : CopyDir(project, courseId, 0, true);
        }

        /// <summary>{CloudResOrDirs: [{Id, Type}], ParentDirId}: puts the user's library resources (Type 1) into the folder.</summary>
        [Route("api/CoursePackage/CloudResOrDirsImportCourse", Reply.Base64)]
        static object CloudResOrDirsImportCourse(Call call)
        {
            int parentId = (int)Dir((int)call.Body["ParentDirId"])["Id"];
            int count = 0;
            foreach (JToken item in call.Body["CloudResOrDirs"].Where(i => (int)i["Type"] == 1))
            {
                JObject res = Find("resources", (int)item["Id"]);
                if (res == null)
                    continue;
                string url = ResourceLibrary.Address(call, res);
                Server.Data.Add("classCourseResources", new JObject
                {
                    ["ParentId"] = parentId,
                    ["Name"] = res["Name"],
                    ["Type"] = url == null ? null : System.IO.Path.GetExtension(url),
                    ["Url"] = url,
                    ["Size"] = res["Size"],
                    ["resOrDirType"] = 1,
                    ["CreateTime"] = DateTime.Now,
                    ["UpdateDate"] = DateTime.Now
                });
                count++;
            }
            return count;
        }

        /// <summary>{CoursePackageResourceId}: the user viewed the resource.</summary>
        [Route("api/app/MyCourseContentV3/InsertCoursePackageResUserView", Reply.Base64)]
        static object InsertCoursePackageResUserView(Call call)
        {
            Server.Data.Add("classResourceViews", new JObject { ["ResId"] = call.Body["CoursePackageResourceId"], ["UserId"] = UserId(call), ["ViewTime"] = DateTime.Now });
            return "1";
        }

        /// <summary>Every student of the course and whether, when and how often they viewed the resource.</summary>
        [Route("api/MyCourseContentV3/GetCPResUsersViewDetail", Reply.Raw)]
        static object GetCPResUsersViewDetail(Call call)
        {
            int resId = call.IntArg("resId");
            var views = All("classResourceViews").Where(v => (int)v["ResId"] == resId).ToList();
            var result = Course(call.IntArg("courseId"))["Students"].Values<int>().Select(Student).Where(s => s != null).Select(s =>
            {
                var own = views.Where(v => (int)v["UserId"] == (int)s["UserId"]).ToList();
                DateTime? last = own.Select(v => (DateTime?)v["ViewTime"]).Max();
                return new { UserId = (int)s["UserId"], UserName = (string)s["Name"], StudentNumber = (string)s["StudentNumber"], IsView = own.Any(), ViewTime = last, ViewTimeS = last?.ToString("yyyy-MM-dd HH:mm"), TimeLong = 0 };
            }).ToList();
            return new { Result = result, Success = true };
        }

        static JObject Student(int userId)
        {
            return All("users").FirstOrDefault(u => (int)u["UserId"] == userId);
        }

        /// <summary>The folders (CourseDirModel) and resources (CourseResModel) of a course, to download it whole.</summary>
        [Route("api/CoursePackageV4/GetAllDirs", Reply.Raw)]
        static object GetAllDirs(Call call)
        {
            return new { Result = DirsOf(Course(call.IntArg("courseid"))["Id"].Value<int>()).Select(d => new { Id = (int)d["Id"], Name = (string)d["Name"], ParentId = (int)d["ParentId"] }).ToList(), Success = true };
        }

        [Route("api/CoursePackageV4/GetAllRes", Reply.Raw)]
        static object GetAllRes(Call call)
        {
            var dirs = new HashSet<int>(DirsOf(call.IntArg("courseid")).Select(d => (int)d["Id"]));
            return new
            {
                Result = All("classCourseResources").Where(r => dirs.Contains((int)r["ParentId"]))
                    .Select(r => new { Id = (int)r["Id"], DirId = (int)r["ParentId"], Name = (string)r["Name"], Url = (string)r["Url"], Type = (string)r["Type"], ResOwner = (string)r["ResOwner"], Hash = (string)r["HashCode"] }).ToList(),
                Success = true
            };
        }

        /// <summary>The address a phone opens to do the task, drawn as its QR code.</summary>
        [Route("api/CoursePackage/GenerateScanCode", Reply.Base64)]
        static object GenerateScanCode(Call call)
        {
            return (string)call.User["EnterpriseUrl"] + "task/scan?taskId=" + call.IntArg("TaskId") + "&taskType=" + call.IntArg("TaskType");
        }

        #region 学生
        /// <summary>The school's students (StudentModel) to pick a course's students from.</summary>
        [Route("api/Users/GetSchoolCustomers", Reply.Base64)]
        static object GetSchoolCustomers(Call call)
        {
            return All("users").Where(u => (int)u["EnterpriseId"] == call.IntArg("enterpriseId") && (int)u["UserLevel"] == 0)
                .Select(u => new { Id = (int)u["UserId"], Name = (string)u["Name"], UserName = (string)u["UserName"], StudentNumber = (string)u["StudentNumber"], Major = (string)u["Major"], Class = (string)u["Class"] }).ToList();
        }

        static IEnumerable<JObject> GroupsOf(int courseId)
        {
            return All("classCourseGroups").Where(g => (int)g["CubeCourseId"] == courseId);
        }

        static object StudentOut(int userId)
        {
            JObject user = Student(userId);
            return new { StuId = userId, StuName = (string)user?["Name"], StuNumber = (string)user?["StudentNumber"] };
        }

        [Route("api/MyCourseGroupStudentV3/GetStudentManageGroupList", Reply.Base64)]
        static object GetStudentManageGroupList(Call call)
        {
            return GroupsOf(call.IntArg("CubeCourseId")).Select(g => new { CubeCourseGroupId = (int)g["Id"], Title = (string)g["Title"], Students = g["Students"].Values<int>().Select(StudentOut).ToList() }).ToList();
        }

        [Route("api/MyCourseGroupStudentV3/GetCourseUnGroupStudents", Reply.Base64)]
        static object GetCourseUnGroupStudents(Call call)
        {
            int courseId = call.IntArg("CubeCourseId");
            var grouped = new HashSet<int>(GroupsOf(courseId).SelectMany(g => g["Students"].Values<int>()));
            return Course(courseId)["Students"].Values<int>().Where(s => !grouped.Contains(s)).Select(StudentOut).ToList();
        }

        [Route("api/MyCourseGroupStudentV3/DeleteStudentGroup", Reply.Base64)]
        static object DeleteStudentGroup(Call call)
        {
            JObject group = Find("classCourseGroups", (int)call.Body["GroupId"]);
            group?.Remove();
            return group != null;
        }

        /// <summary>Each student of the course with the group the student is in (CubeCourseUserMapModel).</summary>
        [Route("api/Course/GetCourseUserMap", Reply.Base64)]
        static object GetCourseUserMap(Call call)
        {
            int courseId = call.IntArg("courseId");
            var groups = GroupsOf(courseId).ToList();
            return Course(courseId)["Students"].Values<int>().Select(s => new { UserId = s, CubeCourseId = courseId, CubeCourseGroupId = groups.Where(g => g["Students"].Values<int>().Contains(s)).Select(g => (int?)g["Id"]).FirstOrDefault() }).ToList();
        }

        /// <summary>
        /// The course's students and their groups anew (a list of CubeCourseUserMapModel, one group per
        /// group id in the order they come); 0 while a task of the course is running.
        /// </summary>
        [Route("api/Course/UpdateCourseGroups", Reply.Base64)]
        static object UpdateCourseGroups(Call call)
        {
            int courseId = call.IntArg("courseId");
            JObject course = OwnCourse(call, courseId);
            var dirs = new HashSet<int>(DirsOf(courseId).Select(d => (int)d["Id"]));
            if (All("classCourseTasks").Any(t => dirs.Contains((int)t["CoursePackageDirId"]) && (int)t["TaskStatus"] == 1))
                return 0;
            GroupsOf(courseId).ToList().ForEach(g => g.Remove());
            var rows = call.Body.ToList();
            course["Students"] = new JArray(rows.Select(r => (int)r["UserId"]).Distinct());
            int n = 0;
            foreach (var group in rows.Where(r => r["CubeCourseGroupId"].Type != JTokenType.Null).GroupBy(r => (int)r["CubeCourseGroupId"]))
                Server.Data.Add("classCourseGroups", new JObject { ["CubeCourseId"] = courseId, ["Title"] = "分组" + ++n, ["Students"] = new JArray(group.Select(r => (int)r["UserId"])) });
            return 1;
        }
        #endregion

        #region 任务文件
        /// <summary>Adds the task of a posted exercise or training to its folder, or renames the task it replaces.</summary>
        static void PutTask(int taskMapId, int dirId, int taskId, int taskType, string name, string url)
        {
            JObject task = Find("classCourseTasks", taskMapId);
            if (task != null)
            {
                task["Name"] = name;
                return;
            }
            if (dirId > 0)
                Server.Data.Add("classCourseTasks", new JObject { ["CoursePackageDirId"] = dirId, ["TaskId"] = taskId, ["Name"] = name, ["TaskType"] = taskType, ["TaskStatus"] = 0, ["TimeLimit"] = 0, ["OriginUrl"] = url, ["CreateDate"] = DateTime.Now });
        }

        /// <summary>An exercise (AddCubeExerciseInputModel: the exercise, its questions, its folder); answers its id.</summary>
        [Route("api/Exercises/AddCubeExercise", Reply.Base64)]
        static object AddCubeExercise(Call call)
        {
            var exercise = (JObject)call.Body.DeepClone();
            int id = Server.Data.Add("classExercises", exercise);
            exercise["CubeExerciseModel"]["Id"] = id;
            PutTask(0, (int)call.Body["CoursePackageDirId"], id, (int)call.Body["CubeExerciseModel"]["TaskType"], (string)call.Body["CubeExerciseModel"]["Name"], (string)call.Body["Url"]);
            return id;
        }

        /// <summary>The edited exercise (its Id in CubeExerciseModel, its task in TaskMapID); answers its id.</summary>
        [Route("api/Exercises/EditCubeExercise", Reply.Base64)]
        static object EditCubeExercise(Call call)
        {
            int id = (int)call.Body["CubeExerciseModel"]["Id"];
            JObject exercise = Find("classExercises", id);
            if (exercise == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "练习不存在");
            foreach (var property in ((JObject)call.Body).Properties())
                exercise[property.Name] = property.Value.DeepClone();
            exercise["Id"] = id;
            PutTask((int)call.Body["TaskMapID"], (int)call.Body["CoursePackageDirId"], id, (int)call.Body["CubeExerciseModel"]["TaskType"], (string)call.Body["CubeExerciseModel"]["Name"], (string)call.Body["Url"]);
            return id;
        }

        /// <summary>A group training (CubeTrainingModel: its items, its folder); answers its id.</summary>
        [Route("api/Cloud/InsertTraining", Reply.Base64)]
        static object InsertTraining(Call call)
        {
            var training = (JObject)call.Body.DeepClone();
            int id = Server.Data.Add("classTrainings", training);
            PutTask(0, (int)call.Body["CoursePackageDirId"], id, 2, (string)call.Body["Title"], (string)call.Body["Url"]);
            return id;
        }

        [Route("api/Cloud/EditTraining", Reply.Base64)]
        static object EditTraining(Call call)
        {
            int id = (int)call.Body["Id"];
            JObject training = Find("classTrainings", id);
            if (training == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "小组测评不存在");
            foreach (var property in ((JObject)call.Body).Properties())
                training[property.Name] = property.Value.DeepClone();
            PutTask((int)call.Body["TaskMapID"], (int)call.Body["CoursePackageDirId"], id, 2, (string)call.Body["Title"], (string)call.Body["Url"]);
            return id;
        }
        #endregion
    }
}
