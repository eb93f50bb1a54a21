/*
 * Maps short API keys to server endpoints, builds request URLs from them, sends GET and POST
 * calls, and unpacks the server's JSON reply envelope. The static constructor fills the Apis
 * registry before any member is used. ApiUrl then turns a key plus an optional parameter into a
 * full URL under Globals.NewUrl. HttpRequestGet and HttpRequestPost send that URL through
 * HttpRequestClass, optionally with the logged-in user's token, and return the raw body, or null
 * when no response object comes back. The ApiResult* methods read that body as an envelope with
 * Success, Result and Error, and turn an empty or failed reply into an exception.
 */
using veldaza.DallaVel.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace veldaza.DallaVel.Core
{
    public static class ApiCore
    {
        /// <summary>
        /// Lookups take the first entry whose Key matches, so a key registered twice always
        /// resolves to the earlier entry. Value is a path appended to Globals.NewUrl, and GET paths
        /// may hold a single {0} placeholder.
        /// </summary>
        public static List<ApiModel> Apis = new List<ApiModel>();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs once, before the first access to any ApiCore member, so every key below is
        /// registered before ApiUrl can look one up.
        /// </summary>
        static ApiCore()
        {
            #region 账号           

            ApiAdd("Login", "VirAccount/Login", "Post");//登录
            ApiAdd("GetJsonQRCode", "VirAccount/GetJsonQRCode", "Get");//生成登录二维码
            // The {0} receives the connection id that the caller polls with.
            ApiAdd("GetQRCodeToken", "VirAccount/GetQRCodeToken?ConnectionId={0}", "Get");//扫码登录轮训
            #endregion

            #region 课程

            ApiAdd("FeedBack", "api/VirCourseClient/FeedBack", "Post");//提交反馈
            // Paging values are baked into the stored path, so callers cannot change page or page
            // size through ApiUrl.
            ApiAdd("GetVirCourses", "api/VirCourseClient/GetVirCourses?page=0&pagesize=999", "Get");//查看课程列表
            ApiAdd("GetVirCourseProject", "api/VirCourseClient/GetVirCourseProject?courseId={0}", "Get");//查看课程目录
            ApiAdd("CreateOrUpdateVirCourseProject", "api/VirCourseClient/CreateOrUpdateVirCourseProject", "Post");//修改课程目录
            ApiAdd("DeleteVirCourseProject", "api/VirCourseClient/DeleteVirCourseProject", "Post");//删除课程目录

            ApiAdd("UpDownProject", "api/VirCourseClient/UpDownProject", "Post");//上架下架
            ApiAdd("FinishCourse", "api/VirCourseClient/FinishCourse", "Post");//完成课程
            ApiAdd("DelCourse", "api/VirCourseClient/DelCourse", "Post");//删除课程
            ApiAdd("GetVirCourseById", "api/VirCourseClient/GetVirCourseById?courseid={0}", "Get");//查看课程信息
            #endregion
            #region 任务
            // Only dirId is filled from the caller's parameter; displayOrder, page and pagesize
            // stay fixed.
            ApiAdd("GetVirTaskExcs", "api/VirCourseClient/GetVirTaskExcs?dirId={0}&displayOrder=0&page=0&pagesize=999", "Get");//查看任务列表?DirId={0}
            ApiAdd("CreateVirTask", "api/VirCourseClient/CreateVirTask", "Post");//创建任务
            ApiAdd("DeleteVirTask", "api/VirCourseClient/DeleteVirTask", "Post");//删除任务
            #endregion
            #region 练习任务
            ApiAdd("DelVirToolExam", "api/VirCourseClient/DelVirToolExam", "Post");//删除练习
            ApiAdd("CreateVirToolExercise", "api/VirCourseClient/CreateVirToolExercise", "Post");//创建练习任务
            ApiAdd("FinishVirToolExercise", "api/VirCourseClient/FinishVirToolExercise", "Post");//完成练习任务
            #endregion

            #region 考试任务
            ApiAdd("CreateVirToolExam", "api/VirCourseClient/CreateVirToolExam", "Post");//创建测试任务
            ApiAdd("FinishVirToolExam", "api/VirCourseClient/FinishVirToolExam", "Post");//完成测试任务

            // This path has no {0}, so a parameter passed for it is ignored by String.Format.
            ApiAdd("GetAllVirTaskExams", "api/VirCourseClient/GetAllVirTaskExams?page=0&pagesize=999", "Get");//查看试卷列表
            #endregion



            #region 学生

            ApiAdd("JoinCourse_Stu", "api/VirCourseClient/JoinCourse_Stu", "Post");//学生加入课程
            ApiAdd("GetCourseExercise_Stu", "api/VirCourseClient/GetCourseExercise_Stu?courseId={0}&page=0&pagesize=999", "Get");//获取课程下面的练习任务
            ApiAdd("GetCourseExam_Stu", "api/VirCourseClient/GetCourseExam_Stu?page=0&pagesize=999", "Get");//获取课程下面的考试任务
            ApiAdd("CreateStuRecord", "api/VirCourseClient/CreateStuRecord", "Post");//新建学生实训记录
            ApiAdd("CreateStuStep", "api/VirCourseClient/CreateStuStep", "Post");//新建学生操作步骤
            ApiAdd("SubStuRecord", "api/VirCourseClient/SubStuRecord", "Post");//提交学生练习
            // Shares one endpoint with GetVirExamRecord; the two keys differ only in execType, 1
            // here and 2 there.
            ApiAdd("GetVirExecRecord", "api/VirCourseClient/GetVirExecRecord?virexecid={0}&execType=1", "Get");//获取学生练习记录
            ApiAdd("GetVirToolExecRecordsByTask", "api/VirCourseClient/GetVirToolExecRecordsByTask?taskid={0}&page=0&pagesize=999", "Get");//获取学生练习记录By taskid
            ApiAdd("GetVirExamRecord", "api/VirCourseClient/GetVirExecRecord?virexecid={0}&execType=2", "Get");//获取学生考试记录
            ApiAdd("GetVirToolExamRecords", "api/VirCourseClient/GetVirToolExecRecords?virexecId={0}&execType=2&page=0&pagesize=999", "Get");//获取学生最近的考试工具记录列表
            ApiAdd("GetVirExecRecordStep", "api/VirCourseClient/GetVirExecRecordStep?recordId={0}", "Get");//获取学生操作步骤记录

            // Same endpoint as the next key, with execType=1 here and execType=2 there.
            ApiAdd("GetVirToolExecRecordsByExec", "api/VirCourseClient/GetVirToolExecRecordsByExec?virexecId={0}&execType=1&page=0&pagesize=999", "Get");//获取学生练习记录列表
            ApiAdd("GetVirToolExamRecordsByExec", "api/VirCourseClient/GetVirToolExecRecordsByExec?virexecId={0}&execType=2&page=0&pagesize=999", "Get");//获取学生考试记录列表
            #endregion

            #region 统计
            ApiAdd("GetExecAnalysis_Stu", "api/VirCourseClient/GetExecAnalysis_Stu?courseid={0}&page=0&pagesize=999", "Get");//学生练习统计-课程
            ApiAdd("GetExamAnalysis_Stu", "api/VirCourseClient/GetExamAnalysis_Stu?courseid={0}&page=0&pagesize=999", "Get");//学生考试统计-课程

            // Both AnalysisRateScore keys hit one endpoint and differ only in exectype, 1 for
            // exercises and 2 for exams.
            ApiAdd("AnalysisRateScoreExec", "api/VirCourseClient/AnalysisRateScore?courseid={0}&exectype=1", "Get");//课程内各练习得分率对比-任务
            ApiAdd("AnalysisRateScoreExam", "api/VirCourseClient/AnalysisRateScore?courseid={0}&exectype=2", "Get");//课程内各考试得分率对比-任务
            #endregion          

        }


        /// <summary>
        /// Appends without checking for an existing key. Type is compared case-insensitively with
        /// "get" in ApiUrl, so "Get" and "GET" behave alike.
        /// </summary>
        public static void ApiAdd(string key, string value, string type)
        {
            Apis.Add(new ApiModel { Key = key, Value = value, Type = type });
        }

        /// <summary>
        /// 接口返回为分页类型，转换成对象返回
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="response"></param>
        /// <param name="model"></param>
        public static T ApiResultPageToModel<T>(String response, T model)
        {
            // Both a null body, as returned by HttpRequestGet or HttpRequestPost when no response
            // object comes back, and a body that deserializes to null end up in the exception
            // below.
            ApiResultModel result = response == null ? null : JsonConvert.DeserializeObject<ApiResultModel>(response);
            if (result == null)
            {
                logger.Error("接口访问异常，请稍后重试。");
                throw new Exception("接口访问异常，请稍后重试!");
            }

            if (result.Success)
            {
                // Result is turned back into JSON text so that its paging fields can be checked
                // before T is built.
                String json = result.Result.ToString();
                if (String.IsNullOrEmpty(json))
                {
                    logger.Error("接口访问数据为空。");
                    throw new Exception("接口访问数据为空!");
                }

                // JObject.Parse requires Result to be a JSON object; an array or a scalar here
                // makes it throw.
                JObject joResult = JObject.Parse(json);

                // Both fields must be present. Only items is deserialized into T, and totalCount
                // is dropped. For example, {"totalCount":2,"items":[a,b]} gives T built from
                // [a,b].
                if (joResult["totalCount"] != null && joResult["items"] != null)
                {
                    model = JsonConvert.DeserializeObject<T>(joResult["items"].ToString());
                }
                else
                {
                    logger.Error("接口分页异常，请查看接口返回类型。");
                    throw new Exception("接口分页异常，请查看接口返回类型!");
                }
            }
            else
            {
                // On failure the Error part is deserialized into ErrorModel, and its Message is
                // logged and carried in the thrown exception's text.
                ErrorModel error = JsonConvert.DeserializeObject<ErrorModel>(result.Error.ToString());
                logger.Error(error.Message);
                throw new Exception("接口访问异常，" + error.Message);
            }

            // Every path that reaches this line has assigned model, so the value passed in only
            // fixes T and is never returned.
            return model;
        }

        /// <summary>
        /// Never returns false: a successful envelope gives true and every other case throws.
        /// </summary>
        public static bool ApiResultToBool(String response)
        {
            ApiResultModel result = response == null ? null : JsonConvert.DeserializeObject<ApiResultModel>(response);
            if (result == null)
            {
                logger.Error("接口访问异常，请稍后重试。");
                throw new Exception("接口访问异常，请稍后重试!");
            }

            if (result.Success)
            {
                return true;

            }
            else
            {
                ErrorModel error = JsonConvert.DeserializeObject<ErrorModel>(result.Error.ToString());
                logger.Error(error.Message);
                throw new Exception("接口访问异常，" + error.Message);
            }

        }

        /// <summary>
        /// 返回类型转换成T类型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="response"></param>
        /// <param name="model"></param>
        public static T ApiResultToModel<T>(String response, T model)
        {
            ApiResultModel result = response == null ? null : JsonConvert.DeserializeObject<ApiResultModel>(response);
            if (result == null)
            {
                logger.Error("接口访问异常，请稍后重试。");
                throw new Exception("接口访问异常，请稍后重试!");
            }

            if (result.Success)
            {
                // Unlike ApiResultPageToModel, the whole Result is deserialized into T without any
                // paging check.
                model = JsonConvert.DeserializeObject<T>(result.Result.ToString());
            }
            else
            {
                ErrorModel error = JsonConvert.DeserializeObject<ErrorModel>(result.Error.ToString());
                logger.Error(error.Message);
                throw new Exception("接口访问异常，" + error.Message);
            }

            return model;
        }

        /// <summary>
        /// 返回类型string返回
        /// </summary>
        /// <param name="response"></param>
        public static String ApiResultToString(String response)
        {
            ApiResultModel result = response == null ? null : JsonConvert.DeserializeObject<ApiResultModel>(response);
            if (result == null)
            {
                logger.Error("接口访问异常，请稍后重试。");
                throw new Exception("接口访问异常，请稍后重试!");
            }

            if (result.Success)
            {
                // Returns Result's string form rather than the raw body, so the caller gets the
                // inner payload without the envelope.
                return result.Result.ToString();

            }
            else
            {
                ErrorModel error = JsonConvert.DeserializeObject<ErrorModel>(result.Error.ToString());
                logger.Error(error.Message);
                throw new Exception("接口访问异常，" + error.Message);
            }

        }



        /// <summary>
        /// 获取api地址
        /// </summary>
        /// <param name="key"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static String ApiUrl(string key, String param = null)
        {
            // An unknown key returns null. The HTTP helpers then reject that null URL with
            // ArgumentNullException.
            ApiModel api = Apis.FirstOrDefault(x => x.Key == key);
            if (api == null)
            {
                logger.Error("接口名错误：" + key);
                return null;
            }
            // The stored path is appended directly to NewUrl, so NewUrl must carry the separating
            // slash itself.
            String url = Globals.NewUrl + api.Value;
            // Only GET entries are formatted. For example, GetVirCourseById with "42" gives NewUrl
            // + "api/VirCourseClient/GetVirCourseById?courseid=42". A GET call without a parameter
            // leaves "{0}" in the URL as literal text.
            if (api.Type.ToLower() == "get" && param != null)
            {
                url = String.Format(url, param);
            }
            return url;
        }

        /// <summary>
        /// HttpRequestGet请求
        /// </summary>
        /// <param name="key"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static String HttpRequestGet(string key, String param = null, bool token = false)
        {
            HttpWebResponse HttpWebResponse = null;
            // If token is requested but no user is logged in, the request goes out without an
            // Authorization header instead of failing.
            if (token && Globals.LoginUser != null)
            {
                HttpWebResponse = HttpRequestClass.GetHttpWebResponseMethodIsGet(ApiUrl(key, param), null, null, null, Globals.LoginUser.Token);
            }
            else
            {
                HttpWebResponse = HttpRequestClass.GetHttpWebResponseMethodIsGet(ApiUrl(key, param), null, null, null, null);
            }

            // A null here is logged and returned as null, which the ApiResult* methods then
            // convert into their "retry later" exception.
            if (HttpWebResponse == null)
            {
                logger.Error("接口异常：" + key);
                return null;
            }

            // The body is always decoded as UTF-8, whatever charset the response declares.
            using (Stream stream = HttpWebResponse.GetResponseStream())
            {
                //获取响应内容
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }

        /// <summary>
        /// Post请求 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="parms"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static String HttpRequestPost<T>(string key, T parms, bool token = false)
        {
            HttpWebResponse HttpWebResponse = null;
            if (token && Globals.LoginUser != null)
            {
                // POST URLs get no parameter, because ApiUrl formats only GET entries; the data
                // travels in parms, serialized to JSON by HttpRequestClass.
                HttpWebResponse = HttpRequestClass.GetHttpWebResponseMethodIsPost(ApiUrl(key), parms, null, null, null, null, Globals.LoginUser.Token);
            }
            else
            {
                HttpWebResponse = HttpRequestClass.GetHttpWebResponseMethodIsPost(ApiUrl(key), parms, null, null, null, null, null);
            }

            if (HttpWebResponse == null)
            {
                logger.Error("接口异常：" + key);
                return null;
            }

            using (Stream stream = HttpWebResponse.GetResponseStream())
            {
                //获取响应内容
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }
    }
}
