/*
 * Wraps a question record for display in a WPF view. The constructor copies every public property
 * from the source by reflection, letters the options A, B, C and so on, and wraps each in a
 * QuestionOptionViewModel for ViewOptions. Read-only properties then derive display text from
 * Pattern, Options, BlankOption, JudgeAnswer, Score and Numb, and Title combines number, type
 * label, name and score. The image and mouse commands act on Url or the sender panel and raise
 * EventOpenCommand. IsAnswered and MyBitmapImage are the properties that raise change
 * notifications.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using veldaza.DallaVel.WPF.ViewModel;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using System.Reflection;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Control;
using System.Windows.Media.Imaging;
using System;
using System.IO;
using System.Diagnostics;
using veldaza.DallaVel.WPF.Command;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 问题对象
    /// </summary>
    public class QuestionInfoViewModel : ViewModelBase, IQuestionInfo
    {
        /// <summary>
        /// Filled once by the static constructor with 26 one-character strings from ASCII codes 65
        /// to 90, that is "A" to "Z". It serves both the option prefixes and AnswerStr, so an
        /// option at index 26 or beyond has no letter and indexing throws.
        /// </summary>
        private static readonly IList<string> questionOptionHead = null;
        static QuestionInfoViewModel()
        {
            questionOptionHead = new List<string>();
            ASCIIEncoding asc = new ASCIIEncoding();
            for (int i = 65; i < 91; i++)
            {
                byte[] bs = new byte[] { (byte)i };
                questionOptionHead.Add(asc.GetString(bs));
            }
        }

        /// <summary>
        /// Three-state answered flag, null until set and then true or false; exposed through
        /// IsAnswered.
        /// </summary>
        bool? _isAnswered;

        [NonSerialized]
        BitmapImage _MyBitmapImage;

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
        public QuestionInfoViewModel(IQuestionInfo info)
        {
            // Copies by name: each public property on the source's runtime type needs a public,
            // settable property of the same name here. Otherwise GetProperty yields null or
            // SetValue throws, and construction fails.
            foreach (PropertyInfo property in info.GetType().GetProperties())
                this.GetType().GetProperty(property.Name).SetValue(this, property.GetValue(info, null), null);
            if (this.Options != null)
            {
                // ViewOptions stays null when the source has no Options list; otherwise it gets
                // one wrapper per option, in the same order.
                ViewOptions = new List<QuestionOptionViewModel>();
                for (int i = 0; i < Options.Count; i++)
                {
                    // The option's own Name is rewritten before wrapping, so both Options and
                    // ViewOptions carry the prefix: index 0 named "Red" becomes "A. Red", and
                    // index 1 starts with "B. ".
                    Options[i].Name = questionOptionHead[i] + ". " + Options[i].Name;
                    QuestionOptionViewModel option = new QuestionOptionViewModel(Options[i]);
                    ViewOptions.Add(option);
                }
            }
        }


        /// <summary>
        /// Display wrappers built in the constructor; assigning a new list later raises no change
        /// notification.
        /// </summary>
        public IList<QuestionOptionViewModel> ViewOptions { get; set; }

        #region IQuestionOption接口属性

        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 所有选项
        /// </summary>
        public IList<QuestionOptionInfo> Options
        {
            get;
            set;
        }
        /// <summary>
        /// 填空题答案
        /// </summary>
        public IList<QuestionBlankOptionInfo> BlankOption
        {
            get;
            set;
        }
        /// <summary>
        /// 判断题答案
        /// </summary>
        public bool? JudgeAnswer
        {
            get;
            set;
        }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 题型
        /// </summary>
        public CubeQuestionPatternEnum Pattern
        {
            get;
            set;
        }
        /// <summary>
        /// 对应分数
        /// </summary>
        public decimal Score
        {
            get;
            set;
        }
        /// <summary>
        /// 题目url地址
        /// </summary>
        public string Url
        {
            get;
            set;
        }
        /// <summary>
        /// 是否正确
        /// </summary>
        public bool IsRight
        {
            get;
            set;
        }
        /// <summary>
        /// 题号
        /// </summary>
        public string Numb { get; set; }
        /// <summary>
        /// 题型标题
        /// </summary>
        public string PatternStr
        {
            // Only the single-choice, multiple-choice, judge and fill-in patterns get a label. Any
            // other Pattern, such as Document, yields an empty string, which Title then simply
            // omits.
            get
            {
                string str = string.Empty;
                switch (Pattern)
                {
                    case CubeQuestionPatternEnum.SingleElect:
                        str = "（单选题）";
                        break;
                    case CubeQuestionPatternEnum.MultiElect:
                        str = "（多选题）";
                        break;
                    case CubeQuestionPatternEnum.Judge:
                        str = "（判断题）";
                        break;
                    case CubeQuestionPatternEnum.FillSpace:
                        str = "（填空题）";
                        break;
                    default:
                        break;
                }
                return str;
            }
        }
        /// <summary>
        /// 正确答案
        /// </summary>
        public string AnswerStr
        {
            get
            {
                StringBuilder sb = new StringBuilder("正确答案：");
                switch (Pattern)
                {
                    case CubeQuestionPatternEnum.SingleElect:
                    case CubeQuestionPatternEnum.MultiElect:
                        // Appends the letter of each option marked IsAnswer, each followed by a
                        // space: answers at indexes 0 and 2 give the label followed by "A C ".
                        // Options must be non-null for these two patterns.
                        for (int i = 0; i < Options.Count; i++)
                        {
                            if (Options[i].IsAnswer)
                            {
                                sb.Append(questionOptionHead[i]);
                                sb.Append(" ");
                            }
                        }
                        break;
                    case CubeQuestionPatternEnum.Judge:
                        // A null JudgeAnswer is shown the same way as false.
                        if (JudgeAnswer.HasValue && JudgeAnswer.Value)
                            sb.Append("正确");
                        else
                            sb.Append("错误");
                        break;
                    case CubeQuestionPatternEnum.FillSpace:
                        // Each blank's answer goes on its own line ending in CRLF; patterns not
                        // listed return the label alone.
                        for (int i = 0; i < BlankOption.Count; i++)
                        {
                            sb.Append(BlankOption[i].Answer);
                            sb.Append("\r\n");
                        }
                        break;
                    default:
                        break;
                }
                return sb.ToString();
            }
        }
        public bool? IsAnswered
        {
            get
            {
                return _isAnswered;
            }
            set
            {
                _isAnswered = value;
                RaisePropertyChanged("IsAnswered");
            }
        }

        /// <summary>
        /// 分数
        /// </summary>
        public string ScoreStr
        {
            get
            {
                // The int cast tests for a whole number, so 5.00m prints as 5 rather than 5.00. A
                // fractional score such as 2.5m uses decimal's own text.
                if ((int)Score == Score)
                {
                    return "（" + (int)(Score) + "分" + "）";
                }
                else
                {
                    return "（" + Score + "分" + "）";
                }
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                // Concatenates without separators, e.g. Numb "3", the single-choice label, the
                // name and the score text; a null Numb simply drops out.
                return string.Format("{0}{1}{2}{3}", Numb, PatternStr, Name, ScoreStr);
            }
        }

        /// <summary>
        /// 已选中空间a
        /// </summary>
        public bool Checked_0 { get; set; }

        /// <summary>
        /// 已选中空间b
        /// </summary>
        public bool Checked_1 { get; set; }

        /// <summary>
        /// 是否预览
        /// </summary>

        public bool IsPreview
        {
            get; set;
        }

        /// <summary>
        /// 是否可操作
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Derived from IsPreview; neither raises a change notification, so bindings pick
                // up a new IsPreview only when they re-read it.
                return !IsPreview;
            }
        }

        public string DocumentStr
        {
            get
            {
                // Name is returned only for the Document pattern; every other pattern gives null.
                if (Pattern == CubeQuestionPatternEnum.Document)
                    return Name;
                else
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// 问题的图片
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

        #region 事件处理 ================================================
        /// <summary>
        /// 鼠标移入命令
        /// </summary>
        [NonSerialized]
        RelayCommand _showControlCommand = null;
        /// <summary>
        /// 显示控件的命令
        /// </summary>
        public ICommand ShowControlCommand
        {
            get
            {
                if (_showControlCommand == null)
                {
                    _showControlCommand = new RelayCommand((param) =>
                    {
                        int num = 0;
                    });
                }
                return _showControlCommand;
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
                if (_openImageCommand == null)
                    _openImageCommand = new RelayCommand(param => OpenImage());
                return _openImageCommand;
            }
        }

        /// <summary>
        /// 打开问题图片
        /// </summary>
        private void OpenImage()
        {
            try
            {
                // Url is treated as a local file path: a blank value or a file that does not exist
                // ends the call quietly without opening anything.
                if (string.IsNullOrWhiteSpace(Url))
                    return;
                if (!File.Exists(Url))
                    return;
                Process p = new Process();
                p.StartInfo.FileName = Url;
                p.StartInfo.Arguments = string.Format(@"rundll32.exe {0}", Globals.windowPath + "\\system32\\shimgvw.dll"); //windows图片查看程序
                // UseShellExecute lets the operating system open the file with the program
                // associated with its type.
                p.StartInfo.UseShellExecute = true;
                p.Start();
            }
            catch (Exception ex)
            {
                // Failures are logged to the "Error" logger and not rethrown.
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 鼠标移入/移出打开命令
        /// </summary>
        public ICommand MouseEnterCommand
        {
            get
            {
                // A new command is built on every read. A null parameter raises EventOpenCommand
                // to listeners; otherwise the parameter's Sender is taken as a WrapPanel and given
                // the highlight background. CanExecute always returns true.
                return new DelegateCommand<ExCommandParameter>(p =>
                {
                    if (p == null)
                    {
                        if (EventOpenCommand != null) EventOpenCommand(this, new EventArgs());
                    }
                    else
                    {
                        var wrapPanel = p.Sender as WrapPanel;
                        wrapPanel.Background = new SolidColorBrush(Color.FromRgb(87, 156, 255));
                    }
                },
                    prop => { return true; });
            }
        }

        public ICommand MouseLeaveCommand
        {
            get
            {
                // Mirror of MouseEnterCommand: a null parameter raises the same event; otherwise
                // the WrapPanel background goes back to white.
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
