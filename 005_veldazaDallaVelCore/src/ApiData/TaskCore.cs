/*
 * Teacher-side task and tool-exam operations made through ApiCore. The request classes declared
 * here are the bodies. CreateVirTaskParam sends several TaskInputItem entries in one call, and
 * VirTaskParam carries only a task id, which the delete and finish calls share. Each method
 * catches all exceptions without logging and returns a neutral value: an empty list, null or
 * false. CreateVirToolExercise and GetVirTaskExcs pass false as ApiCore's third argument; every
 * other method passes true.
 */
using veldaza.DallaVel.Model;
using NLog;
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.Core.ApiData
{
    #region 创建多个任务，创建仿真实践考核入参
    /// <summary>
    /// Body for CreateVirTask; Tasklist lets a single request create several tasks under CourseId
    /// and ProjectId.
    /// </summary>
    public class CreateVirTaskParam
    {
        public int CourseId { get; set; }
        public int ProjectId { get; set; }
        public List<TaskInputItem> Tasklist { get; set; }
        public int TaskType { get; set; }
        public string ToolCode { get; set; }
    }
    #endregion
    #region 创建仿真实践考核入参
    /// <summary>
    /// Body for CreateVirToolExam, whose reply is read as a string id.
    /// </summary>
    public class CreateVirToolExamParam
    {
        public int CubeCourseId { get; set; }
        public string DetailContent { get; set; }
        public int TaskType { get; set; }
        public int TimeLong { get; set; }
        public string Title { get; set; }
        public int VirToolTaskId { get; set; }
    }
    #endregion
    #region 增加仿真演练入参
    /// <summary>
    /// Body for CreateVirToolExercise.
    /// </summary>
    public class CreateVirToolExerciseParam
    {
        public string DetailContent { get; set; }
        public int TaskType { get; set; }
        public int VirToolTaskId { get; set; }
    }
    #endregion
    #region 任务入参
    /// <summary>
    /// 任务入参
    /// </summary>
    public class TaskInputItem
    {
        public string TaskCode { get; set; }
        public string Title { get; set; }
    }
    #endregion
    #region 考核入参
    /// <summary>
    /// Body for DelVirToolExam; it carries an exam Id rather than a task id.
    /// </summary>
    public class VirExamParam
    {
        public int Id { get; set; }
    }
    #endregion
    #region 任务入参
    /// <summary>
    /// Body shared by DeleteVirTask, FinishVirToolExam and FinishVirToolExercise.
    /// </summary>
    public class VirTaskParam
    {
        public int TaskId { get; set; }
    }
    #endregion
    /// <summary>
    ///任务api接口类
    /// </summary>
    public class TaskCore
    {
        /// <summary>
        /// 创建多个任务
        /// </summary>
        /// <param name="input">课程项目任务模型</param>
        /// <returns>任务列表模型</returns>
        public List<TaskModel> CreateVirTask(CreateVirTaskParam input)
        {
            // Returned unchanged when the request throws, so the caller sees an empty list rather
            // than null.
            List<TaskModel> resList = new List<TaskModel>();
            try
            {
                string result = ApiCore.HttpRequestPost("CreateVirTask", input, true);
                // The reply is parsed with the plain converter into the list of created tasks.
                resList = ApiCore.ApiResultToModel<List<TaskModel>>(result, resList);
            }
            catch (Exception)
            {
            }
            return resList;
        }

        /// <summary>
        /// 创建仿真考核
        /// </summary>
        /// <param name="input">课程任务</param>
        /// <returns>虚拟工具任务id</returns>
        public string CreateVirToolExam(CreateVirToolExamParam input)
        {
            try
            {
                string result = ApiCore.HttpRequestPost("CreateVirToolExam", input, true);
                // Returns the string from ApiResultToString. The null below means the call threw.
                return ApiCore.ApiResultToString(result);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 增加仿真演练任务
        /// </summary>
        /// <param name="input">课程任务模型</param>
        /// <returns>成功标识</returns>
        public bool CreateVirToolExercise(CreateVirToolExerciseParam input)
        {
            try
            {
                // Posted with false as the third argument, unlike the other create calls.
                string result = ApiCore.HttpRequestPost("CreateVirToolExercise", input, false);
                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="taskId">任务id</param>
        /// <returns>成功标识</returns>
        public bool DeleteVirTask(int taskId)
        {
            try
            {
                VirTaskParam input = new VirTaskParam();
                input.TaskId = taskId;

                string result = ApiCore.HttpRequestPost("DeleteVirTask", input, true);
                // False covers both a rejected delete and an exception.
                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 删除仿真考核
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>成功标识</returns>
        public bool DelVirToolExam(int id)
        {
            try
            {
                VirExamParam input = new VirExamParam();
                input.Id = id;

                string result = ApiCore.HttpRequestPost("DelVirToolExam", input, true);
                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 完成仿真实践任务考核
        /// </summary>
        /// <param name="taskId">任务id</param>
        /// <returns>成功标识</returns>
        public bool FinishVirToolExam(int taskId)
        {
            try
            {
                VirTaskParam input = new VirTaskParam();
                input.TaskId = taskId;

                string result = ApiCore.HttpRequestPost("FinishVirToolExam", input, true);
                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 完成任务演练
        /// </summary>
        /// <param name="taskId">任务id</param>
        /// <returns>成功标识</returns>
        public bool FinishVirToolExercise(int taskId)
        {
            try
            {
                VirTaskParam input = new VirTaskParam();
                input.TaskId = taskId;

                // Same body and flow as FinishVirToolExam; only the endpoint name differs.
                string result = ApiCore.HttpRequestPost("FinishVirToolExercise", input, true);
                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 获取虚拟课程实施列表
        /// </summary>
        /// <returns>任务列表</returns>
        public List<TaskModel> GetAllVirTaskExams()
        {
            List<TaskModel> res = new List<TaskModel>();
            try
            {
                // No parameter is sent, and the reply is read with ApiResultPageToModel.
                string json = ApiCore.HttpRequestGet("GetAllVirTaskExams", null, true);
                res = ApiCore.ApiResultPageToModel<List<TaskModel>>(json, res);
            }
            catch (Exception)
            {
            }
            return res;
        }

        /// <summary>
        /// 获取项目任务列表
        /// </summary>
        /// <param name="itemId">该项目ID</param>
        /// <returns>项目任务列表</returns>
        public List<TaskModel> GetVirTaskExcs(string itemId)
        {
            List<TaskModel> res = new List<TaskModel>();
            try
            {
                // itemId is passed through unchanged, with false as the third argument. Any
                // failure returns the empty list.
                string json = ApiCore.HttpRequestGet("GetVirTaskExcs", itemId, false);
                res = ApiCore.ApiResultPageToModel<List<TaskModel>>(json, res);
            }
            catch (Exception)
            {
            }
            return res;
        }
    }
}
