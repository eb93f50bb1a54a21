/*
 * Declares a view model whose only constructor is empty and sets nothing.
 */
namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    class AboutViewModel
    {
        public AboutViewModel()
        {
        }
    }
}
