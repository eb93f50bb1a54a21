/*
 * Flattens a web-model CubeTrainingModel into a local training record. It copies identity, title,
 * status, course, creation time and the group and assignment fields of the P3 p2 region. The
 * constructor rebuilds the item list as new Win732CubeTrainingItemModel objects. The agent list
 * starts empty and is not filled from the source.
 */
using System;
using System.Collections.Generic;

using Win732TrainingStatus = veldaza.DallaVel.Model.WebModel2.MyCourse.Training.TrainingStatus;

namespace veldaza.DallaVel.WPF.Model.Training
{
    public class Win732CubeTrainingModel
    {
        public int Id { get; set; }
        public Guid Key { get; set; }
        public string Title { get; set; }

        public List<Win732CubeTrainingItemModel> CubeTrainingList { get; set; }

        public List<Win732CubeTrainingAgentModel> CubeTrainingAgentList { get; set; }

        public int CubeCourseId { get; set; }

        public DateTime CreationTime { get; set; }

        public Win732TrainingStatus Status { get; set; }

        #region P3 p2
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
        #endregion 
        public Win732CubeTrainingModel(veldaza.DallaVel.Model.WebModel2.MyCourse.Training.CubeTrainingModel model)
        {
            // Both lists are created before copying, so they are non-null even when the loop adds
            // nothing.
            CubeTrainingList = new List<Win732CubeTrainingItemModel>();
            CubeTrainingAgentList = new List<Win732CubeTrainingAgentModel>();

            CoursePackageDirId = model.CoursePackageDirId;
            CreationTime = model.CreationTime;
            CubeCourseId =model.CubeCourseId;
            cubeTrainingId=model.cubeTrainingId;
            // A null source CubeTrainingList makes this loop throw.
            foreach (var ctlist in model.CubeTrainingList)
            {
                // Id takes the source item's CubeTrainingId, so it always equals CubeTrainingId.
                // The new item's image lists start empty because they are not copied.
                CubeTrainingList.Add(new Win732CubeTrainingItemModel()
                {
                    CubeTrainingId = ctlist.CubeTrainingId,
                    Id = ctlist.CubeTrainingId,
                    ImageUrl = ctlist.ImageUrl,
                    IsEnabled = ctlist.IsEnabled,
                    ItemType = ctlist.ItemType,
                    Key = ctlist.Key,
                    MultiTitle = ctlist.MultiTitle,
                    Remark = ctlist.Remark,
                    Score = ctlist.Score,
                    SelectScore = ctlist.SelectScore,
                    Sort = ctlist.Sort,
                    Title     = ctlist.Title
                });
            }
            groupId = model.groupId;
            groupName =model.groupName;
            Id =model.Id;
            Key=model.Key;
            Score=model.Score;
            Status=model.Status;
            studentNumber=model.studentNumber;
            TaskMapID=model.TaskMapID;
            Title=model.Title;
            Url=model.Url;
            userId=model.userId;
            userName=model.userName;
        }
    }
}
