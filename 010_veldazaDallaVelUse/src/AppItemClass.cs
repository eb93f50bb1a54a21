using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// 应用盘的一项：拖入的程序（.exe，或 .lnk 的目标）
    /// </summary>
    [Serializable]
    public class AppItemClass
    {
        public string MyName { get; set; }

        public string AppUrl { get; set; }

        // The icon is not saved: it is taken from the program again when the list is read back.
        [NonSerialized]
        private ImageSource bitmapIcon;

        public ImageSource BitmapIcon
        {
            get { return bitmapIcon ?? (bitmapIcon = AppIcon.GetIcon(AppUrl)); }
            set { bitmapIcon = value; }
        }

        public static AppItemClass Create()
        {
            return new AppItemClass();
        }

        /// <summary>
        /// The launcher's items as last saved; none before the first save.
        /// </summary>
        public static ObservableCollection<AppItemClass> GetAppItems()
        {
            if (!File.Exists(Globals.AppItemConfigPath))
                return new ObservableCollection<AppItemClass>();
            using (var stream = File.OpenRead(Globals.AppItemConfigPath))
                return new ObservableCollection<AppItemClass>((AppItemClass[])new BinaryFormatter().Deserialize(stream));
        }

        public static void SetAppItems(ObservableCollection<AppItemClass> items)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Globals.AppItemConfigPath));
            using (var stream = File.Create(Globals.AppItemConfigPath))
                new BinaryFormatter().Serialize(stream, items.ToArray());
        }
    }

    /// <summary>
    /// 应用盘的视图模型
    /// </summary>
    public class AppClsViewModel
    {
        public ObservableCollection<AppItemClass> Items { get; set; }
    }
}
