/*
 * Wraps three login calls to the remote service. Each call reports through a success callback or
 * an error callback instead of returning a value. Login and GetJsonQRCode queue their request on a
 * background task and return at once, so their callbacks run on a thread-pool thread.
 * GetQRCodeToken2 runs on the calling thread and blocks until its request ends. No state is kept
 * between calls.
 */
using veldaza.dallavel.Communication;
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Login;
using System;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class LoginService
    {
        /// <summary>
        /// 登录获取token
        /// </summary>
        public void Login(LoginModel loginModel, Action<Authenticate2Result> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            // The caller gets control back before the request is made, so any failure reaches the
            // caller only through errorCallback.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var result = HttpRequestMethod.Connection<Authenticate2Result>("Authenticate2", loginModel, logArgs);
                    // Only a null reply counts as failure here. The reply's contents are not
                    // inspected, so a non-null reply always goes to successCallback.
                    if (result != null)
                    {
                        successCallback?.Invoke(result);
                    }
                    else
                    {
                        errorCallback?.Invoke("账号密码错误");
                    }
                }
                catch (Exception exception)
                {
                    // An exception thrown by successCallback itself is also caught here, so the
                    // caller may see errorCallback after success was already signalled.
                    errorCallback?.Invoke(exception.Message);
                }
            });
        }


        /// <summary>
        /// 获取扫码登录二维码
        /// </summary>
        public void GetJsonQRCode(Action<string> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The single argument "1" is sent unchanged with every request.
                    var result = HttpRequestMethod.Connection<ResultResponseModel<string>>("GetJsonQRCode", new string[] { "1" });
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取登录二维码失败");
                    }
                }
                catch (Exception exception)
                {
                    errorCallback?.Invoke(exception.Message);
                }
            });
        }

        /// <summary>
        /// 排除睡眠状态 扫码登录获取token
        /// </summary>
        public void GetQRCodeToken2(string connectionid, Action<Authenticate2Result> successCallback, Action<string> errorCallback = null,LogArgs logArgs=null)
        {
            // Unlike the other two methods, no task is started here. The caller waits for the
            // request, and both callbacks run on the caller's thread before this method returns.
            try
            {
                var result = HttpRequestMethod.Connection<Authenticate2Result>("GetQRCodeToken2", new string[] { connectionid },logArgs);
                if (result != null)
                {
                    successCallback?.Invoke(result);
                }
                else
                {
                    errorCallback?.Invoke("没有学生扫码登录登录");
                }
            }
            catch (Exception exception)
            {
                errorCallback?.Invoke(exception.Message);
            }
        }

    }
}
