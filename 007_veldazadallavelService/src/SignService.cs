/*
 * Drives course sign-in through the remote service. It starts and ends sign sessions, lists
 * records, reads and updates individual students' sign status, deletes records, refreshes the sign
 * code, creates manual records and lists course users. Most methods start a task, call
 * HttpRequestMethod.Connection and report through callbacks. GetCourseUserRealTimeSignRecord
 * instead runs on the calling thread and blocks it until the call returns. Success depends on the
 * reply type: a non-null object, a positive int or long, or a ResultResponseModel with Success
 * set; write methods forward an optional LogArgs unchanged.
 */
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.Sign;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using veldaza.dallavel.Communication;
using LogArgs = veldaza.dallavel.Communication.LogArgs;

namespace veldaza.dallavel.Service
{
    public class SignService
    {
        public void GetCourseSignRecordsByDataType(string courseID, CourseSignDateTypeEnum dateEnum, Action<List<CourseSignRecordsModel>> successCallback, Action<string> errorCallback = null)
        {
            // The method returns before the request completes; callbacks run inside the started
            // task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The enum is sent as its underlying integer text next to the course ID; for
                    // example, a member with value 2 is sent as "2".
                    var response = HttpRequestMethod.Connection<List<CourseSignRecordsModel>>("GetCourseSignRecordsByDataType", new string[] { courseID,((int)dateEnum).ToString() });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取签到记录失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void StartCourseSign(int courseID, Action<StartCourseSignResultModel> successCallback, Action<string> errorCallback = null,LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The int course ID is wrapped in a CourseIDSignModel object rather than a
                    // string array, unlike the read methods in this class.
                    var response = HttpRequestMethod.Connection<StartCourseSignResultModel>("StartCourseSign", new CourseIDSignModel { CourseId=courseID},logArgs);
                    if (response!=null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        // Only null is a failure here; any non-null result model is passed on
                        // without further checks.
                        errorCallback?.Invoke("签到失败，请检查网络情况");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void EndCourseSign(int signId, Action<CourseSignRecordsModel> successCallback, Action<string> errorCallback = null,LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The sign ID is sent inside an EndCourseSignModel, and DeleteSignRecord
                    // reuses the same model type.
                    var response = HttpRequestMethod.Connection<CourseSignRecordsModel>("EndCourseSign", new EndCourseSignModel { SignId = signId },logArgs);
                    if (response!=null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("结束签到失败，请检查网络情况");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// Returns one record model for the given sign ID; a null reply produces the fixed failure
        /// message.
        /// </summary>
        public void GetCourseUserSignRecords(string signId,Action<CourseSignRecordByIdModel> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // signId is a string here, while EndCourseSign and DeleteSignRecord take it as
                    // an int.
                    var response = HttpRequestMethod.Connection<CourseSignRecordByIdModel>("GetCourseUserSignRecords", new string[] { signId });
                    if (response!=null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取签到详情失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void UpdateCourseUserSignRecord(UpdateCourseUserSignRecordModel userSignModel, Action<object> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The reply is wrapped in ResultResponseModel, so a non-null reply with
                    // Success false still counts as failure. On success the inner Result is passed
                    // on even if it is null.
                    var response = HttpRequestMethod.Connection<ResultResponseModel<object>>("UpdateCourseUserSignRecord", userSignModel,logArgs);
                    if (response != null && response.Success)
                    {
                        successCallback?.Invoke(response.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("更新学生签到失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void DeleteSignRecord(int signId, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<int>("DeleteSignRecord", new EndCourseSignModel { SignId = signId },logArgs);
                    // A positive count is success; 0 or below produces the fixed failure message.
                    if (response>0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("删除签到记录");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// Unlike the rest of the class, this runs synchronously: no task is started, and the
        /// calling thread waits for Connection. Both callbacks run on that thread before the method
        /// returns.
        /// </summary>
        public void GetCourseUserRealTimeSignRecord(string signId,string signTime, Action<CourseUserRealTimeSignRecordModel> successCallback, Action<string> errorCallback = null)
        {
            try
            {
                // signId and signTime are sent as given, in this order.
                var response = HttpRequestMethod.Connection<CourseUserRealTimeSignRecordModel>("GetCourseUserRealTimeSignRecord", new string[] { signId, signTime });
                if (response != null)
                {
                    successCallback?.Invoke(response);
                }
                else
                {
                    errorCallback?.Invoke("轮询学生签到通知失败");
                }
            }
            catch (Exception ex)
            {
                // In this synchronous method, an exception from successCallback is also caught and
                // reported to errorCallback on the calling thread.
                errorCallback?.Invoke(ex.Message);
            }
        }
        public void GetCourseUsers(string courseID,Action<List<StudentModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The operation name sent is GetCourseUserList, not the method name.
                    var response = HttpRequestMethod.Connection<ResultResponseModel<List<StudentModel>>>("GetCourseUserList", new string[] { courseID });
                    // Three checks must pass: a reply exists, Success is set, and Result is not
                    // null. So unlike UpdateCourseUserSignRecord, a null Result is reported as
                    // failure.
                    if (response!=null&&response.Success&&response.Result!=null)
                    {
                        successCallback?.Invoke(response.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课程参与学生失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// updateSignCode is sent as the argument object, and there is no LogArgs parameter here,
        /// unlike CreateSignRecords.
        /// </summary>
        public void UpdateSignCode(UpdateSignRecordInput updateSignCode,Action<long> successCallback, Action<string > errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<long>("UpdateSignCode", updateSignCode);
                    // The reply is a long, and values at or below zero mean failure, so only a
                    // positive number reaches successCallback.
                    if (response>0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("更新签到二维码失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void CreateSignRecords(CreateSignRecordsInput createSignRecordsInput,Action<long> successCallback, Action<string> errorCallback =null,LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same positive-long rule as UpdateSignCode, with logArgs forwarded for this
                    // write.
                    var response = HttpRequestMethod.Connection<long>("CreateSignRecords",createSignRecordsInput,logArgs);
                    if (response>0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("提交手动签到失败");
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
