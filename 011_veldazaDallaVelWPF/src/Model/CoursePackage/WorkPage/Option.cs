/*
 * Represents one answer option of a question, with flags for the correct answer and the user's
 * selection, a display order, an optional image, and a command that opens the image file. The
 * command is created on first read and then reused.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    /// <summary>
    /// 选项
    /// </summary>
    public class Option : ssk.Model.abstractBaseInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsAnswer { get; set; }

        public bool IsSelect { get; set; }

        public int ShowOrder { get; set; }

        public string Url { get; set; }

        private BitmapImage _optionBitmapImage;

        /// <summary>
        /// 选项对应的BitmapImage
        /// </summary>
        public BitmapImage OptionBitmapImage
        {
            get { return _optionBitmapImage; }
            set
            {
                _optionBitmapImage = value;
                NotifyPropertyChanged("OptionBitmapImage");
            }
        }

        public System.Windows.Input.ICommand OpenImageCommand
        {
            get
            {
                if (_openImageCommand == null)
                    _openImageCommand = new RelayCommand(param => this.OpenImage());
                return _openImageCommand;
            }
        }

        private void OpenImage()
        {
            try
            {
                // Url is used as a local file path: a blank Url or a missing file is ignored, and
                // otherwise the path goes to Process.Start. Any exception is logged to the "Error"
                // logger rather than thrown, so the command does not throw.
                if (string.IsNullOrWhiteSpace(Url)) return;
                if (!File.Exists(Url)) return;
                Process.Start(Url);
            }
            catch (Exception ex)
            {
                var logs = log4net.LogManager.GetLogger("Error");
                logs.Error(ex.Message, ex);
            }
        }

        public Option()
        {

        }

        private RelayCommand _openImageCommand = null;
    }
}
