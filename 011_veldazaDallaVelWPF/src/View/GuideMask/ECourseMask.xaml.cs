/*
 * Shows the first guide overlay. Its button records that step, then chains to the next guide for
 * the current section. The cloud course package section gets BuildCourseMask and course space gets
 * CourseSpaceMask. In any other section no further overlay is shown.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.GuideMask
{
        /// <summary>
        /// ECourseMask.xaml 的交互逻辑
        /// </summary>
        public partial class ECourseMask : UserControl
        {
            public ECourseMask()
            {
                InitializeComponent();
            }

            private void CustomerButton_Click(object sender, RoutedEventArgs e)
            {
                Common.CommonMethod.SetGuideMaskStatus(GuideMaskEnum.ECourseMask);
                // When no main window exists, only the status is recorded.
                if (Globals.mainWindowNew != null)
                {
                    // The two checks test the same selectNavigation value, so at most one of them
                    // matches and replaces maskContent.
                    if (Globals.mainWindowNew.selectNavigation == SelectNavigationButtonEnum.CloudCoursePackage)
                    {
                        Globals.mainWindowNew.maskContent.Content = new BuildCourseMask();
                        Globals.mainWindowNew.gridGuideMask.Visibility = Visibility.Visible;
                    }
                    if (Globals.mainWindowNew.selectNavigation == SelectNavigationButtonEnum.CourseSpace)
                    {
                        Globals.mainWindowNew.maskContent.Content = new CourseSpaceMask();
                        Globals.mainWindowNew.gridGuideMask.Visibility = Visibility.Visible;
                    }
                }

            }
        }
    }
