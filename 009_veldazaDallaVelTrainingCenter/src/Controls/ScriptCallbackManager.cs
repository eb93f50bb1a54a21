/*
 * Holds the methods that JavaScript in the embedded page calls, registered by WebBrowser as
 * googleBrowser. Most calls are forwarded as MVVM Light messages under string tokens. CloseForm
 * closes the foreground window and ends the CefSharp processes, and FindComputerInfo answers
 * through a JavaScript callback.
 */
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.Helper;
using System;
using System.Threading.Tasks;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    /// <summary>
    /// 网页JS回调对象
    /// </summary>
    public class ScriptCallbackManager
    {
        /// <summary>
        /// 提供页面调用关闭界面功能
        /// </summary>
        public void CloseForm()
        {
            var pare = Win32Helper.GetForegroundWindow();
            // WM_CLOSE goes to whichever window is in the foreground when the page calls this.
            Win32Helper.SendMessage(pare, APICode.WM_CLOSE, IntPtr.Zero, 0);
            App.KillCefSharpProcess();
        }

        /// <summary>
        /// 检查浏览器里面的表单是否有变动，如果有继续隐藏，没有就关闭
        /// </summary>
        public void ConfirmLeave(object obj)
        {
            // The obj argument is ignored. Receivers of the BrowserValueChanged token tell this
            // call (1) apart from DisConfirmLeave (0).
            Messenger.Default.Send(1, "BrowserValueChanged");
        }

        /// <summary>
        /// 检查浏览器里面的表单是否有变动，如果有继续隐藏，没有就关闭
        /// </summary>
        public void DisConfirmLeave()
        {
            Messenger.Default.Send(0, "BrowserValueChanged");
        }

        /// <summary>
        /// 获取计算机系统参数
        /// </summary>
        public void FindComputerInfo(IJavascriptCallback javascriptCallback)
        {
            // Runs on a thread-pool task, so the JavaScript call returns at once. The using
            // disposes the callback after ExecuteAsync finishes. With an async lambda, the outer
            // task completes at the first await, not when the callback is done.
            Task.Factory.StartNew(async () => {
                using (javascriptCallback)
                {
                    Computer PCInformation = new Computer();
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        CPU_Id = PCInformation.CPU_Id,
                        Disk_Id = PCInformation.Disk_Id,
                        HostName = PCInformation.HostName,
                        NetworkCard = PCInformation.NetworkCard,
                        SerialNumber = PCInformation.SerialNumber_Manufacturer_Product.Item1,
                        Manufacturer = PCInformation.SerialNumber_Manufacturer_Product.Item2,
                        Product = PCInformation.SerialNumber_Manufacturer_Product.Item3
                    });

                    await javascriptCallback.ExecuteAsync(json);

                    return;
                }
            });
        }

        /// <summary>
        /// 消息通知
        /// </summary>
        public void NoticeClient(string msg)
        {
            Messenger.Default.Send(msg, "NoticeClient");
        }
    }
}
