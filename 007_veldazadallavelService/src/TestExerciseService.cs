/*
 * Collects the calls a test-exercise screen uses: activity listing and lifecycle, previews,
 * per-question and per-student statistics, answer records, QR codes, and in-course start and stop.
 * Many methods only forward their arguments to a TeachingActivityService held per instance. The
 * others start a task and call HttpRequestMethod.Connection with an endpoint name and either a
 * string array or a TaskOperationModel. Acceptance depends on the reply's shape: a
 * ResultResponseModel needs Success, a bare object must be non-null, an int must be above zero,
 * and a string must contain non-whitespace text. Exceptions inside those tasks are reported
 * through errorCallback instead of being thrown.
 */
using veldaza.dallavel.Communication;
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.TeachingActivity;
using veldaza.dallavel.Model.Course.TeachingActivity.TestExercise;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class TestExerciseService
    {
        /// <summary>
        /// One helper per TestExerciseService instance. GetEducationActivityPage, the publish, stop
        /// and delete methods, GetActivitySubCount, GetCubeExercisePreView, GetActivityRateDetail,
        /// GetActivityOptionStus and GenerateScanCodeActivity all route through it.
        /// </summary>
        TeachingActivityService teachingActivityService = new TeachingActivityService();

        /// <summary>
        /// 获取习题列表
        /// </summary>
        /// <param name="courseID"> 课群ID</param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetEducationActivityPage(string courseID, ActivityTypeEnum activityType, Action<List<EducationActivityModel>> successCallback, Action<string> errorCallback = null)
        {
            // The caller's activityType is forwarded as given; nothing here restricts it to
            // exercises.
            teachingActivityService.GetEducationActivityPage(courseID, activityType, successCallback, errorCallback);
        }


        /// <summary>
        /// 发布习题
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void PublishActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.PublishActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 结束习题
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void StopActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.StopActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 删除习题
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void DeleteActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.DeleteActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 课群/课存活动的习题答题情况详情
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="exerciseId"></param>
        /// <param name="isInCourse"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivitySubCount(string activityId, string exerciseId,
            bool isInCourse, Action<GetActivitySubCountOutput> successCallback, Action<string> errorCallback = null)
        {
            // How isInCourse changes the request is decided in TeachingActivityService; this class
            // only passes the bool along.
            teachingActivityService.GetActivitySubCount(activityId, exerciseId, isInCourse, successCallback, errorCallback);
        }
        /// <summary>
        /// 预览练习册
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetCubeExercisePreView(string id,Action<ExerciseAnswerRecords> successCallback, Action<string> errorCallback = null)
        {
            teachingActivityService.GetCubeExercisePreView(id, successCallback, errorCallback);
        }

        /// <summary>
        /// 获取题目的人员答题正确率详情
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="questionId">题目ID</param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivityRateDetail(string exerciseId, string questionId, Action<GetActivityScoreReportOutput> successCallback, Action<string> errorCallback = null)
        {
            teachingActivityService.GetActivityRateDetail(exerciseId, questionId, successCallback, errorCallback);
        }


        /// <summary>
        /// 题目选项的选择人数及人员
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="questionId"></param>
        /// <param name="optionId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivityOptionStus(string exerciseId, string questionId, string optionId, Action<List<SubStu>> successCallback, Action<string> errorCallback = null)
        {
            // All three ids go through together, and the resulting SubStu list reaches the caller
            // without any filtering here.
            teachingActivityService.GetActivityOptionStus(exerciseId, questionId, optionId, successCallback, errorCallback);
        }


        /// <summary>
        /// 获取练习按人统计分数
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivityUserRateList(string exerciseId, Action<List<GetActivityCorrectRateByStuOutput>> successCallback, Action<string> errorCallback = null)
        {
            // The Task is not returned, so callers cannot await or cancel it and must rely on the
            // callbacks, which run inside the task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The list arrives wrapped in ResultResponseModel. When Success is set, the
                    // inner list is forwarded as is, even if it is empty or null.
                    ResultResponseModel<List<GetActivityCorrectRateByStuOutput>> result = HttpRequestMethod.Connection<ResultResponseModel<List<GetActivityCorrectRateByStuOutput>>>("GetActivityUserRateList", new string[] { exerciseId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        // No server error detail is added to this message, unlike
                        // HomeWorkService.GetTaskDetail.
                        errorCallback?.Invoke("获取练习按人统计分数失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        /// <summary>
        /// 各题目的正确率
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivityCorrectRate(string exerciseId, Action<List<GetActivityCorrectRateOutput>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same envelope check as GetActivityUserRateList but against the per-question
                    // endpoint. The caller receives whatever list of GetActivityCorrectRateOutput
                    // the server returns.
                    ResultResponseModel<List<GetActivityCorrectRateOutput>> result = HttpRequestMethod.Connection<ResultResponseModel<List<GetActivityCorrectRateOutput>>>("GetActivityCorrectRate", new string[] { exerciseId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取各题目的正确率失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }


        /// <summary>
        /// 学生答题详情预览
        /// </summary>
        /// <param name="diffType">判断练习册是否展示答案 0：展示 </param>
        /// <param name="exerciseId"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="EnterpriseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetCubeExerciseUserRecords(int diffType, string exerciseId, string userId, string userName, string EnterpriseId, Action<ExerciseAnswerRecords> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // URL starts empty, but both branches below overwrite it before the request is
                    // sent.
                    string URL = "";
                    string[] condition;
                    // Only 0 selects the newer endpoint, which per the parameter note shows
                    // answers. Any other diffType, for example 1 or -1, falls to the else branch.
                    if (diffType == 0)
                    {
                        URL = "GetCubeExerciseUserRecordsNew";
                        // Five positional values in this order: exercise id, user id, user name,
                        // the literal "false", then enterprise id.
                        condition = new string[] { exerciseId, userId, userName, "false", EnterpriseId };
                    }
                    else
                    { 
                         URL = "GetCubeExerciseUserRecords";
                         // Three values in a different order, with the literal "false" between
                         // exercise id and user id. userName and EnterpriseId are not sent at all
                         // on this path.
                         condition = new string[] { exerciseId, "false", userId };
                    }
                    // Both endpoints are read into the same ExerciseAnswerRecords type. Null is
                    // the only failure test, since there is no Success envelope.
                    ExerciseAnswerRecords result = HttpRequestMethod.Connection<ExerciseAnswerRecords>(URL, condition);
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("学生答题详情预览失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// 课群内测试练习详情
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="taskType">1测试，2小组测评</param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetEducationActivityPageItem(string exerciseId, string taskType, Action<EducationActivityModel> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same request and checks as
                    // GroupAssessmentService.GetEducationActivityPageItem: exercise id then
                    // taskType, accepted only when the envelope reports Success.
                    ResultResponseModel<EducationActivityModel> result = HttpRequestMethod.Connection<ResultResponseModel<EducationActivityModel>>("GetEducationActivityPageItem", new string[] { exerciseId, taskType });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课群内测试练习详情失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// 获取课群内测试练习二维码(测试练习和课存活动)
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="activityType"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GenerateScanCodeActivity(string activityId, string activityType, Action<string> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            // Unlike GenerateScanCode below, this variant hands activityId and activityType to
            // TeachingActivityService and does not call the endpoint itself.
            teachingActivityService.GenerateScanCodeActivity(activityId, activityType, successCallback, errorCallback, logArgs);
        }


        /// <summary>
        /// 练习的提交、未提交学生详情
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="courseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivitySubDetail(string exerciseId, string courseId, Action<GetActivitySubDetailOutput> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same argument order as HomeWorkService.GetTaskSubDetail (exercise id, then
                    // course id) but a different endpoint name. The failure text likewise carries
                    // no server detail.
                    ResultResponseModel<GetActivitySubDetailOutput> result = HttpRequestMethod.Connection<ResultResponseModel<GetActivitySubDetailOutput>>("GetActivitySubDetail", new string[] { exerciseId, courseId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("测试练习的提交、未提交学生详情");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// 发布课群内测试练习
        /// </summary>
        /// <param name="model"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void PublishInCourseActivity(TaskOperationModel model, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Sends the whole model along with logArgs, which may be null because it
                    // defaults to null.
                    int result = HttpRequestMethod.Connection<int>("StartTaskInProject", model, logArgs);
                    // Positive-integer test: a reply of 2 goes to successCallback as 2, while 0
                    // goes to errorCallback with fixed text and the number is dropped.
                    if (result > 0)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("发布课群内测试练习失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        /// <summary>
        /// 结束课群内测试练习
        /// </summary>
        /// <param name="model"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void StopInCourseActivity(TaskOperationModel model, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Stop counterpart of PublishInCourseActivity; only the endpoint name and
                    // error text differ.
                    int result = HttpRequestMethod.Connection<int>("CloseTaskInProject", model, logArgs);
                    if (result > 0)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("结束课群内测试练习失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }


        /// <summary>
        /// 获取课群内测试练习二维码
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="TaskType"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void GenerateScanCode(string TaskId, string TaskType, Action<string> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Read as a string here, whereas GroupAssessmentService reads the same
                    // endpoint name as an int.
                    string result = HttpRequestMethod.Connection<string>("GenerateScanCode", new string[] { TaskId, TaskType }, logArgs);
                    // IsNullOrWhiteSpace rejects null, "" and whitespace-only replies such as "
                    // ", so successCallback receives only text with at least one non-whitespace
                    // character.
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课群内测试练习二维码失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }




    }
}
