/*
 * Course-editing calls made through the ApiCore gateway. Each method fills one of the small
 * request classes declared here and sends it by endpoint name through ApiCore.HttpRequestPost or
 * HttpRequestGet, always with true as the third argument. The reply string is converted with
 * ApiResultToModel, ApiResultPageToModel or ApiResultToBool. Every method catches all exceptions,
 * logs the message and falls back to a default: false for actions, or the empty object or list it
 * created before the call. A caller therefore cannot tell a failed request from an empty result.
 */
using veldaza.DallaVel.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace veldaza.DallaVel.Core.ApiData
{
    #region 创建课程，加入课程(入参类)
    /// <summary>
    /// Request body holding only a course id; DelCourse and FinishCourse both use it.
    /// </summary>
    public class Course
    {
        public int CourseId { get; set; }
    }
    #endregion
    #region 增加项目入参
    /// <summary>
    /// 增加项目入参
    /// </summary>
    public class CreateOrUpdateVirCourseProjectPost
    {
        public int CourseId { get; set; }
        public int CustomerId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }
    #endregion
    #region 删除项目入参
    /// <summary>
    /// 删除项目入参
    /// </summary>
    public class DeleteCourseInputModelPost
    {
        public int DirId { get; set; }
    }
    #endregion
    #region 更改项目排序入参
    /// <summary>
    /// 更改项目排序入参
    /// </summary>
    public class UpDownProjectPost
    {
        /// <summary>
        /// Ids for UpDownProject, sent in the same order as the list the caller passes.
        /// </summary>
        public int[] packageDirIds { get; set; }
    }
    #endregion
    /// <summary>
    /// 课程Api接口类
    /// </summary> 
    public class CourseCore
    {
        /// <summary>
        /// One NLog logger shared by every instance; all catch blocks in this class write to it.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 创建或更改虚拟课程项目
        /// </summary>
        /// <param name="model">项目模型</param>
        /// <returns>项目返回模型</returns>
        public CourseItem CreateOrUpdateVirCourseProject(CreateOrUpdateVirCourseProjectPost model)
        {
            // Created before the try so that a request that throws returns this empty item instead
            // of null.
            CourseItem item = new CourseItem();
            try
            {
                string result = ApiCore.HttpRequestPost("CreateOrUpdateVirCourseProject", model, true);
                // The empty item is handed to the converter together with the reply, and the
                // converter's return value replaces it.
                item = ApiCore.ApiResultToModel<CourseItem>(result, item);

            }
            catch (Exception ex)
            {
                logger.Error("创建更改课程异常：" + ex.Message);
            }
            return item;
        }

        /// <summary>
        /// 删除课程
        /// </summary>
        /// <param name="courseId">课程id</param>
        /// <returns>成功标识</returns>
        public bool DelCourse(int courseId)
        {
            try
            {
                Course model = new Course();
                model.CourseId = courseId;
                // Returns true only when ApiResultToBool reads success from the reply. An
                // exception leads to the false below.
                return ApiCore.ApiResultToBool(ApiCore.HttpRequestPost("DelCourse", model, true));
            }
            catch (Exception e)
            {
                logger.Error("删除课程异常：" + e.Message);

            }
            return false;

        }

        /// <summary>
        /// 删除课程项目
        /// </summary>
        /// <param name="dirId">项目id</param>
        /// <returns>成功标识</returns>
        public bool DeleteVirCourseProject(int dirId)
        {
            try
            {
                DeleteCourseInputModelPost delModel = new DeleteCourseInputModelPost();
                delModel.DirId = dirId;
                return ApiCore.ApiResultToBool(ApiCore.HttpRequestPost("DeleteVirCourseProject", delModel, true));
            }
            catch (Exception ex)
            {
                logger.Error("删除课程异常：" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 完成课程
        /// </summary>
        /// <param name="courseId">课程id</param>
        /// <returns>成功标识</returns>
        public bool FinishCourse(int courseId)
        {
            try
            {
                Course model = new Course();
                model.CourseId = courseId;
                return ApiCore.ApiResultToBool(ApiCore.HttpRequestPost("FinishCourse", model, true));
            }
            catch (Exception e)
            {
                logger.Error("修改课程完成异常：" + e.Message);

            }
            return false;
        }

        /// <summary>
        /// 项目列表
        /// </summary>
        ///  <param name="courseId">课程id</param>
        /// <returns>项目列表</returns>
        public List<CourseItem> GetVirCourseProject(int courseId)
        {
            List<CourseItem> list = new List<CourseItem>();
            try
            {
                // The course id is sent as the string parameter of the GET. The reply is read with
                // ApiResultToModel, whereas GetVirCourses uses ApiResultPageToModel.
                string result = ApiCore.HttpRequestGet("GetVirCourseProject", courseId.ToString(), true);

                list = ApiCore.ApiResultToModel<List<CourseItem>>(result, list);
            }
            catch (Exception ex)
            {
                logger.Error("获取课程项异常：" + ex.Message);

            }
            return list;
        }
        /// <summary>
        /// 获取课程列表
        /// </summary>
        /// <returns>课程列表</returns>
        public List<CourseHeader> GetVirCourses()
        {
            List<CourseHeader> list = new List<CourseHeader>();
            try
            {
                // No parameter is passed, and the reply is parsed by ApiResultPageToModel rather
                // than ApiResultToModel.
                string result = ApiCore.HttpRequestGet("GetVirCourses", null, true);
                list = ApiCore.ApiResultPageToModel<List<CourseHeader>>(result, list);

            }
            catch (Exception ex)
            {
                logger.Error("获取课程异常：" + ex.Message);
            }
            return list;
        }

        /// <summary>
        /// 排序课程项目
        /// </summary>
        /// <param name="DirIds">课程项目集合</param>
        /// <returns>返回成功标识</returns>
        public bool UpDownProject(List<int> DirIds)
        {
            try
            {
                UpDownProjectPost post = new UpDownProjectPost();
                // A null DirIds throws here, and the catch turns that into a logged error and
                // false. Example: the list [7, 3, 5] is posted as packageDirIds {7, 3, 5}, in the
                // same order.
                post.packageDirIds = DirIds.ToArray();
                return ApiCore.ApiResultToBool(ApiCore.HttpRequestPost("UpDownProject", post, true));
            }
            catch (Exception e)
            {
                logger.Error("排序课程异常：" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// 获取课程及项目
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程信息返回模型</returns>
        public CourseHeader GetVirCourseById(int courseId)
        {
            CourseHeader vm = new CourseHeader();
            try
            {
                // If the request throws, the empty CourseHeader created above is returned.
                string result = ApiCore.HttpRequestGet("GetVirCourseById", courseId.ToString(), true);
                vm = ApiCore.ApiResultToModel<CourseHeader>(result, vm);
            }
            catch (Exception ex)
            {
                logger.Error("获取课程异常：" + ex.Message);
            }
            return vm;

        }
    }
}
