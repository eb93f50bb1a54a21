using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 网页窗口: a page of the platform (course and student editing) in the embedded browser.
    /// The page closes it through the browser's script object (googleBrowser.CloseForm); while
    /// the page says it has unsaved input ("BrowserValueChanged" 1), closing asks first.
    /// </summary>
    public partial class WebChome : Window
    {
        private int valueChanged;

        public WebChome()
        {
            InitializeComponent();
            Messenger.Default.Register<int>(this, "BrowserValueChanged", value => valueChanged = value);
        }

        public void SetAddress(string url)
        {
            web.Url = url;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Messenger.Default.Send(MessengerMsg.ShowShadowMessage, MessengerMsg.MagicControl);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (valueChanged == 1 && !JMessageBox.ShowDialog(true, "离开", "页面内容尚未保存，确认离开吗？", "系统提示"))
            {
                e.Cancel = true;
                return;
            }
            Messenger.Default.Unregister(this);
            base.OnClosing(e);
            Messenger.Default.Send(MessengerMsg.HideShadowMessage, MessengerMsg.MagicControl);
        }
    }
}
