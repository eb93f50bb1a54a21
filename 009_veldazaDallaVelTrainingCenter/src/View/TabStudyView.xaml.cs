/*
 * Hosts the study tabs for training tasks, assessment tasks and management, and fills each tab's
 * panel when that tab is selected. Without a logged-in user a panel gets a login prompt. With
 * RoleType 1 it gets the teacher view, and with any other role the student view. Each child
 * carries a Uid, and a panel already showing the wanted Uid is left alone, so views are built once
 * and kept. Messages let other code select a tab by one-based position or clear all panels when
 * the user changes. The Loaded handler re-triggers selection so the first tab gets refilled.
 */
using veldaza.DallaVel.Core;
using veldaza.DallaVel.TrainingCenter.Controls;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///     TabStudyView.xaml 的交互逻辑
    /// </summary>
    public partial class TabStudyView : UserControl
    {
        public TabStudyView()
        {
            InitializeComponent();
            Messenger.Default.Register<int>(this, "TabStudyControl", TabStudyControl);
            Messenger.Default.Register<object>(this, "SwitchUserClearStudy", SwitchUserClearStudy);
            this.Loaded += TabStudyView_Loaded;
        }

        private void TabStudyView_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty panel or a login prompt means the first tab may need refilling, for example
            // after a login.
            if (TraningCourseContent.Children.Count <= 0 || TraningCourseContent.Children[0].Uid == "BlankPageLogin")
            {
                // Passing through -1 makes the switch to 0 raise SelectionChanged even when the
                // first tab was already selected. Assigning 0 directly would not raise it.
                studyTab.SelectedIndex = -1;
                studyTab.SelectedIndex = 0;
            }
        }

        private void SwitchUserClearStudy(object obj)
        {
            // Emptying all three panels defeats the Uid checks, so the next tab selection builds
            // fresh views for the new user instead of keeping the previous user's views.
            TraningCourseContent.Children.Clear();
            ExamineContent.Children.Clear();
            MyCourseContent.Children.Clear();
        }

        /// <summary>
        /// 当在实践任务、考核任务、我的课程选项卡中切换时
        /// 控制显示对应的页面
        /// 登录之前显示--空白提示页
        /// 老师身份登录 显示--教学界面
        /// 学生身份登录 显示--关注的课程界面
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that only removes items has nothing to show.
            if (e == null || e.AddedItems == null || e.AddedItems.Count == 0)
            {
                return;
            }
            // SelectionChanged is a routed event, so selections inside nested list controls also
            // arrive here. Anything that is not a TabItem is ignored.
            TabItem curTabItem = e.AddedItems[0] as TabItem;

            if (curTabItem == null)
            {
                return;
            }
            //实训任务（已发布，归档，新建，及时评估）此核心模块控制
            if ("实训任务" == curTabItem.Header.ToString())
            {
                // A missing user, or a user id of zero or below, counts as not logged in.
                if (Globals.LoginUser == null || Globals.LoginUser.UserId <= 0)
                {
                    // A login prompt that is already showing is kept rather than recreated.
                    if (TraningCourseContent.Children.Count > 0 && TraningCourseContent.Children[0].Uid == "BlankPageLogin")
                    {
                        return;
                    }
                    var noLoginPage = new NoLoginPage();
                    noLoginPage.Uid = "BlankPageLogin";
                    noLoginPage.DisplayType = "登录后使用此模块[空白提示页]";
                    TraningCourseContent.Children.Clear();
                    TraningCourseContent.Children.Add(noLoginPage);
                }
                else
                {
                    // When the user has no role list, the panel is left unchanged.
                    if (Globals.LoginUser.Roles == null) return;
                    // RoleType 1 selects the teacher view. Any other value falls through to the
                    // student view.
                    if (Globals.RoleType == 1)
                    {
                        //每次从非实训任务的界面打开该界面都需重新加载
                        if (TraningCourseContent.Children.Count > 0 && TraningCourseContent.Children[0].Uid == "TrainingCoursesView")
                        {
                            // Returning ends the whole handler. Only one header can match, so no
                            // other panel is skipped by this.
                            return;
                        }
                        var trainingCoursesView = new TrainingCoursesView();
                        trainingCoursesView.Uid = "TrainingCoursesView";
                        // Clearing before adding keeps the chosen view as child 0, which is where
                        // the Uid checks look.
                        TraningCourseContent.Children.Clear();
                        TraningCourseContent.Children.Add(trainingCoursesView);
                    }
                    else
                    {
                        //每次从非实训任务的界面打开该界面都需重新加载
                        if (TraningCourseContent.Children.Count > 0 && TraningCourseContent.Children[0].Uid == "StuTrainingCoursesView")
                        {
                            return;
                        }
                        var stuTrainingCoursesView = new StuTrainingCoursesView();
                        stuTrainingCoursesView.Uid = "StuTrainingCoursesView";
                        TraningCourseContent.Children.Clear();
                        TraningCourseContent.Children.Add(stuTrainingCoursesView);
                    }
                }
            }
            //考核任务（进行中，历史）此核心模块控制
            if ("考核任务" == curTabItem.Header.ToString())
            {
                // Unlike the training tab, this section chooses a view without checking the role
                // list.
                if (Globals.LoginUser == null || Globals.LoginUser.UserId <= 0)
                {
                    if (ExamineContent.Children.Count > 0 && ExamineContent.Children[0].Uid == "BlankPageLogin")
                    {
                        return;
                    }
                    var noLoginPage = new NoLoginPage();
                    noLoginPage.Uid = "BlankPageLogin";
                    noLoginPage.DisplayType = "登录后使用此模块[空白提示页]";
                    ExamineContent.Children.Clear();
                    ExamineContent.Children.Add(noLoginPage);
                }  
                else if (Globals.RoleType == 1)
                {
                    if (ExamineContent.Children.Count > 0 && ExamineContent.Children[0].Uid == "TrainingExamineView")
                    {
                        return;
                    }
                    var trainingExamineView = new TrainingExamineView();
                    trainingExamineView.Uid = "TrainingExamineView";
                    ExamineContent.Children.Clear();
                    ExamineContent.Children.Add(trainingExamineView);
                }
                else
                {
                    if (ExamineContent.Children.Count > 0 && ExamineContent.Children[0].Uid == "StuTrainingExamineView")
                    {
                        return;
                    }
                    // The student branch builds the same view type under its own Uid, so a role
                    // change still replaces the panel content.
                    var stuTrainingExamineView = new TrainingExamineView();
                    stuTrainingExamineView.Uid = "StuTrainingExamineView";
                    ExamineContent.Children.Clear();
                    ExamineContent.Children.Add(stuTrainingExamineView);
                }
            }

            //课程实训（包括获取实训列表，删除实训）此核心模块控制
            if ("管理" == curTabItem.Header.ToString())
            {
                // The not-logged-in case works the same way as in the other two tabs.
                if (Globals.LoginUser == null || Globals.LoginUser.UserId <= 0)
                {
                    if (MyCourseContent.Children.Count > 0 && MyCourseContent.Children[0].Uid == "BlankPageLogin")
                    {
                        return;
                    }
                    var noLoginPage = new NoLoginPage();
                    noLoginPage.Uid = "BlankPageLogin";
                    noLoginPage.DisplayType = "登录后使用此模块[空白提示页]";
                    MyCourseContent.Children.Clear();
                    MyCourseContent.Children.Add(noLoginPage);
                }
                else
                {
                    // This uses the same teacher/student split as the other tabs, here with the
                    // course management views.
                    if (Globals.RoleType == 1)
                    {
                        if (MyCourseContent.Children.Count > 0 && MyCourseContent.Children[0].Uid == "MyCoursesView")
                        {
                            return;
                        }
                        var myCoursesView = new MyCoursesView();
                        myCoursesView.Uid = "MyCoursesView";
                        MyCourseContent.Children.Clear();
                        MyCourseContent.Children.Add(myCoursesView);
                    }
                    else
                    {
                        if (MyCourseContent.Children.Count > 0 && MyCourseContent.Children[0].Uid == "StuMyCoursesView")
                        {
                            return;
                        }
                        var stuMyCourseView = new StuMyCoursesView();
                        stuMyCourseView.Uid = "StuMyCoursesView";
                        MyCourseContent.Children.Clear();
                        MyCourseContent.Children.Add(stuMyCourseView);
                    }
                    
                }
            }
           
        }
      
        void TabStudyControl(int index)
        {
            // Messages use one-based positions, so 1 selects the first tab.
            studyTab.SelectedIndex = index - 1;
        }
    }
}
