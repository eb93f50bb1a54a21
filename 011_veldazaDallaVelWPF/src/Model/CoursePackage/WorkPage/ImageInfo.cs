/*
 * Represents an image attachment known by a storage key, a network address and a local path. Each
 * of these raises a change notification when set, so bound views refresh. OpenImageCommand is
 * created on first read, cached, and opens only the local path. ExerciseItemModel creates
 * instances with only Local filled.
 */
using veldaza.DallaVel.WPF.Control;
using ssk.Model;
using veldaza.CloudCude.Evaluate;
using System.Windows.Input;
using ssk.Utility;
using System.IO;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class ImageInfo: abstractBaseInfo
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 图片key
        /// </summary>
        private string _key;
        public string Key
        {
            get { return _key; }
            set 
            { 
                _key = value;
                NotifyPropertyChanged("Key");
            }
        }

        /// <summary>
        /// 网络地址
        /// </summary>
        private string _url;
        public string Url
        {
            get { return _url; }
            set 
            { 
                _url = value;
                NotifyPropertyChanged("Url");
            }
        }

        /// <summary>
        /// 本地地址
        /// </summary>
        private string _local;
        public string Local
        {
            get { return _local; }
            set 
            { 
                _local = value;
                NotifyPropertyChanged("Local");
            }
        }

        private RelayCommand _openImageCommand = null;

        /// <summary>
        /// c/s图片查看
        /// </summary>
        public ICommand OpenImageCommand
        {
            get
            {
                return _openImageCommand ?? (_openImageCommand = new RelayCommand(param =>
                {
                    // Only Local is checked, so an image known only by Url does nothing when
                    // opened. A null or missing path makes File.Exists return false.
                    if (File.Exists(Local))
                        System.Diagnostics.Process.Start(Local);
                }));
            }
        }
    }
}
