/*
 * Fetches one page of activities for a course asynchronously and passes a non-null page to the
 * caller's action. Exceptions from the read are logged under the "Error" logger rather than
 * reaching the caller.
 */
using System;
using veldaza.DallaVel.Model.WebModel;
using System.Runtime.Remoting.Messaging;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using log4net;

namespace veldaza.Communication.Services
{
    public class VECMyCourseGroupActivityServices
    {
        /// <summary>
        /// 教育行业活动分页查询
        /// </summary>
        /// <param name="CourseId">课程ID</param>
        /// <param name="Type">活动类型</param>
        /// <param name="PageIndex">页码</param>
        /// <param name="PageSize">页数</param>
        /// <param name="Status">状态</param>
        /// <param name="action">返回值</param>
        public void GetEducationActivityPage(int CourseId, ActivityTypeEnum Type, int PageIndex, int PageSize, int? Status, Action<GetEducationActivityPageOutputModel> action)
        {

            // Argument order is positional: course, type, page, size, status. A missing Status
            // becomes a null entry so later positions don't shift, e.g. course 5, page 1 of size
            // 20 gives "5", type, "1", "20", null.
            var args = new string[] {
                CourseId.ToString(),
                ((int)Type).ToString(),
                PageIndex.ToString(),
                PageSize.ToString(),
                Status == null ? null : Status.ToString()
            };
            CommandInfo command = TerminalPool.CommandList["GetEducationActivityPage"].SetValue(args);
            TerminalPool.AsyncRead<GetEducationActivityPageOutputModel>(command, (iar) =>
            {
                try
                {
                    // AsyncDelegate is the delegate whose BeginInvoke started this read. Casting
                    // it back to OnRead lets EndInvoke return the page or rethrow the read's
                    // exception into the catch below.
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<GetEducationActivityPageOutputModel> func = (TerminalPool.OnRead<GetEducationActivityPageOutputModel>)result.AsyncDelegate;
                    GetEducationActivityPageOutputModel jsonData = func.EndInvoke(iar);
                    if (jsonData != null)
                    {
                        action(jsonData);
                    }
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }
    }
}
