/*
 * Declares two view models for course management, both derived from the MvvmLight view model base.
 * Each has an empty constructor and no properties or commands yet, so neither holds state.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using NLog;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    // 添加课程
    public class CoursesAddItemViewModel:GalaSoft.MvvmLight.ViewModelBase
    {
        public CoursesAddItemViewModel()
        {

        }
    }

    public class CoursesManageViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public CoursesManageViewModel()
        {

        }
    }
}
