using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Events;
using veldaza.DallaVel.TrainingCenter.View;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The view model of the download tab.
    /// </summary>
    public class TabDownloadViewModel: ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TabDownloadViewModel"/> class.
        /// </summary>
        public TabDownloadViewModel()
        {
           
        }
    }
}
