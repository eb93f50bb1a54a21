/*
 * Shows the training agents of one task, lets the user pick or clear the student assigned to each,
 * and saves the assignments. The constructor fetches the list on a worker thread through
 * TerminalPool and binds it on the UI thread. The choose button edits rows of the shared
 * GroupAgentList in place. Save sends a trimmed copy of every row back through an asynchronous
 * TerminalPool call and closes the window only when the server returns a positive count.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// GroupAgentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GroupAgentWindow : CustomerWindow
    {
        /// <summary>
        /// Filled from a background thread in the constructor, so it stays null until the fetch
        /// finishes; both click handlers read it.
        /// </summary>
        public ObservableCollection<CubeTrainingAgentModel> GroupAgentList { get; set; }
        public GroupAgentWindow(int taskID)
        {
            InitializeComponent();
            loading.Visibility = Visibility.Visible;
            // The fetch runs off the UI thread so the window can show the loading indicator
            // meanwhile; the results are bound through Dispatcher.Invoke because controls may only
            // be touched on their own thread.
            Task.Factory.StartNew(() =>
            {
                GroupAgentList = TerminalPool.Read<ObservableCollection<CubeTrainingAgentModel>>(TerminalPool.CommandList["GetTrainAgents"].SetValue(new string[] { taskID.ToString() }));
                Dispatcher.Invoke(new System.Action(() =>
                {
                    loading.Visibility = Visibility.Collapsed;
                    groupAgentListBox.ItemsSource = GroupAgentList;
                }));
            });
        }

        private void btnChoiceStudent_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as CustomerButton;
            // Each row button's DataContext is the agent row it belongs to; any other context is
            // ignored.
            var agent = obj.DataContext as CubeTrainingAgentModel;
            if(agent != null)
            {
                // The picker receives the full list together with the row's current agent user.
                var window = new ChoiceAgentStudentWindow(GroupAgentList, agent.AgentUser);
                window.ShowDialog();
                if(window.DialogResult ==true)
                {
                    // An ID of 0 from the picker means no student is assigned, so the row's
                    // AgentUser is cleared.
                    if(window.AgentUserID == 0)
                    {
                        agent.AgentUser = null;
                    }
                    else
                    {
                        agent.AgentUser = new veldaza.DallaVel.Model.WebModel2.UserInfo()
                        {
                            Id = window.AgentUserID,
                            Name = window.AgentUserName
                        };
                    }
                    // Resetting ItemsSource to null and back makes the list box rebuild its rows,
                    // so the new AgentUser shows even if the row raises no change notification.
                    groupAgentListBox.ItemsSource = null;
                    groupAgentListBox.ItemsSource = GroupAgentList;
                }
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only the four fields the update needs are sent; a row with no AgentUser goes out
            // with UserId 0.
            var list = new List<CubeTrainingAgentModel>();
            foreach (var item in GroupAgentList)
            {
                list.Add(new CubeTrainingAgentModel()
                {
                    Id = item.Id,
                    GroupId = item.GroupId,
                    UserId = item.AgentUser == null ? 0 : item.AgentUser.Id,
                    CubeTrainingId = item.CubeTrainingId
                });
            }

            loading.Visibility = Visibility.Visible;
            TerminalPool.AsyncRead<int>(TerminalPool.CommandList["UpdateTrainingAgent"]
                    .SetValue(null, list)
                    .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "分配代理学生", "", ""), ar =>
                    {
                        try
                        {
                            // The callback gets only the IAsyncResult, so the original delegate is
                            // recovered from it to call EndInvoke, which yields the int result and
                            // rethrows any failure of the call into the catch below.
                            var result = ((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate as TerminalPool.OnRead<int>;
                            var Result = result.EndInvoke(ar);
                            this.Dispatcher.Invoke(new System.Action(() =>
                            {
                                loading.Visibility = Visibility.Collapsed;
                                // A result above zero counts as success; zero or a negative value
                                // shows the failure tooltip and leaves the window open for another
                                // try.
                                if (Result > 0)
                                {
                                    this.Close();
                                    Globals.ShowToolTip("保存成功");
                                }
                                else
                                {
                                    Globals.ShowToolTip("保存失败");
                                }
                            }));
                        }
                        catch (System.Exception error)
                        {
                            // The error is logged to the "Error" logger and the loading indicator
                            // is hidden so the window does not stay blocked.
                            var log = LogManager.GetLogger("Error");
                            log.Error(error.Message, error);
                            this.Dispatcher.Invoke(new System.Action(() =>
                            {
                                loading.Visibility = Visibility.Collapsed;
                                Globals.ShowToolTip("保存失败");
                            }));
                        }
                    });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
