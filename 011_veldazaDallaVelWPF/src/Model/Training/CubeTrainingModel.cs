using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Newtonsoft.Json;
using veldaza.CloudCude.Evaluate.Model;

// A group assessment (小组测评) as the platform keeps it. It belongs with the web models of
// veldaza.DallaVel.Model, but its items carry the exercise editor's TrainingItemType (012), and 012
// builds on that library, so it is compiled here, in the client that joins the two.
namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    public class CubeTrainingModel
    {
        public int Id { get; set; }
        public Guid Key { get; set; }
        public string Title { get; set; }
        public int CubeCourseId { get; set; }
        public DateTime CreationTime { get; set; }
        public TrainingStatus Status { get; set; }
        public List<CubeTrainingItemModel> CubeTrainingList { get; set; } = new List<CubeTrainingItemModel>();
        public List<CubeTrainingAgentModel> CubeTrainingAgentList { get; set; } = new List<CubeTrainingAgentModel>();
        public int CoursePackageDirId { get; set; }
        public int TaskMapID { get; set; }
        public string Url { get; set; }
        public int cubeTrainingId { get; set; }
        public int groupId { get; set; }
        public string groupName { get; set; }
        public int Score { get; set; }
        public string studentNumber { get; set; }
        public int userId { get; set; }
        public string userName { get; set; }
    }

    /// <summary>
    /// One item of a group assessment: a scored task, a text or a picture, with its images. As a
    /// row of the scoring screen it also holds the teacher's pick (a ratio of Score, as
    /// Win732CubeTrainingItemModel), the remark, the photos taken (ImageKeyList2) and the screen's
    /// commands.
    /// </summary>
    public class CubeTrainingItemModel : INotifyPropertyChanged
    {
        private static readonly List<KeyValuePair<float, string>> scoreList = new List<KeyValuePair<float, string>>() { new KeyValuePair<float, string>(1, "100%"), new KeyValuePair<float, string>(0.8f, " 80%"), new KeyValuePair<float, string>(0.6f, " 60%"), new KeyValuePair<float, string>(0.4f, " 40%"), new KeyValuePair<float, string>(0, "  0%") };
        private KeyValuePair<float, string> selectScore;
        private string remark;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Key { get; set; }
        public bool IsEnabled { get; set; }
        public int CubeTrainingId { get; set; }
        public string Title { get; set; }
        public string MultiTitle { get; set; }
        public float Score { get; set; }
        public int Sort { get; set; }
        public string Remark
        {
            get { return remark; }
            set { remark = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Remark")); }
        }
        public KeyValuePair<float, string> SelectScore
        {
            get { return selectScore; }
            set
            {
                selectScore = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectScore"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserScore"));
            }
        }
        /// <summary>The ratios a teacher picks from.</summary>
        [JsonIgnore]
        public List<KeyValuePair<float, string>> ScoreList
        {
            get { return scoreList; }
        }
        /// <summary>The picked ratio of the full score: Score 10 at 0.8 gives 8.</summary>
        public float UserScore
        {
            get { return SelectScore.Key * Score; }
        }
        /// <summary>The addresses of the item's uploaded images, each followed by a comma.</summary>
        public string ImageUrl { get; set; }
        public TrainingItemType ItemType { get; set; }
        public ObservableCollection<ImageInfo> ImageKeyList1 { get; set; } = new ObservableCollection<ImageInfo>();
        /// <summary>The photos of the scored result.</summary>
        [JsonIgnore]
        public ObservableCollection<ImageInfo> ImageKeyList2 { get; set; } = new ObservableCollection<ImageInfo>();
        [JsonIgnore]
        public ICommand CommandScore { get; set; }
        [JsonIgnore]
        public ICommand CommandAddImage { get; set; }
        [JsonIgnore]
        public ICommand CommandRemoveItemImage { get; set; }

        /// <summary>Picks the ratio key of the list; a key not in it gives 0.</summary>
        public void SetScore(float key)
        {
            SelectScore = scoreList.Find(m => m.Key == key);
        }

        /// <summary>An image of the item: its key in the task file, the local file and the uploaded address.</summary>
        public class ImageInfo
        {
            public string Key { get; set; }
            public string Local { get; set; }
            public string Url { get; set; }
        }
    }

    /// <summary>
    /// One student's result of one item of a group assessment, as the scoring screen sends
    /// (InsertTrainingResult) and reads it back (GetTrainingResult).
    /// </summary>
    public class CubeTrainingResultModel
    {
        public int Id { get; set; }
        public int CubeCourseId { get; set; }
        public int CubeTrainingId { get; set; }
        public int CubeTrainingItemId { get; set; }
        public CubeTrainingItemModel TrainingItem { get; set; }
        public int GroupId { get; set; }
        public long UserId { get; set; }
        public float Score { get; set; }
        public float SelectScoreItem { get; set; }
        public string Remark { get; set; }
        /// <summary>The addresses of the result's photos, each followed by a comma.</summary>
        public string Images { get; set; }
    }
}
