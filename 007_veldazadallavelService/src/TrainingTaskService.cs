/*
 * Gives callers access to training-task data and to teaching-activity operations. Listing,
 * publishing, stopping and deleting activities are handed unchanged to a TeachingActivityService
 * that each instance creates for itself. Every other method queues one remote request on a
 * background task and returns at once. A reply counts as success only when it is non-null and its
 * Success flag is set; in that case its Result goes to successCallback. Otherwise errorCallback
 * receives a fixed prefix joined to the server's error message, and any exception raises
 * errorCallback with the exception's message.
 */
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.Doubt;
using veldaza.dallavel.Model.Course.TeachingActivity;
using veldaza.dallavel.Model.Course.TeachingActivity.TrainingTask;
using veldaza.dallavel.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class TrainingTaskService
    {


        /// <summary>
        /// Created once per instance and used only for forwarding. This class adds nothing to the
        /// forwarded calls.
        /// </summary>
        private TeachingActivityService teachingActivityService = new TeachingActivityService();

        /// <summary>
        /// 根据课程ID获取某种类型的教学活动列表
        /// </summary>
        public void GetEducationActivityPage(string courseID, ActivityTypeEnum activityType, Action<List<EducationActivityModel>> successCallback, Action<string> errorCallback = null)
        {
            // Callbacks are passed through untouched, so threading and error reporting follow
            // whatever TeachingActivityService does.
            teachingActivityService.GetEducationActivityPage(courseID, activityType, successCallback, errorCallback);
        }


        /// <summary>
        /// 获取实训任务学生部分实训结果
        /// </summary>
        /// <param name="ptTaskId">实训任务Id</param>
        /// <param name="successCallback">成功回调方法</param>
        /// <param name="errorCallback">失败回调方法</param>
        public void GetPTTaskStuResult(string ptTaskId, Action<GetPTTaskStuResultOutput> successCallback, Action<string> errorCallback = null)
        {
            // Callbacks run on a thread-pool thread, not the caller's thread, so callers that
            // update UI state need to marshal back themselves.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The task id is the only request argument.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<GetPTTaskStuResultOutput>>("GetPTTaskStuResult", new string[] { ptTaskId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        // When the reply is null, result?.Error?.Message is null and the
                        // concatenation yields just the prefix. A reply with Success false but no
                        // Error also yields only the prefix.
                        errorCallback?.Invoke("获取实训任务学生详情失败:" + result?.Error?.Message);
                    }
                }
                catch (Exception exception)
                {
                    // This also catches exceptions thrown inside successCallback, which are then
                    // reported as a failure after success was already signalled.
                    errorCallback?.Invoke(exception.Message);
                }
            });

        }


        /// <summary>
        /// 发布教学活动
        /// </summary>
        public void PublishActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            // logArgs is forwarded as given, including when it is null.
            teachingActivityService.PublishActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 停止活动
        /// </summary>
        public void StopActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.StopActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 删除教学活动
        /// </summary>
        /// <param name="id">活动ID</param>
        public void DeleteActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.DeleteActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 获取实训任务学生各种评价实训结果
        /// </summary>
        /// <param name="ptTaskId">实训任务Id</param>
        /// <param name="studId">学生Id</param>
        /// <param name="successCallback">成功回调方法</param>
        /// <param name="errorCallback">失败回调方法</param>
        public void GetPTTaskStuResultReport(string ptTaskId, string studId, Action<PTTaskStuCommentVideoModel> successCallback, Action<string> errorCallback = null)
        {

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Arguments are sent in the order task id, then student id.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<PTTaskStuCommentVideoModel>>("GetPTTaskStuResultReport", new string[] { ptTaskId, studId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取实训学生个人评价内容失败:" + result?.Error?.Message);
                    }
                }
                catch (Exception exception)
                {
                    errorCallback?.Invoke(exception.Message);
                }
            });

        }


        /// <summary>
        /// 获取学生实训报告填写记录
        /// </summary>
        /// <param name="reportId">实训报告Id</param>
        /// <param name="studId">学生Id</param>
        /// <param name="ptTaskId">实训任务Id</param>
        /// <param name="successCallback">成功回调方法</param>
        /// <param name="errorCallback">失败回调方法</param>
        public void GetPTTaskReportUserRecords(string reportId, string studId, string ptTaskId, Action<PTReportModel> successCallback, Action<string> errorCallback = null)
        {

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Arguments are sent in the order report id, student id, task id, which
                    // matches this method's parameter order.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<PTReportModel>>("GetPTTaskReportUserRecords", new string[] { reportId, studId,ptTaskId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取学生实训报告填写记录失败:" + result?.Error?.Message);
                    }
                }
                catch (Exception exception)
                {
                    errorCallback?.Invoke(exception.Message);
                }
            });

        }


        /// <summary>
        /// 获取资源在线播放地址
        /// </summary>
        /// <param name="url">资源地址</param>
        /// <param name="successCallback">成功回调方法</param>
        /// <param name="errorCallback">失败回调方法</param>
        public void Getresurl(string url, Action<string> successCallback, Action<string> errorCallback = null)
        {

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The given url is the sole argument, and the playable address comes back as
                    // Result. A successful reply whose Result is null still goes to
                    // successCallback, because only Success is checked.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<string>>("Getresurl", new string[] {url });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取资源在线播放地址失败:" + result?.Error?.Message);
                    }
                }
                catch (Exception exception)
                {
                    errorCallback?.Invoke(exception.Message);
                }
            });

        }






    }
}
