/*
 * Exercises the client's core classes for login, courses, tasks, student records, resources and
 * billing against the platform server. Each call authenticates with the token held in
 * Globals.LoginUser, so switching users between calls changes whose data is read or written. The
 * effect of each write is checked by reading it back, either through the client or straight from
 * PlatformServer.Server.Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.Tests.Communication;
using Xunit;

namespace veldaza.Tests.Core
{
    /// <summary>
    /// The training centre's API client (005) against the platform stand-in: NewUrl and Url of
    /// App.config point at it, and Globals.LoginUser carries the token as 009 sets it.
    /// </summary>
    [Collection("Platform")]
    public class ApiDataTests
    {
        const string Student = "student01", StudentPassword = "Learn#2024";

        /// <summary>
        /// Stores the login in Globals.LoginUser and returns it, so later core calls in the test
        /// act as this user.
        /// </summary>
        static UserModel LogIn(string user, string password)
        {
            return Globals.LoginUser = new LoginCore().NormalLogin(user, password);
        }

        [Fact]
        public void QRCodeLoginWaitsForTheScanThenSignsTheScannerIn()
        {
            var core = new LoginCore();
            string code = core.QRCodeToken();
            // The token text may have text before its JSON object, so parsing starts at the first
            // brace; the connectionid ties the later scan to this login.
            string connectionId = (string)JObject.Parse(code.Substring(code.IndexOf('{')))["connectionid"];
            // Before any scan, QRCodeLogin returns a user with no name rather than null.
            Assert.Null(core.QRCodeLogin(connectionId).Name);

            // The phone app, signed in as the student, confirms the scanned code.
            using (var phone = new WebClient())
            {
                // The scan carries the student's own bearer token, so the next QRCodeLogin signs
                // in as that student.
                phone.Headers[HttpRequestHeader.Authorization] = "bearer " + core.NormalLogin(Student, StudentPassword).Token;
                phone.UploadString(Globals.NewUrl + "VirAccount/ScanQRCode?ConnectionId=" + connectionId, "");
            }
            Globals.LoginUser = core.QRCodeLogin(connectionId);
            Assert.Equal("张同学", Globals.LoginUser.Name);
            // The token it brings opens the student's courses.
            Assert.Contains(new CourseCore().GetVirCourses(), c => c.Id == 1);
        }

        [Fact]
        public void CourseProjectIsCreatedListedAndDeletedAndACourseDeleted()
        {
            var core = new CourseCore();
            // With no login, GetVirCourses yields an empty list rather than failing.
            Globals.LoginUser = null;
            Assert.Empty(core.GetVirCourses());

            LogIn(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
            Assert.Contains(core.GetVirCourses(), c => c.Id == 2 && c.Title == "数控车床操作实训");
            CourseItem item = core.CreateOrUpdateVirCourseProject(new CreateOrUpdateVirCourseProjectPost { CourseId = 2, Name = "车床对刀" });
            Assert.Contains(core.GetVirCourseProject(2), p => p.Id == item.Id && p.Name == "车床对刀");

            // Deletion reports through a bool: the first delete succeeds and a second delete of
            // the same id returns false.
            Assert.True(core.DeleteVirCourseProject(item.Id));
            Assert.DoesNotContain(core.GetVirCourseProject(2), p => p.Id == item.Id);
            Assert.False(core.DeleteVirCourseProject(item.Id));

            // DelCourse removes course 2 from later listings.
            Assert.True(core.DelCourse(2));
            Assert.DoesNotContain(core.GetVirCourses(), c => c.Id == 2);
        }

        [Fact]
        public void CreatedTasksAreListedUnderTheirProject()
        {
            LogIn(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
            var core = new TaskCore();
            List<TaskModel> created = core.CreateVirTask(new CreateVirTaskParam
            {
                CourseId = 1, ProjectId = 1, TaskType = 1, ToolCode = "ENGINE01",
                Tasklist = new List<TaskInputItem> { new TaskInputItem { TaskCode = "T101", Title = "拆卸火花塞" }, new TaskInputItem { TaskCode = "T102", Title = "拆卸进气歧管" } }
            });
            // Created tasks come back in the order of Tasklist.
            Assert.Equal(new[] { "拆卸火花塞", "拆卸进气歧管" }, created.Select(t => t.Title));

            List<TaskModel> listed = core.GetVirTaskExcs("1");
            // The listing for course "1" carries TaskCode and ToolCode as UnityTaskCode and
            // UnityToolCode.
            Assert.Contains(listed, t => t.Id == created[0].Id && t.UnityTaskCode == "T101" && t.UnityToolCode == "ENGINE01");
            Assert.Contains(listed, t => t.Id == created[1].Id);
        }

        [Fact]
        public void StudentRecordWithAStepIsSubmittedAndReadBack()
        {
            LogIn(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
            // The teacher first publishes an exercise for tool task 1, so the student has one to
            // attempt.
            Assert.True(new TaskCore().CreateVirToolExercise(new CreateVirToolExerciseParam { VirToolTaskId = 1, TaskType = 1, DetailContent = "[]" }));

            LogIn(Student, StudentPassword);
            var student = new StudentCore();
            Assert.Contains(student.GetCourseExercise_Stu("1"), t => t.Id == 1);
            // CreateStuRecord returns the new record id as a string.
            int recordId = int.Parse(student.CreateStuRecord(1, 1));
            var step = new CreateStuStep_StuItem { StepInfo = "拆下气缸盖螺栓", Score = 10, FullScore = 10, IsStandard = true };
            Assert.True(student.CreateStuStep(new CreateStuStep_StuPost { RecordId = recordId, Step = step }));
            // A step posted for a record id that does not exist is refused with false.
            Assert.False(student.CreateStuStep(new CreateStuStep_StuPost { RecordId = recordId + 1000, Step = step }));
            Assert.True(student.SubStuRecord(new SubStuRecord_StuPost { Id = recordId, TotalScore = 85, ComplianceRate = 0.9, OperateTime = 300, RadarMap = "[]" }));

            var results = new ResultCore();
            // The submitted record appears among task 1's records, with the task title and student
            // name filled in by the server.
            RecordItemModel record = Assert.Single(results.GetVirExecRecord("1"), r => r.Id == recordId);
            Assert.Equal("拆卸气缸盖", record.TaskTitle);
            Assert.Equal("张同学", record.Name);
            Assert.Equal(85, record.Score);
            Assert.Equal(300, record.OperateTime);
            Assert.Single(results.GetVirExecRecordStep(recordId.ToString()));
            Assert.Contains(results.GetExecAnalysis_Stu("1"), r => r.Id == recordId && r.Score == 85);
            // The ComplianceRate of 0.9 submitted above comes back unchanged in the per-task
            // analysis.
            RecordCollectionModel rate = Assert.Single(results.AnalysisRateScoreExec("1"), s => s.TaskId == 1);
            Assert.Equal(0.9, rate.ComplianceRate);
        }

        [Fact]
        public void FeedbackReachesThePlatform()
        {
            new LoginCore().FeedBack("13800000000", "希望增加夜间模式");
            // The feedback is looked up in the server's stored list rather than through the
            // client.
            Assert.Contains(PlatformServer.Server.Data.List("feedback"), f => (string)f["Content"] == "希望增加夜间模式" && (string)f["Contact"] == "13800000000");
        }

        [Fact]
        public void ResourceCoreListsTheBoxesOfThisMachine()
        {
            // The boxes are listed for this machine's MAC address, so it is set before the call.
            Globals.LocalMacAddress = "00-1A-2B-3C-4D-5E";
            UserVbDes box = Assert.Single(new ResourceCore().GetNetSources());
            Assert.Equal("ENGINE01", box.vbCode);
            Assert.Equal("发动机实验箱", box.vbName);
            Assert.Equal("1.0.0", box.vbVer);

            // InitScreeningData fills the static CacheCore lists, each with two entries here.
            new ResourceCore().InitScreeningData();
            Assert.Equal(2, CacheCore.Pros.Count);
            Assert.Equal(2, CacheCore.Types.Count);
            Assert.Equal(2, CacheCore.Syss.Count);
        }

        [Fact]
        public void UserAuthorisationIsRefused()
        {
            // An empty AuthUser is refused with false rather than an exception.
            Assert.False(new BillCore().PostUserAuth(new AuthUser()));
        }
    }
}
