/*
 * Exposes group-assessment operations as fire-and-forget methods that report back through a
 * success callback and an optional error callback instead of return values. Publishing and
 * stopping by id are handed straight to a TeachingActivityService held by the instance. The
 * remaining methods each start a task and send an endpoint name, plus either a string array or a
 * TaskOperationModel, to HttpRequestMethod.Connection. Each then tests the reply in a way that
 * fits its shape: a bare object must be non-null, a ResultResponseModel must be non-null with
 * Success set, and an int must be above zero. Exceptions raised inside those tasks are reported
 * through errorCallback, not thrown back to the caller.
 */
using veldaza.dallavel.Communication;
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.TeachingActivity;
using veldaza.dallavel.Model.Course.TeachingActivity.GroupAssessment;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class GroupAssessmentService
    {
        /// <summary>
        /// Each GroupAssessmentService creates its own TeachingActivityService. In this class only
        /// PublishActivity and StopActivity use it.
        /// </summary>
        private TeachingActivityService teachingActivityService = new TeachingActivityService();

        #region 教学活动通用方法

        /// <summary>
        /// 发布教学活动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void PublishActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            // Pure pass-through: the id, both callbacks and logArgs go to the helper unchanged,
            // including the null defaults. Whether publishing counts as success is therefore
            // decided by TeachingActivityService, not here.
            teachingActivityService.PublishActivity(id, successCallback, errorCallback, logArgs);
        }


        /// <summary>
        /// 结束教学活动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void StopActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            // Mirrors PublishActivity with the same arguments passed through untouched. How
            // stopping succeeds or fails is decided in TeachingActivityService.
            teachingActivityService.StopActivity(id, successCallback, errorCallback, logArgs);
        }



        #endregion


        /// <summary>
        /// 小组测评预览
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetTraining(string exerciseId, Action<GroupExerciseRecords> successCallback, Action<string> errorCallback = null)
        {
            // The work runs in a task started here, and the returned Task is dropped, so the
            // method returns at once. The caller cannot await it and learns the outcome only
            // through the callbacks, which fire from inside that task after the call has already
            // returned.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The exercise id is the only value in the argument array. The reply binds
                    // directly to GroupExerciseRecords with no ResultResponseModel envelope, so
                    // there is no Success flag to check.
                    GroupExerciseRecords result = HttpRequestMethod.Connection<GroupExerciseRecords>("GetTraining", new string[] { exerciseId });
                    // Null is the only failure signal this reply shape offers. Any non-null
                    // object, even one with empty contents, goes to successCallback.
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        // Both callbacks are invoked with ?., so when errorCallback is left at its
                        // default null, a failed preview produces no notification at all.
                        errorCallback?.Invoke("小组测评预览失败");
                    }
                }
                catch (Exception ex)
                {
                    // successCallback is called inside the try, so an exception thrown by the
                    // caller's own handler is caught here and also reported through errorCallback.
                    // One request can then trigger both callbacks.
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
        public void GetEducationActivityPageItem(string exerciseId,string taskType, Action<EducationActivityModel> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Two values are sent in this order: the exercise id, then taskType ("1" or
                    // "2" per the parameter note). Swapping them changes the request.
                    ResultResponseModel<EducationActivityModel> result = HttpRequestMethod.Connection<ResultResponseModel<EducationActivityModel>>("GetEducationActivityPageItem", new string[] { exerciseId, taskType });
                    // This reply comes wrapped in ResultResponseModel, so a non-null envelope with
                    // Success false still counts as failure. On success only its Result is handed
                    // on, and that Result may itself be null.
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
        /// 获取某小组与其他小组对比——人员答题正确率
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="groupId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetCubeTrainingGroupRecords(string exerciseId, string groupId, Action<GroupExerciseRecords> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A constant "0" is sent as a third value after exerciseId and groupId.
                    // Callers cannot change it through this method.
                    GroupExerciseRecords result = HttpRequestMethod.Connection<GroupExerciseRecords>("GetCubeTrainingGroupRecords", new String[] { exerciseId, groupId,"0" });
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取小组评价记录失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }


        /// <summary>
        /// 获取小组学生成绩记录
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetCubeTrainingUsersRecord(string exerciseId, Action<List<GroupExerciseUsersRecord>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<GroupExerciseUsersRecord> result = HttpRequestMethod.Connection<List<GroupExerciseUsersRecord>>("GetCubeTrainingUsersRecord", new String[] { exerciseId });
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取小组学生成绩记录失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// 获取小组得分报表
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetReportTrainingGroup(string exerciseId, Action<CubeReportModel> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // GetReportTrainingGroup and GetReportTrainingItem differ only in endpoint
                    // name and error text. Both deserialize into CubeReportModel and treat any
                    // non-null object as success.
                    CubeReportModel result = HttpRequestMethod.Connection<CubeReportModel>("GetReportTrainingGroup", new String[] { exerciseId });
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取小组得分报表失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// 获取各题目的正确率
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetReportTrainingItem(string exerciseId, Action<CubeReportModel> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CubeReportModel result = HttpRequestMethod.Connection<CubeReportModel>("GetReportTrainingItem", new String[] { exerciseId });
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取题目正确率失败");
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
                    // The whole TaskOperationModel is passed as the request, together with
                    // logArgs. This differs from the query methods above, which send string
                    // arrays.
                    int result = HttpRequestMethod.Connection<int>("StartTaskInProject", model, logArgs);
                    // Success requires a strictly positive integer. For example, 1 reaches
                    // successCallback as 1, while 0 or -1 goes to errorCallback with the fixed
                    // publish-failure text and the number itself is discarded.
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
                    // Same shape as PublishInCourseActivity but with the CloseTaskInProject
                    // endpoint. The positive-integer test below decides success in the same way.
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
        public void GenerateScanCode(string TaskId, string TaskType, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The reply is read as an int and forwarded only when it is above zero.
                    // TestExerciseService.GenerateScanCode reads the same endpoint name as a
                    // string instead, so callbacks in the two classes receive different types.
                    int result = HttpRequestMethod.Connection<int>("GenerateScanCode", new string[] { TaskId, TaskType }, logArgs);
                    if (result > 0)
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
