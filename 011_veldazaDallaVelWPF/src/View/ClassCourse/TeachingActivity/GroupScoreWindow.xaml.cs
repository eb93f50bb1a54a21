/*
 * Shows one training task's groups so a teacher can watch each group's videos and submit one score
 * and comment for the whole group. The constructor calls LoadStuScore, which fills the comment-tag
 * list and the group list and then loads the first group through GetGroupEvaluate.
 * GetGroupEvaluate serves a group from groupDataCacheList or fetches it on a worker thread, and
 * marshals every UI change through the Dispatcher. The group picked last is kept in ptTaskGroupId
 * and groupItemOutPut, and the submit handler sends the score for that group. The remaining
 * handlers filter score input, switch videos, scroll the video strip and drag the window.
 */
using veldaza.DallaVel.WPF.Cache;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.TrainingTask;
using veldaza.Communication;
using veldaza.Transmission.Facility;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// GroupScoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GroupScoreWindow : Window
    {
        /// <summary>
        /// Set to true only after a successful submit and never reset here, so after closing it
        /// tells whether at least one group score was saved.
        /// </summary>
        public bool diaResult { get; set; }
        int ptTaskId { get; set; }

        int ptTaskGroupId { get; set; }
        /// <summary>
        /// Filled by LoadStuScore from the server; its first entry is loaded automatically when the
        /// window opens.
        /// </summary>
        List<PTTaskGroupDto> groupList { get; set; }

        GetGroupEvaluateItemOutput groupItemOutPut { get; set; }
        /// <summary>
        /// One entry per group fetched successfully, matched by PTTaskGroupId; selecting that group
        /// again reuses the entry with no server call.
        /// </summary>
        List<GetGroupEvaluateItemOutput> groupDataCacheList { get; set; } = new List<GetGroupEvaluateItemOutput>();

        public GroupScoreWindow(int _ptTaskId, string _ptTaskName)
        {
            InitializeComponent();
            // Sizes the window to the screen on small displays, e.g. a 1280x720 screen gives width
            // 1280 and height 720; larger screens keep the XAML size.
            if (SystemParameters.PrimaryScreenWidth <= 1280)
            {
                this.Width = SystemParameters.PrimaryScreenWidth;
            }
            if (SystemParameters.PrimaryScreenHeight <= 800)
            {
                this.Height = SystemParameters.PrimaryScreenHeight;
            }
            ptTaskId = _ptTaskId;

            LoadStuScore();
        }
        /// <summary>
        /// 禁用粘贴命令
        /// </summary>
        private void PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        private void LoadStuScore()
        {
            loading.Visibility = Visibility.Visible;

            // The comment templates are held in DataCache, so only the first window to open
            // fetches them; if that fetch fails the tag list stays empty and the next window tries
            // again.
            if (DataCache.PTTaskCommentTempList == null)
            {
                Task.Factory.StartNew(() =>
                {
                    var res = TerminalPool.Read<ResultResponseModel<List<string>>>(TerminalPool.CommandList["GetPTTaskCommentTemp"].SetValue(null));
                    if (res != null && res.Result != null)
                    {
                        DataCache.PTTaskCommentTempList = res.Result;

                        this.Dispatcher.Invoke((Action)(() =>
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

            Task.Factory.StartNew(() =>
            {
                var result = TerminalPool.Read<ResultResponseModel<List<PTTaskGroupDto>>>(TerminalPool.CommandList["GetPTTaskGroups"].SetValue(new string[] { ptTaskId.ToString() }));

                // Dispatcher.Invoke blocks until the UI work finishes, so groupList is already
                // assigned when the check below runs on the worker thread.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    loading.Visibility = Visibility.Hidden;

                    if (result != null && result.Result != null)
                    {
                        groupList = result.Result;
                        groupListBox.ItemsSource = groupList;
                        groupListBox.SelectedIndex = 0;
                    }
                }));

                // With no groups returned, nothing is loaded and the student and video lists stay
                // empty.
                if (groupList != null && groupList.Count > 0)
                {
                    GetGroupEvaluate(groupList[0].Id);
                }
            });
        }
        /// <summary>
        /// 根据组Id 查询组成员和组视频
        /// </summary>
        /// <param name="_ptTaskGroupId"></param>
        private void GetGroupEvaluate(int _ptTaskGroupId)
        {
            // Clears the previous group's player, lists and arrows before either the cached or the
            // fetched data fills them in.
            this.Dispatcher.Invoke((Action)(() =>
            {
                btnLeft.Visibility = Visibility.Hidden;
                btnRight.Visibility = Visibility.Hidden;

                aplayer.Stop();
                studentListBox.ItemsSource = null;
                listBoxVideos.ItemsSource = null;
                videoDataNull.Visibility = Visibility.Hidden;
                loading.Visibility = Visibility.Visible;
            }));

            // Records the group asked for last; a slower fetch for an earlier click compares
            // against this to know it is stale.
            ptTaskGroupId = _ptTaskGroupId;

            groupItemOutPut = groupDataCacheList.FirstOrDefault(g => g.PTTaskGroupId == ptTaskGroupId);

            if (groupItemOutPut != null)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    studentListBox.ItemsSource = groupItemOutPut.TaskStuInfoes;

                    if (groupItemOutPut.Videos.Count > 0)
                    {
                        listBoxVideos.ItemsSource = groupItemOutPut.Videos;
                        listBoxVideos.SelectedIndex = 0;
                        listBoxVideos.ScrollIntoView(groupItemOutPut.Videos[0]);

                        btnLeft.Visibility = Visibility.Visible;
                        btnRight.Visibility = Visibility.Visible;

                        aplayer.url = groupItemOutPut.Videos[0].ShowVideoUrl;
                    }
                    else
                    {
                        videoDataNull.Visibility = Visibility.Visible;
                    }

                    tBoxComment.Text = groupItemOutPut.PTComment;
                    tBoxScore.Text = groupItemOutPut.PTScore.ToString("0.0");

                    loading.Visibility = Visibility.Hidden;
                }));
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    var result = TerminalPool.Read<ResultResponseModel<GetGroupEvaluateItemOutput>>(TerminalPool.CommandList["GroupEvaluateItem"].SetValue(new string[] { _ptTaskGroupId.ToString() }));

                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        // The user has picked another group since this request started, so the
                        // reply is dropped and not cached; that group is fetched again if picked
                        // later.
                        if (_ptTaskGroupId != ptTaskGroupId)
                        {
                            return;
                        }
                        loading.Visibility = Visibility.Hidden;

                        if (result != null && result.Result != null)
                        {
                            groupItemOutPut = result.Result;
                            studentListBox.ItemsSource = groupItemOutPut.TaskStuInfoes;

                            if (groupItemOutPut.Videos.Count > 0)
                            {
                                videoDataNull.Visibility = Visibility.Hidden;
                                btnLeft.Visibility = Visibility.Visible;
                                btnRight.Visibility = Visibility.Visible;
                                // Display URLs are worked out once here, before the entry is
                                // cached, so the cached path can use ShowVideoUrl directly.
                                foreach (var v in groupItemOutPut.Videos)
                                {
                                    v.IsConnectSchoolServer = GlobalVariable.IsConnectSchoolServer;
                                    if (v.IsConnectSchoolServer && !string.IsNullOrWhiteSpace(v.LocalVideoUrl) && !string.IsNullOrWhiteSpace(v.LocalVideoImgUrl))
                                    {
                                        v.ShowVideoUrl = "http://" + Globals.LoginUserInfo.EnterprisePTServerIP + v.LocalVideoUrl;
                                        v.ShowVideoImgUrl = "http://" + Globals.LoginUserInfo.EnterprisePTServerIP + v.LocalVideoImgUrl;
                                    }
                                    else if (!string.IsNullOrWhiteSpace(v.VideoUrl) && !string.IsNullOrWhiteSpace(v.VideoImgUrl))
                                    {
                                        v.ShowVideoUrl = v.VideoUrl;
                                        v.ShowVideoImgUrl = v.VideoImgUrl;
                                    }
                                    else
                                    {
                                        // Neither pair of URLs is complete, so only a placeholder
                                        // image is shown and ShowVideoUrl is not assigned here.
                                        v.ShowVideoImgUrl = new Uri("/veldaza.DallaVel.WPF;component/Resources/trainingVideoUpload.png", UriKind.Relative).ToString();
                                    }
                                }

                                aplayer.url = groupItemOutPut.Videos[0].ShowVideoUrl;
                                listBoxVideos.ItemsSource = groupItemOutPut.Videos;
                                listBoxVideos.SelectedIndex = 0;
                            }
                            else
                            {
                                videoDataNull.Visibility = Visibility.Visible;
                            }

                            tBoxComment.Text = groupItemOutPut.PTComment;
                            tBoxScore.Text = groupItemOutPut.PTScore.ToString("0.0");

                            // Cached only after a reply with data, so a failed or empty reply is
                            // retried next time the group is picked.
                            groupDataCacheList.Add(groupItemOutPut);
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// Sends the typed score and comment for the group picked last, then copies them into the
        /// displayed data on success.
        /// </summary>
        private void btnSubmitGroupEvaluate_Click(object sender, RoutedEventArgs e)
        {
            loading.Visibility = Visibility.Visible;
            GroupEvaluateInput groupEvaModel = new GroupEvaluateInput();
            groupEvaModel.PTTaskId = ptTaskId;
            groupEvaModel.PTTaskGroupId = ptTaskGroupId;
            // Convert.ToDecimal needs a number here; the input filters keep the box to digits with
            // at most one decimal place.
            groupEvaModel.PTScore = Convert.ToDecimal(tBoxScore.Text.Trim());
            groupEvaModel.PTComment = tBoxComment.Text.Trim();

            Task.Factory.StartNew(() =>
            {
                var result = TerminalPool.Read<ResultResponseModel<object>>(TerminalPool.CommandList["GroupEvaluate"].SetValue(null, groupEvaModel));

                this.Dispatcher.Invoke((Action)(() =>
                {
                    loading.Visibility = Visibility.Hidden;

                    // Only a reply with Success updates the view and shows the message; any other
                    // reply just hides the loading overlay.
                    if (result != null && result.Success)
                    {
                        diaResult = true;
                        // groupItemOutPut is either null or an entry of groupDataCacheList, so
                        // these edits also show when the group is picked again.
                        if (groupItemOutPut != null)
                        {
                            foreach (var item in groupItemOutPut.TaskStuInfoes)
                            {
                                item.PTScore = groupEvaModel.PTScore;
                                // Every member gets the group score, formatted with one decimal,
                                // e.g. 8 becomes "8.0".
                                item.PTProcessS = groupEvaModel.PTScore.ToString("0.0");
                            }
                            groupItemOutPut.PTScore = groupEvaModel.PTScore;
                            groupItemOutPut.PTComment = groupEvaModel.PTComment;
                            // Clearing ItemsSource first makes the list rebuild its items so the
                            // changed scores are drawn.
                            studentListBox.ItemsSource = null;
                            studentListBox.ItemsSource = groupItemOutPut.TaskStuInfoes;
                        }

                        CustomerMssageBox.Info("提交成功", null);
                    }
                }));
            });
        }

        /// <summary>
        /// 切换组时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void part_Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var dto = border.DataContext as PTTaskGroupDto;
            if (dto != null)
            {
                // Goes through the same cache-or-fetch path as the first load.
                GetGroupEvaluate(dto.Id);
            }
        }

        /// <summary>
        /// 切换视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void part_GridVideo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            var dto = grid.DataContext as PTTaskVideoDto;
            if (dto != null)
            {
                // Plays the clicked video; the list selection is left to the ListBox itself.
                aplayer.Play(dto.ShowVideoUrl);
            }
        }
        /// <summary>
        /// 添加评分标签到评语
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void part_BorderScoreTag_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var str = border.DataContext as string;
            if (str != null)
            {
                // Appends the tag directly after the existing text with no separator.
                tBoxComment.Text += str;
            }
        }

        /// <summary>
        /// 评分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBoxScore_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Allows digits, an optional dot and at most one digit after it: "12" then "."
                // gives "12." and passes, "12.5" then "5" gives "12.55" and is rejected.
                var pattern = @"^[0-9]+[.]?([0-9])?$";
                // The check runs on the text as it would look after the keystroke: the selection
                // at the caret is removed and the typed text inserted there.
                var tBox = sender as TextBox;
                //预览文本
                if (!System.Text.RegularExpressions.Regex.IsMatch(tBox.Text.Remove(tBox.CaretIndex, tBox.Text.Length >= tBox.CaretIndex + tBox.SelectionLength ? tBox.SelectionLength : 0).Insert(tBox.CaretIndex, e.Text), pattern))
                {
                    // Handling the event drops the keystroke; if building the preview throws, the
                    // catch leaves the input allowed.
                    e.Handled = true;
                }
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Keeps spaces out of the score alongside the regex filter on typed text.
        /// </summary>
        private void tBoxScore_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //禁止空格
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A blank score box becomes "0" when it loses focus, so it does not stay empty.
        /// </summary>
        private void tBoxScore_LostFocus(object sender, RoutedEventArgs e)
        {
            var tBox = sender as TextBox;
            if (tBox.Text.Trim() == "")
            {
                tBox.Text = "0";
            }
        }

        /// <summary>
        /// Moves the video strip back by one unit of horizontal offset; the ScrollViewer is looked
        /// up by name inside the ListBox template each click.
        /// </summary>
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = VisualChild.FindFirstVisualChild<ScrollViewer>(listBoxVideos, "scrollViewer");

            if (scrollViewer != null)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 1);
            }
        }

        /// <summary>
        /// Same as the left button, moving forward by one unit of horizontal offset.
        /// </summary>
        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = VisualChild.FindFirstVisualChild<ScrollViewer>(listBoxVideos, "scrollViewer");

            if (scrollViewer != null)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 1);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 按下鼠标拖动窗体
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove only while the left button is still pressed lets the whole borderless
            // window be dragged from any area that passes the click up.
            base.OnMouseLeftButtonDown(e);
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 消除编辑框回车报错
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }
        /// <summary>
        /// Marks the query handled while CanExecute stays false, so the command bound to it in
        /// markup reports that it cannot run.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
