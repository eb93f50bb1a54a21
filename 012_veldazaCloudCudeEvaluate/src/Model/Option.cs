/*
 * Holds one answer option of a question: its text, answer and selection flags, display order,
 * image path and bitmap. Only OptionBitmapImage raises a change notification when set.
 * OpenImageCommand, created on first read and reused, opens Url with the shell only when a local
 * file exists at that path.
 */
namespace veldaza.CloudCude.Evaluate.Model
{
    public class Option: ssk.Model.abstractBaseInfo
    {
        #region 字段

        private System.Windows.Media.Imaging.BitmapImage _optionBitmapImage;

        #endregion 字段

        #region 属性

        public int Id { get; set; }

        /// <summary>
        /// QuestionModel.PatternStr prefixes this with a letter such as "A、" the first time its
        /// option list is read.
        /// </summary>
        public string Name { get; set; }

        public bool IsAnswer { get; set; }

        /// <summary>
        /// 选中
        /// </summary>
        public bool IsSelect { get; set; }

        public int ShowOrder { get; set; }

        public string Url { get; set; }

        public System.Windows.Media.Imaging.BitmapImage OptionBitmapImage
        {
            get { return _optionBitmapImage; }
            set { _optionBitmapImage = value; NotifyPropertyChanged("OptionBitmapImage"); }
        }

        #endregion 属性
        #region 命令

        private RelayCommand _openImageCommand;
        public System.Windows.Input.ICommand OpenImageCommand
        {
            get
            {
                return _openImageCommand ?? (_openImageCommand = new RelayCommand(param =>
                {
                    if (System.IO.File.Exists(this.Url))
                    {
                        System.Diagnostics.Process.Start(this.Url);
                    }
                }));
            }
        }


        #endregion 命令
    }
}
