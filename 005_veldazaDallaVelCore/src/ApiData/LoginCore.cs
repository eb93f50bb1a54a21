/*
 * Login and feedback calls routed through ApiCore with false as the third argument; CourseCore
 * passes true. NormalLogin and QRCodeLogin convert the reply into a UserModel. QRCodeToken returns
 * the string read by ApiResultToString, and FeedBack ignores the reply. The three login methods
 * rethrow failures, so the caller must handle them; FeedBack only logs them.
 */
using veldaza.DallaVel.Model;
using NLog;
using System;

namespace veldaza.DallaVel.Core.ApiData
{
    #region 普通登录模型(入参)
    /// <summary>
    /// 普通登录（入参）
    /// </summary>
    public class NormalLoginPost
    {
        public string Password { get; set; }
        public string UsernameOrEmailAddress { get; set; }
    }
    #endregion
    #region 反馈内容的数据模型类(入参)
    public class FeedBackPost
    {
        public string Contact { get; set; }
        public string Content { get; set; }
    }
    #endregion
    /// <summary>
    /// 登录api
    /// </summary>
    public class LoginCore
    {
        /// <summary>
        /// NLog logger shared by all instances; QRCodeLogin never writes to it.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 普通登录
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="passwd">密码</param>
        /// <returns>UserModel用户模型</returns>
        public UserModel NormalLogin(string name, string passwd)
        {
            UserModel user = new UserModel();
            try
            {
                NormalLoginPost param = new NormalLoginPost();
                param.UsernameOrEmailAddress = name;
                param.Password = passwd;
                // The username or email address and the password travel as the NormalLoginPost
                // body. Any exception is logged and then rethrown, so a failing call never returns
                // the empty UserModel.
                string result = ApiCore.HttpRequestPost("Login", param, false);
                user = ApiCore.ApiResultToModel<UserModel>(result, user);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                throw ex;
            }
            return user;
        }

        /// <summary>
        /// 二维码扫码登录
        /// </summary>
        /// <param name="connid">以signalr的connectionId作为key</param>
        /// <returns>UserModel用户模型</returns>
        public UserModel QRCodeLogin(string connid)
        {
            UserModel user = new UserModel();
            try
            {
                // connid is sent as the GET parameter. Exceptions are rethrown without being
                // logged.
                string result = ApiCore.HttpRequestGet("GetQRCodeToken", connid, false);
                user = ApiCore.ApiResultToModel<UserModel>(result, user);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return user;
        }

        /// <summary>
        /// 获取二维码登录需要的token
        /// </summary>
        /// <returns>token key</returns>
        public string QRCodeToken()
        {
            try
            {
                string result = ApiCore.HttpRequestGet("GetJsonQRCode", null, false);
                // Returns the string ApiResultToString extracts from the reply. Errors are logged,
                // then rethrown.
                return ApiCore.ApiResultToString(result);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 提交反馈内容
        /// </summary>
        /// <param name="contact">联系方式</param>
        /// <param name="content">反馈内容</param>
        public void FeedBack(string contact, string content)
        {
            try
            {
                FeedBackPost values = new FeedBackPost
                {
                    Contact = contact,
                    Content = content
                };
                // The reply is not inspected, so a rejected submission looks the same as an
                // accepted one. Exceptions are logged and never rethrown.
                ApiCore.HttpRequestPost("FeedBack", values, false);
            }
            catch (Exception ex)
            {

                logger.Error(ex.Message);
            }
        }
    }
}
