/*
 * Holds a course's list of teaching activities behind a shared instance and fills it from a
 * background request. Initializetion stores the course id, clears the list and starts the fetch. A
 * version counter ties each fetch to the call that started it, so only results from the latest
 * call reach the list. CreateSignCommand opens a window to create a sign-in record for the stored
 * course.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.UILibrary.Controls;
using veldaza.Communication;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    public class AttendanceCheckViewModel : BaseViewModel
    {
        private int CourseID { get; set; }
        /// <summary>
        /// Incremented by every Initializetion call and compared on the UI thread when results
        /// arrive.
        /// </summary>
        private int _loadVersion;
        public static AttendanceCheckViewModel _instance = null;
        /// <summary>
        /// Created on first access; the setter allows replacing or clearing the shared instance.
        /// </summary>
        public static AttendanceCheckViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AttendanceCheckViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        private ObservableCollection<EducationActivityModel> _signRecordsList = new ObservableCollection<EducationActivityModel>();

        public ObservableCollection<EducationActivityModel> SignRecordsList
        {
            get { return _signRecordsList; }
            set
            {
                _signRecordsList = value;
            }
        }

        public AttendanceCheckViewModel()
        {
        }

        public void Initializetion(int courseId)
        {
            CourseID = courseId;
            // Example: loading course 5 and then course 7 before the first request ends gives
            // versions 1 and 2, so the items from the course 5 request are dropped.
            int version = ++_loadVersion;
            // Cleared on the calling thread before the request starts, so the previous course's
            // items disappear at once.
            SignRecordsList.Clear();
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                GetEducationActivityPageOutputModel result = GetDataList<GetEducationActivityPageOutputModel>("GetEducationActivityPage", new string[] { courseId.ToString(), 1.ToString(), "0", "99", null });
                if (result != null)
                {
                    foreach (var item in result.Models)
                        App.Current.Dispatcher.Invoke(new Action(() => { if (version == _loadVersion) SignRecordsList.Add(item); }));
                }
            }
                        );
        }

        RelayCommand _createSignCommand = null;

        public ICommand CreateSignCommand
        {
            get
            {
                if (_createSignCommand == null)
                    _createSignCommand = new RelayCommand(delegate (object param)
                    {
                        // Uses the course id from the last Initializetion call, or 0 if none has
                        // run.
                        var createSignWindow = new CreateSignRecordWindow(CourseID);
                        createSignWindow.ShowDialog();
                    });
                return _createSignCommand;
            }
        }

    }
}
