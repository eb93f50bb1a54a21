// Stand-in for the teaching platform's web API: the training centre's API under NewUrl (005's ApiCore):
// VirAccount login (password and QR code) and api/VirCourseClient (courses, their projects, tasks,
// exercises and exams, students' records with their steps, results). Every reply is 005's
// ApiResultModel, {"success","result","error":{"message"}}, with lists paged as {"totalCount","items"}.
// A task's exercise has the task's id as its VirExecId (execType 1); an exam has its own (execType 2).
// The calls 005 sends without a token (steps, submits, joins, feedback) name what they touch in the body.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class VirCourse
    {
        const string Api = "api/VirCourseClient/";

        static object Fail(string message)
        {
            return new { success = false, result = (object)null, error = new { message } };
        }

        static object OkOr(JToken item, string missing)
        {
            return item == null ? Fail(missing) : Server.Ok(item);
        }

        /// <summary>The page and pagesize of the query out of the list, with its whole count.</summary>
        static object Page(Call call, IEnumerable<JToken> list)
        {
            List<JToken> all = list.ToList();
            int size = call.IntArg("pagesize");
            return Server.Ok(new { totalCount = all.Count, items = all.Skip(call.IntArg("page") * size).Take(size).ToList() });
        }

        static IEnumerable<JObject> All(string name)
        {
            return Server.Data.List(name).OfType<JObject>();
        }

        static JObject Find(string name, int id)
        {
            return All(name).FirstOrDefault(i => (int)i["Id"] == id);
        }

        static bool Remove(string name, int id)
        {
            JObject item = Find(name, id);
            item?.Remove();
            return item != null;
        }

        static int UserId(Call call)
        {
            return (int)call.User["UserId"];
        }

        /// <summary>The courses the user teaches or has joined.</summary>
        static IEnumerable<JObject> CoursesOf(Call call)
        {
            int userId = UserId(call);
            return All("virCourses").Where(c => (int)c["TeacherId"] == userId || c["Students"].Values<int>().Contains(userId));
        }

        /// <summary>The user as 005's UserModel reads it, with a new token.</summary>
        static object SignIn(JObject user)
        {
            return new
            {
                Token = Server.Data.IssueToken(user),
                UserId = (int)user["UserId"],
                UserName = (string)user["UserName"],
                Name = (string)user["Name"],
                Roles = (string)user["Roles"][0],
                CustomerId = (int)user["CustomerId"],
                EnterpriseId = (int)user["EnterpriseId"]
            };
        }

        #region 账号

        /// <summary>Password login {UsernameOrEmailAddress, Password}.</summary>
        [Route("VirAccount/Login", Reply.Raw, Anonymous = true)]
        static object Login(Call call)
        {
            JObject user = All("users").FirstOrDefault(u => string.Equals((string)u["UserName"], (string)call.Body["UsernameOrEmailAddress"], StringComparison.OrdinalIgnoreCase));
            if (user == null || (string)user["Password"] != (string)call.Body["Password"])
                return Fail("用户名或密码错误");
            return Server.Ok(SignIn(user));
        }

        /// <summary>
        /// A new login code: the text shown as a QR code, whose JSON part names the connection id
        /// that the client then polls with and the phone confirms.
        /// </summary>
        [Route("VirAccount/GetJsonQRCode", Reply.Raw, Anonymous = true)]
        [Route("QRCode/GetJsonQRCode", Reply.Raw, Anonymous = true)]
        static object GetJsonQRCode(Call call)
        {
            string connectionId = Guid.NewGuid().ToString("N");
            Server.Data.List("qrCodes").Add(new JObject { ["connectionid"] = connectionId, ["UserId"] = null });
            var code = new JObject { ["uuid"] = Guid.NewGuid().ToString("N"), ["isvalid"] = 1, ["connectionid"] = connectionId };
            return Server.Ok("qrlogin:" + code.ToString(Formatting.None));
        }

        static JObject QRCode(Call call)
        {
            return All("qrCodes").FirstOrDefault(c => (string)c["connectionid"] == call.Query["ConnectionId"]);
        }

        /// <summary>The poll: a user without a name until the code is scanned, then the scanner signed in (once).</summary>
        [Route("VirAccount/GetQRCodeToken", Reply.Raw, Anonymous = true)]
        static object GetQRCodeToken(Call call)
        {
            JObject code = QRCode(call);
            if (code == null)
                return Fail("二维码已失效");
            if (code["UserId"].Type == JTokenType.Null)
                return Server.Ok(new JObject());
            code.Remove();
            return Server.Ok(SignIn(All("users").First(u => (int)u["UserId"] == (int)code["UserId"])));
        }

        /// <summary>The phone app's call (not 005's): the signed-in user confirms the scanned code.</summary>
        [Route("VirAccount/ScanQRCode", Reply.Raw)]
        [Route("QRCode/ScanQRCode", Reply.Raw)]
        static object ScanQRCode(Call call)
        {
            JObject code = QRCode(call);
            if (code == null)
                return Fail("二维码已失效");
            code["UserId"] = UserId(call);
            return Server.Ok(true);
        }

        #endregion

        #region 课程

        [Route(Api + "FeedBack", Reply.Raw, Anonymous = true)]
        static object FeedBack(Call call)
        {
            Server.Data.List("feedback").Add(new JObject { ["Contact"] = call.Body["Contact"], ["Content"] = call.Body["Content"], ["Time"] = DateTime.Now });
            return Server.Ok(true);
        }

        [Route(Api + "GetVirCourses", Reply.Raw)]
        static object GetVirCourses(Call call)
        {
            return Page(call, CoursesOf(call));
        }

        [Route(Api + "GetVirCourseById", Reply.Raw)]
        static object GetVirCourseById(Call call)
        {
            return OkOr(CoursesOf(call).FirstOrDefault(c => (int)c["Id"] == call.IntArg("courseid")), "课程不存在");
        }

        [Route(Api + "GetVirCourseProject", Reply.Raw)]
        static object GetVirCourseProject(Call call)
        {
            return Server.Ok(All("virProjects").Where(p => (int)p["CourseId"] == call.IntArg("courseId")).OrderBy(p => (int)p["Order"]).ToList());
        }

        /// <summary>{CourseId, Id, Name}: a new project at the end of the course when Id is 0, else a rename.</summary>
        [Route(Api + "CreateOrUpdateVirCourseProject", Reply.Raw)]
        static object CreateOrUpdateVirCourseProject(Call call)
        {
            int courseId = (int)call.Body["CourseId"], id = (int)call.Body["Id"];
            if (id != 0)
            {
                JObject project = Find("virProjects", id);
                if (project != null)
                    project["Name"] = call.Body["Name"];
                return OkOr(project, "项目不存在");
            }
            if (!CoursesOf(call).Any(c => (int)c["Id"] == courseId))
                return Fail("课程不存在");
            var added = new JObject { ["CourseId"] = courseId, ["Name"] = call.Body["Name"], ["Order"] = All("virProjects").Count(p => (int)p["CourseId"] == courseId) + 1 };
            Server.Data.Add("virProjects", added);
            return Server.Ok(added);
        }

        [Route(Api + "DeleteVirCourseProject", Reply.Raw)]
        static object DeleteVirCourseProject(Call call)
        {
            return Remove("virProjects", (int)call.Body["DirId"]) ? Server.Ok(true) : Fail("项目不存在");
        }

        /// <summary>{packageDirIds}: the projects in their new order.</summary>
        [Route(Api + "UpDownProject", Reply.Raw)]
        static object UpDownProject(Call call)
        {
            List<JObject> projects = call.Body["packageDirIds"].Values<int>().Select(id => Find("virProjects", id)).ToList();
            if (projects.Contains(null))
                return Fail("项目不存在");
            for (int i = 0; i < projects.Count; i++)
                projects[i]["Order"] = i + 1;
            return Server.Ok(true);
        }

        [Route(Api + "FinishCourse", Reply.Raw)]
        static object FinishCourse(Call call)
        {
            JObject course = Find("virCourses", (int)call.Body["CourseId"]);
            if (course != null)
                course["IsEnd"] = 1;
            return OkOr(course, "课程不存在");
        }

        [Route(Api + "DelCourse", Reply.Raw)]
        static object DelCourse(Call call)
        {
            return Remove("virCourses", (int)call.Body["CourseId"]) ? Server.Ok(true) : Fail("课程不存在");
        }

        #endregion

        #region 任务、练习、考试

        [Route(Api + "GetVirTaskExcs", Reply.Raw, Anonymous = true)]
        static object GetVirTaskExcs(Call call)
        {
            return Page(call, All("virTasks").Where(t => (int)t["ProjectId"] == call.IntArg("dirId")));
        }

        /// <summary>{CourseId, ProjectId, Tasklist [{TaskCode, Title}], TaskType, ToolCode}: one task a list entry.</summary>
        [Route(Api + "CreateVirTask", Reply.Raw)]
        static object CreateVirTask(Call call)
        {
            if (Find("virProjects", (int)call.Body["ProjectId"]) == null)
                return Fail("项目不存在");
            var tasks = new List<JObject>();
            foreach (JToken entry in call.Body["Tasklist"])
            {
                var task = new JObject
                {
                    ["CourseId"] = call.Body["CourseId"], ["ProjectId"] = call.Body["ProjectId"], ["Title"] = entry["Title"],
                    ["TaskType"] = call.Body["TaskType"], ["Status"] = 0, ["CreationTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["DetailContent"] = "", ["UnityTaskCode"] = entry["TaskCode"], ["UnityToolCode"] = call.Body["ToolCode"]
                };
                Server.Data.Add("virTasks", task);
                tasks.Add(task);
            }
            return Server.Ok(tasks);
        }

        [Route(Api + "DeleteVirTask", Reply.Raw)]
        static object DeleteVirTask(Call call)
        {
            return Remove("virTasks", (int)call.Body["TaskId"]) ? Server.Ok(true) : Fail("任务不存在");
        }

        static object SetStatus(string list, int id, int status, string missing)
        {
            JObject item = Find(list, id);
            if (item != null)
                item["Status"] = status;
            return OkOr(item, missing);
        }

        /// <summary>{VirToolTaskId, TaskType, DetailContent}: publishes the task as an exercise (Status 1).</summary>
        [Route(Api + "CreateVirToolExercise", Reply.Raw, Anonymous = true)]
        static object CreateVirToolExercise(Call call)
        {
            JObject task = Find("virTasks", (int)call.Body["VirToolTaskId"]);
            if (task == null)
                return Fail("任务不存在");
            task["Status"] = 1;
            task["DetailContent"] = call.Body["DetailContent"];
            task["PublishTime"] = DateTime.Now;
            return Server.Ok(true);
        }

        [Route(Api + "FinishVirToolExercise", Reply.Raw)]
        static object FinishVirToolExercise(Call call)
        {
            return SetStatus("virTasks", (int)call.Body["TaskId"], 2, "任务不存在");
        }

        /// <summary>{CubeCourseId, VirToolTaskId, Title, TaskType, TimeLong, DetailContent}: a new exam of a task; its id.</summary>
        [Route(Api + "CreateVirToolExam", Reply.Raw)]
        static object CreateVirToolExam(Call call)
        {
            JObject task = Find("virTasks", (int)call.Body["VirToolTaskId"]);
            if (task == null)
                return Fail("任务不存在");
            return Server.Ok(Server.Data.Add("virExams", new JObject
            {
                ["CourseId"] = call.Body["CubeCourseId"], ["VirToolTaskId"] = task["Id"], ["Title"] = call.Body["Title"],
                ["TaskType"] = call.Body["TaskType"], ["TimeLong"] = call.Body["TimeLong"], ["DetailContent"] = call.Body["DetailContent"],
                ["Status"] = 1, ["CreationTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["PublishTime"] = DateTime.Now,
                ["UnityTaskCode"] = task["UnityTaskCode"], ["UnityToolCode"] = task["UnityToolCode"]
            }));
        }

        [Route(Api + "FinishVirToolExam", Reply.Raw)]
        static object FinishVirToolExam(Call call)
        {
            return SetStatus("virExams", (int)call.Body["TaskId"], 2, "考核不存在");
        }

        [Route(Api + "DelVirToolExam", Reply.Raw)]
        static object DelVirToolExam(Call call)
        {
            return Remove("virExams", (int)call.Body["Id"]) ? Server.Ok(true) : Fail("考核不存在");
        }

        /// <summary>The exams of the user's courses (a teacher's own, a student's joined).</summary>
        [Route(Api + "GetAllVirTaskExams", Reply.Raw)]
        [Route(Api + "GetCourseExam_Stu", Reply.Raw)]
        static object GetExams(Call call)
        {
            List<int> courses = CoursesOf(call).Select(c => (int)c["Id"]).ToList();
            return Page(call, All("virExams").Where(e => courses.Contains((int)e["CourseId"])));
        }

        /// <summary>The published exercises of a course.</summary>
        [Route(Api + "GetCourseExercise_Stu", Reply.Raw)]
        static object GetCourseExercise_Stu(Call call)
        {
            return Page(call, All("virTasks").Where(t => (int)t["CourseId"] == call.IntArg("courseId") && (int)t["Status"] > 0));
        }

        #endregion

        #region 学生

        /// <summary>{CourseCode, UserId}: the student joins the course with that code.</summary>
        [Route(Api + "JoinCourse_Stu", Reply.Raw, Anonymous = true)]
        static object JoinCourse_Stu(Call call)
        {
            JObject course = All("virCourses").FirstOrDefault(c => (string)c["UniqueCode"] == (string)call.Body["CourseCode"]);
            if (course == null)
                return Fail("课程码不存在");
            var students = (JArray)course["Students"];
            if (!students.Values<int>().Contains((int)call.Body["UserId"]))
                students.Add(call.Body["UserId"]);
            return Server.Ok(course);
        }

        /// <summary>The exercise (execType 1: a task) or exam (2) a record belongs to.</summary>
        static JObject Exec(int execType, int id)
        {
            return Find(execType == 2 ? "virExams" : "virTasks", id);
        }

        /// <summary>{VirExecId, ExecType}: a new record of the user in that exercise or exam; its id.</summary>
        [Route(Api + "CreateStuRecord", Reply.Raw)]
        static object CreateStuRecord(Call call)
        {
            int execType = (int)call.Body["ExecType"];
            JObject exec = Exec(execType, (int)call.Body["VirExecId"]);
            if (exec == null)
                return Fail("任务不存在");
            return Server.Ok(Server.Data.Add("virRecords", new JObject
            {
                ["VirExecId"] = exec["Id"], ["ExecType"] = execType, ["CourseId"] = exec["CourseId"], ["UserId"] = UserId(call),
                ["Name"] = call.User["Name"], ["TaskTitle"] = exec["Title"], ["TaskType"] = exec["TaskType"],
                ["Score"] = 0, ["ComplianceRate"] = 0, ["OperateTime"] = 0, ["RadarMap"] = null, ["CreateTime"] = DateTime.Now
            }));
        }

        /// <summary>{RecordId, Step}: one operation step of a record.</summary>
        [Route(Api + "CreateStuStep", Reply.Raw, Anonymous = true)]
        static object CreateStuStep(Call call)
        {
            if (Find("virRecords", (int)call.Body["RecordId"]) == null)
                return Fail("记录不存在");
            var step = (JObject)call.Body["Step"];
            step["RecordId"] = call.Body["RecordId"];
            Server.Data.Add("virSteps", step);
            return Server.Ok(true);
        }

        /// <summary>{Id, TotalScore, ComplianceRate, OperateTime, RadarMap, ...}: the totals of a record.</summary>
        [Route(Api + "SubStuRecord", Reply.Raw, Anonymous = true)]
        static object SubStuRecord(Call call)
        {
            JObject record = Find("virRecords", (int)call.Body["Id"]);
            if (record == null)
                return Fail("记录不存在");
            record["Score"] = call.Body["TotalScore"];
            record["ComplianceRate"] = call.Body["ComplianceRate"];
            record["OperateTime"] = call.Body["OperateTime"];
            record["RadarMap"] = call.Body["RadarMap"];
            return Server.Ok(true);
        }

        #endregion

        #region 记录与统计

        /// <summary>The records of an exercise (execType 1) or exam (2), whoever made them.</summary>
        static IEnumerable<JObject> Records(Call call, string execName)
        {
            int execType = call.Query["execType"] == null ? 1 : call.IntArg("execType");
            return All("virRecords").Where(r => (int)r["VirExecId"] == call.IntArg(execName) && (int)r["ExecType"] == execType);
        }

        [Route(Api + "GetVirExecRecord", Reply.Raw)]
        static object GetVirExecRecord(Call call)
        {
            return Server.Ok(Records(call, "virexecid").Where(r => (int)r["UserId"] == UserId(call)).ToList());
        }

        [Route(Api + "GetVirToolExecRecordsByExec", Reply.Raw)]
        static object GetVirToolExecRecordsByExec(Call call)
        {
            return Page(call, Records(call, "virexecId").Where(r => (int)r["UserId"] == UserId(call)));
        }

        [Route(Api + "GetVirToolExecRecordsByTask", Reply.Raw)]
        static object GetVirToolExecRecordsByTask(Call call)
        {
            return Page(call, Records(call, "taskid"));
        }

        [Route(Api + "GetVirToolExecRecords", Reply.Raw)]
        static object GetVirToolExecRecords(Call call)
        {
            return Page(call, Records(call, "virexecId"));
        }

        [Route(Api + "GetVirExecRecordStep", Reply.Raw)]
        static object GetVirExecRecordStep(Call call)
        {
            return Server.Ok(All("virSteps").Where(s => (int)s["RecordId"] == call.IntArg("recordId")).ToList());
        }

        static object Analysis(Call call, int execType)
        {
            return Page(call, All("virRecords").Where(r => (int)r["UserId"] == UserId(call) && (int)r["ExecType"] == execType && (int)r["CourseId"] == call.IntArg("courseid")));
        }

        [Route(Api + "GetExecAnalysis_Stu", Reply.Raw)]
        static object GetExecAnalysis_Stu(Call call)
        {
            return Analysis(call, 1);
        }

        [Route(Api + "GetExamAnalysis_Stu", Reply.Raw)]
        static object GetExamAnalysis_Stu(Call call)
        {
            return Analysis(call, 2);
        }

        /// <summary>Per published exercise (exectype 1) or exam (2) of a course: the mean score and compliance of its records.</summary>
        [Route(Api + "AnalysisRateScore", Reply.Raw)]
        static object AnalysisRateScore(Call call)
        {
            int execType = call.IntArg("exectype");
            IEnumerable<JObject> execs = execType == 2 ? All("virExams") : All("virTasks").Where(t => (int)t["Status"] > 0);
            return Server.Ok(execs.Where(e => (int)e["CourseId"] == call.IntArg("courseid")).Select(e =>
            {
                List<JObject> records = All("virRecords").Where(r => (int)r["VirExecId"] == (int)e["Id"] && (int)r["ExecType"] == execType).ToList();
                return new
                {
                    TaskId = (int)e["Id"], VirExecId = (int)e["Id"], TaskName = (string)e["Title"], TaskType = (int)e["TaskType"],
                    AverageScore = records.Count == 0 ? 0 : records.Average(r => (double)r["Score"]),
                    ComplianceRate = records.Count == 0 ? 0 : records.Average(r => (double)r["ComplianceRate"]),
                    PublishTime = (DateTime?)e["PublishTime"]
                };
            }).ToList());
        }

        #endregion
    }
}
