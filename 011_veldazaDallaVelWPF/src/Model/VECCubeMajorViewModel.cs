/*
 * Extends VECCubeMajorModel with view state for one major: a courseware list started empty in the
 * constructor, an expansion flag, and left and right scroll commands supplied by the owning view.
 */
using veldaza.DallaVel.Model.WebModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

// ReSharper disable once CheckNamespace

namespace veldaza.DallaVel.WPF.Model
{


    public class VECCubeMajorViewModel : VECCubeMajorModel
    {

        public VECCubeMajorViewModel() : base()
        {
            CoursewareList=new ObservableCollection<FileInfoViewModel>();
        }

        public ObservableCollection<FileInfoViewModel> CoursewareList { get; set; }


        public bool IsExpanded { get; set; }

        public ICommand LeftScrollCommand { get; set; }

        public ICommand RightScrollCommand { get; set; }
    }
}
