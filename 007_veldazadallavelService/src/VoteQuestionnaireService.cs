/*
 * Provides vote and questionnaire operations behind callbacks. Every method except CreateVote
 * forwards its arguments unchanged to a TeachingActivityService created per instance. CreateVote
 * starts its own task and posts a CreateVoteInput to HttpRequestMethod.Connection. It hands back
 * the created activity only when the ResultResponseModel is non-null and reports Success, and it
 * delivers failures and exceptions to errorCallback as text.
 */
using veldaza.dallavel.Communication;
using veldaza.dallavel.Model;
using veldaza.dallavel.Model.Course.TeachingActivity;
using veldaza.dallavel.Model.Course.TeachingActivity.VoteQuestionnaire;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.dallavel.Service
{
    public class VoteQuestionnaireService
    {
        /// <summary>
        /// Each VoteQuestionnaireService has its own helper instance, shared by all the forwarding
        /// methods in this class.
        /// </summary>
        TeachingActivityService teachingActivityService = new TeachingActivityService();

        /// <summary>
        /// 获取投票问卷列表
        /// </summary>
        /// <param name="courseID"> 课群ID</param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetEducationActivityPage(string courseID, ActivityTypeEnum activityType, Action<List<EducationActivityModel>> successCallback, Action<string> errorCallback = null)
        {
            // activityType comes from the caller; nothing here fixes it to votes or
            // questionnaires.
            teachingActivityService.GetEducationActivityPage(courseID, activityType, successCallback, errorCallback);
        }


        /// <summary>
        /// 发布投票问卷
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void PublishActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            // Publish, stop and delete pass logArgs on as well as the callbacks, so logging for
            // these calls depends on what the caller supplies.
            teachingActivityService.PublishActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 结束投票问卷
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="logArgs"></param>
        public void StopActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.StopActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 删除投票问卷
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void DeleteActivity(string id, Action<int> successCallback, Action<string> errorCallback = null, LogArgs logArgs = null)
        {
            teachingActivityService.DeleteActivity(id, successCallback, errorCallback, logArgs);
        }

        /// <summary>
        /// 课群/课存活动的习题答题情况详情
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="exerciseId"></param>
        /// <param name="isInCourse"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivitySubCount(string activityId, string exerciseId,
            bool isInCourse, Action<GetActivitySubCountOutput> successCallback, Action<string> errorCallback = null)
        {
            // Same forwarding as TestExerciseService.GetActivitySubCount, with the bool isInCourse
            // passed through unchanged.
            teachingActivityService.GetActivitySubCount(activityId, exerciseId, isInCourse, successCallback, errorCallback);
        }
        /// <summary>
        /// 预览练习册
        /// </summary>
        /// <param name="id"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetCubeExercisePreView(string id, Action<ExerciseAnswerRecords> successCallback, Action<string> errorCallback = null)
        {
            teachingActivityService.GetCubeExercisePreView(id, successCallback, errorCallback);
        }

        /// <summary>
        /// 获取题目的人员答题正确率详情
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="questionId">题目ID</param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivityRateDetail(string exerciseId, string questionId, Action<GetActivityScoreReportOutput> successCallback, Action<string> errorCallback = null)
        {
            teachingActivityService.GetActivityRateDetail(exerciseId, questionId, successCallback, errorCallback);
        }


        /// <summary>
        /// 题目选项的选择人数及人员
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="questionId"></param>
        /// <param name="optionId"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void GetActivityOptionStus(string exerciseId, string questionId, string optionId, Action<List<SubStu>> successCallback, Action<string> errorCallback = null)
        {
            teachingActivityService.GetActivityOptionStus(exerciseId, questionId, optionId, successCallback, errorCallback);
        }
        /// <summary>
        /// 创建临时投票
        /// </summary>
        /// <param name="createVoteInput"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        public void CreateVote(CreateVoteInput createVoteInput, Action<EducationActivityModel> successCallback, Action<string> errorCallback = null)
        {
            // Runs in a detached task, so CreateVote returns before the vote exists. Code that
            // needs the new activity must continue inside successCallback.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The input object is sent whole as the request. Unlike the publish, stop and
                    // delete forwarders, no logArgs are passed on this call.
                    ResultResponseModel<EducationActivityModel> result = HttpRequestMethod.Connection<ResultResponseModel<EducationActivityModel>>("CreateVote", createVoteInput);
                    // The created vote comes back as an EducationActivityModel, the same type the
                    // list call delivers. It is forwarded only when Success is set, though Result
                    // may still be null.
                    if (result != null && result.Success)
                    {
                        successCallback?.Invoke(result.Result);
                    }
                    else
                    {
                        // Without an errorCallback a rejected creation is silent, and the server's
                        // error text is not included in this message either.
                        errorCallback?.Invoke("创建临时投票失败");
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown by successCallback also ends up here, so a caller may
                    // receive both callbacks for one vote.
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }





    }
}
