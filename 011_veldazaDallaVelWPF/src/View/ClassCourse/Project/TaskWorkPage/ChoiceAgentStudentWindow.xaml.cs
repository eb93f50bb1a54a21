/*
 * Shows the course's agent groups with their students so that one student can be picked as the
 * agent. The constructor copies each CubeTrainingAgentModel group into a local AgentGroup list,
 * marking the current agent as selected, and binds it to itemsControl. Save searches the list for
 * the first selected student and publishes that id and name. If none is selected, it publishes 0
 * and an empty name, then closes with DialogResult true.
 */
using veldaza.DallaVel.Model.WebModel2;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;
using veldaza.UILibrary.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// ChoiceAgentStudentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChoiceAgentStudentWindow : CustomerWindow
    {
        public List<AgentGroup> AgentGroupList { get;  set; } = new List<AgentGroup>();
        public int AgentUserID { get; set; }
        public string AgentUserName { get; set; }

        public ChoiceAgentStudentWindow(ObservableCollection<CubeTrainingAgentModel> groupAgentList, UserInfo agentUser)
        {
            InitializeComponent();
            // The groups are copied, so ticks made in the list change only these AgentStudent
            // objects, never the caller's collection.
            foreach (var item in groupAgentList)
            {
                var users = new List<AgentStudent>();
                foreach (var user in item.Users)
                {
                    users.Add(new AgentStudent()
                    {
                        Id = (int)user.Id,
                        Name = user.Name,
                        IsSelected = agentUser != null && agentUser.Id == user.Id
                    });
                }
                AgentGroupList.Add(new AgentGroup()
                {
                    Id = item.Id,
                    GroupName = item.GroupName,
                    Users = users
                });
            }
            itemsControl.ItemsSource = AgentGroupList;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // If several students are ticked, the first selected student in the first group that
            // has one wins.
            var agentGroup = AgentGroupList.FirstOrDefault(g => g.Users.Any(u => u.IsSelected));
            if (agentGroup != null)
            {
                var agentUser = agentGroup.Users.First(u => u.IsSelected);
                AgentUserID = agentUser.Id;
                AgentUserName = agentUser.Name;
            }
            else
            {
                // Saving with nobody selected is allowed and reports 0 and "" to mean no agent.
                AgentUserID = 0;
                AgentUserName = "";
            }
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult leaves AgentUserID and AgentUserName untouched.
            Close();
        }

        public class AgentGroup
        {
            public int Id { get; set; }
            public string GroupName { get; set; }
            public List<AgentStudent> Users { get; set; }
        }

        public class AgentStudent
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
