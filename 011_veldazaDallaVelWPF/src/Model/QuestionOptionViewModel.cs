/*
 * Display wrapper for one answer option. The constructor copies the source option's public
 * properties by reflection, and the commands act on the copied Url and on the sender's panel.
 * OpenImageCommand opens Url as a local file through the shell, and OpenCommand either raises
 * EventOpenCommand or opens that image. The mouse enter and leave commands recolour the hovered
 * WrapPanel. Only MyBitmapImage raises a change notification; the copied properties are plain
 * auto-properties.
 */
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Control;
using System.Windows.Media.Imaging;
using System.IO;
using System.Diagnostics;
using veldaza.DallaVel.WPF.Command;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 简单作业题目选项
    /// </summary>
    public class QuestionOptionViewModel : ViewModelBase, veldaza.DallaVel.Model.WebModel2.MyCourse.IQuestionOptionInfo
    {
        #region 事件定义 ==========================================
        /// <summary>
        /// 触发打开Url的事件
        /// </summary>
        public event EventHandler EventOpenCommand = null;
        #endregion

        /// <summary>
        /// 实例化问题解析模型
        /// </summary>
        /// <param name="info"></param>
        public QuestionOptionViewModel(veldaza.DallaVel.Model.WebModel2.MyCourse.IQuestionOptionInfo info)
        {
            // Each public property of the source's runtime type needs a same-named settable
            // property here; a name with no match makes GetProperty return null and the loop
            // throw. When the object is built from QuestionInfoViewModel, the copied Name already
            // carries the letter prefix, e.g. "A. Red".
            foreach (System.Reflection.PropertyInfo property in info.GetType().GetProperties())
                this.GetType().GetProperty(property.Name).SetValue(this, property.GetValue(info, null), null);
        }

        #region 属性 ================================================
        /// <summary>
        /// Id
        /// </summary>
        public int Id { set; get; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { set; get; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { set; get; }
        /// <summary>
        /// 是否作为答案
        /// </summary>
        public bool IsAnswer { set; get; }
        /// <summary>
        /// 选项图片地址
        /// </summary>
        public string Url { set; get; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect { set; get; }
        /// <summary>
        /// 是否可选择
        /// </summary>
        public bool IsEnabled { set; get; }

        /// <summary>
        /// Image for the option, set from outside; the setter notifies bindings.
        /// </summary>
        [NonSerialized]
        BitmapImage _MyBitmapImage;

        /// <summary>
        /// 选项的图片
        /// </summary>
        public BitmapImage MyBitmapImage
        {
            get
            {
                return _MyBitmapImage;
            }
            set
            {
                _MyBitmapImage = value;
                this.RaisePropertyChanged("MyBitmapImage");
            }
        }

        /// <summary>
        /// 打开图片命令
        /// </summary>
        [NonSerialized]
        RelayCommand _openImageCommand = null;
        /// <summary>
        /// 打开图片命令
        /// </summary>
        public ICommand OpenImageCommand
        {
            get
            {
                // Built once on first read and reused; its parameter is ignored.
                if (_openImageCommand == null)
                    _openImageCommand = new RelayCommand(param => OpenImage());
                return _openImageCommand;
            }
        }

        /// <summary>
        /// 打开选项图片
        /// </summary>
        private void OpenImage()
        {
            try
            {
                // A blank Url, or a path that does not exist as a local file, ends the call
                // quietly; start failures are logged and never thrown.
                if (string.IsNullOrWhiteSpace(Url))
                    return;
                if (!File.Exists(Url))
                    return;
                Process p = new Process();
                p.StartInfo.FileName = Url;
                p.StartInfo.Arguments = string.Format(@"rundll32.exe {0}", Globals.windowPath + "\\system32\\shimgvw.dll"); //windows图片查看程序
                p.StartInfo.UseShellExecute = true;
                p.Start();
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        #endregion

        #region 事件处理 ================================================
        /// <summary>
        /// 鼠标点击命令
        /// </summary>
        /// <returns></returns>
        public ICommand OpenCommand
        {
            get
            {
                // A fresh command is built on every read. A null parameter raises
                // EventOpenCommand; any non-null ExCommandParameter opens the option's image
                // instead, without its contents being inspected. CanExecute is always true.
                return new DelegateCommand<ExCommandParameter>(
                    p =>
                    {
                        if (p == null)
                        {
                            if (EventOpenCommand != null) EventOpenCommand(this, new EventArgs());
                        }
                        else
                            OpenImage();
                    },
                    prop => { return true; });
            }
        }

        /// <summary>
        /// 鼠标移入/移出打开命令
        /// </summary>
        public ICommand MouseEnterCommand
        {
            get
            {
                // A null parameter raises EventOpenCommand; otherwise the event sender is cast to
                // WrapPanel and painted with the highlight colour.
                return new DelegateCommand<ExCommandParameter>(p =>
                {
                    if (p == null)
                    {
                        if (EventOpenCommand != null) EventOpenCommand(this, new EventArgs());
                    }
                    else
                    {
                        var wrapPanel = p.Sender as WrapPanel;
                        wrapPanel.Background = new SolidColorBrush(Color.FromRgb(87,156,255));
                    }
                },
                    prop => { return true; });
            }
        }
        public ICommand MouseLeaveCommand
        {
            get
            {
                // Same shape as MouseEnterCommand, restoring a white background when the mouse
                // leaves.
                return new DelegateCommand<ExCommandParameter>(p =>
                {
                    if (p == null)
                    {
                        if (EventOpenCommand != null) EventOpenCommand(this, new EventArgs());
                    }
                    else
                    {
                        var wrapPanel = p.Sender as WrapPanel;
                        wrapPanel.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    }
                },
                    prop => { return true; });
            }
        }

        #endregion
    }
}
