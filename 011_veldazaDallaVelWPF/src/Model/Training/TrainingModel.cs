/*
 * Wraps a CubeTrainingModel for display in a training list. Identity, title, course, creation time
 * and the item and agent lists pass straight through to the wrapped model. Status writes back to
 * the model and raises change notifications for both the value and its text form. The configure,
 * start, stop, report and delete commands are assigned by the owner, while OpenCommand detects a
 * double click by counting mouse releases within 300 ms and then raises ShowDisplayEvent.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.Training
{
    public class TrainingModel : ViewModelBase
    {
        /// <summary>
        /// All pass-through properties read from this model, and Status and SetValue write into it.
        /// </summary>
        private CubeTrainingModel _model;
        public String BindText { get; set; }
        public string OpenCommandParam { get; set; }

        public ICommand CommandConfigAgent { get; set; }
        public ICommand CommandStartTraining { get; set; }
        public ICommand CommandShowReport { get; set; }
        public ICommand CommandStopTraining { get; set; }
        public ICommand DeleteTrainingCommand { get; set; }

        /// <summary>
        /// Raised with this instance as sender when OpenCommand sees a double click.
        /// </summary>
        public event EventHandler ShowDisplayEvent = null;
        int _pressCount = 0;
        /// <summary>
        /// Never set to true in this class, so every reset task sleeps and clears the count.
        /// </summary>
        bool CounterIsStart = false;

        //鼠标按下
        #region 鼠标按下
        public ICommand OpenCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand<ExCommandParameter>(
                                                p =>
                                                {
                                                    // The parameter's EventArgs are read directly, so
                                                    // this command must receive a non-null parameter.
                                                    // Events other than mouse-button events are ignored.
                                                    MouseButtonEventArgs e = p.EventArgs as MouseButtonEventArgs;
                                                    if (e != null)
                                                    {
                                                        //双击事件
                                                        if (e.ButtonState != MouseButtonState.Released)
                                                            return;
                                                        _pressCount++;
                                                        // Each release starts its own task that clears the
                                                        // count 300 ms later. Releases at 0 ms and 250 ms
                                                        // reach 2 and raise ShowDisplayEvent, while a second
                                                        // one at 350 ms starts over at 1.
                                                        Task task = new Task(() =>
                                                        {
                                                            if (CounterIsStart) return;
                                                            System.Threading.Thread.Sleep(300);
                                                            _pressCount = 0;

                                                        });
                                                        task.Start();
                                                        switch (_pressCount)
                                                        {
                                                            // A single click does nothing, and a third release
                                                            // inside the window matches no case.
                                                            case 1:
                                                                break;
                                                            case 2:
                                                                if (ShowDisplayEvent != null)
                                                                    ShowDisplayEvent(this, new EventArgs());
                                                                                                                                
                                                                break;

                                                        }
                                                    }
                                                }, prop => true);
            }
        }
        #endregion


        public TrainingModel(CubeTrainingModel model)
        {
            this._model = model;
        }

        public int Id { get { return _model.Id; } }
        public Guid Key { get { return _model.Key; } }


        public string Title { get { return _model.Title; } }

        public List<CubeTrainingItemModel> CubeTrainingList { get { return _model.CubeTrainingList; } }

        public List<CubeTrainingAgentModel> CubeTrainingAgentList { get { return _model.CubeTrainingAgentList; } }

        public int CubeCourseId { get { return _model.CubeCourseId; } }

        public DateTime CreationTime { get { return _model.CreationTime; } }

        public TrainingStatus Status
        {
            get
            {
                return _model.Status;
            }
            set
            {
                _model.Status = value;
                // LocalStatus is derived from the status and has no setter, so it is raised here
                // to refresh its bound text.
                this.RaisePropertyChanged("LocalStatus");
                this.RaisePropertyChanged("Status");
            }
        }
        public string LocalStatus
        {
            get
            {
                // Each of the three known statuses maps to its own label, and any other value
                // gives an empty string.
                switch (_model.Status)
                {
                    case TrainingStatus.未开始:
                        return "未开始";
                    case TrainingStatus.进行中:
                        return "进行中";
                    case TrainingStatus.已结束:
                        return "已结束";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Changes the status without raising any notification, unlike the Status setter, so bound
        /// views keep the old value until refreshed another way.
        /// </summary>
        public void SetValue(TrainingStatus status)
        {
            this._model.Status = status;
        }
    }
}
