/*
 * Lets the user name a major, then creates it or renames it on the server, depending on IsEditor.
 * A blank name is rejected; otherwise the text is written into MajorModel and an AddVECMajor or
 * UpdateVECMajor command is sent asynchronously through TerminalPool. The callback reads back an
 * int: 0 means the name is a duplicate and the dialog stays open. Any other value closes the
 * dialog with DialogResult true, and when adding it also becomes MajorModel.Id. The caller reads
 * the outcome from DialogResult and MajorModel.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// 添加专业弹出窗口
    /// </summary>
    public partial class CreateMajorWindow : CustomerWindow
    {
        /// <summary>
        /// Receives the typed name on confirm, and when adding, the id returned by the server.
        /// </summary>
        public VECMajorModel MajorModel;
        /// <summary>
        /// False sends AddVECMajor; true sends UpdateVECMajor.
        /// </summary>
        public bool IsEditor;

        /// <summary>
        /// 专业类初始化
        /// </summary>
        public CreateMajorWindow(VECMajorModel vecMajorModel, bool isEditor = false)
        {
            InitializeComponent();
            MajorModel = vecMajorModel;
            IsEditor = isEditor;
            txtName.Text = vecMajorModel.Name;
        }

        /// <summary>
        /// 点击确定按钮
        /// </summary>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            // Only the trimmed text is checked, but the untrimmed text is stored, so "  Math "
            // passes and keeps its spaces.
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBox.Show("专业名称不能为空");
                return;
            }
            MajorModel.Name = txtName.Text;
            if (!IsEditor)//增加专业类
            {
                // The lambda runs when the asynchronous read completes, with the IAsyncResult of
                // that call.
                TerminalPool.AsyncRead<int>(TerminalPool.CommandList["AddVECMajor"].SetValue(null, MajorModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "共享资源库", MajorModel.Name), iar2 =>
                {
                    try
                    {
                        // The result is cast to the remoting AsyncResult to reach the OnRead
                        // delegate that began the call. EndInvoke on it returns the int, or
                        // rethrows an error from the call into the catch below.
                        System.Runtime.Remoting.Messaging.AsyncResult asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                        TerminalPool.OnRead<int> onRead = (TerminalPool.OnRead<int>)asyncResult.AsyncDelegate;
                        int id = onRead.EndInvoke(iar2);
                        // Zero is reported as a duplicate name; the window stays open so the name
                        // can be changed.
                        if (id == 0)
                        {
                            MessageBox.Show("名称重复");
                            return;
                        }
                        else
                        {
                            MajorModel.Id = id;
                            // DialogResult and Close are marshalled to the UI thread with
                            // Dispatcher.Invoke, because WPF window members may only be touched
                            // from the thread that owns the window.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.DialogResult = true;
                                this.Close();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged to the "Error" logger; the user sees no message
                        // and the dialog stays open.
                        var exInfo = LogManager.GetLogger("Error");
                        exInfo.Error(ex.Message, ex);
                    }
                });
            }
            else//修改专业类
            {
                TerminalPool.AsyncRead<int>(TerminalPool.CommandList["UpdateVECMajor"].SetValue(null, MajorModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "共享资源库", MajorModel.Name), iar2 =>
                {
                    try
                    {
                        System.Runtime.Remoting.Messaging.AsyncResult asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                        TerminalPool.OnRead<int> onRead = (TerminalPool.OnRead<int>)asyncResult.AsyncDelegate;
                        // On update, the returned value is only compared with 0; MajorModel.Id is
                        // left unchanged.
                        int id = onRead.EndInvoke(iar2);
                        if (id == 0)
                        {
                            MessageBox.Show("名称重复");
                            return;
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.DialogResult = true;
                                this.Close();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        var exInfo = LogManager.GetLogger("Error");
                        exInfo.Error(ex.Message, ex);
                    }
                });
            }

        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            // False tells the caller that nothing was saved.
            this.DialogResult = false; 
            this.Close();
        }
    }
}
