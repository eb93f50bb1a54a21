/*
 * Reads and writes per-course student scores through the remote service. Read methods send the
 * course ID, plus a student ID for the report, as a string array and treat a null reply as
 * failure. InsertStudentCourseScore sends a model object with an optional LogArgs and treats only
 * a positive integer as success. Each method runs its request inside a started task and answers
 * through callbacks, so callers see results later and possibly on another thread.
 */
using veldaza.dallavel.Model.Course.RollCall;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using veldaza.dallavel.Communication;
using LogArgs = veldaza.dallavel.Communication.LogArgs;

namespace veldaza.dallavel.Service
{
    public class RollCallService
    {
        public void GetTodayCourseStudentsScores(string courseID, Action<List<StudentScoresModel>> successCallback, Action<string> errorCallback = null)
        {
            // Returns immediately. successCallback receives the list, possibly empty;
            // errorCallback receives either the fixed message or an exception's message.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<List<StudentScoresModel>>("GetTodayCourseStudentsScores", new string[] { courseID });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取学生得分失败");
                    }
                }
                catch (Exception ex)
                {
                    // Exception text is passed through unchanged, so errorCallback may receive
                    // either this message or the fixed one above.
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void GetCourseScoreLevels(string courseID, Action<List<ScoreLevelsModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<List<ScoreLevelsModel>>("GetCourseScoreLevels", new string[] { courseID });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取学生评价等级失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        /// <summary>
        /// logArgs is passed straight to Connection, and its default of null is forwarded
        /// unchanged.
        /// </summary>
        public void InsertStudentCourseScore(InserStudentScoreModel insertModel, Action<int> successCallback, Action<string> errorCallback = null,LogArgs logArgs = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<int>("InsertStudentCourseScore", insertModel,logArgs);
                    // The reply is an int and cannot be null, so zero or a negative value counts
                    // as failure. For example, 1 calls successCallback with 1, while 0 calls
                    // errorCallback.
                    if (response > 0)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("插入学生得分失败");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions thrown by successCallback also land here.
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void GetCourseStudentsRanking(string courseID, Action<List<StudentsRankingModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A fixed "0" is sent as the second argument after the course ID; callers
                    // cannot change it.
                    var response = HttpRequestMethod.Connection<List<StudentsRankingModel>>("GetCourseStudentsRanking", new string[] { courseID,"0"});
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取学生评分排行榜失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        /// <summary>
        /// The two IDs are sent as a positional array in this order, courseID first.
        /// </summary>
        public void GetCourseScoreReport(string courseID,string studID, Action<List<GetCourseScoreReportOutput>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<List<GetCourseScoreReportOutput>>("GetCourseScoreReport", new string[] { courseID, studID });
                    // An empty report list still counts as success; only null fails.
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取光荣版选中学生报表失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
    }
}
