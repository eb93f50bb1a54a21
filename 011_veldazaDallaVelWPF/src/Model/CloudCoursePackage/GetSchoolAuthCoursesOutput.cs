/*
 * Pairs a group name (Major) with the course items shown for it. Each SchoolAuthCourse raises
 * change notifications through abstractBaseInfo's NotifyPropertyChanged and serves ImgUrl with a
 * fixed suffix appended. It turns two mouse releases within about 300 ms into a call to
 * OpenCommand with itself as the parameter.
 */
using veldaza.DallaVel.Model;
using RelayCommand = veldaza.DallaVel.WPF.Control.RelayCommand;
using veldaza.DallaVel.WPF.Command;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CloudCoursePackage
{
    public class GetSchoolAuthCoursesOutput
    {
        public string Major { get; set; }

        public List<SchoolAuthCourse> SchoolAuthCourses { get; set; }
    }

    public class SchoolAuthCourse: abstractBaseInfo
    {
        private bool _isSelected = false;

        public int Id { get; set; }

        public string Name { get; set; }

        private string _imgUrl;
        public string ImgUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_imgUrl))
                {
                    // A stored "cover.jpg" is returned as "cover.jpg@s_2,w_120,h_160", while a
                    // null or blank value returns null.
                    return _imgUrl + "@s_2,w_120,h_160";
                }
                return null;
            }
            set
            {
                _imgUrl = value;
            }
        }

        public int TrialStatus { get; set; }

        public DateTime EndDatetime { get; set; }

        public string EndDatetimeView { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Notifies on every set, even when the value is unchanged.
                NotifyPropertyChanged("IsSelected");

            }
        }

        public ICommand DoubleClickCommand
        {
            get
            {
                // The command is built once and reused on later reads.
                if (_doubleClickCommand == null)
                {
                    _doubleClickCommand = new RelayCommand(param =>
                    {
                        // The parameter must be an ExCommandParameter, and events that are not
                        // mouse-button events are ignored.
                        ExCommandParameter para = (ExCommandParameter)param;
                        var eventArgs = para.EventArgs as MouseButtonEventArgs;
                        if (eventArgs != null)
                        {
                            // Only releases are counted, so a press and its release count once.
                            if (eventArgs.ButtonState != MouseButtonState.Released)
                                return;

                            _pressCount++;
                            // A background task resets the counter 300 ms after each release,
                            // which closes the double-click window.
                            var task = new Task(() =>
                            {
                                System.Threading.Thread.Sleep(300);
                                _pressCount = 0;
                            });
                            task.Start();

                            // Releases at 0 and 200 ms reach 2 and open the item; releases at 0
                            // and 400 ms are split by the reset and never reach 2.
                            if (_pressCount == 2)
                            {
                                OpenCommand.Execute(this);
                            }
                        }
                    });
                }
                return _doubleClickCommand;
            }
        }

        /// <summary>
        /// 双击打开方法
        /// </summary>
        public ICommand OpenCommand { get; set; }

        public ICommand CopyCommand { get; set; }

        public ICommand BuildCourseCommand { get; set; }

        /// <summary>
        /// Shared by the command handler and the reset tasks.
        /// </summary>
        int _pressCount = 0;
        RelayCommand _doubleClickCommand = null;
    }
}
