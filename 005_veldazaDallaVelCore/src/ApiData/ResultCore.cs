/*
 * Read-only queries for practice, exam and analysis records. Each method sends one GET through
 * ApiCore by endpoint name, with true as the third argument and its id string passed on unchanged,
 * then converts the reply into a list. Two converters are used: ApiResultToModel for the exec,
 * exam, step and rate-analysis calls, and ApiResultPageToModel for the tool-record and per-student
 * analysis calls, so each endpoint must keep its converter. Every method catches and discards all
 * exceptions without logging and returns the empty list it created first, so an empty result can
 * mean either no records or a failed call.
 */
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Model;
using NLog;
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.Core.ApiData
{
    /// <summary>
    /// 考核成绩数据接口
    /// </summary>
    public class ResultCore
    {
        /// <summary>
        /// 获取任务实施记录
        /// </summary>
        /// <param name="virExecId">课程记录id</param>
        /// <returns>任务实施记录列表</returns>
        public List<RecordItemModel> GetVirExecRecord(string virExecId)
        {
            // Created before the try so the caller gets an empty list, not null, when the request
            // throws.
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // virExecId is not validated here; a null or empty value is passed on as it is.
                string result = ApiCore.HttpRequestGet("GetVirExecRecord", virExecId, true);
                recordList = ApiCore.ApiResultToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 获取任务考核记录
        /// </summary>
        /// <param name="virExecId">课程记录id</param>
        /// <returns>任务考核记录列表</returns>
        public List<RecordItemModel> GetVirExamRecord(string virExecId)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // Same flow as GetVirExecRecord; only the endpoint name differs.
                string result = ApiCore.HttpRequestGet("GetVirExamRecord", virExecId, true);
                recordList = ApiCore.ApiResultToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 获取仿真实践课程记录列表
        /// </summary>
        /// <param name="virExecId">课程记录id</param>
        /// <returns>仿真实践课程记录列表</returns>
        public List<RecordItemModel> GetVirToolExamRecordsByExec(string virExecId)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                string result = ApiCore.HttpRequestGet("GetVirToolExamRecordsByExec", virExecId, true);
                // Parsed with ApiResultPageToModel, unlike the two record calls above.
                recordList = ApiCore.ApiResultPageToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 获取工具演练记录列表(根据课程记录id)
        /// </summary>
        /// <param name="virExecId">课程记录id</param>
        /// <returns>工具演练记录列表</returns>
        public List<RecordItemModel> GetVirToolExecRecordsByExec(string virExecId)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // Takes the same course-record id as GetVirToolExamRecordsByExec but calls the
                // practice endpoint.
                string result = ApiCore.HttpRequestGet("GetVirToolExecRecordsByExec", virExecId, true);
                recordList = ApiCore.ApiResultPageToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 获取工具演练记录列表(根据任务id)
        /// </summary>
        /// <param name="taskId">任务id</param>
        /// <returns>工具演练记录列表</returns>
        public List<RecordItemModel> GetVirToolExecRecordsByTask(string taskId)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // Keyed by a task id rather than a course-record id; the string is passed through
                // unchanged.
                string result = ApiCore.HttpRequestGet("GetVirToolExecRecordsByTask", taskId, true);
                recordList = ApiCore.ApiResultPageToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 获取工具考核记录
        /// </summary>
        /// <param name="virExecId">课程记录id</param>
        /// <returns>工具考核记录列表</returns>
        public List<RecordItemModel> GetVirToolExamRecords(string virExecId)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // Uses the paged converter again, with the same empty-list fallback.
                string result = ApiCore.HttpRequestGet("GetVirToolExamRecords", virExecId, true);
                recordList = ApiCore.ApiResultPageToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 获取操作项记录列表
        /// </summary>
        /// <param name="RecordId">任务记录id</param>
        /// <returns>操作项记录列表</returns>
        public List<RecordStepModel> GetVirExecRecordStep(string RecordId)
        {
            // The element type here is RecordStepModel rather than RecordItemModel, and the plain
            // converter is used.
            List<RecordStepModel> recordList = new List<RecordStepModel>();
            try
            {
                string result = ApiCore.HttpRequestGet("GetVirExecRecordStep", RecordId, true);
                recordList = ApiCore.ApiResultToModel<List<RecordStepModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        #region 数据分析相关api

        /// <summary>
        /// 分析练习数据
        /// </summary>
        /// <param name="courseid">课程id</param>
        /// <returns>实践记录列表</returns>
        public List<RecordItemModel> GetExecAnalysis_Stu(string courseid)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // Keyed by a course id rather than a course-record id; the reply is read by the
                // paged converter.
                string result = ApiCore.HttpRequestGet("GetExecAnalysis_Stu", courseid, true);
                recordList = ApiCore.ApiResultPageToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }



        /// <summary>
        /// 分析考核数据
        /// </summary>
        /// <param name="courseid">课程id</param>
        /// <returns>考核记录列表</returns>
        public List<RecordItemModel> GetExamAnalysis_Stu(string courseid)
        {
            List<RecordItemModel> recordList = new List<RecordItemModel>();
            try
            {
                // Exam counterpart of GetExecAnalysis_Stu, with the same converter and fallback.
                string result = ApiCore.HttpRequestGet("GetExamAnalysis_Stu", courseid, true);
                recordList = ApiCore.ApiResultPageToModel<List<RecordItemModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }

        /// <summary>
        /// 分析考核/达标率及得高分分项
        /// </summary>
        /// <param name="courseid">课程id</param>
        /// <returns>分析数据列表</returns>
        public List<RecordCollectionModel> AnalysisRateScoreExam(string courseid)
        {
            List<RecordCollectionModel> recordList = new List<RecordCollectionModel>();
            try
            {
                // Reads RecordCollectionModel items with the plain converter, unlike the paged
                // per-student analyses above.
                string result = ApiCore.HttpRequestGet("AnalysisRateScoreExam", courseid, true);
                recordList = ApiCore.ApiResultToModel<List<RecordCollectionModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }



        /// <summary>
        /// 分析练习/达标率及得高分分项
        /// </summary>
        /// <param name="courseid">课程id</param>
        /// <returns>分析数据列表</returns>
        public List<RecordCollectionModel> AnalysisRateScoreExec(string courseid)
        {
            List<RecordCollectionModel> recordList = new List<RecordCollectionModel>();
            try
            {
                // Practice counterpart of AnalysisRateScoreExam, with the same converter and
                // fallback.
                string result = ApiCore.HttpRequestGet("AnalysisRateScoreExec", courseid, true);
                recordList = ApiCore.ApiResultToModel<List<RecordCollectionModel>>(result, recordList);
            }
            catch (Exception)
            {
            }
            return recordList;
        }
        #endregion   

    }
}
