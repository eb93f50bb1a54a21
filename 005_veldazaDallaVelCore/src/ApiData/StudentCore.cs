/*
 * Student-side calls for joining courses, listing tasks and recording attempts, sent through
 * ApiCore by endpoint name. The request classes declared here are the POST bodies.
 * CreateStuStep_StuPost carries a single CreateStuStep_StuItem, so each step is submitted in its
 * own call. Most methods catch all exceptions and return a neutral value (null, false or an empty
 * list), but JoinCourse_Stu rethrows. The third ApiCore argument varies: CreateStuRecord and the
 * two list queries pass true, while the step, summary and join posts pass false.
 */
using veldaza.DallaVel.Model;
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.Core.ApiData
{
    #region 新增个人任务记录(入参)
    /// <summary>
    /// 新增个人任务记录(入参)
    /// </summary>
    public class CreateStuRecord_StuPost
    {
        public int ExecType { get; set; }
        public int VirExecId { get; set; }
    }
    #endregion
    #region 提交考核/练习实践步骤数据(入参)
    /// <summary>
    /// 提交考核/练习实践步骤数据(入参)
    /// </summary>
    public class CreateStuStep_StuPost
    {
        /// <summary>
        /// This field is an int, whereas CreateStuRecord returns its record id as a string.
        /// </summary>
        public int RecordId { get; set; }
        public CreateStuStep_StuItem Step { get; set; }
    }
    #endregion
    #region 提交考核/练习实践步骤数据（子项）
    /// <summary>
    /// 提交考核/练习实践步骤数据（子项）
    /// </summary>
    public class CreateStuStep_StuItem
    {
        public string DataRecord { get; set; }
        public string Description { get; set; }
        public string ErrorInfo { get; set; }
        public double FullScore { get; set; }
        public bool IsStandard { get; set; }
        public int OperateTime { get; set; }
        public string OperationStandard { get; set; }
        public double Score { get; set; }
        public string StepInfo { get; set; }
        public int TaskType { get; set; }
        public string ToolAngleSet { get; set; }
        public string ToolUse { get; set; }
        public string ToolValueSet { get; set; }
        public string WorkingOrder { get; set; }
    }
    #endregion
    #region 提交考核记录数据(入参)
    /// <summary>
    /// 提交考核记录数据(入参)
    /// </summary>
    public class SubStuRecord_StuPost
    {
        public double ComplianceRate { get; set; }
        public int Id { get; set; }
        public string MissionType { get; set; }
        public int NormalTime { get; set; }
        public int OperateTime { get; set; }
        public string OperateType { get; set; }
        public string RadarMap { get; set; }
        public double TotalScore { get; set; }
        public int TotalTime { get; set; }
        public string TrainingType { get; set; }
    }
    #endregion
    #region 加入课程接口(入参)
    /// <summary>
    /// 加入课程接口(入参)
    /// </summary>
    public class JoinCourse_StuPost
    {
        public string CourseCode { get; set; }
        public int UserId { get; set; }
    }
    #endregion
    /// <summary>
    /// 学生端api接口类
    /// </summary>
    public class StudentCore
    {
        /// <summary>
        /// 新增个人任务记录
        /// </summary>
        /// <param name="virExecId">任务id</param>
        /// <param name="execType">类型为考核1/练习2</param>
        /// <returns>任务记录id</returns>
        public string CreateStuRecord(int virExecId, int execType)
        {

            // The body is built outside the try; these assignments cannot throw.
            CreateStuRecord_StuPost param = new CreateStuRecord_StuPost();
            param.VirExecId = virExecId;
            param.ExecType = execType;

            try
            {
                string result = ApiCore.HttpRequestPost("CreateStuRecord", param, true);

                // Returns the string extracted by ApiResultToString. The null below signals that
                // the request or the conversion threw.
                return ApiCore.ApiResultToString(result);

            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 提交考核/练习实践步骤数据
        /// </summary>
        /// <param name="stuPost"></param>
        /// <returns></returns>
        public bool CreateStuStep(CreateStuStep_StuPost stuPost)
        {
            try
            {
                // Returns ApiResultToBool's reading of the reply. False also comes back on an
                // exception, so it can mean either rejected or failed.
                string result = ApiCore.HttpRequestPost("CreateStuStep", stuPost, false);

                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// 获取课程的考核任务列表
        /// </summary>
        /// <returns>任务列表集合</returns>
        public List<TaskModel> GetCourseExam_Stu()
        {
            List<TaskModel> taskList = new List<TaskModel>();
            try
            {
                // No course id is sent, unlike GetCourseExercise_Stu, and the reply is parsed as a
                // page.
                string result = ApiCore.HttpRequestGet("GetCourseExam_Stu", null, true);
                taskList = ApiCore.ApiResultPageToModel<List<TaskModel>>(result, taskList);
            }
            catch (Exception)
            {
            }
            return taskList;
        }

        /// <summary>
        /// 获取课程的练习任务列表
        /// </summary>
        /// <param name="courseId">课程id</param>
        /// <returns>任务列表集合</returns>
        public List<TaskModel> GetCourseExercise_Stu(string courseId)
        {
            List<TaskModel> taskList = new List<TaskModel>();
            try
            {
                // courseId is passed through unchanged; any exception yields the empty list.
                string result = ApiCore.HttpRequestGet("GetCourseExercise_Stu", courseId, true);
                taskList = ApiCore.ApiResultPageToModel<List<TaskModel>>(result, taskList);
            }
            catch (Exception)
            {
            }
            return taskList;
        }

        /// <summary>
        /// 加入课程
        /// </summary>
        /// <param name="courseCode">课程邀请码</param>
        /// <returns></returns>
        public CourseHeader JoinCourse_Stu(string courseCode)
        {
            JoinCourse_StuPost param = new JoinCourse_StuPost();

            // Read before the try, so a null Globals.LoginUser throws straight to the caller. This
            // call needs a logged-in user set first.
            param.UserId = Globals.LoginUser.UserId;

            param.CourseCode = courseCode;

            CourseHeader res = new CourseHeader();

            try
            {
                string result = ApiCore.HttpRequestPost("JoinCourse_Stu", param, false);
                res = ApiCore.ApiResultToModel<CourseHeader>(result, res);
            }
            catch (Exception ex)
            {
                // Exceptions from the request or the conversion are rethrown, unlike every other
                // method in this class.
                throw ex;
            }
            return res;


        }

        /// <summary>
        /// 更新考核记录总数据
        /// </summary>
        /// <param name="stuPost"></param>
        /// <returns></returns>
        public bool SubStuRecord(SubStuRecord_StuPost stuPost)
        {
            try
            {
                // Returns ApiResultToBool's reading of the reply, or false if anything throws.
                string result = ApiCore.HttpRequestPost("SubStuRecord", stuPost, false);

                return ApiCore.ApiResultToBool(result);
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
