using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

    /// <summary>One item of a group assessment: a scored task, a text or a picture, with its images.</summary>
    public class CubeTrainingItemModel
    {
        public string Key { get; set; }
        public bool IsEnabled { get; set; }
        public int CubeTrainingId { get; set; }
        public string Title { get; set; }
        public string MultiTitle { get; set; }
        public float Score { get; set; }
        public int Sort { get; set; }
        public string Remark { get; set; }
        public KeyValuePair<float, string> SelectScore { get; set; }
        /// <summary>The addresses of the item's uploaded images, each followed by a comma.</summary>
        public string ImageUrl { get; set; }
        public TrainingItemType ItemType { get; set; }
        public ObservableCollection<ImageInfo> ImageKeyList1 { get; set; } = new ObservableCollection<ImageInfo>();

        /// <summary>An image of the item: its key in the task file, the local file and the uploaded address.</summary>
        public class ImageInfo
        {
            public string Key { get; set; }
            public string Local { get; set; }
            public string Url { get; set; }
        }
    }
}
