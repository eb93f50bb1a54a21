/*
 * Describes a training package directory and its resource list as a bindable item. IsSelected
 * raises a change notification on each set. DoubleClickCommand is built once and calls OpenCommand
 * with this directory after two mouse releases within about 300 ms.
 */
using veldaza.DallaVel.Model;
using RelayCommand = veldaza.DallaVel.WPF.Control.RelayCommand;
using veldaza.DallaVel.WPF.Command;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CloudTrainingPackage
{
    public class TrainingPackagesDirsOutput:abstractBaseInfo
    {
        /// <summary>
        /// 培训包目录ID
        /// </summary>
        public int PTPackDirId { get; set; }

        /// <summary>
        /// 目录名称
        /// </summary>
        public string PTPackDirName { get; set; }

        /// <summary>
        /// 目录简介
        /// </summary>
        public string PTPackDirIntro { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public List<TrainingPackagesResOutput> PTDirRess { get; set; }


        /// <summary>
        /// The release counter is shared by the handler and the reset tasks.
        /// </summary>
        int _pressCount = 0;
        RelayCommand _doubleClickCommand = null;
        public ICommand DoubleClickCommand
        {
            get
            {
                if (_doubleClickCommand == null)
                {
                    _doubleClickCommand = new RelayCommand(param =>
                         {
                             ExCommandParameter para = (ExCommandParameter)param;
                             var eventArgs = para.EventArgs as System.Windows.Input.MouseButtonEventArgs;
                             if (eventArgs != null)
                             {
                                 // Presses are ignored, so each click counts once, on release.
                                 if (eventArgs.ButtonState != System.Windows.Input.MouseButtonState.Released)
                                     return;

                                 _pressCount++;
                                 // The count is cleared 300 ms after each release, so only
                                 // releases closer together than that reach 2.
                                 var task = new Task(() =>
                                 {
                                     System.Threading.Thread.Sleep(300);
                                     _pressCount = 0;
                                 });
                                 task.Start();

                                 if (_pressCount == 2)
                                 {
                                     // OpenCommand must be assigned before a double click arrives,
                                     // since it is called directly.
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

        bool _isSelected { get; set; }
        /// <summary>
        /// IsSelected
        /// </summary>
        public  bool IsSelected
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
    }
}
