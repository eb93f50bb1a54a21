/*
 * Lets a teacher edit a course's score levels, held in one list of positive and one list of
 * negative levels, each capped at six entries. While a list has room, its last entry is a
 * placeholder model flagged IsAddCommand, whose AddCommand opens the add dialog. Loading, adding
 * and deleting all keep that placeholder last, or drop it once the list fills. Adding and editing
 * both go through AddScoreLevelWindow, which is given the other levels. SaveCommand sends every
 * non-placeholder level to the server on a background thread and closes the window once the server
 * reports success.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication;
using veldaza.Communication.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    public class SetCourseScoreLevelViewModel : BaseViewModel
    {
        /// <summary>
        /// Course whose levels are loaded and saved; the constructor sets it once.
        /// </summary>
        private int courseID { get; set; }

        private ObservableCollection<CourseScoreLevelsModel> _coursePlusScoreLevelsList = new ObservableCollection<CourseScoreLevelsModel>();
        public ObservableCollection<CourseScoreLevelsModel> CoursePlusScoreLevelsList
        {
            get { return _coursePlusScoreLevelsList; }
            set { _coursePlusScoreLevelsList = value; }
        }

        private ObservableCollection<CourseScoreLevelsModel> _courseReduceScoreLevelsList = new ObservableCollection<CourseScoreLevelsModel>();
        public ObservableCollection<CourseScoreLevelsModel> CourseReduceScoreLevelsList
        {
            get { return _courseReduceScoreLevelsList; }
            set { _courseReduceScoreLevelsList = value; }
        }

        /// <summary>
        /// Placeholder shown at the end of the positive list. Its Score of 1 is what AddCommand
        /// passes to the add dialog, and the same instance is put back whenever a delete frees a
        /// slot.
        /// </summary>
        private CourseScoreLevelsModel PlusScoreModelAddCommand { get; set; }

        /// <summary>
        /// Negative counterpart of the placeholder above; it passes -1 to the dialog.
        /// </summary>
        private CourseScoreLevelsModel ReduceScoreModelAddCommand { get; set; }

        public SetCourseScoreLevelViewModel(int _courseID)
        {
            courseID = _courseID;

            PlusScoreModelAddCommand = new CourseScoreLevelsModel()
            {
                Score = 1,
                IsAddCommand = true,
                AddCommand = AddCommand
            };
            ReduceScoreModelAddCommand = new CourseScoreLevelsModel()
            {
                Score = -1,
                IsAddCommand = true,
                AddCommand = AddCommand
            };

            // Read synchronously; when it returns null neither list is filled and neither
            // placeholder is added, so no level can be added either.
            var courseScoreLevels = TerminalPool.Read<IEnumerable<CourseScoreLevelsModel>>(TerminalPool.CommandList["GetCourseScoreLevels"].SetValue(courseID.ToString()));

            if (courseScoreLevels != null)
            {
                foreach (var item in courseScoreLevels)
                {
                    // Loaded levels get the edit and delete commands; reading these properties
                    // here is also what creates the relay commands.
                    item.EditorCommand = EditorCommand;
                    item.DeleteCommand = DeleteCommand;

                    // The adds run on the UI dispatcher because the lists are bound collections.
                    // Invoke waits for each add to finish, so the counts checked below include
                    // every loaded level.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // A score of 0 goes into neither list, and levels beyond the sixth of each
                        // sign are dropped. For example, eight positive levels leave the first six
                        // in the list, and then no placeholder is added.
                        if (item.Score > 0 && CoursePlusScoreLevelsList.Count() < 6)
                        {
                            CoursePlusScoreLevelsList.Add(item);
                        }
                        else if (item.Score < 0 && CourseReduceScoreLevelsList.Count() < 6)
                        {
                            CourseReduceScoreLevelsList.Add(item);
                        }
                    }));
                }

                // The placeholder is appended last, and only when a slot is still free.
                if (CoursePlusScoreLevelsList.Count() < 6)
                {
                    CoursePlusScoreLevelsList.Add(PlusScoreModelAddCommand);
                }
                if (CourseReduceScoreLevelsList.Count() < 6)
                {
                    CourseReduceScoreLevelsList.Add(ReduceScoreModelAddCommand);
                }
            }
        }

        #region AddCommand
        private RelayCommand _addCommand = null;
        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                            return;

                        var model = param as CourseScoreLevelsModel;
                        // The dialog receives every entry of both lists, placeholders included,
                        // together with the score of the clicked placeholder.
                        var scoreLevelsList = new List<CourseScoreLevelsModel>();
                        foreach (var item in CoursePlusScoreLevelsList)
                        {
                            scoreLevelsList.Add(item);
                        }
                        foreach (var item in CourseReduceScoreLevelsList)
                        {
                            scoreLevelsList.Add(item);
                        }

                        var addWindow = new AddScoreLevelWindow(model.Score, scoreLevelsList);

                        addWindow.ShowDialog();

                        if (addWindow.DialogResult == true)
                        {
                            var addScoreLevelModel = new CourseScoreLevelsModel()
                            {
                                EditorCommand = EditorCommand,
                                DeleteCommand = DeleteCommand,
                                Name = addWindow.Name,
                                Score = addWindow.Score
                            };

                            // The new level goes into the list that matches the sign the dialog
                            // returns, which need not be the list whose placeholder was clicked; a
                            // score of 0 goes to the negative list.
                            if (addScoreLevelModel.Score > 0)
                            {
                                // Inserting at Count - 1 places the level just before the
                                // placeholder, which is the last entry.
                                CoursePlusScoreLevelsList.Insert(CoursePlusScoreLevelsList.Count() - 1, addScoreLevelModel);
                            }
                            else
                            {
                                CourseReduceScoreLevelsList.Insert(CourseReduceScoreLevelsList.Count() - 1, addScoreLevelModel);
                            }

                            // Trims the list back to six by dropping its last entry, the
                            // placeholder. For example, five levels plus the placeholder make six;
                            // the insert makes seven, and removing the last entry leaves six
                            // levels and no add entry.
                            if (CoursePlusScoreLevelsList.Count() > 6)
                            {
                                CoursePlusScoreLevelsList.RemoveAt(CoursePlusScoreLevelsList.Count() - 1);
                            }
                            if (CourseReduceScoreLevelsList.Count() > 6)
                            {
                                CourseReduceScoreLevelsList.RemoveAt(CourseReduceScoreLevelsList.Count() - 1);
                            }
                        }
                    });
                }
                return _addCommand;
            }
        }
        #endregion

        #region EditorCommand
        private RelayCommand _editorCommand = null;
        public ICommand EditorCommand
        {
            get
            {
                if (_editorCommand == null)
                {
                    _editorCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                            return;

                        var model = param as CourseScoreLevelsModel;

                        // Entries with the same name as the edited level are left out, so the
                        // dialog gets only the other levels; any other level sharing that name is
                        // left out as well.
                        var scoreLevelsList = new List<CourseScoreLevelsModel>();
                        foreach (var item in CoursePlusScoreLevelsList)
                        {
                            if (item.Name != model.Name)
                            {
                                scoreLevelsList.Add(item);
                            }
                        }
                        foreach (var item in CourseReduceScoreLevelsList)
                        {
                            if (item.Name != model.Name)
                            {
                                scoreLevelsList.Add(item);
                            }
                        }

                        var saveWindow = new AddScoreLevelWindow(model.Name, model.Score, scoreLevelsList);

                        saveWindow.ShowDialog();

                        if (saveWindow.DialogResult == true)
                        {
                            // The model is changed in place and stays in its current list,
                            // whatever the sign of the new score.
                            model.Name = saveWindow.Name;
                            model.Score = saveWindow.Score;
                        }
                    });
                }
                return _editorCommand;
            }
        }
        #endregion

        #region DeleteCommand
        private RelayCommand _deleteCommand = null;
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                            return;
                        var model = param as CourseScoreLevelsModel;
                        // The list is chosen by which list currently holds the level.
                        if (CoursePlusScoreLevelsList.Contains(model))
                        {
                            CoursePlusScoreLevelsList.Remove(model);
                            // Freeing a slot brings the placeholder back at the end if it is
                            // missing. For example, six levels with no placeholder: deleting one
                            // leaves five, and the placeholder is appended to make six entries
                            // again.
                            if (CoursePlusScoreLevelsList.Count() < 6)
                            {
                                if (!CoursePlusScoreLevelsList.Any(c => c.IsAddCommand))
                                {
                                    CoursePlusScoreLevelsList.Add(PlusScoreModelAddCommand);
                                }
                            }
                        }
                        else
                        {
                            // Any level not found in the positive list is removed from the
                            // negative one; Remove leaves the list unchanged if the level is
                            // absent there too.
                            CourseReduceScoreLevelsList.Remove(model);
                            if (CourseReduceScoreLevelsList.Count() < 6)
                            {
                                if (!CourseReduceScoreLevelsList.Any(c => c.IsAddCommand))
                                {
                                    CourseReduceScoreLevelsList.Add(ReduceScoreModelAddCommand);
                                }
                            }
                        }
                    });
                }
                return _deleteCommand;
            }
        }
        #endregion

        #region SaveCommand
        private RelayCommand _saveCommand = null;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand((param) =>
                    {
                        #region main
                        // The whole save runs on a pool thread, including building the payload
                        // from the bound lists.
                        Task.Factory.StartNew(() =>
                        {
                            // The parameter is the dialog window; without one, nothing is saved.
                            if (param == null) return;

                            var saveModel = new ResponseCourseScoreLevels();
                            saveModel.CourseId = courseID;

                            saveModel.CourseScoreLevels = new List<CourseScoreLevel>();

                            foreach (var item in CoursePlusScoreLevelsList)
                            {
                                // Placeholders are skipped because they carry an AddCommand;
                                // levels created by AddCommand have none set.
                                if (item.AddCommand == null)
                                {
                                    // LevelId is copied as it is; levels added in this session
                                    // keep the model's default LevelId.
                                    saveModel.CourseScoreLevels.Add(new CourseScoreLevel()
                                    {
                                        ID = item.LevelId,
                                        CourseID = courseID,
                                        Name = item.Name,
                                        Score = item.Score
                                    });
                                }
                            }
                            foreach (var item in CourseReduceScoreLevelsList)
                            {
                                if (item.AddCommand == null)
                                {
                                    saveModel.CourseScoreLevels.Add(new CourseScoreLevel()
                                    {
                                        ID = item.LevelId,
                                        CourseID = courseID,
                                        Name = item.Name,
                                        Score = item.Score
                                    });
                                }
                            }

                            var window = param as Window;

                            // The wait indicator is shown before the request and hidden after it,
                            // whatever the result.
                            IsWaitVisibility = Visibility.Visible;
                            Task.Factory.StartNew(() =>
                            {
                                // The log arguments carry the title of the course currently
                                // selected in PageMyCourseViewModel.Instance.
                                var result = TerminalPool.Read<AjaxResponseModel<bool>>(TerminalPool.CommandList["SubmitCourseLevels"].SetValue(obj: saveModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", PageMyCourseViewModel.Instance.SelectedCourseInfo.Title, "", ""));
                                IsWaitVisibility = Visibility.Collapsed;
                                // On failure or a null response, the window stays open and no
                                // message is shown.
                                if (result != null && result.Success)
                                {
                                    if (window != null)
                                    {
                                        // Closing the window and showing the tooltip must happen
                                        // on the UI thread, so both go through the dispatcher.
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            window.Close();
                                            Globals.ShowToolTip("保存成功");
                                        }));
                                    }
                                }
                            });
                        });
                        #endregion
                    });
                }
                return _saveCommand;
            }
        }
        #endregion

    }
}
