/*
 * Describes one scored item of a training: its title, maximum Score, sort order and type, plus a
 * chosen score ratio and two image lists. A ratio is picked from a fixed, shared list through
 * SetScore or SelectScore, and UserScore multiplies that ratio by Score. LocalTitle shows the
 * title followed by the maximum score.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using veldaza.CloudCude.Evaluate.Model;

namespace veldaza.DallaVel.WPF.Model.Training
{
    public class Win732CubeTrainingItemModel
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public bool IsEnabled { get; set; }
        public int CubeTrainingId { get; set; }
        public string Title { get; set; }
        public string LocalTitle
        {
            get
            {
                // Score uses the fixed-point format, which takes its decimal digits from the
                // current culture, so a Score of 5 shows as 5.00 where that default is two.
                return Title + "（" + Score.ToString("f") + "分）";
            }
        }
        /// <summary>
        /// 多行文本
        /// </summary>
        public string MultiTitle { get; set; }

        public float Score { get; set; }
        public int Sort { get; set; }

        #region 数据库没有启用
        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        /// <summary>
        /// Static, so every item shares one list, and ScoreList returns that same instance. Ratios
        /// run from 1 down to 0 in steps of 0.2, each with a percentage label.
        /// </summary>
        private static List<KeyValuePair<float, string>> _scoreList = new List<KeyValuePair<float, string>>() { new KeyValuePair<float, string>(1,"100%"), new KeyValuePair<float, string>(0.8f, " 80%"), new KeyValuePair<float, string>(0.6f, " 60%"), new KeyValuePair<float, string>(0.4f, " 40%"), new KeyValuePair<float, string>(0, "  0%") };

        private KeyValuePair<float, string> _selectScore ;
        public KeyValuePair<float, string> SelectScore { get { return _selectScore; } set { _selectScore = value; } }

        public float UserScore
        {
            get
            {
                // A default SelectScore has key 0, so UserScore is 0 until a ratio is chosen. For
                // example, Score 10 with ratio 0.6 gives about 6.
                return SelectScore.Key * Score;
            }
        }
        public void SetScore(float key)
        {
            // Matches by exact float equality, so only the listed ratios (1, 0.8, 0.6, 0.4, 0)
            // match. Any other key yields the default pair, with key 0 and a null label.
            SelectScore = _scoreList.Find(m => m.Key == key);
        }

        public class ImageInfo
        {
            public int Id { get; set; }
            private string _key;
            public string Key
            {
                get { return _key; }
                set { _key = value; }
            }

            private string _local;
            public string Local
            {
                get { return _local; }
                set { _local = value; }
            }

            private string _url;
            public string Url
            {
                get { return _url; }
                set { _url = value; }
            }

        }

        public void SetImages(string key, string path, string url)
        {
            // Adds only to ImageKeyList2 and leaves ImageInfo.Id at 0; ImageKeyList1 is not
            // touched.
            this.ImageKeyList2.Add(new ImageInfo() { Key = key, Local = path, Url = url });
        }



        private string _ImageUrl;
        public string ImageUrl
        {
            get { return _ImageUrl; }
            set { _ImageUrl = value; }
        }
        public TrainingItemType ItemType { get; set; }


        public List<KeyValuePair<float, string>> ScoreList
        {
            get { return _scoreList; }
        }


        public ObservableCollection<ImageInfo> ImageKeyList1 { get; set; }
        public ObservableCollection<ImageInfo> ImageKeyList2 { get; set; }

        #endregion
        /// <summary>
        /// Both image lists are created here, so they are never null on a new item.
        /// </summary>
        public Win732CubeTrainingItemModel()
        {
            ImageKeyList1 = new ObservableCollection<ImageInfo>();
            ImageKeyList2 = new ObservableCollection<ImageInfo>();
        }

    }
}
