// Stand-in for the teaching platform's web API: the teacher client's (011) teaching activities and task
// work pages. A course's activities (classActivities: homework, sign-ins, practical training tasks,
// tests and votes, each pointing at its own record by ActivityForeignId) with their status (0 not
// started, 1 running, 2 ended); homework (classHomeworks) and the students' replies
// (classHomeworkReplies, which the students' app adds; one is seeded); sign-in records (classSignRecords); a course's
// score levels (classScoreLevels) and the points its students were given in class
// (classScoreRecords); an automatic test paper drawn from the teacher's question bank (the questions
// of Routes/QuestionBank.cs); practical training tasks (classPTTasks) on the training packages
// (ptPackages of Routes/CloudLibraries.cs), their groups (classPTTaskGroups), the teacher's marks
// (classPTTaskScores) and the students' reports (classPTReportRecords); the students' answers to
// exercises (classExerciseRecords) and the results of group trainings (classTrainingResults) of
// the task work pages. What a call writes is what the next read returns.
// Replies are Base64 JSON (013's 7-argument commands) or the JSON itself (its version "2.0" ones).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class TeachingActivity
    {
        static IEnumerable<JObject> All(string name)
        {
            return Server.Data.List(name).OfType<JObject>();
        }

        static JObject Find(string name, int id)
        {
            return All(name).FirstOrDefault(i => (int)i["Id"] == id);
        }

        static JObject Need(string name, int id)
        {
            return Find(name, id) ?? throw new ApiError(HttpStatusCode.InternalServerError, "记录不存在");
        }

        /// <summary>The "2.0" reply wrapper (ResultResponseModel).</summary>
        static object Result(object result)
        {
            return new { Result = result, Success = true, Error = (string)null, UnAuthorizedRequest = false };
        }

        static IEnumerable<int> Students(int courseId)
        {
            JObject course = Find("classCourses", courseId);
            return course == null ? new int[0] : course["Students"].Values<int>();
        }

        static JObject User(long userId)
        {
            return All("users").FirstOrDefault(u => (long)u["UserId"] == userId);
        }

        static string NameOf(long userId, JToken fallback = null)
        {
            return (string)User(userId)?["Name"] ?? (string)fallback;
        }

        static JObject AddActivity(int courseId, int type, int foreignId, string name)
        {
            var activity = new JObject
            {
                ["Name"] = name, ["Type"] = type, ["CourseId"] = courseId, ["ActivityForeignId"] = foreignId, ["Status"] = 0,
                ["DiffType"] = 1, ["IsValidate"] = false, ["CreateTime"] = DateTime.Now, ["ActivityTime"] = DateTime.Now
            };
            Server.Data.Add("classActivities", activity);
            return activity;
        }

        static JObject ActivityOf(int type, int foreignId)
        {
            return All("classActivities").FirstOrDefault(a => (int)a["Type"] == type && (int)a["ActivityForeignId"] == foreignId);
        }

        #region 活动
        /// <summary>The students who took part, and (for a sign-in) those absent.</summary>
        static int[] Counts(JObject activity)
        {
            int foreignId = (int)activity["ActivityForeignId"];
            int students = Students((int)activity["CourseId"]).Count();
            switch ((int)activity["Type"])
            {
                case 1:
                    var records = Find("classSignRecords", foreignId)?["Records"]?.OfType<JObject>().ToList() ?? new List<JObject>();
                    int signed = records.Count(r => (int)r["SignStatue"] != 0);
                    return new[] { signed, records.Count - signed, students };
                case 2:
                    return new[] { All("classPTTaskScores").Count(s => (int)s["PTTaskId"] == foreignId), 0, All("classPTTaskGroups").Count(g => (int)g["PTTaskId"] == foreignId) };
                case 5:
                    return new[] { All("classHomeworkReplies").Count(r => (int)r["TaskId"] == foreignId), 0, students };
                default:
                    return new[] { All("classExerciseRecords").Count(r => (int)r["ExerciseId"] == foreignId && (bool)r["IsSubmit"]), 0, students };
            }
        }

        /// <summary>A page of a course's activities of a type (0: all) and status (none: any), newest first.</summary>
        [Route("api/MyCourseGroupActivityV3/GetEducationActivityPage", Reply.Base64)]
        static object GetEducationActivityPage(Call call)
        {
            int type = call.IntArg("Type"), index = call.IntArg("PageIndex"), size = call.IntArg("PageSize");
            var list = All("classActivities").Where(a => (int)a["CourseId"] == call.IntArg("CourseId") && (type == 0 || (int)a["Type"] == type)
                && (string.IsNullOrEmpty(call.Query["Status"]) || (int)a["Status"] == call.IntArg("Status"))).OrderByDescending(a => (int)a["Id"]).ToList();
            var models = list.Skip(index * size).Take(size).Select(a =>
            {
                var row = (JObject)a.DeepClone();
                int[] counts = Counts(a);
                row["SubmitNumber"] = counts[0];
                row["UnSubmitNumber"] = counts[1];
                row["CubeGroups_TotalNumber"] = counts[2];
                return row;
            }).ToList();
            return new { Count = list.Count, Models = models };
        }

        static JObject SetStatus(Call call, int status)
        {
            JObject activity = Need("classActivities", call.IntArg("id"));
            if (status == 1 && (int)activity["Status"] != 0)
                throw new ApiError(HttpStatusCode.InternalServerError, "活动已发布");
            activity["Status"] = status;
            if (status == 1)
                activity["ActivityTime"] = DateTime.Now;
            if ((int)activity["Type"] == 2)
                Need("classPTTasks", (int)activity["ActivityForeignId"])["CubeStatus"] = status;
            return activity;
        }

        [Route("api/MyCourseGroupActivityV3/PublishActivity", Reply.Base64)]
        static object PublishActivity(Call call)
        {
            SetStatus(call, 1);
            return 1;
        }

        [Route("api/MyCourseGroupActivityV3/StopActivity", Reply.Base64)]
        static object StopActivity(Call call)
        {
            SetStatus(call, 2);
            return 1;
        }

        [Route("api/MyCourseGroupActivityV3/DeleteActivity", Reply.Base64)]
        static object DeleteActivity(Call call)
        {
            Need("classActivities", call.IntArg("id")).Remove();
            return 1;
        }

        /// <summary>The address a phone opens to take part, drawn as its QR code.</summary>
        [Route("api/CoursePackage/GenerateScanCodeActivity", Reply.Base64)]
        static object GenerateScanCodeActivity(Call call)
        {
            return (string)call.User["EnterpriseUrl"] + "activity/scan?activityId=" + call.IntArg("activityId") + "&activityType=" + call.IntArg("activityType");
        }

        /// <summary>The exercise (CubeExerciseInfo) of a test or vote activity.</summary>
        [Route("api/MyCourseGroupActivityV3/GetActivitysCubeExercise", Reply.Base64)]
        static object GetActivitysCubeExercise(Call call)
        {
            JObject activity = Need("classActivities", call.IntArg("id"));
            return Exercise((int)activity["ActivityForeignId"])["CubeExerciseModel"];
        }

        /// <summary>Copies an exercise's activity into another course ({ExerciseId, TargetCourseId}).</summary>
        [Route("api/OpenActivityClient/CopyExercise", Reply.Raw)]
        static object CopyExercise(Call call)
        {
            int exerciseId = (int)call.Body["ExerciseId"];
            JObject source = All("classActivities").FirstOrDefault(a => (int)a["ActivityForeignId"] == exerciseId && (int)a["Type"] != 1 && (int)a["Type"] != 2 && (int)a["Type"] != 5)
                ?? throw new ApiError(HttpStatusCode.InternalServerError, "练习不存在");
            var copy = (JObject)Exercise(exerciseId).DeepClone();
            int targetCourseId = (int)call.Body["TargetCourseId"];
            copy["CubeExerciseModel"]["CubeCourseId"] = targetCourseId;
            int id = Server.Data.Add("classExercises", copy);
            copy["CubeExerciseModel"]["Id"] = id;
            AddActivity(targetCourseId, (int)source["Type"], id, (string)source["Name"]);
            return Result(id);
        }
        #endregion

        #region 作业
        static JObject Homework(int id)
        {
            return Find("classHomeworks", id) ?? throw new ApiError(HttpStatusCode.InternalServerError, "作业不存在");
        }

        /// <summary>New homework of a course (TaskCreateEditModel); answers its id.</summary>
        [Route("api/HomeWork/CreateTask", Reply.Raw)]
        static object CreateTask(Call call)
        {
            var homework = (JObject)call.Body.DeepClone();
            homework.Remove("DelImgIds");
            int fileId = 0;
            foreach (JObject image in homework["TaskImgs"] ?? new JArray())
                image["FileId"] = ++fileId;
            int id = Server.Data.Add("classHomeworks", homework);
            homework["TaskId"] = id;
            AddActivity((int)homework["CourseId"], 5, id, (string)homework["TaskName"]);
            return Result(id);
        }

        /// <summary>The edited homework: its name, text and pictures, less those in DelImgIds.</summary>
        [Route("api/HomeWork/EditTask", Reply.Raw)]
        static object EditTask(Call call)
        {
            JObject homework = Homework((int)call.Body["TaskId"]);
            var deleted = new HashSet<int>(call.Body["DelImgIds"]?.Values<int>() ?? new int[0]);
            var images = homework["TaskImgs"]?.OfType<JObject>().Where(i => !deleted.Contains((int)i["FileId"])).ToList() ?? new List<JObject>();
            int fileId = images.Select(i => (int)i["FileId"]).DefaultIfEmpty().Max();
            foreach (JObject image in call.Body["TaskImgs"] ?? new JArray())
                if ((int)image["FileId"] == 0)
                    images.Add(new JObject { ["FileId"] = ++fileId, ["Url"] = image["Url"], ["Hash"] = image["Hash"] });
            homework["TaskName"] = call.Body["TaskName"];
            homework["TaskContent"] = call.Body["TaskContent"];
            homework["TaskImgs"] = new JArray(images);
            ActivityOf(5, (int)homework["Id"])["Name"] = homework["TaskName"];
            return Result(null);
        }

        [Route("api/HomeWork/TaskDetail", Reply.Raw)]
        static object TaskDetail(Call call)
        {
            return Result(Homework(call.IntArg("taskId")));
        }

        /// <summary>
        /// Each student of the homework's course with the reply (TaskSubmitStudentsOutput): Statue 0
        /// not handed in, 1 handed in, 2 marked.
        /// </summary>
        [Route("api/HomeWork/GetSubTaskStudents", Reply.Raw)]
        static object GetSubTaskStudents(Call call)
        {
            int taskId = call.IntArg("taskId");
            JObject homework = Homework(taskId);
            var replies = All("classHomeworkReplies").Where(r => (int)r["TaskId"] == taskId).ToList();
            return Result(Students((int)homework["CourseId"]).Union(replies.Select(r => (int)r["StuId"])).Select(s =>
            {
                JObject reply = replies.FirstOrDefault(r => (int)r["StuId"] == s);
                var row = reply == null ? new JObject { ["TaskId"] = taskId, ["StuId"] = s } : (JObject)reply.DeepClone();
                row["TaskReplayId"] = reply?["Id"] ?? 0;
                row["StuName"] = NameOf(s, row["StuName"]);
                row["StuNumber"] = (string)User(s)?["StudentNumber"];
                row["Statue"] = reply == null ? 0 : reply["TeacherGrade"] == null || reply["TeacherGrade"].Type == JTokenType.Null ? 1 : 2;
                return row;
            }).ToList());
        }

        /// <summary>The teacher's mark of a reply (SubmitCommentModel); answers the reply's id.</summary>
        [Route("api/HomeWork/SubmitComment", Reply.Raw)]
        static object SubmitComment(Call call)
        {
            JObject reply = Need("classHomeworkReplies", (int)call.Body["TaskReplayId"]);
            reply["TeacherGrade"] = call.Body["TeacherGrade"];
            reply["TeacherComment"] = call.Body["TeacherComment"];
            reply["IsShare"] = call.Body["IsShare"];
            reply["TeacherCommentTimeS"] = ((DateTime)call.Body["TeacherCommentTime"]).ToString("yyyy-MM-dd HH:mm");
            reply["CommentUserId"] = call.User["UserId"];
            return Result((int)reply["Id"]);
        }

        /// <summary>The comment templates: the seeded ones, then the teacher's own past comments.</summary>
        [Route("api/HomeWork/TeacherCommentTemp", Reply.Raw)]
        static object TeacherCommentTemp(Call call)
        {
            var own = All("classHomeworkReplies").Where(r => (int?)r["CommentUserId"] == (int)call.User["UserId"]).Select(r => (string)r["TeacherComment"]);
            return Result(Server.Data.List("commentTemplates").Values<string>().Concat(own).Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList());
        }
        #endregion

        #region 签到
        static object SignRow(int courseId, long userId, JObject record)
        {
            var all = All("classSignRecords").Where(r => (int)r["CourseId"] == courseId).SelectMany(r => r["Records"].OfType<JObject>()).Where(r => (long)r["UserId"] == userId).ToList();
            return new
            {
                Id = record?["Id"] ?? 0, UserName = NameOf(userId), UserId = userId, StudentNumber = (string)User(userId)?["StudentNumber"],
                AvgAttendanceRate = all.Count == 0 ? 0 : (double)all.Count(r => (int)r["SignStatue"] != 0) / all.Count, SignStatue = record?["SignStatue"] ?? 0
            };
        }

        /// <summary>The course's students to sign in (GetCourseSignRecords), with the course's attendance rate.</summary>
        [Route("api/app/MyCourseGroupActivityV3/GetCourseSignRecords", Reply.Base64)]
        static object GetCourseSignRecords(Call call)
        {
            int courseId = call.IntArg("courseId");
            var all = All("classSignRecords").Where(r => (int)r["CourseId"] == courseId).SelectMany(r => r["Records"].OfType<JObject>()).ToList();
            return new
            {
                AvgAttendanceRate = all.Count == 0 ? 0 : (double)all.Count(r => (int)r["SignStatue"] != 0) / all.Count,
                UserCourseSignRecords = Students(courseId).Select(s => SignRow(courseId, s, null)).ToList()
            };
        }

        /// <summary>A sign-in (CreateSignRecordModel) and its activity; answers 1.</summary>
        [Route("api/MyCourseGroupActivityV3/CreateSignRecords", Reply.Base64)]
        static object CreateSignRecords(Call call)
        {
            int courseId = (int)call.Body["CourseId"];
            var sign = new JObject { ["CourseId"] = courseId, ["SignName"] = call.Body["SignName"], ["SignTime"] = DateTime.Parse((string)call.Body["SignTime"]) };
            int n = 0;
            sign["Records"] = new JArray(call.Body["SignRecords"].Select(r => new JObject { ["Id"] = ++n, ["UserId"] = r["UserId"], ["SignStatue"] = r["SignStatue"] }));
            int id = Server.Data.Add("classSignRecords", sign);
            AddActivity(courseId, 1, id, (string)sign["SignName"]);
            return 1;
        }

        [Route("api/app/MyCourseGroupActivityV3/GetCourseSignRecordById", Reply.Base64)]
        static object GetCourseSignRecordById(Call call)
        {
            int courseId = call.IntArg("courseId");
            JObject sign = Need("classSignRecords", call.IntArg("Signid"));
            return new
            {
                SignName = (string)sign["SignName"], SignTime = (DateTime)sign["SignTime"], CourseStudentCount = Students(courseId).Count(),
                CourseUserSignRecords = sign["Records"].OfType<JObject>().Select(r => SignRow(courseId, (long)r["UserId"], r)).ToList()
            };
        }

        /// <summary>The changed statuses, name and time of a sign-in (UpdateSignRecordModel: its records by Id); answers 1.</summary>
        [Route("api/MyCourseGroupActivityV3/UpdateCourseSignRecord", Reply.Base64)]
        static object UpdateCourseSignRecord(Call call)
        {
            JObject sign = Need("classSignRecords", (int)call.Body["SignId"]);
            foreach (JToken model in call.Body["models"])
                sign["Records"].OfType<JObject>().First(r => (int)r["Id"] == (int)model["Id"])["SignStatue"] = model["SignStatue"];
            if (!string.IsNullOrEmpty((string)call.Body["SignName"]))
                ActivityOf(1, (int)sign["Id"])["Name"] = sign["SignName"] = call.Body["SignName"];
            if (call.Body["SignTime"] != null)
                sign["SignTime"] = call.Body["SignTime"];
            return 1;
        }
        #endregion

        #region 课堂表现
        [Route("api/CourseScore/GetCourseScoreLevels", Reply.Base64)]
        static object GetCourseScoreLevels(Call call)
        {
            return All("classScoreLevels").Where(l => (int)l["CourseID"] == call.IntArg("CourseID")).Select(l => new { LevelId = (int)l["Id"], Score = (int)l["Score"], Name = (string)l["Name"] }).ToList();
        }

        /// <summary>A course's score levels anew (ResponseCourseScoreLevels); a level keeps its id.</summary>
        [Route("api/coursescore/SubmitCourseLevels", Reply.Raw)]
        static object SubmitCourseLevels(Call call)
        {
            int courseId = (int)call.Body["CourseId"];
            var kept = call.Body["CourseScoreLevels"].ToList();
            foreach (JObject level in All("classScoreLevels").Where(l => (int)l["CourseID"] == courseId).ToList())
                if (!kept.Any(k => (int)k["ID"] == (int)level["Id"]))
                    level.Remove();
            foreach (JToken level in kept)
            {
                JObject stored = (int)level["ID"] > 0 ? Find("classScoreLevels", (int)level["ID"]) : null;
                if (stored == null)
                    Server.Data.Add("classScoreLevels", stored = new JObject { ["CourseID"] = courseId });
                stored["Name"] = level["Name"];
                stored["Score"] = level["Score"];
            }
            return Server.Ok(true);
        }

        /// <summary>The course's students by their points in class (Sorting 0: most first), today's and in all.</summary>
        [Route("api/CourseScore/GetCourseStudentsRanking", Reply.Base64)]
        static object GetCourseStudentsRanking(Call call)
        {
            int courseId = call.IntArg("CourseID");
            var records = All("classScoreRecords").Where(r => (int)r["CourseId"] == courseId).ToList();
            var rows = Students(courseId).Select(s =>
            {
                var own = records.Where(r => (int)r["UserId"] == s).ToList();
                string name = NameOf(s) ?? "";
                return new { UserId = s, UserName = name, InitialsName = name.Length > 0 ? name.Substring(0, 1) : "", Sex = 0, TotalScore = own.Sum(r => (int)r["Score"]), TodayScore = own.Where(r => ((DateTime)r["Time"]).Date == DateTime.Today).Sum(r => (int)r["Score"]) };
            });
            return (call.IntArg("Sorting") == 0 ? rows.OrderByDescending(r => r.TotalScore) : rows.OrderBy(r => r.TotalScore)).ToList();
        }

        /// <summary>A student's points in the course by level: how often each was given, and its score.</summary>
        [Route("api/CourseScore/GetCourseScoreReport", Reply.Base64)]
        static object GetCourseScoreReport(Call call)
        {
            return All("classScoreRecords").Where(r => (int)r["CourseId"] == call.IntArg("courseId") && (int)r["UserId"] == call.IntArg("userId"))
                .GroupBy(r => (string)r["Name"]).Select(g => new { Name = g.Key, Score = g.Sum(r => (int)r["Score"]), Count = g.Count() }).ToList();
        }
        #endregion

        #region 题库组卷
        /// <summary>The bank's question of that id ("questions" of Routes/QuestionBank.cs), or null.</summary>
        static JObject BankQuestion(JToken id)
        {
            return All("questions").FirstOrDefault(q => (string)q["Id"] == (string)id);
        }

        /// <summary>A question of the bank as a question of an exercise: its title, type, options with the right ones, the true/false answer.</summary>
        static JObject ExerciseQuestion(JObject question)
        {
            JObject stem = JObject.Parse((string)question["QuestionStem"]), answer = JObject.Parse((string)question["Answer"]);
            var right = answer["OptionAnswers"].Select(o => (int)o["Order"]).ToList();
            return new JObject
            {
                ["Name"] = stem["Title"], ["Pattern"] = question["QuestionType"], ["JudgeAnswer"] = (int)answer["JudgeAnswer"] == 1, ["Analysis"] = question["Analysis"],
                ["Options"] = new JArray(stem["Options"].Select(o => new JObject { ["Name"] = o["Title"], ["IsAnswer"] = right.Contains((int)o["Order"]) })), ["BankItemId"] = question["Id"]
            };
        }

        /// <summary>
        /// The questions of a structure under the knowledge points asked for (StuctKnowledgeGetQuestionModel;
        /// All -1: every point; an empty one, "未设置": those without one), pooled by type with their ids.
        /// </summary>
        [Route("api/questionbank/GetQuestionBankItems", Reply.Raw)]
        static object GetQuestionBankItems(Call call)
        {
            var knowledge = call.Body["Knowledge"]?.Values<string>().ToList() ?? new List<string>();
            bool all = (int)call.Body["All"] == -1;
            var items = All("questions").Where(q => (int)q["StructureId"] == (int)call.Body["StructId"]
                && (all || knowledge.Contains((string)q["Knowledge"]) || (knowledge.Any(string.IsNullOrEmpty) && string.IsNullOrEmpty((string)q["Knowledge"])))).ToList();
            // The bank's questions carry no score: each type's score is the paper's to set.
            return Result(new
            {
                QuestionbanksItems = items.GroupBy(q => (int)q["QuestionType"]).OrderBy(g => g.Key).Select(g => new
                {
                    QuestionType = g.Key, QuestionNumber = g.Count(), QuestionIds = g.Select(q => (string)q["Id"]).ToList()
                }).ToList()
            });
        }

        /// <summary>
        /// The test paper drawn by the client (SubmitAutoQuestionBankInput): an exercise with those
        /// questions, as a task of the folder DirId or, without one, an activity of the course; answers its id.
        /// </summary>
        [Route("api/questionbank/SubmitAutoQuestionBanks", Reply.Raw)]
        static object SubmitAutoQuestionBanks(Call call)
        {
            JToken body = call.Body;
            int order = 0;
            var questions = body["AutoQuestionBankItems"].Select(i =>
            {
                JObject q = ExerciseQuestion(BankQuestion(i["QuestionId"]) ?? throw new ApiError(HttpStatusCode.InternalServerError, "试题不存在"));
                q["Score"] = i["Score"];
                q["ShowOrder"] = ++order;
                return q;
            }).ToList();
            int taskType = (int)body["TaskType"], dirId = (int)body["DirId"], courseId = (int)body["CourseId"];
            var exercise = new JObject
            {
                ["CubeExerciseModel"] = new JObject
                {
                    ["Name"] = body["QuestionTitle"], ["TaskType"] = taskType, ["CubeCourseId"] = courseId, ["TimeLimit"] = body["TimeLimit"], ["IsAllowRedo"] = (int)body["AllowRedo"] == 1,
                    ["TimeToViewAnswer"] = body["ViewAnswer"], ["IsValidate"] = false, ["TotalScore"] = body["TotalScore"]
                },
                ["QuestionModels"] = new JArray(questions), ["CoursePackageDirId"] = dirId
            };
            int id = Server.Data.Add("classExercises", exercise);
            exercise["CubeExerciseModel"]["Id"] = id;
            if (dirId > 0)
                Server.Data.Add("classCourseTasks", new JObject { ["CoursePackageDirId"] = dirId, ["TaskId"] = id, ["Name"] = body["QuestionTitle"], ["TaskType"] = taskType, ["TaskStatus"] = 0, ["TimeLimit"] = body["TimeLimit"], ["OriginUrl"] = "", ["CreateDate"] = DateTime.Now });
            else
                id = (int)AddActivity(courseId, 3, id, (string)body["QuestionTitle"])["Id"];
            return Result(id);
        }
        #endregion

        #region 练习成绩
        static JObject Exercise(int id)
        {
            return All("classExercises").FirstOrDefault(e => (int)e["Id"] == id) ?? throw new ApiError(HttpStatusCode.InternalServerError, "练习不存在");
        }

        static List<JObject> Questions(JObject exercise)
        {
            return (exercise["QuestionModels"] ?? exercise["CubeExerciseModel"]["Questions"])?.OfType<JObject>().ToList() ?? new List<JObject>();
        }

        static List<JObject> Records(int exerciseId)
        {
            return All("classExerciseRecords").Where(r => (int)r["ExerciseId"] == exerciseId).ToList();
        }

        [Route("api/Exercises/GetCubeExerciseById", Reply.Base64)]
        static object GetCubeExerciseById(Call call)
        {
            return Exercise(call.IntArg("id"))["CubeExerciseModel"];
        }

        /// <summary>The students' records of an exercise (StudentScoreInfo), a page of them.</summary>
        [Route("api/Exercises/GetCubeExerciseUsersRecord", Reply.Base64)]
        static object GetCubeExerciseUsersRecord(Call call)
        {
            int exerciseId = call.IntArg("cubeExerciseId");
            var records = Records(exerciseId);
            return new
            {
                TotalCount = records.Count,
                Items = records.Skip(call.IntArg("pageIndex") * call.IntArg("pageSize")).Take(call.IntArg("pageSize")).Select(r => new
                {
                    Id = (int)r["Id"], cubeExerciseId = exerciseId, userId = (int)r["UserId"], UserName = NameOf((int)r["UserId"], r["UserName"]), StudentNumber = (string)User((int)r["UserId"])?["StudentNumber"],
                    Score = (double)r["Score"], IsSubmit = (bool)r["IsSubmit"], StartDate = r["StartDate"], EndDate = r["EndDate"], IsAllowRedo = (bool?)r["IsAllowRedo"] ?? false
                }).ToList()
            };
        }

        /// <summary>Each question's share of right answers among the records that hold it (Answers: one bool a question).</summary>
        [Route("api/Exercises/GetCubeExerciseAccuracyReport", Reply.Base64)]
        [Route("api/ExerciseReport/GetCubeExerciseAccuracyReport", Reply.Base64)]
        static object GetCubeExerciseAccuracyReport(Call call)
        {
            int exerciseId = call.IntArg("cubeExerciseId");
            var records = Records(exerciseId).Where(r => (bool)r["IsSubmit"]).ToList();
            return Questions(Exercise(exerciseId)).Select((q, i) =>
            {
                var answers = records.Select(r => r["Answers"]?.ElementAtOrDefault(i)).Where(a => a != null).ToList();
                return new { Title = (string)q["Name"], QuestionNumber = (i + 1).ToString(), Accuracy = answers.Count == 0 ? 0 : (double)answers.Count(a => (bool)a) / answers.Count };
            }).ToList();
        }

        /// <summary>How many handed-in records fall in each fifth of the exercise's full score.</summary>
        [Route("api/Exercises/GetExerciseScoreIntervalReport", Reply.Base64)]
        static object GetExerciseScoreIntervalReport(Call call)
        {
            int exerciseId = call.IntArg("cubeExerciseId");
            double total = Questions(Exercise(exerciseId)).Sum(q => (double)q["Score"]);
            var scores = Records(exerciseId).Where(r => (bool)r["IsSubmit"]).Select(r => (double)r["Score"]).ToList();
            var intervals = Enumerable.Range(0, 5).Select(i =>
            {
                double low = total * i / 5, high = total * (i + 1) / 5;
                return new { Title = low.ToString("0.#") + "-" + high.ToString("0.#"), Value = (double)scores.Count(s => s >= low && (s < high || (i == 4 && s <= high))) };
            }).ToList();
            return new { TotalScore = total, ExerciseScoreIntervals = intervals };
        }

        /// <summary>The questions of an exercise counted by their cognition level, with the share of right answers.</summary>
        [Route("api/QuestionBank/GetCognitions", Reply.Raw)]
        static object GetCognitions(Call call)
        {
            int exerciseId = call.IntArg("exerciseId");
            var records = Records(exerciseId).Where(r => (bool)r["IsSubmit"]).ToList();
            var questions = Questions(Exercise(exerciseId)).Select((q, i) => new { Cognition = (int?)BankQuestion(q["BankItemId"])?["Cognition"], Index = i }).Where(q => q.Cognition != null);
            return Result(questions.GroupBy(q => q.Cognition.Value).Select(g =>
            {
                var answers = records.SelectMany(r => g.Select(q => r["Answers"]?.ElementAtOrDefault(q.Index))).Where(a => a != null).ToList();
                return new { Cognition = g.Key, Count = g.Count(), rate = answers.Count == 0 ? 0 : (double)answers.Count(a => (bool)a) / answers.Count };
            }).ToList());
        }

        /// <summary>Whether every question of the exercise has a cognition level.</summary>
        [Route("api/QuestionBank/IsCompleteCognitions", Reply.Raw)]
        static object IsCompleteCognitions(Call call)
        {
            return Result(Questions(Exercise(call.IntArg("exerciseId"))).All(q => BankQuestion(q["BankItemId"])?["Cognition"] != null));
        }

        /// <summary>Lets the students (ResetEStuAnswertimesInput) answer the exercise once more.</summary>
        [Route("api/MyCourseGroupActivityV3/ResetEStuAnswertimes", Reply.Raw)]
        static object ResetEStuAnswertimes(Call call)
        {
            var users = call.Body["UserIds"].Values<long>().ToList();
            foreach (JObject record in Records((int)call.Body["ExerciseId"]).Where(r => users.Contains((long)r["UserId"])))
            {
                record["IsSubmit"] = false;
                record["IsAllowRedo"] = true;
            }
            return Result(null);
        }

        static object AnswerRecords(JObject exercise, JObject record, string userName)
        {
            int i = 0;
            return new
            {
                CubeExerciseName = (string)exercise["CubeExerciseModel"]["Name"], Score = record == null ? Questions(exercise).Sum(q => (decimal)q["Score"]) : (decimal)record["Score"],
                TimeLimit = (int?)exercise["CubeExerciseModel"]["TimeLimit"] ?? 0, UserName = userName,
                QuestionModels = Questions(exercise).Select(q => new
                {
                    Id = ++i, Name = (string)q["Name"], Pattern = (int)q["Pattern"], Score = (decimal)q["Score"], ShowOrder = i, Url = (string)q["Url"], JudgeAnswer = (bool?)q["JudgeAnswer"] ?? false,
                    IsRight = (bool?)record?["Answers"]?.ElementAtOrDefault(i - 1) ?? false,
                    Options = q["Options"]?.Select((o, n) => new { Id = n + 1, Name = (string)o["Name"], IsAnswer = (bool)o["IsAnswer"], ShowOrder = n + 1, Url = (string)o["Url"] }).ToList()
                }).ToList()
            };
        }

        /// <summary>An exercise's questions to preview: a shared course's task's, or one of the courses' exercises.</summary>
        [Route("api/exercises/CubeExercisePreView", Reply.Base64)]
        static object CubeExercisePreView(Call call)
        {
            return CloudLibraries.SharedExercise(call) ?? AnswerRecords(Exercise(call.IntArg("exerciseid")), null, "");
        }

        [Route("api/ExerciseReport/GetCubeExerciseUserRecords", Reply.Base64)]
        static object GetCubeExerciseUserRecords(Call call)
        {
            int exerciseId = call.IntArg("cubeExerciseId");
            return AnswerRecords(Exercise(exerciseId), Records(exerciseId).FirstOrDefault(r => (int)r["UserId"] == call.IntArg("userId")), call.Query["username"]);
        }

        /// <summary>An exercise's questions and options (RecordQuestionModel) for its Word export.</summary>
        [Route("api/exercises/ImportExerciseToWord", Reply.Raw)]
        static object ImportExerciseToWord(Call call)
        {
            JObject exercise = Exercise(call.IntArg("exerciseId"));
            int id = 0;
            return Result(new
            {
                Name = (string)exercise["CubeExerciseModel"]["Name"], TotalScore = Questions(exercise).Sum(q => (decimal)q["Score"]),
                Questions = Questions(exercise).Select(q => new
                {
                    QuesId = ++id, QuesTitle = (string)q["Name"], Score = (decimal)q["Score"], Order = id, QuesType = (int)q["Pattern"], JudgeAnswer = (bool?)q["JudgeAnswer"], Analysis = (string)q["Analysis"],
                    ImageUrlList = string.IsNullOrEmpty((string)q["Url"]) ? new string[0] : new[] { (string)q["Url"] },
                    QuesOptions = q["Options"]?.Select((o, n) => new { OptionId = id * 100 + n + 1, OptionTitle = (string)o["Name"], Order = n + 1, IsAnswer = (bool)o["IsAnswer"], ImageUrlList = string.IsNullOrEmpty((string)o["Url"]) ? new string[0] : new[] { (string)o["Url"] } }).ToList()
                }).ToList()
            });
        }
        #endregion

        #region 小组测评
        static JObject Training(int id)
        {
            return Find("classTrainings", id) ?? throw new ApiError(HttpStatusCode.InternalServerError, "小组测评不存在");
        }

        /// <summary>The course of a group training: that of its folder.</summary>
        static int CourseOfTraining(JObject training)
        {
            JObject dir = Find("classCourseDirs", (int)training["CoursePackageDirId"]);
            return dir == null ? (int?)training["CubeCourseId"] ?? 0 : (int)dir["CubeCourseId"];
        }

        static IEnumerable<JObject> GroupsOfTraining(JObject training)
        {
            int courseId = CourseOfTraining(training);
            return All("classCourseGroups").Where(g => (int)g["CubeCourseId"] == courseId);
        }

        static object UserOut(long id)
        {
            return new { Id = id, Name = NameOf(id) };
        }

        /// <summary>The groups of a training's course with their students and agent (CubeTrainingAgentModel).</summary>
        [Route("api/Cloud/GetTrainAgents", Reply.Base64)]
        static object GetTrainAgents(Call call)
        {
            JObject training = Training(call.IntArg("trainId"));
            var agents = training["Agents"] as JObject ?? new JObject();
            return GroupsOfTraining(training).Select(g => new
            {
                Id = (int)g["Id"], CubeTrainingId = (int)training["Id"], GroupId = (int)g["Id"], GroupName = (string)g["Title"],
                Users = g["Students"].Values<long>().Select(UserOut).ToList(), AgentUser = (long?)agents[g["Id"].ToString()] is long agent && agent > 0 ? UserOut(agent) : null
            }).ToList();
        }

        /// <summary>Each group's agent anew (UserId 0: none); answers how many groups were set.</summary>
        [Route("api/Cloud/UpdateTrainingAgent", Reply.Base64)]
        static object UpdateTrainingAgent(Call call)
        {
            int n = 0;
            foreach (JToken agent in call.Body)
            {
                JObject training = Training((int)agent["CubeTrainingId"]);
                var agents = training["Agents"] as JObject ?? (JObject)(training["Agents"] = new JObject());
                agents[agent["GroupId"].ToString()] = agent["UserId"];
                n++;
            }
            return n;
        }

        static List<JObject> Results(int trainingId, int groupId)
        {
            return All("classTrainingResults").Where(r => (int)r["CubeTrainingId"] == trainingId && (groupId == 0 || (int)r["GroupId"] == groupId)).ToList();
        }

        /// <summary>The scores of a group (CubeTrainingResultModel, one a student and item); they replace its earlier ones.</summary>
        [Route("api/Cloud/InsertTrainingResult", Reply.Base64)]
        static object InsertTrainingResult(Call call)
        {
            var stored = new List<JObject>();
            foreach (var group in call.Body.GroupBy(r => new { Training = (int)r["CubeTrainingId"], Group = (int)r["GroupId"] }))
            {
                foreach (JObject old in Results(group.Key.Training, group.Key.Group))
                    Server.Data.Add("classTrainingHistory", (JObject)old.DeepClone());
                Results(group.Key.Training, group.Key.Group).ForEach(r => r.Remove());
                foreach (JToken result in group)
                {
                    var row = (JObject)result.DeepClone();
                    row["CubeTrainingItemId"] = result["TrainingItem"]["Id"];
                    row.Remove("TrainingItem");
                    row["Time"] = DateTime.Now;
                    Server.Data.Add("classTrainingResults", row);
                    stored.Add(row);
                }
            }
            return stored;
        }

        [Route("api/Cloud/GetTrainingResult", Reply.Base64)]
        static object GetTrainingResult(Call call)
        {
            return Results(call.IntArg("trainingId"), call.IntArg("groupId"));
        }

        /// <summary>The scores a group had before they were last given anew.</summary>
        [Route("api/Cloud/GetHistoryTrainingResult", Reply.Base64)]
        static object GetHistoryTrainingResult(Call call)
        {
            return All("classTrainingHistory").Where(r => (int)r["CubeTrainingId"] == call.IntArg("trainingId") && (int)r["GroupId"] == call.IntArg("groupId")).ToList();
        }

        /// <summary>A student's total in a training: the sum of the student's item scores.</summary>
        static double Total(List<JObject> results, long userId)
        {
            return results.Where(r => (long)r["UserId"] == userId).Sum(r => (double)r["Score"]);
        }

        /// <summary>Each student of the training's groups with the total score (GroupExerciseUsersRecord).</summary>
        [Route("api/Cloud/GetCubeTrainingUsersRecord", Reply.Base64)]
        static object GetCubeTrainingUsersRecord(Call call)
        {
            JObject training = Training(call.IntArg("cubeTrainingId"));
            var results = Results((int)training["Id"], 0);
            return GroupsOfTraining(training).SelectMany(g => g["Students"].Values<long>().Select(s => new
            {
                CubeTrainingId = (int)training["Id"], GroupId = (int)g["Id"], GroupName = (string)g["Title"], userId = s, UserName = NameOf(s), StudentNumber = (string)User(s)?["StudentNumber"],
                Score = Total(results, s), IsSubmit = results.Any(r => (long)r["UserId"] == s)
            })).ToList();
        }

        /// <summary>Each group's score: the mean of its students' totals.</summary>
        [Route("api/Cloud/GetReportTrainingGroup", Reply.Base64)]
        static object GetReportTrainingGroup(Call call)
        {
            JObject training = Training(call.IntArg("cubeTrainingId"));
            var results = Results((int)training["Id"], 0);
            return new { Items = GroupsOfTraining(training).Select(g => new KeyValuePair<string, double>((string)g["Title"], g["Students"].Values<long>().Select(s => Total(results, s)).DefaultIfEmpty().Average())).ToList() };
        }

        /// <summary>Each scored item's share of the full score that the students got, in percent.</summary>
        [Route("api/Cloud/GetReportTrainingItem", Reply.Base64)]
        static object GetReportTrainingItem(Call call)
        {
            JObject training = Training(call.IntArg("cubeTrainingId"));
            var results = Results((int)training["Id"], 0);
            return new
            {
                Items = training["CubeTrainingList"].OfType<JObject>().Where(i => (float)i["Score"] > 0).Select(i =>
                {
                    var scores = results.Where(r => (int)r["CubeTrainingItemId"] == ((int?)i["Id"] ?? 0)).Select(r => (double)r["Score"]).ToList();
                    return new KeyValuePair<string, double>((string)i["Title"], scores.Count == 0 ? 0 : scores.Average() / (double)i["Score"] * 100);
                }).ToList()
            };
        }

        /// <summary>A group's (or a student's) scored items of a training (GroupExerciseRecords).</summary>
        [Route("api/Cloud/GetCubeTrainingGroupRecords", Reply.Base64)]
        static object GetCubeTrainingGroupRecords(Call call)
        {
            JObject training = Training(call.IntArg("cubeTrainingId"));
            int groupId = call.IntArg("groupId"), userId = call.IntArg("userId");
            var results = Results((int)training["Id"], groupId).Where(r => userId == 0 || (int)r["UserId"] == userId).ToList();
            var items = training["CubeTrainingList"].OfType<JObject>().Select(i =>
            {
                var own = results.Where(r => (int)r["CubeTrainingItemId"] == ((int?)i["Id"] ?? 0)).ToList();
                var item = (JObject)i.DeepClone();
                item["CubeTrainingId"] = training["Id"];
                item["GroupId"] = groupId;
                item["UserScore"] = own.Select(r => (double)r["Score"]).DefaultIfEmpty().Average();
                item["Remark"] = own.Select(r => (string)r["Remark"]).FirstOrDefault();
                item["Images"] = own.Select(r => (string)r["Images"]).FirstOrDefault();
                return item;
            }).ToList();
            return new { Id = (int)training["Id"], Title = (string)training["Title"], CubeCourseId = CourseOfTraining(training), TotalScore = items.Sum(i => (double)i["Score"]), UserScore = items.Sum(i => (double)i["UserScore"]), CubeTrainingList = items };
        }
        #endregion

        #region 实训任务
        static JObject PTTask(int id)
        {
            return Find("classPTTasks", id) ?? throw new ApiError(HttpStatusCode.InternalServerError, "实训任务不存在");
        }

        /// <summary>The training package that holds the section, refused unless the caller's school was granted it.</summary>
        static JObject PTPackageOf(Call call, int dirId)
        {
            return CloudLibraries.PTPackagesOf((int)call.User["EnterpriseId"]).FirstOrDefault(p => p["ptPackageDirs"].Any(d => (int)d["PTPackDirId"] == dirId))
                ?? throw new ApiError(HttpStatusCode.Forbidden, "没有该实训包的权限");
        }

        static JObject PackageDir(Call call, int dirId)
        {
            return PTPackageOf(call, dirId)["ptPackageDirs"].OfType<JObject>().First(d => (int)d["PTPackDirId"] == dirId);
        }

        /// <summary>
        /// A training task (CompletePTTaskInput), on a section of a package granted to the caller's school,
        /// and its activity; its groups are the course's groups,
        /// each split into workplaces of GroupLimitCount students. Answers its id.
        /// </summary>
        [Route("api/MyCourseGroupActivityV3/CreatePTTask", Reply.Raw)]
        static object CreatePTTask(Call call)
        {
            PTPackageOf(call, (int)call.Body["PTPackDirId"]);
            var task = (JObject)call.Body.DeepClone();
            task["CubeStatus"] = 0;
            int id = Server.Data.Add("classPTTasks", task);
            int courseId = (int)task["CourseId"], limit = Math.Max(1, (int)task["GroupLimitCount"]);
            var groups = All("classCourseGroups").Where(g => (int)g["CubeCourseId"] == courseId).Select(g => new { Title = (string)g["Title"], Students = g["Students"].Values<int>().ToList() }).ToList();
            var grouped = new HashSet<int>(groups.SelectMany(g => g.Students));
            var rest = Students(courseId).Where(s => !grouped.Contains(s)).ToList();
            if (rest.Count > 0)
                groups.Add(new { Title = "未分组", Students = rest });
            int n = 0;
            foreach (var group in groups)
                for (int i = 0; i < group.Students.Count; i += limit)
                    Server.Data.Add("classPTTaskGroups", new JObject { ["PTTaskId"] = id, ["Name"] = group.Title + (group.Students.Count > limit ? "-" + (i / limit + 1) : ""), ["PTWorkplaceId"] = ++n, ["Students"] = new JArray(group.Students.Skip(i).Take(limit)), ["PTScore"] = 0, ["PTComment"] = "" });
            AddActivity(courseId, 2, id, (string)task["Name"]);
            return Result(id);
        }

        [Route("api/MyCourseGroupActivityV3/GetPTTaskForEdit", Reply.Raw)]
        static object GetPTTaskForEdit(Call call)
        {
            JObject task = PTTask(call.IntArg("ptTaskId"));
            var edit = (JObject)task.DeepClone();
            edit["PTPackId"] = PTPackageOf(call, (int)task["PTPackDirId"])["Id"];
            return Result(edit);
        }

        /// <summary>The edited training task (CompleteUpdatePTTaskInput); answers its id.</summary>
        [Route("api/MyCourseGroupActivityV3/UpdatePTTask", Reply.Raw)]
        static object UpdatePTTask(Call call)
        {
            JObject task = PTTask((int)call.Body["PTTaskId"]);
            foreach (string name in new[] { "Name", "PTPackDirId", "PTPackDirName", "PTPackDirIntro", "GroupLimitCount", "PTReportRate", "PTProcessRate" })
                task[name] = call.Body[name];
            ActivityOf(2, (int)task["Id"])["Name"] = task["Name"];
            return Result((int)task["Id"]);
        }

        [Route("api/MyCourseGroupActivityV3/UpdatePTTaskEndDate", Reply.Raw)]
        static object UpdatePTTaskEndDate(Call call)
        {
            PTTask((int)call.Body["PTTaskId"])["EndDate"] = call.Body["EndDate"];
            return true;
        }

        /// <summary>The resources of the task's section, and which of them each student opened (ptResourceViews).</summary>
        [Route("api/MyCourseGroupActivityV3/GetPTTaskResDetail", Reply.Raw)]
        static object GetPTTaskResDetail(Call call)
        {
            JObject task = PTTask(call.IntArg("ptTaskId"));
            var resources = PackageDir(call, (int)task["PTPackDirId"])["PTDirRess"].OfType<JObject>().ToList();
            var views = All("ptResourceViews").Where(v => (int)v["PTTaskId"] == (int)task["Id"]).ToList();
            var students = Students((int)task["CourseId"]).ToList();
            return Result(new
            {
                PTPackDirName = (string)task["PTPackDirName"], PTPackDirIntro = (string)task["PTPackDirIntro"],
                PTTaskRess = resources.Select(r =>
                {
                    var row = (JObject)r.DeepClone();
                    int viewers = views.Where(v => (int?)v["PTResourceId"] == (int?)r["PTResourceId"]).Select(v => (int)v["UserId"]).Distinct().Count();
                    row["ViewCount"] = viewers;
                    row["ViewRate"] = students.Count == 0 ? 0 : (decimal)viewers / students.Count;
                    return row;
                }).ToList(),
                PTTaskStuViewDatas = resources.Where(r => (int?)r["PTResourceId"] != null).SelectMany(r => students.Select(s => new { PTResourceId = (int)r["PTResourceId"], UserId = s, UserName = NameOf(s), IsView = views.Any(v => (int)v["PTResourceId"] == (int)r["PTResourceId"] && (int)v["UserId"] == s) })).ToList()
            });
        }

        static JObject GroupOf(int ptTaskId, long userId)
        {
            return All("classPTTaskGroups").FirstOrDefault(g => (int)g["PTTaskId"] == ptTaskId && g["Students"].Values<long>().Contains(userId));
        }

        static JObject ScoreOf(int ptTaskId, long userId)
        {
            return All("classPTTaskScores").FirstOrDefault(s => (int)s["PTTaskId"] == ptTaskId && (long)s["UserId"] == userId);
        }

        static JObject ReportOf(int ptTaskId, long userId)
        {
            return All("classPTReportRecords").FirstOrDefault(r => (int)r["PTTaskId"] == ptTaskId && (long)r["UserId"] == userId);
        }

        /// <summary>The total: the training mark and the report's score, weighed by the task's rates.</summary>
        static decimal TotalScore(JObject task, long userId)
        {
            decimal process = (decimal?)ScoreOf((int)task["Id"], userId)?["PTScore"] ?? 0, report = (decimal?)ReportOf((int)task["Id"], userId)?["UserScore"] ?? 0;
            return process * (int)task["PTProcessRate"] / 100 + report * (int)task["PTReportRate"] / 100;
        }

        /// <summary>The task with each student's group, report state, mark and total (GetPTTaskStuResultOutput).</summary>
        [Route("api/MyCourseGroupActivityV3/GetPTTaskStuResult", Reply.Raw)]
        static object GetPTTaskStuResult(Call call)
        {
            JObject task = PTTask(call.IntArg("ptTaskId"));
            int id = (int)task["Id"];
            var result = (JObject)task.DeepClone();
            result["PTTaskId"] = id;
            result["PTTaskName"] = task["Name"];
            var students = Students((int)task["CourseId"]).ToList();
            result["StuCount"] = students.Count;
            result["PTTaskReportSubmitCount"] = students.Count(s => (bool?)ReportOf(id, s)?["IsSubmit"] == true);
            result["PTTaskCommentCount"] = students.Count(s => ScoreOf(id, s) != null);
            result["PTTaskStuDetails"] = JArray.FromObject(students.Select(s =>
            {
                JObject group = GroupOf(id, s), report = ReportOf(id, s);
                bool submitted = (bool?)report?["IsSubmit"] == true, graded = report?["Graded"] != null;
                return new
                {
                    UserId = s, UserName = NameOf(s), StudentNumber = (string)User(s)?["StudentNumber"], GroupName = (string)group?["Name"], Workplace = group == null ? null : "工位" + group["PTWorkplaceId"],
                    PTReportState = report == null ? 0 : !submitted ? 1 : graded ? 5 : 4, IsReportSubmit = submitted, IsTeachComment = ScoreOf(id, s) != null, IsSign = submitted || ScoreOf(id, s) != null, PTTotalScore = TotalScore(task, s)
                };
            }));
            return Result(result);
        }

        /// <summary>One student's result of the task (GetPTTaskStuResultReportOutput).</summary>
        [Route("api/MyCourseGroupActivityV3/GetPTTaskStuResultReport", Reply.Raw)]
        static object GetPTTaskStuResultReport(Call call)
        {
            JObject task = PTTask(call.IntArg("ptTaskId"));
            long stuId = call.IntArg("stuId");
            JObject group = GroupOf((int)task["Id"], stuId), score = ScoreOf((int)task["Id"], stuId), report = ReportOf((int)task["Id"], stuId);
            int? reportId = PackageDir(call, (int)task["PTPackDirId"])["PTDirRess"].Select(r => (int?)r["PTReportId"]).FirstOrDefault(r => r != null);
            return Result(new
            {
                StuId = stuId, StuName = NameOf(stuId), StudentNumber = (string)User(stuId)?["StudentNumber"], PTTaskGroupId = (int?)group?["Id"], PTTaskGroupName = (string)group?["Name"],
                PTWorkplaceId = (int?)group?["PTWorkplaceId"], PTWorkplaceName = group == null ? null : "工位" + group["PTWorkplaceId"], PTScore = (decimal?)score?["PTScore"] ?? 0, PTComment = (string)score?["PTComment"],
                PTReportId = reportId, PTReportScore = (decimal?)report?["UserScore"] ?? 0, PTTotalScore = TotalScore(task, stuId), StartTime = report?["StartTime"], EndTime = report?["EndTime"],
                PTReportUserImgs = new string[0], PTTaskVideos = group?["Videos"] ?? new JArray()
            });
        }

        /// <summary>A student's report: the report's questions (ptReports) with the student's answers.</summary>
        [Route("api/MyCourseGroupActivityV3/GetPTTaskReportUserRecords", Reply.Raw)]
        static object GetPTTaskReportUserRecords(Call call)
        {
            JObject report = Need("ptReports", call.IntArg("reportId"));
            JObject record = ReportOf(call.IntArg("ptTaskId"), call.IntArg("userId"));
            return Result(new
            {
                Id = (int)report["Id"], Name = (string)report["Name"], TotalScore = report["Questions"].Sum(q => (decimal)q["Score"]), UserScore = (decimal?)record?["UserScore"] ?? 0,
                IsSubmit = (bool?)record?["IsSubmit"] ?? false, Questions = report["Questions"].Select(q =>
                {
                    var question = (JObject)q.DeepClone();
                    JToken answer = record?["Answers"]?[q["Id"].ToString()];
                    if (answer != null)
                        foreach (var property in ((JObject)answer).Properties())
                            question[property.Name] = property.Value;
                    return question;
                }).ToList()
            });
        }

        [Route("api/MyCourseGroupActivityV3/GetPTTaskCommentTemp", Reply.Raw)]
        static object GetPTTaskCommentTemp(Call call)
        {
            var own = All("classPTTaskScores").Where(s => (int?)s["CommentUserId"] == (int)call.User["UserId"]).Select(s => (string)s["PTComment"]);
            return Result(Server.Data.List("commentTemplates").Values<string>().Concat(own).Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList());
        }

        static void Mark(Call call, int ptTaskId, long userId, decimal score, string comment)
        {
            JObject stored = ScoreOf(ptTaskId, userId);
            if (stored == null)
                Server.Data.Add("classPTTaskScores", stored = new JObject { ["PTTaskId"] = ptTaskId, ["UserId"] = userId });
            stored["PTScore"] = score;
            stored["PTComment"] = comment;
            stored["CommentUserId"] = call.User["UserId"];
        }

        /// <summary>A student's training mark (StuEvaluateInput); answers the student's new total.</summary>
        [Route("api/MyCourseGroupActivityV3/StuEvaluate", Reply.Raw)]
        static object StuEvaluate(Call call)
        {
            JObject task = PTTask((int)call.Body["PTTaskId"]);
            long stuId = (long)call.Body["StuId"];
            Mark(call, (int)task["Id"], stuId, (decimal)call.Body["PTScore"], (string)call.Body["PTComment"]);
            return Result((double)TotalScore(task, stuId));
        }

        /// <summary>The teacher's grading of a student's report (SubmitPTTaskReportModel).</summary>
        [Route("api/MyCourseGroupActivityV3/CommentPTTaskReport", Reply.Raw)]
        static object CommentPTTaskReport(Call call)
        {
            int ptTaskId = (int)call.Body["PTTaskId"];
            long userId = (long)call.Body["UserId"];
            JObject record = ReportOf(ptTaskId, userId);
            if (record == null)
                Server.Data.Add("classPTReportRecords", record = new JObject { ["PTTaskId"] = ptTaskId, ["UserId"] = userId, ["IsSubmit"] = call.Body["IsSubmit"] });
            record["ReportId"] = call.Body["PTReportId"];
            record["UserScore"] = call.Body["UserScore"];
            record["Graded"] = DateTime.Now;
            return Result(true);
        }

        [Route("api/MyCourseGroupActivityV3/GetPTTaskGroups", Reply.Raw)]
        static object GetPTTaskGroups(Call call)
        {
            return Result(All("classPTTaskGroups").Where(g => (int)g["PTTaskId"] == call.IntArg("ptTaskId")).Select(g => new { Id = (int)g["Id"], Name = (string)g["Name"], PTWorkplaceId = (int?)g["PTWorkplaceId"] }).ToList());
        }

        /// <summary>A group's mark, comment, videos and students (GetGroupEvaluateItemOutput).</summary>
        [Route("api/MyCourseGroupActivityV3/GroupEvaluateItem", Reply.Raw)]
        static object GroupEvaluateItem(Call call)
        {
            JObject group = Need("classPTTaskGroups", call.IntArg("ptTaskGroupId"));
            JObject task = PTTask((int)group["PTTaskId"]);
            return Result(new
            {
                PTTaskGroupId = (int)group["Id"], PTScore = (decimal)group["PTScore"], PTComment = (string)group["PTComment"], Videos = group["Videos"] ?? new JArray(),
                TaskStuInfoes = group["Students"].Values<long>().Select(s =>
                {
                    decimal score = (decimal?)ScoreOf((int)task["Id"], s)?["PTScore"] ?? 0;
                    return new { StuId = s, StuName = NameOf(s), PTScore = score, PTProcessS = score.ToString("0.0"), PTReportScore = (decimal?)ReportOf((int)task["Id"], s)?["UserScore"] ?? 0, PTTotalScore = TotalScore(task, s), IsSign = ScoreOf((int)task["Id"], s) != null };
                }).ToList()
            });
        }

        /// <summary>A group's mark and comment (GroupEvaluateInput), given to each of its students.</summary>
        [Route("api/MyCourseGroupActivityV3/GroupEvaluate", Reply.Raw)]
        static object GroupEvaluate(Call call)
        {
            JObject group = Need("classPTTaskGroups", (int)call.Body["PTTaskGroupId"]);
            decimal score = (decimal)call.Body["PTScore"];
            string comment = (string)call.Body["PTComment"];
            group["PTScore"] = score;
            group["PTComment"] = comment;
            foreach (long student in group["Students"].Values<long>())
                Mark(call, (int)group["PTTaskId"], student, score, comment);
            return Result(null);
        }
        #endregion
    }
}
