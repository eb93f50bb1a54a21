// Part of the PowerPoint stand-in (Program.cs): the few WPF types that the add-in's ribbon code names
// (its message boxes, the user's picture), for running it under Mono, which has no WPF. The host
// answers the loads of PresentationFramework and PresentationCore with this assembly only where they
// are missing; a message box is shown as a Windows Forms one, the picture keeps its stream.
using System.IO;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return (MessageBoxResult)Forms.MessageBox.Show(messageBoxText, caption, (Forms.MessageBoxButtons)button, (Forms.MessageBoxIcon)icon);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { OnDemand, OnLoad, None }

    public class BitmapImage : Freezable
    {
        public BitmapCacheOption CacheOption { get; set; }

        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BitmapImage();
        }
    }
}
