/*
 * Holds two image lists for a help view and fills them when an "InitHelperImage" message arrives.
 * The constructor registers the handler, and each message appends one image to each list.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core.Helper;
using System.Collections.ObjectModel;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class HelperViewModel: ViewModelBase
    {
        public HelperViewModel()
        {
            Messenger.Default.Register<object>(this,"InitHelperImage",InitHelperImage);
        }

        /// <summary>
        /// Receives the image loaded from Problem.png, while Borchures2 receives the one from
        /// Introduction.png.
        /// </summary>
        private ObservableCollection<Borchure> borchures = new ObservableCollection<Borchure>();

        public ObservableCollection<Borchure> Borchures
        {
            get
            {
                return borchures;
            }

            set
            {
                borchures = value;
                RaisePropertyChanged(() => Borchures);
            }
        }
        private ObservableCollection<Borchure> borchures2 = new ObservableCollection<Borchure>();

        public ObservableCollection<Borchure> Borchures2
        {
            get
            {
                return borchures2;
            }

            set
            {
                borchures2 = value;
                RaisePropertyChanged(() => Borchures2);
            }
        }

        /// <summary>
        /// The message payload is ignored, and nothing is cleared first, so every further message
        /// adds one more copy of both images.
        /// </summary>
        private void InitHelperImage(object obj)
        {
            Borchures.Add(new Borchure { ImageSource = ImageHelper.GetHelperBitmapImage("Problem.png") });
            Borchures2.Add(new Borchure { ImageSource = ImageHelper.GetHelperBitmapImage("Introduction.png") });
        }

    }
}
