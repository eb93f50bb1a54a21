using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// Hands the views their view models (the application resource "Locator").
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            if (!SimpleIoc.Default.IsRegistered<MainViewModel>())
                SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get { return ServiceLocator.Current.GetInstance<MainViewModel>(); }
        }

        /// <summary>Drops the view models at exit.</summary>
        public static void Cleanup()
        {
            if (SimpleIoc.Default.ContainsCreated<MainViewModel>())
                SimpleIoc.Default.GetInstance<MainViewModel>().Cleanup();
            SimpleIoc.Default.Reset();
        }
    }
}
