/*
 * Gives homework screens callback-style access to listing, publishing, stopping, deleting, task
 * detail and submission queries. Listing, publishing, stopping and deleting are forwarded
 * unchanged to a TeachingActivityService created per instance. The detail and submission calls
 * each start their own task and pass string arguments to HttpRequestMethod.Connection. They accept
 * the reply only when the ResultResponseModel is non-null and marked Success, and they report
 * failures and exceptions to errorCallback as text rather than throwing.
 */
using veldaza.dallavel.Communication;
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.TeachingActivity;
using veldaza.dallavel.Model.Course.TeachingActivity.HomeWork;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class HomeWorkService
    {
        /// <summary>
        /// Created once per HomeWorkService instance and reused by every forwarding method in this
        /// class.
        /// </summary>
        TeachingActivityService teachingActivityService = new TeachingActivityService();
        /// <summary>
        /// 获取作业列表
        /// </summary>
        /// <param name="courseID"> 课群ID</param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetEducationActivityPage(string courseID, ActivityTypeEnum activityType, Action<List<EducationActivityModel>> successCallback, Action<string> errorCallback = null)
        {
            // activityType is not fixed to homework here: whatever the caller passes is forwarded
            // unchanged, so the caller decides which activity kind is requested.
            teachingActivityService.GetEducationActivityPage(courseID, activityType, successCallback, errorCallback);
        }


        /// <summary>
        /// 发布作业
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
        /// 结束作业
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
        /// 删除作业
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void DeleteActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
           teachingActivityService.DeleteActivity(id, successCallback, errorCallback ,logArgs);
        }

        /// <summary>
        /// 获取作业详情
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetTaskDetail(string taskID, Action<GetTaskDetailForEditOutput> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The task id is the single value in the argument array.
                    ResultResponseModel<GetTaskDetailForEditOutput> result = HttpRequestMethod.Connection<ResultResponseModel<GetTaskDetailForEditOutput>>("GetTaskDetail", new string[] { taskID });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        // The server's error text is appended when present. If the response itself
                        // is null, result?.Error?.Message yields null and concatenation adds
                        // nothing, so the caller gets only the fixed prefix ending in a colon.
                        errorCallback?.Invoke("获取作业详情失败:" + result?.Error?.Message);
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// 作业提交列表
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetReplyPageList(string taskID, Action<List<GetTaskReplyListOutput>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ResultResponseModel<ReplyOutPut> result = HttpRequestMethod.Connection<ResultResponseModel<ReplyOutPut>>("GetReplyPageList", new string[] { taskID });
                    if (result != null && result.Success)
                    {
                        // Only the Items list of the ReplyOutPut is handed on. If Success is true
                        // but Result is null, reading Items throws; the catch below then passes
                        // that exception's message to errorCallback.
                        successCallback?.Invoke(result.Result.Items);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取作业提交列表失败:" + result?.Error?.Message);
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        /// <summary>
        /// 作业的提交、未提交学生详情
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="courseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetTaskSubDetail(string exerciseId, string courseId, Action<GetActivitySubDetailOutput> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Sent in the order exercise id, then course id.
                    ResultResponseModel<GetActivitySubDetailOutput> result = HttpRequestMethod.Connection<ResultResponseModel<GetActivitySubDetailOutput>>("GetTaskSubDetail", new string[] { exerciseId, courseId });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        // Unlike GetTaskDetail, this failure path does not append the server's
                        // error message, so the caller receives only the fixed text.
                        errorCallback?.Invoke("作业的提交、未提交学生详情");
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
