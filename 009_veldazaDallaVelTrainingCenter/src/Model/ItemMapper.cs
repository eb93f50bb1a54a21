/*
 * Turns the web API's course, task and record models into the views' models.
 * TaskModel2TaskExamModel reads an exam's DetailContent as a TaskExam and builds its task through
 * TaskModel2TaskItemModel; TaskItemModel2TaskExam builds such a TaskExam from a task and a course
 * name.
 */
using System;
using Newtonsoft.Json;
using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// The web API's models as the views' models.
    /// </summary>
    public static class ItemMapper
    {
        public static CourseHeaderModel CourseHeader2CourseHeaderModel(CourseHeader header)
        {
            // Only Id, Title and IsEnd are carried over.
            return new CourseHeaderModel { Id = header.Id, Title = header.Title, IsEnd = header.IsEnd };
        }

        /// <summary>A task, with its picture from the tool's StreamingAssets\Picture\CODE.png (or its type's).</summary>
        public static TaskItemModel TaskModel2TaskItemModel(TaskModel task)
        {
            return new TaskItemModel
            {
                Id = task.Id,
                Title = task.Title,
                CreationTime = task.CreationTime,
                TaskType = task.TaskType,
                Status = task.Status,
                UnityToolCode = task.UnityToolCode,
                UnityTaskCode = task.UnityTaskCode,
                Image = ImageHelper.GetTaskBitmapImage(task.UnityToolCode, task.UnityTaskCode, task.TaskType),
            };
        }

        /// <summary>An exam: its task and course come from its DetailContent (a TaskExam).</summary>
        public static TaskExamModel TaskModel2TaskExamModel(TaskModel exam)
        {
            // Empty or null DetailContent gives an empty TaskExam, so the course name and codes
            // taken from it are null.
            TaskExam detail = string.IsNullOrEmpty(exam.DetailContent) ? new TaskExam() : JsonConvert.DeserializeObject<TaskExam>(exam.DetailContent);
            // Changes the passed exam: its own codes win and only missing ones are filled from the
            // detail, so the TaskItemModel built next gets its Unity codes and picture.
            exam.UnityToolCode = exam.UnityToolCode ?? detail.UnityToolCode;
            exam.UnityTaskCode = exam.UnityTaskCode ?? detail.UnityTaskCode;
            TaskItemModel task = TaskModel2TaskItemModel(exam);
            return new TaskExamModel
            {
                Id = exam.Id,
                Title = exam.Title,
                CreationTime = exam.CreationTime,
                TaskType = exam.TaskType,
                Status = exam.Status,
                IsEnd = exam.Status == (int)ExamStatusEnum.FINISH ? 1 : 0,
                TimeLong = exam.TimeLong,
                CourseId = exam.CourseId,
                CourseName = detail.CourseName,
                TaskItem = task,
                Image = task.Image,
            };
        }

        /// <summary>
        /// The detail an exam keeps for a task, the counterpart of what TaskModel2TaskExamModel
        /// reads, with the course name passed in apart.
        /// </summary>
        public static TaskExam TaskItemModel2TaskExam(TaskItemModel task, string courseName)
        {
            return new TaskExam
            {
                CourseName = courseName,
                Title = task.Title,
                TaskType = task.TaskType,
                UnityToolCode = task.UnityToolCode,
                UnityTaskCode = task.UnityTaskCode,
            };
        }

        /// <summary>A record with its radar map read from the JSON the program submitted.</summary>
        public static ResultScoreModel RecordItemModel2ResultScoreModel(RecordItemModel record)
        {
            // UseTimeStr shows minutes and seconds only: 125 seconds gives "02:05", and 3725
            // seconds also gives "02:05" since the hour is dropped. RadarMap is turned to text and
            // parsed as a RadarMap, and stays null when the record has none.
            return new ResultScoreModel
            {
                Id = record.Id,
                UserName = record.Name,
                TaskName = record.TaskTitle,
                TaskType = record.TaskType,
                Score = record.Score,
                UseTime = record.OperateTime,
                UseTimeStr = TimeSpan.FromSeconds(record.OperateTime).ToString(@"mm\:ss"),
                ExamDate = record.CreateTime.ToString("yyyy/MM/dd HH:mm"),
                RadarMap = record.RadarMap == null ? null : JsonConvert.DeserializeObject<RadarMap>(record.RadarMap.ToString()),
            };
        }
    }
}
