/*
 * Lists which students have viewed a project resource. The constructor shows the resource's icon
 * and name. It then sends an asynchronous TerminalPool request keyed by the resource id and the
 * currently selected course id. The callback finishes the read and, on success, moves to the UI
 * thread to bind the rows and show the viewed and not-viewed counts. studViewList keeps the rows
 * in server order, and the header click handler re-sorts them by duration or by view time,
 * flipping direction on each click. Header clicks do nothing until the data has arrived.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.Course;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using log4net;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// ResStuViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResStuViewWindow : CustomerWindow
    {
        /// <summary>
        /// Looked up again from the list's template on every header click; each button's IsChecked
        /// holds the current sort direction for its column.
        /// </summary>
        RadioButton showTimeRadioButton { get; set; }
        RadioButton lastPreTimeRadioButton { get; set; }
        /// <summary>
        /// Null until a successful response arrives; the header handler ignores clicks while it is
        /// null.
        /// </summary>
        List<CPResUsersViewDetailDto> studViewList { get; set; }
        public ResStuViewWindow(ProjectResourceModel resModel)
        {
            InitializeComponent();
            image.Source = new BitmapImage(new Uri(resModel.ListIcon));
            tblockResName.Text = resModel.Name;
            #region 获取学生查看资源详情
            // The command is taken by name from CommandList; SetValue receives the resource id
            // first and the course id second, and SetLogArgs attaches the fields used for logging.
            TerminalPool.AsyncRead<ResultResponseModel<List<CPResUsersViewDetailDto>>>(TerminalPool.CommandList["GetCPResUsersViewDetail"]
   .SetValue(resModel.Id.ToString(), PageMyCourseViewModel.Instance.SelectedCourseInfo.Id.ToString())
     .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", resModel.Name, "", ""),
                  (iar) =>
                  {
                      try
                      {
                          // AsyncDelegate recovers the delegate that started the read, and
                          // EndInvoke on it returns the response or rethrows any exception from
                          // the read into the catch below.
                          var result = ((AsyncResult)iar).AsyncDelegate as TerminalPool.OnRead<ResultResponseModel<List<CPResUsersViewDetailDto>>>;
                          var model = result.EndInvoke(iar);
                          // A null or unsuccessful response leaves the list and the counts
                          // untouched and shows no message.
                          if (model != null && model.Success)
                          {
                              // The callback runs off the UI thread, and WPF controls may only be
                              // touched from their owning thread, so the update is marshalled
                              // through the Dispatcher.
                              this.Dispatcher.Invoke(new Action(() =>
                              {
                                  listbox.ItemsSource = studViewList = model.Result;
                                  // For example, 5 rows with 3 marked IsView give "3人已查看，2人未查看".
                                  tblockViewCount.Text = string.Format("{0}人已查看，{1}人未查看", studViewList.Count(s => s.IsView), studViewList.Count(s => !s.IsView));
                              }));
                          }
                      }
                      catch (Exception ex)
                      {
                          // On failure, the shared page's wait indicator is hidden and the
                          // exception is written to the "Error" logger.
                          PageMyCourseViewModel.Instance.IsWaitVisibility = Visibility.Collapsed;
                          ILog log = LogManager.GetLogger("Error");
                          log.Error(ex.Message, ex);
                      }
                  });
            #endregion
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // FindName searches the ListBox's control template and returns null if no element with
            // that name exists there.
            showTimeRadioButton = listbox.Template.FindName("showTime", listbox) as RadioButton;
            lastPreTimeRadioButton = listbox.Template.FindName("lastPreViewTime", listbox) as RadioButton;
            Border border = sender as Border;
            if (border != null&&border.Tag!=null&&studViewList!=null)
            {
                if (border.Tag.ToString() == "时长")
                {
                    // Each click flips the direction: unchecked becomes checked and sorts
                    // ascending, and the next click sorts descending. A null IsChecked stays null
                    // after the negation, so it sorts descending.
                    showTimeRadioButton.IsChecked = !showTimeRadioButton.IsChecked;
                    showTimeRadioButton.Visibility = Visibility.Visible;
                    lastPreTimeRadioButton.Visibility = Visibility.Collapsed;
                    if (showTimeRadioButton.IsChecked == true)
                    {
                        // Sorting builds a new sequence from studViewList and leaves the stored
                        // list in server order, so every re-sort starts from the same data.
                        listbox.ItemsSource = studViewList.OrderBy(s => s.TimeLong);
                    }
                    else
                    {
                        listbox.ItemsSource = studViewList.OrderByDescending(s => s.TimeLong);
                    }     
                }
                else if (border.Tag.ToString() == "时间")
                {
                    // Each column keeps its own direction in its own radio button, so switching
                    // columns resumes that column's last direction.
                    lastPreTimeRadioButton.IsChecked = !lastPreTimeRadioButton.IsChecked;
                    showTimeRadioButton.Visibility = Visibility.Collapsed;
                    lastPreTimeRadioButton.Visibility = Visibility.Visible;
                    if (lastPreTimeRadioButton.IsChecked == true)
                    {
                        listbox.ItemsSource = studViewList.OrderBy(s => s.ViewTime);
                    }
                    else
                    {
                        listbox.ItemsSource = studViewList.OrderByDescending(s => s.ViewTime);
                    }
                }
            }
        }
    }
}
