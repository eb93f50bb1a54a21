/*
 * Declares an empty view model derived from the MVVM Light base.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class TabCollectionViewModel : ViewModelBase
    {
    }
}
