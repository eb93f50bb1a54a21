/*
 * Wraps three authorization requests to a remote service in fire-and-forget calls that report
 * through callbacks. Each method starts a task and calls HttpRequestMethod.Connection with an
 * operation name and its arguments. It then passes the typed reply to successCallback, or a
 * message to errorCallback. Nothing is returned to the caller and the class holds no state, so the
 * methods may be called in any order.
 */
using veldaza.dallavel.Model.Authorization;
using System;
using System.Threading.Tasks;
using veldaza.dallavel.Communication;
using LogArgs = veldaza.dallavel.Communication.LogArgs;

namespace veldaza.dallavel.Service
{
    public class AuthorizationService
    {
        public void GetUserAuthorizationNumber(string userID, Action<AuthorizationInfo> successCallback, Action<string> errorCallback = null)
        {
            // StartNew lets the method return at once. Both callbacks run inside the started task,
            // so they may run on a different thread from the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<AuthorizationInfo>("GetUserAuthorizationNumber", new string[] { userID });
                    // A null reply counts as failure and produces the fixed message. An exception
                    // thrown by successCallback itself is caught below and also reaches
                    // errorCallback.
                    if (response!=null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        // When errorCallback is omitted it stays null, and this failure is dropped
                        // silently.
                        errorCallback?.Invoke("获取授权信息失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void GenerateCode(GenerateCodeModel generateCodeModel, Action<string> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<string>("GenerateCode", generateCodeModel);
                    // Both null and empty strings count as failure, so an empty code from the
                    // server never reaches successCallback.
                    if (!string.IsNullOrEmpty(response))
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("验证授权失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void CheckUserAuthorizeExist(string equipmentNumber, Action<string> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<string>("CheckUserAuthorizeExist", new string[] { equipmentNumber });
                    // Same rule as GenerateCode: only a non-empty string counts as success.
                    if (!string.IsNullOrEmpty(response))
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("授权码不存在");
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
