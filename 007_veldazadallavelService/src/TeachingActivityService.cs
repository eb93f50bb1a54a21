/*
 * Manages teaching activities through the remote service. It lists a course's activities by type;
 * publishes, stops and deletes one by ID; reads submission counts, previews, per-option answer
 * counts and the students who chose an option; and requests a scan code. Each method starts a
 * task, calls HttpRequestMethod.Connection with an operation name and a string array, and answers
 * through callbacks. Replies come in three shapes: raw objects checked for null, ints checked for
 * being positive, and ResultResponseModel wrappers checked for Success.
 */
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.TeachingActivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using veldaza.dallavel.Communication;
using LogArgs = veldaza.dallavel.Communication.LogArgs;

namespace veldaza.dallavel.Service
{
    public class TeachingActivityService
    {
        public void GetEducationActivityPage(string courseID, ActivityTypeEnum activityType,Action<List<EducationActivityModel>> successCallback, Action<string> errorCallback = null)
        {
            // Returns before the request finishes; results reach the caller only through callbacks
            // that run inside the started task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The arguments are the course ID, the activity type as integer text, then the
                    // fixed strings "0" and "99", which callers cannot change.
                    var response = HttpRequestMethod.Connection<ResultResponseModel<GetEducationActivityPageOutputModel>>("GetEducationActivityPage", new string[] { courseID , ((int)activityType).ToString(), "0", "99" });
                    if (response != null && response.Success)
                    {
                        // Only the Models list inside Result is passed on. If Success is set but
                        // Result is null, the member access throws, and errorCallback receives
                        // that exception's message instead.
                        successCallback?.Invoke(response.Result.Models);
                    }
                    else
                    {
                        // The server's error text is appended when present. With a null reply or a
                        // null Error, the ?. chain yields null and the message ends after the
                        // colon.
                        errorCallback?.Invoke("获取教学活动失败:"+response?.Error?.Message);
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown by successCallback is also caught here and turned into a
                    // call to errorCallback.
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void PublishActivity(string id, Action<int> successCallback, Action<string> errorCallback = null,LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<int>("PublishActivity", new string[] { id }, logArgs);
                    // PublishActivity, StopActivity and DeleteActivity share one rule: an int
                    // reply above zero is success. For example, 1 reaches successCallback and 0
                    // produces the fixed message.
                    if (response > 0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("发布教学活动失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        public void StopActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<int>("StopActivity", new string[] { id }, logArgs);
                    if (response > 0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("结束教学活动失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        public void DeleteActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same positive-int test as PublishActivity; logArgs is forwarded unchanged.
                    var response = HttpRequestMethod.Connection<int>("DeleteActivity", new string[] { id }, logArgs);
                    if (response > 0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("删除教学活动失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        /// <summary>
        /// activityId, exerciseId and isInCourse are sent as three positional strings.
        /// </summary>
        public void GetActivitySubCount(string activityId, string exerciseId,bool isInCourse, Action<GetActivitySubCountOutput> successCallback,Action <string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // isInCourse is sent via bool.ToString(), so the server receives "True" or
                    // "False" with a capital first letter.
                    var response = HttpRequestMethod.Connection<ResultResponseModel<GetActivitySubCountOutput>>("GetActivitySubCount", new string[] { activityId, exerciseId, isInCourse.ToString() });
                    // Success alone decides the outcome; a Success reply with a null Result is
                    // passed to successCallback as null.
                    if (response != null && response.Success)
                    {
                        successCallback?.Invoke(response.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取教学活动的提交数、未提交数失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        public void GetCubeExercisePreView(string id, Action<ExerciseAnswerRecords> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The operation name sent is CubeExercisePreView, without the Get prefix, and
                    // the reply is not wrapped, so only null fails.
                    var response = HttpRequestMethod.Connection<ExerciseAnswerRecords>("CubeExercisePreView", new string[] { id});
                    if (response!=null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取测试练习、投票问卷预览失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        public void GetActivityRateDetail(string exerciseId,string questionId, Action<GetActivityScoreReportOutput> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // exerciseId and questionId are sent in that order inside the array.
                    var response = HttpRequestMethod.Connection<ResultResponseModel<GetActivityScoreReportOutput>>("GetActivityRateDetail", new string[] { exerciseId,questionId });
                    if (response != null && response.Success)
                    {
                        successCallback?.Invoke(response.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取单题各选项选择人数失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        public void GetActivityOptionStus(string exerciseId, string questionId,string optionId, Action<List<SubStu>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<ResultResponseModel<List<SubStu>>>("GetActivityOptionStus", new string[] { exerciseId, questionId, optionId });
                    // As with GetActivityRateDetail, only the Success flag is checked, so the
                    // student list given to successCallback may be null.
                    if (response != null && response.Success )
                    {
                        successCallback?.Invoke(response.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取题目选项人数详情失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        public void GenerateScanCodeActivity(string activityId,string activityType, Action<string> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // activityType is already a string here, unlike the enum taken by
                    // GetEducationActivityPage, and is sent as given.
                    var response = HttpRequestMethod.Connection<string>("GenerateScanCodeActivity", new string[] { activityId,activityType }, logArgs);
                    // IsNullOrWhiteSpace rejects null, empty and whitespace-only replies, so "  "
                    // goes to errorCallback.
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取教学活动二维码失败");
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
