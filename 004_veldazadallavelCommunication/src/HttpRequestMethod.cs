/*
 * Sends requests to a fixed catalogue of web API endpoints and turns their JSON replies into typed
 * results. The static constructor reads the base address from application settings and registers
 * each endpoint under a string key, with its URI template, HTTP method, base64 flag and timeout.
 * Callers pick an endpoint by key through the Connection overloads, which all pass through the
 * four-argument version. That version fills the template, adds client, log and login headers, can
 * send a JSON body, and decodes a gzipped or base64-wrapped reply. Callers set OperationSystem,
 * SoftVersion and LoginUserInfo, which every request shares, before making calls.
 */
using veldaza.Communication.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;

namespace veldaza.dallavel.Communication
{
    /// <summary>
    /// 接口方法
    /// </summary>
    public class HttpRequestMethod
    {
        public delegate void Error(Exception exception, string url = "");
        /// <summary>
        /// Base address that is put in front of every registered path. The static constructor sets
        /// it before any entry is registered. Each entry copies the joined string when it is added,
        /// so a value assigned later changes this property but not the URIs already in
        /// RequestParamList. This includes an assignment made from outside: the static constructor
        /// runs first, and then the outside assignment replaces the property value only.
        /// </summary>
        public static string WebApiAddress { get; set; }
        // 登录用户使用的系统版本-中文
        public static string OperationSystem { get; set; }
        // 客户端软件版本
        public static string SoftVersion { get; set; }
        // 登录成功后获取的登录凭证
        public static Authenticate2Result LoginUserInfo { get; set; }
        // 接口集
        private static List<HttpRequestParam> RequestParamList { get; set; } = new List<HttpRequestParam>();
  

        /// <summary>
        /// Runs once, before any static member of the class is first used. The address must be
        /// assigned before any AddRequestParam call, because each call joins WebApiAddress with its
        /// path right away. If the "WebApiAddress2" setting is missing, AppSettings returns null,
        /// and every entry then holds only its relative path.
        /// </summary>
        static HttpRequestMethod()
        {

            #region  参数添加列表

            // Every entry below is built from the value read here. Changing the order of this line
            // and the registrations would give entries without the base address.
            WebApiAddress = ConfigurationManager.AppSettings["WebApiAddress2"];
            #region >登录系列
            // 账户 - 最新静默登录
            AddRequestParam("Authenticate2", "api/Account/Authenticate2", "POST", true);
            // 账户 - 登录界面使用
            AddRequestParam("UserLogin", "api/Station/UserLogin", "Post");
            #endregion

            #region >客户端版本
            // 是否最新版本
            AddRequestParam("IsNewestVersion", "api/appversion/IsNewestVersion?clienttype={0}&version={1}", "GET");
            // 版本更新内容
            AddRequestParam("GetPcHistoryVersions", "api/appversion/GetPcHistoryVersions?version1={0}&version2={1}&version3={2}&version4={3}&version5={4}", "GET");
            #endregion

            #region >扫码登录
            // 获取用户扫一扫登录的二维码
            AddRequestParam("GetJsonQRCode", "QRCode/GetJsonQRCode?qRCodeType={0}", "Get");
            // 获取会话TOKEN
            AddRequestParam("GetQRCodeToken2", "QRCode/GetQRCodeToken2?ConnectionId={0}", "Get", true);
            #endregion

            #region >资源下载

            // The fourth argument marks endpoints whose reply body is a quoted base64 string and
            // not plain JSON. Connection decodes such replies before deserializing them. Entries
            // that leave out the fifth argument get the 8000 ms default timeout.
            AddRequestParam("GetResourceHashByUrl", "api/coursepackage/GetResourceHashByUrl?url={0}", "Get", true);

            // 获取下载秘钥
            AddRequestParam("GetBdKey", "api/account/GetBdKey", "Get", true);

            // 获取下载请求参数
            AddRequestParam("GetHashByResourceId", "api/DallaVel/GetHashByResourceId?id={0}", "Get");

            // 更新资源下载量
            AddRequestParam("UpdateDownloadCount", "api/DallaVel/UpdateDownloadCount", "Post");
            // 下载资源
            AddRequestParam("ResourceDownload", "api/DallaVel/ResourceDownload", "Get");
            #endregion

            #region >智铺授权
            // 授权码点数
            AddRequestParam("GetUserAuthorizationNumber", "api/PlayerAuthorize/GetUserAuthorizationNumber?userId={0}", "Get", true);
            // 生成授权码
            AddRequestParam("GenerateCode", "api/PlayerAuthorize/GenerateCode", "Post", true);
            // 验证设备授权
            AddRequestParam("CheckUserAuthorizeExist", "api/PlayerAuthorize/CheckUserAuthorizeExist?EquipmentNumber={0}", "Get", true);
            #endregion

            #region >课堂
            // 所授课程列表
            AddRequestParam("ChooseMyCourses", "api/course/ChooseMyCourses", "Get", true);
            // 获取课程目录表结构
            AddRequestParam("GetAllDirList", "api/CoursePackage/GetAllDirList?courseid={0}", "Get", true);
            // 获取课程资源列表
            AddRequestParam("GetAllResList", "api/CoursePackage/GetAllResList?courseid={0}", "Get", true);
            // 教学活动-获取项目列表
            AddRequestParam("GetAllTaskLists", "api/CoursePackage/GetAllTaskLists?courseid={0}", "Get", true);
            // 获取虚拟课件列表
            AddRequestParam("GetAllVirResList", "api/Vircourseclient/GetAllVirResList?courseId={0}", "Get", true);


            #region >>课堂签到
            // 课堂-签到记录
            AddRequestParam("GetCourseSignRecordsByDataType", "api/CourseSign/GetCourseSignRecordsByDataType?CourseID={0}&DateType={1}", "Get", true);
            // 课堂- 创建一次签到
            AddRequestParam("StartCourseSign", "api/CourseSign/StartCourseSign", "Post", true);
            // 课堂-结束一次签到
            AddRequestParam("EndCourseSign", "api/CourseSign/EndCourseSign", "Post", true);
            // 课堂-获取签到明细
            AddRequestParam("GetCourseUserSignRecords", "api/CourseSign/GetCourseUserSignRecords?SignId={0}", "Get", true);
            // 课堂-更新某个学生签到记录
            AddRequestParam("UpdateCourseUserSignRecord", "api/MyCourseGroupActivityV3/UpdateUserCourseSignRecord", "Post");
            // 课堂-删除学生签到记录
            AddRequestParam("DeleteSignRecord", "api/CourseSign/DeleteSignRecord", "Post", true);
            // 课堂-获取实时签到记录
            AddRequestParam("GetCourseUserRealTimeSignRecord", "api/CourseSign/GetCourseUserRealTimeSignRecord?signId={0}&StartTime={1}", "Get", true);
            // 教学班学生列表
            AddRequestParam("GetCourseUserList", "api/course/GetCourseUserList?courseId={0}", "Get");
            #endregion
            #region >>测评/群组活动发起/签到功能
            //修改签到活动签到码
            AddRequestParam("UpdateSignCode", "api/CourseSign/UpdateSignCode", "Post", true);
            //给教学班群组发送签到
            AddRequestParam("CreateSignRecords", "api/MyCourseGroupActivityV3/CreateSignRecords", "Post", true);
            #endregion
            #region >>课堂积分

            // 今日课堂学生列表
            AddRequestParam("GetTodayCourseStudentsScores", "api/CourseScore/GetTodayCourseStudentsScores?CourseID={0}", "Get", true);
            // 获取积分项目
            AddRequestParam("GetCourseScoreLevels", "api/CourseScore/GetCourseScoreLevels?CourseID={0}", "Get", true);
            // 批量增减积分
            AddRequestParam("InsertStudentCourseScore", "api/CourseScore/InsertStudentCourseScore", "Post", true);
            // 课堂积分-图表
            AddRequestParam("GetCourseStudentsRanking", "api/CourseScore/GetCourseStudentsRanking?CourseID={0}&Sorting={1}", "Get", true);
            // The template has two placeholders, {0} for courseId and {1} for userId, so callers
            // pass a two-element array in that order. With fewer elements, string.Format throws a
            // FormatException, and Connection passes that exception on to the caller. Extra
            // elements are ignored.
            AddRequestParam("GetCourseScoreReport", "api/CourseScore/GetCourseScoreReport?courseId={0}&userId={1}", "Get", true);
            #endregion
            #region >>群组活动
            // 教学活动-获取教学活动列表
            AddRequestParam("GetEducationActivityPage", "api/MyCourseGroupActivityV3/GetEducationActivityPage?CourseId={0}&Type={1}&PageIndex={2}&PageSize={3}", "Get");
            // 项目发布（长列表发布）
            AddRequestParam("PublishActivity", "api/MyCourseGroupActivityV3/PublishActivity?id={0}", "Get", true);
            // 项目关闭（长列表关闭）
            AddRequestParam("StopActivity", "api/MyCourseGroupActivityV3/StopActivity?id={0}", "Get", true);
            // 删除群组活动
            AddRequestParam("DeleteActivity", "api/MyCourseGroupActivityV3/DeleteActivity?id={0}", "Get", true);
            // 获取群组参与人数
            AddRequestParam("GetActivitySubCount", "api/MyCourseGroupActivityV34/GetActivitySubCount?activityId={0}&exerciseId={1}&isInCourse={2}", "Get");
            // 活动资源预览
            AddRequestParam("CubeExercisePreView", "api/exercises/CubeExercisePreView?exerciseId={0}", "Get", true);
            // 获取某个题选项比例
            AddRequestParam("GetActivityRateDetail", "api/MyCourseGroupActivityV34/GetActivityRateDetail?exerciseId={0}&questionId={1}", "Get");
            // 获取选项答题学生列表
            AddRequestParam("GetActivityOptionStus", "api/MyCourseGroupActivityV34/GetActivityOptionStus?exerciseId={0}&questionId={1}&optionId={2}&judgeAnswer=false", "Get");
            // 快速投票创建
            AddRequestParam("CreateVote", "api/MyCourseGroupActivityV34/CreateVote", "Post");
            // 查看教学活动-学生提交列表
            AddRequestParam("GetPTTaskStuResult", "api/MyCourseGroupActivityV3/GetPTTaskStuResult?ptTaskId={0}", "Get");
            // 查看回复详情
            AddRequestParam("GetPTTaskStuResultReport", "api/MyCourseGroupActivityV3/GetPTTaskStuResultReport?ptTaskId={0}&stuId={1}", "Get");
            // 获取教学活动学生提交的每个题答题记录
            AddRequestParam("GetPTTaskReportUserRecords", "api/MyCourseGroupActivityV3/GetPTTaskReportUserRecords?reportId={0}&userId={1}&ptTaskId={2}", "Get");
            // 获取活动正确率
            AddRequestParam("GetActivityCorrectRate", "api/MyCourseGroupActivityV34/GetActivityCorrectRate?exerciseId={0}", "Get");
            // 获取活动学生正确率
            AddRequestParam("GetActivityUserRateList", "api/MyCourseGroupActivityV34/GetActivityUserRateList?exerciseId={0}", "Get");
            // 群组HTML5答题结果反馈
            AddRequestParam("GetCubeExerciseUserRecordsNew", "api/ExerciseReport/GetCubeExerciseUserRecords?cubeExerciseId={0}&userId={1}&username={2}&isStartAnswer={3}&enterpriseId={4}", "Get", true);
            // 获取某个测评的学生报告
            AddRequestParam("GetCubeExerciseUserRecords", "api/Exercises/GetCubeExerciseUserRecords?cubeExerciseId={0}&isStartAnswer={1}&userId={2}", "Get", true);
            // 查看活动-获取群组活动查看详情
            AddRequestParam("GetEducationActivityPageItem", "api/coursepackagev4/GetEducationActivityPageItem?exerciseId={0}&taskType={1}", "Get");
            //暗号签到
            AddRequestParam("GenerateScanCodeActivity", "api/CoursePackage/GenerateScanCodeActivity?activityId={0}&activityType={1}", "Get", true);
            #endregion
            #region >>课堂任务
            // 获取项目详情
            AddRequestParam("GetActivitySubDetail", "api/MyCourseGroupActivityV34/GetActivitySubDetail?exerciseId={0}&courseid={1}", "Get");
            // 查询任务详情
            AddRequestParam("GetTaskDetail", "api/MyCourseGroupActivityV34/GetTaskDetail?taskId={0}", "Get");
            // 根据任务查询回复列表---课堂任务
            AddRequestParam("GetReplyPageList", "api/MyCourseGroupActivityV34/GetReplyPageList?taskId={0}&pageIndex=0&pageSize=99", "Get");
            // 获取指定任务下详情
            AddRequestParam("GetTaskSubDetail", "api/MyCourseGroupActivityV34/GetTaskSubDetail?taskId={0}&courseid={1}", "Get");

            #endregion
            #region >>虚拟实验
            // 虚拟实验-训练
            AddRequestParam("GetTraining", "api/Cloud/GetTraining?cubeTrainingId={0}", "Get", true);
            // 虚拟实验-获取个人详细
            AddRequestParam("GetCubeTrainingUsersRecord", "api/Cloud/GetCubeTrainingUsersRecord?cubeTrainingId={0}", "Get", true);
            // 虚拟实验-获取小组详细
            AddRequestParam("GetCubeTrainingGroupRecords", "api/Cloud/GetCubeTrainingGroupRecords?cubeTrainingId={0}&groupId={1}&userId={2}", "Get", true);
            // 虚拟实验-获取实验小组报告
            AddRequestParam("GetReportTrainingGroup", "api/Cloud/GetReportTrainingGroup?cubeTrainingId={0}", "Get", true);
            // 虚拟实验-实验步骤报告
            AddRequestParam("GetReportTrainingItem", "api/Cloud/GetReportTrainingItem?cubeTrainingId={0}", "Get", true);


            #endregion
            #region >>暗号签到
            // 开始暗号签到
            AddRequestParam("StartTaskInProject", "api/CoursePackage/StartTaskInProject", "Post", true);
            // 结束暗号签到
            AddRequestParam("CloseTaskInProject", "api/CoursePackage/CloseTaskInProject", "Post", true);
            // 发起暗号签到
            AddRequestParam("GenerateScanCode", "api/CoursePackage/GenerateScanCode?TaskId={0}&TaskType={1}", "Get", true);

            #endregion
            #region >>投屏接口

            // 投屏
            AddRequestParam("Getresurl", "api/common/getresurl?url={0}", "Get");
            #endregion
            #endregion

            #endregion
        }

        /// <summary>
        /// 添加接口请求参数
        /// </summary>
        /// <param name="_key">参数标识</param>
        /// <param name="_apiUri">API接口地址</param>
        /// <param name="_method">请求方式</param>
        /// <param name="_isbase64">是否Base64</param>
        /// <param name="_timeout">超时时间</param>
        private static void AddRequestParam(string _key, string _apiUri, string _method, bool _isbase64 = false, int _timeout = 8000)
        {
            // No check is made for duplicate keys. Connection looks entries up with
            // FirstOrDefault, so if a key were registered twice, the first registration would be
            // the one used.
            RequestParamList.Add(new HttpRequestParam
            {
                Key = _key,
                ApiUri = WebApiAddress + _apiUri,
                Method = _method,
                TimeOut = _timeout,
                IsBase64 = _isbase64
            });
        }
        /// <summary>
        /// 网络访问工具
        /// </summary>
        /// <typeparam name="Result">返回模型</typeparam>
        /// <param name="_key">参数标识</param>
        /// <param name="_logArgs">日志参数</param>
        /// <returns></returns>
        public static Result Connection<Result>(string _key, LogArgs _logArgs)
        {
            // Sends an empty argument array and no body. This suits only templates without
            // placeholders: a template such as "IsNewestVersion" would make string.Format throw.
            return Connection<Result>(_key, new string[] { }, null, _logArgs);
        }

        /// <summary>
        /// 网络访问工具
        /// </summary>
        /// <typeparam name="Result">返回模型</typeparam>
        /// <param name="_key">参数标识</param>
        /// <param name="_param">API请求参数</param>
        /// <returns></returns>
        public static Result Connection<Result>(string _key, string[] _param, LogArgs _logArgs = null)
        {
            // Fills the URL placeholders from _param and sends no request body.
            return Connection<Result>(_key, _param, null, _logArgs);
        }

        /// <summary>
        /// 网络访问工具
        /// </summary>
        /// <typeparam name="Result">返回模型</typeparam>
        /// <param name="_key">参数标识</param>
        /// <param name="model">请求参数</param> 
        /// <returns></returns>
        public static Result Connection<Result>(string _key, object model, LogArgs _logArgs = null)
        {
            // Sends model as the JSON body, with no URL arguments. The chosen endpoint's template
            // must therefore have no placeholders.
            return Connection<Result>(_key, new string[] { }, model, _logArgs);
        }

        /// <summary>
        /// 网络访问工具
        /// </summary>
        /// <typeparam name="Result">返回模型</typeparam>
        /// <param name="_key">参数标识</param>
        /// <param name="_param">API请求参数</param>
        /// <param name="model">请求参数</param>
        /// <returns></returns>
        public static Result Connection<Result>(string _key, string[] _param, object model, LogArgs _logArgs = null)
        {
            // The result stays default until a reply has been decoded.
            Result result = default(Result);
            // Every failure inside this block reaches one of the catch clauses below. That
            // includes the two WebExceptions this method creates itself, which have no Response.
            try
            {
                // 判断是否有网络
                if (!IsConnectedToInternet())
                {
                    // This WebException carries no Response. In the handler below, reading
                    // ex.Response then fails, so the inner catch rethrows this same exception with
                    // its message unchanged.
                    throw new WebException("对不起，无法访问网络。");
                }
                // 判断是否存在接口信息
                var _RequestParam = RequestParamList.FirstOrDefault(r => r.Key == _key);
                if (_RequestParam == null)
                {
                    // Thrown when the key was never registered. It takes the same path through the
                    // handler as the offline case above.
                    throw new WebException("对不起，接口未定义。");
                }
                // 定义请求地址
                var httpRequestUri = string.Format(_RequestParam.ApiUri, _param);
                // 初始化http请求
                var httpRequest = (HttpWebRequest)WebRequest.Create(httpRequestUri);
                // 定义请求方式
                httpRequest.Method = _RequestParam.Method;
                // 超时时间
                httpRequest.Timeout = _RequestParam.TimeOut;
                // 内容类型
                httpRequest.ContentType = "application/json; charset=utf-8";
                //添加版本相关header
                httpRequest.Headers.Add("ClientType", "8");
                // These header values come from static properties that callers are expected to set
                // before the first request.
                httpRequest.Headers.Add("SystemEdition", OperationSystem);
                httpRequest.Headers.Add("ClientEdition", SoftVersion);
                // 添加日志信息
                if (_logArgs != null)
                {
                    // ObjectName and ModuleName are URL-encoded as UTF-8, so non-ASCII names fit
                    // in header values. The LogArgs defaults are empty strings, so a LogArgs built
                    // with no arguments sends empty headers.
                    httpRequest.Headers.Set("ObjectName", HttpUtility.UrlEncode(_logArgs.ObjectName, System.Text.Encoding.UTF8));
                    httpRequest.Headers.Add("Module", HttpUtility.UrlEncode(_logArgs.ModuleName, System.Text.Encoding.UTF8));
                }
                // 添加认证信息
                if (LoginUserInfo != null)
                {
                    // The customer id goes out as "uid", and the user id is sent twice, under
                    // "userId" and "UserIdForHead".
                    httpRequest.Headers.Add("uid", LoginUserInfo.CustomerId.ToString());
                    httpRequest.Headers.Add("userId", LoginUserInfo.UserId.ToString());
                    httpRequest.Headers.Add("UserIdForHead", LoginUserInfo.UserId.ToString());
                    if (_logArgs != null)
                    {
                        // These two headers are added only when the caller is logged in and also
                        // passed LogArgs. ResID is sent as "OptionId".
                        httpRequest.Headers.Add("OptionId", _logArgs.ResID.ToString());
                        httpRequest.Headers.Add("ResourceType", _logArgs.ResourceType.ToString());
                    }
                    // 加入认证信息
                    if (LoginUserInfo.Token.IndexOf("bearer", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // A token that already contains "bearer" anywhere, in any case, is sent as
                        // it is. The check needs a non-null Token: a null Token would throw at
                        // IndexOf, and the catch-all clause would pass that exception on.
                        httpRequest.Headers.Add("Authorization", LoginUserInfo.Token);
                    }
                    else
                    {
                        // A bare token is prefixed, so a token "abc" goes out as "Bearer abc".
                        httpRequest.Headers.Add("Authorization", "Bearer " + LoginUserInfo.Token);
                    }
                }
                // 加入参数
                if (model != null)
                {
                    // The model is serialized with default Json.NET settings and written as UTF-8
                    // bytes, matching the content type set above.
                    var postDataString = JsonConvert.SerializeObject(model);
                    var postData = Encoding.UTF8.GetBytes(postDataString);
                    // The body is written only when a model is given. The request stream has to be
                    // written before GetResponse is called.
                    httpRequest.GetRequestStream().Write(postData, 0, postData.Length);
                }

                string text = "";
                // When the server answers with an error status, GetResponse throws a WebException
                // that carries the response. The WebException handler below reads that response's
                // body.
                var httpResponse = httpRequest.GetResponse() as HttpWebResponse; 
                // 获取返回内容
                if (httpResponse.ContentEncoding.ToLower().Contains("gzip"))
                {
                    // Gzip replies are decompressed here by hand, before the text is read. The
                    // check is on the Content-Encoding header, in any case.
                    using (GZipStream stream = new GZipStream(httpResponse.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            text = reader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            text = reader.ReadToEnd();
                        }
                    }
                }
                // base64解析
                if (_RequestParam.IsBase64)
                {
                    // All double quotes are removed, because the server wraps the base64 text in a
                    // JSON string literal. The decoded bytes are read as UTF-8 JSON. A body that
                    // is not valid base64 throws a FormatException, which the catch-all clause
                    // passes on.
                    var jsonByte = Convert.FromBase64String(text.Replace("\"", ""));
                    result = JsonConvert.DeserializeObject<Result>(Encoding.UTF8.GetString(jsonByte));
                }
                else
                {
                    // When the text is empty, Json.NET returns default(Result), so the caller gets
                    // null or zero and no exception.
                    result = JsonConvert.DeserializeObject<Result>(text);
                }
            }
            catch (TimeoutException ex)
            {               
                // Timeout exceptions are passed on directly, without the body extraction done for
                // WebException.
                throw ex;
            }
            catch (WebException ex)
            {
                string returnMsg;
                try
                {
                    // When ex.Response is null, as with the offline and undefined-key cases, this
                    // line throws. The bare catch then rethrows the original exception.
                    using (Stream stream = ex.Response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            returnMsg = reader.ReadToEnd();
                        }
                    }
                }
                catch
                {
                    // 其他
                    throw ex;
                }

                if (!string.IsNullOrEmpty(returnMsg))
                {
                    // The server's error body becomes the message of a new WebException. When that
                    // body is empty, the original WebException is rethrown.
                    throw new WebException(returnMsg);
                }
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bad format template or malformed JSON, is passed on
                // to the caller.
                throw ex;
            }
            // This is reached only after a successful decode.
            return result;
        }
       

        /// <summary>
        /// API请求时检测设备是否能够连接网络
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectedToInternet()
        {
            // Only the boolean result is used. Description is passed in as 0 and nothing is read
            // back from it.
            int Description = 0;
            // Calls the WinINet function, so this check works only where wininet.dll can be
            // loaded. A false result makes Connection throw the "no network" WebException before
            // any request is built.
            return InternetGetConnectedState(Description, 0);
        }
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(int Description, int ReservedValue);

    }
    /// <summary>
    /// API连接日志参数
    /// </summary>
    public class LogArgs
    {
        /// <summary>
        /// Leaves all four properties at their empty-string defaults, so the log headers are sent
        /// with empty values.
        /// </summary>
        public LogArgs()
        {

        }
        /// <summary>
        /// Only the module and object names are set. ResID and ResourceType stay empty, so a
        /// logged-in request sends empty OptionId and ResourceType headers.
        /// </summary>
        public LogArgs(string _moduleName, string _objectName)
        {
            ModuleName = _moduleName;
            ObjectName = _objectName;
        }
        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResID { get; set; } = "";
        /// <summary>
        /// 资源类型
        /// </summary>
        public string ResourceType { get; set; } = "";
        /// <summary>
        /// 功能名称
        /// </summary>
        public string ObjectName { get; set; } = "";
        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName { get; set; } = "";
    }

    /// <summary>
    /// API共同参数
    /// </summary>
    public class HttpRequestParam
    {
        /// <summary>
        /// 参数KEY
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 接口地址
        /// </summary>
        public string ApiUri { get; set; }
        /// <summary>
        /// 请求方式
        /// </summary>
        public string Method { get; set; }
        /// <summary>
        /// 超时时间
        /// </summary>
        public int TimeOut { get; set; }
        /// <summary>
        /// 是否base64
        /// </summary>
        public bool IsBase64 { get; set; }
    }
}
