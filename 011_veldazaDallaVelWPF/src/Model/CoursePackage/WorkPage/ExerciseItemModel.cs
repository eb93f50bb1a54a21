/*
 * Provides a bindable exercise item used when scoring and answering work: it shows the item's
 * title, full score and images, lets the user choose a score ratio, and manages attached answer
 * images. Choosing a ratio flows from SelectScoreItem to SelectScore, which is looked up in
 * ScoreList, and then to UserScore, which is the ratio × Score. Notifications are raised for
 * SelectScore and UserScore. ImageKeyList2 collects locally chosen images through CommandAddImage
 * and CommandRemoveItemImage. The commands are created on first read and then cached. Exceptions
 * inside command handlers are written to the log4net "Error" logger and are not rethrown.
 */
using veldaza.DallaVel.WPF.Control;
using ssk.Model;
using veldaza.CloudCude.Evaluate;
using veldaza.CloudCude.Evaluate.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ssk.Utility;
using log4net;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class ExerciseItemModel: abstractBaseInfo
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 所属自动完成练习ID
        /// </summary>
        public int CubeTrainingId { get; set; }
        /// <summary>
        /// 附加图片
        /// </summary>
        public string ImageUrl { get; set; }
        /// <summary>
        /// 练习题类型
        /// </summary>
        public TrainingItemType ItemType { get; set; }

        /// <summary>
        /// 练习题标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 练习题多语言标题
        /// </summary>
        public string MultiTitle { get; set; }
        /// <summary>
        /// 原始得分
        /// </summary>
        public float Score { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int Sort { get; set; }
        public int GroupId { get; set; }

        /// <summary>
        /// 用户答案图片集合
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 用户备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 当前选中得分比例项
        /// </summary>
        private float _selectScoreItem;
        public float SelectScoreItem
        {
            get { return _selectScoreItem; }
            set
            {
                _selectScoreItem = value;
                // The lookup uses exact float equality on the ScoreList keys. For example, 0.6F
                // matches (0.6, " 60%"), so with Score 10, UserScore becomes 6. A key that is not
                // in the list gives the default pair, key 0 with a null label, so UserScore
                // becomes 0.
                SelectScore = ScoreList.FirstOrDefault(x => x.Key== _selectScoreItem);
            }
        }
        /// <summary>
        /// 用户得分
        /// </summary>
        public float UserScore { get; set; }

        /// <summary>
        /// 答案图片集合
        /// </summary>
        public ObservableCollection<ImageInfo> _imageKeyList1 = new ObservableCollection<ImageInfo>();
        /// <summary>
        /// The backing field is public as well. The setter raises no notification, so a replaced
        /// collection is not seen by a binding, although items added to the current collection are.
        /// </summary>
        public ObservableCollection<ImageInfo> ImageKeyList1
        {
            get { return _imageKeyList1; }
            set { _imageKeyList1 = value; }
        }

        /// <summary>
        /// 练习图片集合
        /// </summary>
        public ObservableCollection<ImageInfo> _imageKeyList2 = new ObservableCollection<ImageInfo>();
        public ObservableCollection<ImageInfo> ImageKeyList2
        {
            get { return _imageKeyList2; }
            set { _imageKeyList2 = value; }
        }

        /// <summary>
        /// The keys are multipliers applied to Score, from full marks down to none. The labels are
        /// padded with leading spaces to equal width, such as "100%" and " 80%".
        /// </summary>
        private List<KeyValuePair<float, string>> _scoreList= new List<KeyValuePair<float, string>>
            {
                new KeyValuePair<float,string>(1,"100%"),
                new KeyValuePair<float,string>(0.8F," 80%"),
                new KeyValuePair<float,string>(0.6F," 60%"),
                new KeyValuePair<float,string>(0.4F," 40%"),
                new KeyValuePair<float,string>(0,"  0%")
            };

        /// <summary>
        /// 成绩参考
        /// </summary>
        public List<KeyValuePair<float,string>> ScoreList
        {
            // Read-only: every read returns the same list instance.
            get { return _scoreList; }
        }

        private KeyValuePair<float, string> _selectScore;
        /// <summary>
        /// 选中的成绩
        /// </summary>
        public KeyValuePair<float, string> SelectScore
        {
            get { return _selectScore; }
            set
            {
                _selectScore = value;
                // UserScore is derived from the current Score. Score is an auto-property, so
                // changing it later does not recompute UserScore until SelectScore is set again.
                UserScore = _selectScore.Key * Score;
                // UserScore is an auto-property, so its notification has to be raised here by
                // hand.
                NotifyPropertyChanged("UserScore");
                NotifyPropertyChanged("SelectScore");
            }
        }

        public bool IsEnabled {get; set;}

        /// <summary>
        /// 答案图片上传
        /// </summary>
        private RelayCommand _commandAddImage = null;
        /// <summary>
        ///  答案图片上传
        /// </summary>
        public ICommand CommandAddImage
        {
            get
            {
                if (this._commandAddImage == null)
                {
                    this._commandAddImage = new RelayCommand((param) =>
                    {
                        try
                        {
                            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

                            // Only .jpg and .png files are offered. ShowDialog returns a nullable
                            // bool, and only true counts as a chosen file.
                            dialog.Filter = @"图片(*.jpg;*.png)|*.jpg;*.png";
                            if (dialog.ShowDialog() == true)
                            {
                                // Only the local path is known at this point, so Key and Url are
                                // left empty.
                                ImageKeyList2.Add(new ImageInfo() { Key = "", Local = dialog.FileName, Url = "" });
                            }
                        }
                        catch (Exception e)
                        {
                            log4net.ILog logger = log4net.LogManager.GetLogger("Error");
                            logger.Error(e.Message, e);
                        }
                    });
                }
                return this._commandAddImage;
            }
        }

        /// <summary>
        ///  删除图片
        /// </summary>
        private RelayCommand _commandRemoveItemImage = null;
        /// <summary>
        /// 删除图片
        /// </summary>
        public ICommand CommandRemoveItemImage
        {
            get
            {
                if (this._commandRemoveItemImage == null)
                {
                    this._commandRemoveItemImage = new RelayCommand((param) =>
                    {
                        try
                        {
                            // The parameter is expected to be the Image whose DataContext is the
                            // ImageInfo. Any other parameter makes the cast or dereference throw,
                            // and the exception is logged below.
                            Image img = param as Image;
                            var imageInfo = (ImageInfo)img.DataContext;
                            // Removal is by reference and does nothing when the item is not in
                            // ImageKeyList2.
                            ImageKeyList2.Remove(imageInfo);
                        }
                        catch (Exception e)
                        {
                            log4net.ILog logger = log4net.LogManager.GetLogger("Error");
                            logger.Error(e.Message, e);
                        }
                    });
                }
                return this._commandRemoveItemImage;
            }
        }

        #region 打开图片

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
                    // The path is handed to Process.Start only when ImageUrl names an existing
                    // file. A web address, a null value or a missing path makes File.Exists return
                    // false, so nothing happens.
                    if (File.Exists(ImageUrl))
                        System.Diagnostics.Process.Start(ImageUrl);
                }));
            }
        }

        #endregion

    }
}
