/*
 * Asks the remote service about client versions. Each method queues one request on a background
 * task and answers through callbacks on a thread-pool thread. A reply counts as success only when
 * it is non-null with Success set. On failure, the server's error details go to errorCallback; on
 * an exception, its message goes there instead.
 */
using veldaza.dallavel.Communication;
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Enum;
using veldaza.dallavel.Model.Update;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class UpdateService
    {
        /// <summary>
        /// 探测指定客户端是否最新版本
        /// </summary>
        public void IsNewestVersion(YunClientEnum clientType, string clientVersion, Action<bool> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The enum is sent as its integer value in text form, so a member with value 2
                    // goes out as "2", followed by the version string.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<bool>>("IsNewestVersion", new string[] { ((int)clientType).ToString(), clientVersion });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        // When the reply itself is null, or carries no Error, errorCallback is
                        // invoked with null rather than a message.
                        errorCallback?.Invoke(result?.Error?.Details);
                    }
                }
                catch (Exception exception)
                {
                    errorCallback?.Invoke(exception.Message);
                }
            });
        }


        /// <summary>
        /// 获取PC最近的更新
        /// </summary>
        public void GetPcHistoryVersions(string ejiaoVersion, string exueVersion, string eCourseVersion, string eManageVersion, string playerVersion, Action<List<DallaVelUpdateModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The five version strings are sent in the same order as the method's
                    // parameters.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<List<DallaVelUpdateModel>>>("GetPcHistoryVersions", new string[] { ejiaoVersion, exueVersion, eCourseVersion, eManageVersion, playerVersion });
                    // A successful reply with no list is treated as a failure here, so
                    // successCallback never receives null.
                    if (result != null && result.Success && result.Result != null)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke(result?.Error?.Details);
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
