/*
 * Hosts a two-tab collection menu whose tab contents are built on selection. Each tab shows a
 * teacher or student view depending on Globals.RoleType, or a no-login page when no user is logged
 * in. "TabCollectionControl" messages select a tab by its 1-based number, and
 * "SwitchUserClearCollection" empties both content panels; both are registered in the constructor
 * rather than on Loaded. Panels found empty on Loaded are refilled by toggling the selected index,
 * which raises SelectionChanged again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.TrainingCenter.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 统筹整个收藏夹菜单
    /// </summary>
    public partial class TabCollectionView : UserControl
    {
        public TabCollectionView()
        {
            InitializeComponent();          
            this.Loaded += TabCollectionView_Loaded;
            Messenger.Default.Register<int>(this, "TabCollectionControl", TabCollectionControl);
            Messenger.Default.Register<object>(this, "SwitchUserClearCollection", SwitchUserClearCollection);
        }
        
        /// <summary>
        /// Setting SelectedIndex to its current value raises no SelectionChanged, so it is moved to
        /// the other tab and back, and the second change makes TabControl_SelectionChanged rebuild
        /// the empty panel. For example, with tab 0 selected and CollectionTestContent empty, it
        /// sets 1 and then 0. The intermediate switch also runs the handler for the other tab.
        /// </summary>
        private void TabCollectionView_Loaded(object sender, RoutedEventArgs e)
        {
            //收藏弹窗已经关闭但里边的元素一直存在，再双击菜单的时候存在的元素需要销毁再重新创建
            if (collectionTab.SelectedIndex == 0 && CollectionTestContent.Children.Count <= 0)
            {
                collectionTab.SelectedIndex = 1;
                collectionTab.SelectedIndex = 0;
            }
            else if (collectionTab.SelectedIndex == 1 && CollectionExamContent.Children.Count <= 0)
            {
                collectionTab.SelectedIndex = 0;
                collectionTab.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// Clearing both panels makes the next selection or load rebuild them for the new user;
        /// otherwise the Uid checks would keep a view that has the same role tag.
        /// </summary>
        void SwitchUserClearCollection(object obj)
        {
            CollectionTestContent.Children.Clear();
            CollectionExamContent.Children.Clear();
        }
        /// <summary>
        /// 切换标签
        /// </summary>
        /// <param name="index"></param>
        void TabCollectionControl(int index)
        {
            // The message carries a 1-based tab number: 1 selects index 0 and 2 selects index 1.
            collectionTab.SelectedIndex = index - 1;
        }
        /// <summary>
        /// 点击页签动态加载课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is used; a selection change that added nothing, such as a
            // deselection, is ignored.
            if (e == null || e.AddedItems == null || e.AddedItems.Count == 0)//添加失败不去加载
            {
                return;
            }
            // SelectionChanged is a routed event, so selectors inside the tab content can raise it
            // here too; their items are not TabItems and fall out at the null check.
            var tabItem = e.AddedItems[0] as TabItem;
            if (tabItem == null)
            {
                return;
            }
            // Tabs are recognized by their header text, so the header in the markup must match
            // this literal for the content to load.
            if ("练习分析" == tabItem.Header.ToString())
            {
                // With no logged-in user (null, or a UserId of zero or less), the panel is
                // replaced by the no-login page and the role is not consulted.
                if (Globals.LoginUser == null || Globals.LoginUser.UserId <= 0)
                {
                    var PageIndexFloat = new NoLoginPage();
                    PageIndexFloat.DisplayType = "登录后使用此模块[空白提示页]";
                    CollectionTestContent.Children.Clear();
                    CollectionTestContent.Children.Add(PageIndexFloat);
                    return;
                }
                // RoleType 1 gets the teacher view; any other value gets the student view.
                if (Globals.RoleType == 1)
                {
                    // Uid tags the current child. If the matching view is already shown it is
                    // kept, so switching tabs back and forth does not recreate it, while a role
                    // change or a no-login page in the panel causes a rebuild.
                    if (CollectionTestContent.Children.Count > 0 && CollectionTestContent.Children[0].Uid == "CollectionTestView")//老师
                        return;

                    var CollectionTest = new CollectionTestView();
                    CollectionTest.Uid = "CollectionTestView";
                    CollectionTestContent.Children.Clear();
                    CollectionTestContent.Children.Add(CollectionTest);
                }
                else
                {
                    if (CollectionTestContent.Children.Count > 0 && CollectionTestContent.Children[0].Uid == "StuCollectionTestView")//学生
                        return;

                    var StuCollectionTest = new StuCollectionTestView();
                    StuCollectionTest.Uid = "StuCollectionTestView";
                    CollectionTestContent.Children.Clear();
                    CollectionTestContent.Children.Add(StuCollectionTest);
                }
            }
            // Same flow as the first tab, applied to CollectionExamContent with the exam views.
            if ("考核分析" == tabItem.Header.ToString())
            {
                if (Globals.LoginUser == null || Globals.LoginUser.UserId <= 0)
                {
                    var PageIndexFloat = new NoLoginPage();
                    PageIndexFloat.DisplayType = "登录后使用此模块[空白提示页]";
                    CollectionExamContent.Children.Clear();
                    CollectionExamContent.Children.Add(PageIndexFloat);
                    return;
                }                
                if (Globals.RoleType == 1)
                { 
                    if (CollectionExamContent.Children.Count > 0 && CollectionExamContent.Children[0].Uid == "CollectionExamView")//老师
                        return; 

                    var CollectionExam = new CollectionExamView();
                    CollectionExam.Uid = "CollectionExamView";
                    CollectionExamContent.Children.Clear();
                    CollectionExamContent.Children.Add(CollectionExam);
                }
                else
                {
                    if (CollectionExamContent.Children.Count > 0 && CollectionExamContent.Children[0].Uid == "StuCollectionExamView")//学生
                        return;

                    var StuCollectionExam = new StuCollectionExamView();
                    StuCollectionExam.Uid = "StuCollectionExamView";
                    CollectionExamContent.Children.Clear();
                    CollectionExamContent.Children.Add(StuCollectionExam);

                }
            }
        }
        /// <summary>
        /// Selects the tab on mouse down but leaves the event unhandled, so the press still reaches
        /// the tab and its content.
        /// </summary>
        private void TabItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TabItem).IsSelected = true;
            e.Handled = false;
        }
    }
}
