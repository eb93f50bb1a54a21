/*
 * Shows one student's result for a practical training task and lets a teacher grade it. The window
 * displays the student's details, final and process scores, comment, recorded videos, attachment
 * images and a question-by-question report. From it the teacher can submit an evaluation, submit
 * scores for manually graded questions, export to Word, and step to the previous or next student.
 * LoadStuScore fetches data through TerminalPool on background tasks and writes to controls only
 * through Dispatcher.Invoke. A per-load counter, stuLoadVersion, lets results for a student the
 * user has already moved past be dropped. The submit and export handlers read the studentReport
 * and ptReportModel fields, which only a finished load fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Cache;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.TrainingTask;
using veldaza.Communication;
using veldaza.Transmission;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
     /// <summary>
    /// StudentScoreWindow.xaml 的交互逻辑
    /// </summary>
	public partial class StudentScoreWindow : UILibrary.Controls.CustomerWindow
    {
        /// <summary>
        /// Fills the header from the task summary, starts the first load, then finds the student's
        /// position in PTTaskStuDetails for navigation. On a screen at most 1170 wide or 955 high,
        /// the window is shrunk to the screen; a 1024-pixel-wide screen gives Width 1024. When the
        /// task status is 已结束, the evaluation button is hidden, so no new evaluation can be sent
        /// from this window.
        /// </summary>
        public StudentScoreWindow(GetPTTaskStuResultOutput _ptTaskStu, int _stuId, string _ptTaskName)
        {
            InitializeComponent();
            this.PTTaskStu = _ptTaskStu;
            this.ptTaskId = _ptTaskStu.PTTaskId;
            this.stuId = _stuId;
            this.ptTaskName = _ptTaskName;
            this.tbTaskName.Text = ptTaskName;
            // The rates are shown as given: a PTReportRate of 60 displays as （分数占比60%）.
            this.tBlockScoreScale.Text = string.Format("（分数占比{0}%）", _ptTaskStu.PTReportRate.ToString());
            this.tBlockProcessScale.Text = string.Format("（分数占比{0}%）", _ptTaskStu.PTProcessRate.ToString());
            // LoadStuScore only uses stuId and ptTaskId, so it can run before curentStuIndex is
            // set.
            this.LoadStuScore();
            // Matches on UserId. The resulting index is the position the previous/next buttons
            // move from.
            curentStuIndex = PTTaskStu.PTTaskStuDetails.FindIndex(s => s.UserId == this.stuId);
            if (SystemParameters.PrimaryScreenWidth <= 1170)
            {
                this.Width = SystemParameters.PrimaryScreenWidth;
            }
            if (SystemParameters.PrimaryScreenHeight <= 955)
            {
                this.Height = SystemParameters.PrimaryScreenHeight;
            }
            if (PTTaskStu.CubeStatus == CubeStatusEnum.已结束)
            {
                this.btnSubmitStuEvaluate.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Set to true after a successful evaluation or report-score submission; nothing in this
        /// window sets it back to false.
        /// </summary>
        public bool diaResult { get; set; }

        private int ptTaskId { get; set; }
        private int stuId { get; set; }
        private string ptTaskName { get; set; }
        /// <summary>
        /// Result of the last accepted GetPTTaskStuResultReport call. The export handler reads it,
        /// and score submission takes PTReportId and StuId from it.
        /// </summary>
        private GetPTTaskStuResultReportOutput studentReport { get; set; }
        private GetPTTaskStuResultOutput PTTaskStu { get; set; }
        /// <summary>
        /// Reset to null at the start of every load and assigned only when a report arrives for the
        /// current load; btnSubmitScore_Click sums its questions' UserScore.
        /// </summary>
        private PTReportModel ptReportModel { get; set; }
        /// <summary>
        /// Index into PTTaskStu.PTTaskStuDetails; the navigation buttons wrap it around at both
        /// ends.
        /// </summary>
        private int curentStuIndex { get; set; }
        /// <summary>
        /// Incremented on the UI thread at every LoadStuScore. Each callback compares its captured
        /// copy with the current value and ignores itself if a newer load started. Example:
        /// pressing Next twice quickly starts loads 2 and 3; a reply for load 2 arriving later sees
        /// 2 != 3 and is discarded.
        /// </summary>
        private int stuLoadVersion;

        /// <summary>
        /// 加载学生分数信息
        /// </summary>
        private void LoadStuScore()
        {
            // The quick-comment templates are kept in the shared DataCache. The first load fetches
            // them in the background; later loads bind the cached list directly. If the fetch
            // returns nothing, the cache stays null and the next load tries again.
            if (DataCache.PTTaskCommentTempList == null)
            {
                Task.Factory.StartNew(() =>
                {
                    var allTempList = TerminalPool.Read<ResultResponseModel<List<string>>>(TerminalPool.CommandList["GetPTTaskCommentTemp"].SetValue(null));
                    if (allTempList != null && allTempList.Result != null)
                    {
                        DataCache.PTTaskCommentTempList = allTempList.Result;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            listBoxScoreTag.ItemsSource = DataCache.PTTaskCommentTempList;
                        }));
                    }
                });
            }
            else
            {
                listBoxScoreTag.ItemsSource = DataCache.PTTaskCommentTempList;
            }

            // Clears the previous student's videos, report, scores and submit button before the
            // new request. Nothing from the last student stays visible, and the button reappears
            // only if the new report qualifies.
            listBoxVideos.ItemsSource = null;
            listBoxWorkReport.ItemsSource = null;
            ptReportModel = null;
            tBlockUserScore.Text = "";
            tBlockTotalScore.Text = "";
            btnSubmitScore.Visibility = Visibility.Hidden;
            // The version and student id are captured as locals because the navigation buttons can
            // change stuId before the background request runs.
            int loadVersion = ++stuLoadVersion;
            int loadStuId = stuId;

            loading.Visibility = Visibility.Visible;
            //获取学生信息
            Task.Factory.StartNew(() =>
            {
                var commandStuScore = TerminalPool.CommandList["GetPTTaskStuResultReport"];
                var result = TerminalPool.Read<ResultResponseModel<GetPTTaskStuResultReportOutput>>(commandStuScore.SetValue(ptTaskId.ToString(), loadStuId.ToString()));
                // Only the newest load hides the spinner, so an older request finishing does not
                // hide the spinner of a newer one. This runs before the result check, so the
                // spinner also clears when the request fails.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (loadVersion == stuLoadVersion)
                    {
                        loading.Visibility = Visibility.Hidden;
                    }
                }));
                // When the call returns no result, the cleared fields stay empty and no report
                // request is made.
                if (result != null && result.Result != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (loadVersion != stuLoadVersion)
                        {
                            return;
                        }
                        // studentReport is assigned here on the UI thread; the background thread
                        // below reads PTReportId from its own result.
                        studentReport = result.Result;
                        tbUserName.Text = studentReport.StuName;
                        tbUserNumber.Text = studentReport.StudentNumber;
                        tbGroupName.Text = studentReport.PTTaskGroupName;
                        tbWorkName.Text = studentReport.PTWorkplaceName;
                        // EndTime is nullable; a null value leaves the date text empty.
                        tbTrainingDate.Text = studentReport.EndTime?.ToString("yyyy/MM/dd HH:mm");
                        tbScore.Text = studentReport.PTTotalScore.ToString("0.0");
                        tBoxComment.Text = studentReport.PTComment;
                        tBoxScore.Text = studentReport.PTScore.ToString("0.0");
                        //加載视频
                        if (studentReport.PTTaskVideos.Count > 0)
                        {
                            videoDataNull.Visibility = Visibility.Hidden;
                            foreach (var video in studentReport.PTTaskVideos)
                            {
                                // The connection flag is copied onto each video because the click
                                // handler uses it to choose which player opens the URL.
                                video.IsConnectSchoolServer = GlobalVariable.IsConnectSchoolServer;
                                if (video.IsConnectSchoolServer && !string.IsNullOrWhiteSpace(video.LocalVideoUrl) && !string.IsNullOrWhiteSpace(video.LocalVideoImgUrl))
                                {
                                    video.ShowVideoUrl = "http://" + Globals.LoginUserInfo.EnterprisePTServerIP + video.LocalVideoUrl;
                                    video.ShowVideoImgUrl = "http://" + Globals.LoginUserInfo.EnterprisePTServerIP + video.LocalVideoImgUrl;
                                }
                                else
                                {
                                    if(!string.IsNullOrWhiteSpace(video.VideoUrl) && !string.IsNullOrWhiteSpace(video.VideoImgUrl))
                                    {
                                        video.ShowVideoUrl = video.VideoUrl;
                                        video.ShowVideoImgUrl = video.VideoImgUrl;
                                    }
                                    else
                                    {
                                        //无图标显示占位或提示视频无效
                                        video.ShowVideoImgUrl = new Uri("/veldaza.DallaVel.WPF;component/Resources/trainingVideoUpload.png", UriKind.Relative).ToString();
                                    }
                                }
                            }
                            listBoxVideos.ItemsSource = studentReport.PTTaskVideos;
                        }
                        else
                        {
                            videoDataNull.Visibility = Visibility.Visible;
                        }
                        //加载实训附件
                        if (studentReport.PTReportUserImgs != null && studentReport.PTReportUserImgs.Count > 0)
                        {
                            // The attachment area is shown only when there is at least one image;
                            // a null list is treated like an empty one.
                            this.gridAttachment.Visibility = Visibility.Visible;
                            attachmentImagesListBox.ItemsSource = studentReport.PTReportUserImgs;
                        }
                        else
                        {
                            this.gridAttachment.Visibility = Visibility.Hidden;
                        }

                    }));
                    //加载报表
                    if (loadVersion == stuLoadVersion && result.Result.PTReportId != null && result.Result.PTReportId > 0)
                    {
                        // This runs on the background thread after the synchronous Invoke above
                        // has finished. It is skipped if a newer load has started or the report id
                        // is null or not positive. It uses PTReportId from this request's own
                        // result rather than the shared studentReport field.
                        var reportCommand = TerminalPool.CommandList["GetPTTaskReportUserRecords"];

                        var resultReport = TerminalPool.Read<ResultResponseModel<PTReportModel>>(reportCommand.SetValue(
                            result.Result.PTReportId.ToString(), loadStuId.ToString(), ptTaskId.ToString()));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (loadVersion != stuLoadVersion)
                            {
                                return;
                            }
                            // The score-submit button is shown only while the task has not ended
                            // and the report has at least one Reply question or one manually
                            // graded question.
                            if (!(PTTaskStu.CubeStatus == CubeStatusEnum.已结束))
                            {
                                if (resultReport != null && resultReport.Result != null && resultReport.Result.Questions.Any(q => q.Pattern == CubeQuestionPatternEnum.Reply || (q.BlkGradeType == BlkGradeTypeEnum.手动)))
                                {
                                    btnSubmitScore.Visibility = Visibility.Visible;
                                }
                            }
                            if (resultReport != null && resultReport.Result != null)
                            {
                                // Numbering skips Step and Text items: the sequence Text, Single,
                                // Step, Judge gets no number, 1, no number, 2.
                                int questionOrder = 0;
                                foreach (var question in resultReport.Result.Questions)
                                {
                                    //每个题目类型前加1. 2.
                                    if (question.Pattern != CubeQuestionPatternEnum.Step && question.Pattern != CubeQuestionPatternEnum.Text)
                                    {
                                        questionOrder++;
                                        question.Order = questionOrder;
                                    }
                                    //文本类型处理
                                    if (question.Pattern == CubeQuestionPatternEnum.Text)
                                    {
                                        // Text items become bold if the name contains "<b>". For
                                        // size=, the three characters after "size=" are taken,
                                        // quotes removed and the result multiplied by 4: size="3"
                                        // reads "3" and gives 12. Tags are then stripped. Any
                                        // exception is swallowed, and because stripping comes
                                        // last, a failure keeps the tags in the name.
                                        try
                                        {
                                            if (question.Name.Contains("<b>"))
                                            {
                                                question.FontWeight = "Bold";
                                            }
                                            if (question.Name.Contains("size="))
                                            {
                                                question.FontSize = Convert.ToInt32(question.Name.Substring(question.Name.IndexOf("size=") + 5, 3).Replace("\"", "")) * 4;
                                            }
                                            question.Name = System.Text.RegularExpressions.Regex.Replace(question.Name, "<[^>]+>", "");
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    //单选,多选类型
                                    else if (question.Pattern == CubeQuestionPatternEnum.Single || question.Pattern == CubeQuestionPatternEnum.Multi)
                                    {
                                        // Options are labelled by position from
                                        // GlobalVariable.QuestionOptionHead. Correct options are
                                        // joined with "、": if options 1 and 3 are correct,
                                        // rightAnswer is QuestionOptionHead[0] + "、" +
                                        // QuestionOptionHead[2].
                                        int optionOrder = 0;
                                        string rightAnswer = "";
                                        foreach (var option in question.Options)
                                        {
                                            option.HeadName = GlobalVariable.QuestionOptionHead[optionOrder] + "、" + option.Name;
                                            if (option.isAnswer)
                                            {
                                                if (string.IsNullOrWhiteSpace(rightAnswer))
                                                {
                                                    rightAnswer = GlobalVariable.QuestionOptionHead[optionOrder];
                                                }
                                                else
                                                {
                                                    rightAnswer = rightAnswer + "、" + GlobalVariable.QuestionOptionHead[optionOrder];
                                                }
                                            }
                                            optionOrder++;
                                        }
                                        question.RightAnswerStr = "正确答案：" + rightAnswer;
                                    }
                                    //判断类型
                                    else if (question.Pattern == CubeQuestionPatternEnum.Judge)
                                    {
                                        // The comparisons handle a nullable answer: an unanswered
                                        // question (null) leaves both flags false. Any JudgeAnswer
                                        // other than true is shown as 错误.
                                        question.UserJudgeRight = question.UserJudgeAnswer == true ? true : false;
                                        question.UserJudgeError = question.UserJudgeAnswer == false ? true : false;
                                        question.RightAnswerStr = "正确答案：" + (question.JudgeAnswer == true ? "正确" : "错误");
                                    }
                                    //表格类型
                                    else if (question.Pattern == CubeQuestionPatternEnum.Table)
                                    {
                                        // Table questions get no preparation here; continue moves
                                        // straight to the next question.
                                        continue;
                                    }
                                    else if (question.Pattern == CubeQuestionPatternEnum.Blank)
                                    {
                                        // A blank question's name is split into display lines.
                                        // Runs of underscores become a "√TextBox√" marker and
                                        // newlines are removed. Opening tags become line breaks,
                                        // closing tags are dropped, and the text is split on
                                        // "\r\n". Example: "<p>A__B</p>" becomes
                                        // "\r\nA√TextBox√B", which splits into an empty line and
                                        // "A√TextBox√B". The second line yields text A, an input
                                        // box and text B.
                                        question.RightAnswerStr = "正确答案：";
                                        // The pattern matches an underscore followed by one or
                                        // more further underscores, so a single "_" stays ordinary
                                        // text.
                                        var line_rpl = "(_)\\1+";
                                        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(line_rpl);
                                        string str = reg.Replace(question.Name, "√TextBox√").Replace("\n", "");
                                        str = System.Text.RegularExpressions.Regex.Replace(str, "<[^/>]+>", "\r\n");
                                        str = System.Text.RegularExpressions.Regex.Replace(str, "<[^>]+>", "");
                                        string[] splitStr = System.Text.RegularExpressions.Regex.Split(str, "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                        // blankIndex indexes question.BlankOption by blank position,
                                        // counted across all lines. It advances even when no
                                        // option exists, so later blanks keep their own option.
                                        // Blanks beyond BlankOption.Count add nothing to the line.
                                        int blankIndex = 0;
                                        // stepNum counts lines so the manual-grading score label
                                        // can be added after the last one only.
                                        int stepNum = 0;
                                        foreach (var item in splitStr)
                                        {
                                            stepNum++;
                                            // '√' separates the text around the TextBox markers;
                                            // the empty pieces the split produces are skipped.
                                            var itemArr = item.Split('√');
                                            var blankOption = new BlankOptionModel();
                                            foreach (var bItem in itemArr)
                                            {
                                                if (!string.IsNullOrEmpty(bItem))
                                                {
                                                    var blaOption = new BlankOptionModel();
                                                    if (bItem == "TextBox")
                                                    {
                                                        blaOption.BankType = BankEnum.TextBox;
                                                        if (question.BlankOption.Count > blankIndex)
                                                        {
                                                            // The blank takes the stored option with the same
                                                            // running index, so blanks are matched to options in
                                                            // the order they appear across all lines.
                                                            blaOption.Id = question.BlankOption[blankIndex].Id;
                                                            blaOption.Score = question.BlankOption[blankIndex].Score;
                                                            blaOption.Answer = question.BlankOption[blankIndex].Answer;
                                                            blaOption.UserAnswer = question.BlankOption[blankIndex].UserAnswer;
                                                            blaOption.BlkAnswerType = question.BlankOption[blankIndex].BlkAnswerType;
                                                            blaOption.BlkMaxNum = question.BlankOption[blankIndex].BlkMaxNum;
                                                            blaOption.BlkMinNum = question.BlankOption[blankIndex].BlkMinNum;
                                                            blaOption.BlkScoreRule = question.BlankOption[blankIndex].BlkScoreRule;
                                                            blaOption.IsMatchCase = question.BlankOption[blankIndex].IsMatchCase;
                                                            blankOption.BlankList.Add(blaOption);
                                                            // For automatic grading, the expected answer is
                                                            // appended to RightAnswerStr. Text matching shows
                                                            // the answer; a numeric range shows min-max, e.g. 1
                                                            // and 5 give （1-5）. A score label and an Answer
                                                            // entry carrying UserIsRight then follow the input
                                                            // box.
                                                            if (question.BlkGradeType == BlkGradeTypeEnum.自动)
                                                            {
                                                                if (blaOption.BlkAnswerType == BlkAnswerTypeEnum.文本匹配)
                                                                {
                                                                    question.RightAnswerStr += string.Format("（{0}）", question.BlankOption[blankIndex].Answer);
                                                                }
                                                                else if (blaOption.BlkAnswerType == BlkAnswerTypeEnum.数字范围)
                                                                {
                                                                    question.RightAnswerStr += string.Format("（{0}-{1}）", question.BlankOption[blankIndex].BlkMinNum, question.BlankOption[blankIndex].BlkMaxNum);
                                                                }
                                                                // A new object is made for each extra entry, so the
                                                                // list holds separate items rather than one reused
                                                                // instance.
                                                                blaOption = new BlankOptionModel();
                                                                blaOption.BankType = BankEnum.Text;
                                                                blaOption.Name = string.Format("({0}分)", question.BlankOption[blankIndex].Score.ToString("0.0"));
                                                                blankOption.BlankList.Add(blaOption);
                                                                blaOption = new BlankOptionModel();
                                                                blaOption.Answer = question.BlankOption[blankIndex].Answer;
                                                                blaOption.UserIsRight = question.BlankOption[blankIndex].UserIsRight;
                                                                blaOption.BankType = BankEnum.Answer;
                                                                blankOption.BlankList.Add(blaOption);
                                                            }
                                                        }
                                                        blankIndex++;
                                                    }
                                                    else
                                                    {
                                                        blaOption.BankType = BankEnum.Text;
                                                        blaOption.Name = bItem;
                                                        blankOption.BlankList.Add(blaOption);
                                                    }
                                                }
                                            }
                                            // Manually graded blanks show one label with the whole
                                            // question score, added at the end of the last line
                                            // instead of after each blank.
                                            if (question.BlkGradeType == BlkGradeTypeEnum.手动 && stepNum == splitStr.Length)
                                            {
                                                var blaOption = new BlankOptionModel();
                                                blaOption.BankType = BankEnum.Text;
                                                blaOption.Name = string.Format("({0}分)", question.Score.ToString("0.0"));
                                                blankOption.BlankList.Add(blaOption);
                                            }
                                            // Every line is added, including an empty one such as
                                            // the leading line in the example above.
                                            question.LineBlankList.Add(blankOption);
                                        }
                                    }
                                }

                                // A submitted report shows the student's score and the total.
                                // Otherwise a not-submitted notice is shown and the total stays
                                // empty.
                                if (resultReport.Result.IsSubmit)
                                {
                                    tBlockUserScore.Text = "得分：" + resultReport.Result.UserScore.ToString("0.0");
                                    tBlockTotalScore.Text = "总分：" + resultReport.Result.TotalScore.ToString("0.0");
                                }
                                else
                                {
                                    tBlockUserScore.Text = "该学生未提交";
                                }
                                // Assigned only after the questions are prepared. The questions
                                // bound here are the same objects whose UserScore
                                // btnSubmitScore_Click sums.
                                ptReportModel = resultReport.Result;
                                listBoxWorkReport.ItemsSource = resultReport.Result.Questions;
                            }
                        }));
                    }
                }
            });
        }

        /// <summary>
        /// 实训评估
        /// </summary>
        private void btnSubmitStuEvaluate_Click(object sender, RoutedEventArgs e)
        {
            // The score text is converted with Convert.ToDecimal. The box's input filter allows
            // only digits with at most one decimal place, and leaving the box empty makes it "0".
            this.loading.Visibility = Visibility.Visible;
            StuEvaluateInput stuEvaModel = new StuEvaluateInput();
            stuEvaModel.StuId = stuId;
            stuEvaModel.PTTaskId = ptTaskId;
            stuEvaModel.PTScore = Convert.ToDecimal(tBoxScore.Text.Trim());
            stuEvaModel.PTComment = tBoxComment.Text.Trim();
            Task.Factory.StartNew(() =>
            {
                // On success, tbScore shows the value returned by the call, unformatted. On
                // failure, only the spinner is hidden and no message appears.
                var result = TerminalPool.Read<ResultResponseModel<double>>(TerminalPool.CommandList["StuEvaluate"].SetValue(null,stuEvaModel));
                this.Dispatcher.Invoke(new Action(() =>
                {
                    loading.Visibility = Visibility.Hidden;
                    if (result != null && result.Success)
                    {
                        this.tbScore.Text = result.Result.ToString();
                        diaResult = true;
                        UILibrary.Controls.CustomerMssageBox.Info("提交成功");
                    }
                }));
            });
        }

        /// <summary>
        /// 快速评语点击事件
        /// </summary>
        private void part_BorderScoreTag_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The template text from the clicked tag's DataContext is appended directly to the
            // comment, with no separator.
            var border = sender as Border;
            var quickComment = border.DataContext as string;
            if (quickComment != null)
            {
                tBoxComment.Text += quickComment;
            }
        }

        /// <summary>
        /// 视频点击
        /// </summary>
        private void part_GridVideo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An empty ShowVideoUrl, the placeholder case set during loading, gives an "uploading"
            // warning. School-server videos play in the APlayerVideo window, which is restored if
            // minimized and kept on top. Other videos go to CommonMethod.PlayerVideo.
            var grid = sender as Grid;
            var video = grid.DataContext as PTTaskVideoDto;
            if (video != null)
            {
                if (string.IsNullOrEmpty(video.ShowVideoUrl))
                {
                    UILibrary.Controls.CustomerMssageBox.Warning("实训录像正在上传中，请稍后在试");
                }
                else
                {
                    if (video.IsConnectSchoolServer)
                    {
                        var apw = APlayerVideo.CreateInstrance();
                        //显示窗体
                        if (apw.WindowState == System.Windows.Forms.FormWindowState.Minimized) { apw.WindowState = System.Windows.Forms.FormWindowState.Normal; }
                        apw.TopMost = true;
                        apw.Show();
                        apw.Play(video.ShowVideoUrl, video.Name);
                    }
                    else
                    {
                        CommonMethod.PlayerVideo(video.ShowVideoUrl, video.Name);
                    }
                }
            }
        }

        /// <summary>
        /// 上一个学生
        /// </summary>
        private void btnPreviouStu_Click(object sender, RoutedEventArgs e)
        {
            // Wraps around: with 5 students, index 0 moves to 4.
            if (curentStuIndex > 0)
            {
                curentStuIndex--;
            }
            else
            {
                curentStuIndex = PTTaskStu.PTTaskStuDetails.Count - 1;
            }
            // The new student's id is taken from the list and a full reload starts; the version
            // counter discards replies still pending for the old student.
            stuId = (int)PTTaskStu.PTTaskStuDetails[curentStuIndex].UserId;
            LoadStuScore();
        }

        /// <summary>
        /// 下一个学生
        /// </summary>
        private void btnNextStu_Click(object sender, RoutedEventArgs e)
        {
            // Wraps around: the last index moves back to 0.
            if (curentStuIndex < PTTaskStu.PTTaskStuDetails.Count - 1)
            {
                curentStuIndex++;
            }
            else
            {
                curentStuIndex = 0;
            }
            stuId = (int)PTTaskStu.PTTaskStuDetails[curentStuIndex].UserId;
            LoadStuScore();
        }

        #region textBox 只能输入数字和小数点
        /// <summary>
        /// 分数文本框输入限制
        /// </summary>
        private void tBoxScore_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                //仅输入数字和一位小数
                string reg = "^[0-9]+[.]?([0-9])?$";
                // Builds the text as it would look after this input: the selection at the caret is
                // removed, then the typed text is inserted, and the result is tested. "12" plus
                // "." gives "12." and is accepted; "12.3" plus "4" gives "12.34" and is blocked. A
                // leading "." fails because a digit must come first. If an exception occurs, the
                // input is let through.
                TextBox txt = sender as TextBox;
                if (!System.Text.RegularExpressions.Regex.IsMatch((txt.Text.Remove(txt.CaretIndex, (txt.Text.Length >= txt.CaretIndex + txt.SelectionLength ? txt.SelectionLength : 0)).Insert(txt.CaretIndex, e.Text)), reg))
                    e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 限制空格输入
        /// </summary>
        private void tBoxScore_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A space key press is blocked here at key level, in addition to the text filter.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 失去焦点时为空则设为0
        /// </summary>
        private void tBoxScore_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box is turned into "0" when it loses focus, so the evaluation always has a
            // number to convert.
            var txtBox = sender as TextBox;
            if (txtBox.Text.Trim() == "")
            {
                txtBox.Text = "0";
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// e.CanExecute is left at its default of false and the event is marked handled, so any
        /// command bound to these handlers in the markup stays disabled on the element.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

        #region word 导出
        /// <summary>
        /// 实训附件图片点击
        /// </summary>
        private void part_GridImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the attachment by starting APicView.exe from the application directory, with
            // the image URL as its argument.
            var grid = sender as Grid;
            var fileUrl = grid.DataContext as string;
            if (!string.IsNullOrEmpty(fileUrl))
            {
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "APicView.exe", fileUrl);
            }
        }


        /// <summary>
        /// 导出实训报表
        /// </summary>
        private void btnExportWord_Click(object sender, RoutedEventArgs e)
        {
            this.loading.Visibility = Visibility.Visible;
            // Runs synchronously on the UI thread with the currently loaded data; ptReportModel is
            // null when the student has no report. A result of true or false shows a message; null
            // shows none.
            var result = new ExportWord.TrainingRecordScore().StudentScoreRecordExportWord(PTTaskStu, studentReport, ptReportModel);
            if (result == true)
            {
                UILibrary.Controls.CustomerMssageBox.Info("导出成功");
            }
            else if (result == false)
            {
                UILibrary.Controls.CustomerMssageBox.Info("导出失败，请检查文件是否被占用");//保存失败
            }
            this.loading.Visibility = Visibility.Hidden;
        }
        #endregion

        #region 实训报表对学生得分控制

        //学生得分文本框失去焦点
        private void tUserScore_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty box becomes "0". If the bound question's UserScore is above its Score,
                // the text is set to the maximum with two decimals: Score 10 and UserScore 12 give
                // "10.00". Exceptions are swallowed.
                var txtBox = sender as TextBox;
                if (txtBox.Text.Trim() == "")
                {
                    txtBox.Text = "0";
                }
                var pTReportQuestionModel = txtBox.DataContext as PTReportQuestionModel;
                if (pTReportQuestionModel != null)
                {
                    if (pTReportQuestionModel.UserScore > pTReportQuestionModel.Score)
                    {
                        txtBox.Text = pTReportQuestionModel.Score.ToString("0.00");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 提交
        /// </summary>
        private void btnSubmitScore_Click(object sender, RoutedEventArgs e)
        {
            this.loading.Visibility = Visibility.Visible;
            SubmitPTTaskReportModel submitModel = new SubmitPTTaskReportModel();
            // PTReportId.Value and ptReportModel both need a loaded report; the button is only
            // shown by a load that produced one. UserScore is the sum over all questions (scores
            // 2, 3 and 5 give 10), but records are sent only for Reply questions and manually
            // graded Blank questions.
            submitModel.PTReportId = studentReport.PTReportId.Value;
            submitModel.PTTaskId = ptTaskId;
            submitModel.IsSubmit = true;
            submitModel.IsNeedGrade = true;
            submitModel.UserId = studentReport.StuId;
            submitModel.PTReportUserRecords = new List<PTReportUserRecordModel>();
            decimal userScore = 0;
            foreach (var item in ptReportModel.Questions)
            {
                userScore += item.UserScore;
                if (item.Pattern == CubeQuestionPatternEnum.Reply || (item.Pattern == CubeQuestionPatternEnum.Blank && item.BlkGradeType == BlkGradeTypeEnum.手动))
                {
                    var reportNext = new PTReportUserRecordModel();
                    reportNext.Id = item.Id;
                    reportNext.PTReportId = studentReport.PTReportId.Value;
                    // The question id is used both as the record Id and as PTQuestionId.
                    reportNext.PTQuestionId = item.Id;
                    reportNext.Pattern = item.Pattern;
                    reportNext.Score = item.UserScore;
                    submitModel.PTReportUserRecords.Add(reportNext);
                }
            }
            submitModel.UserScore = userScore;
            Task.Factory.StartNew(() =>
            {
                var result = TerminalPool.Read<ResultResponseModel<bool>>(TerminalPool.CommandList["CommentPTTaskReport"].SetValue(null, submitModel));
                this.Dispatcher.Invoke(new Action(() =>
                {
                    loading.Visibility = Visibility.Hidden;
                    if (result != null && result.Success)
                    {
                        this.tBlockUserScore.Text = "得分：" + userScore.ToString("0.0");
                        // The total is recomputed locally as report score × PTReportRate / 100 +
                        // process score × PTProcessRate / 100. For example, 80 at 60% and 90 at
                        // 40% gives 48 + 36 = 84.00. The process score comes from the loaded
                        // studentReport.PTScore, not from the current text in tBoxScore.
                        this.tbScore.Text = ((userScore * (decimal)PTTaskStu.PTReportRate / 100) + (studentReport.PTScore * (decimal)PTTaskStu.PTProcessRate / 100)).ToString("0.00");
                        diaResult = true;
                        UILibrary.Controls.CustomerMssageBox.Info("提交成功");
                    }
                }));
            });
        }

        #endregion
    }
}
