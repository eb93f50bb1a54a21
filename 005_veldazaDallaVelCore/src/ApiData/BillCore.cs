/*
 * Wraps the billing and permission endpoints of the server at Globals.Url. Each method appends a
 * fixed path to that base URL, posts the model with UTF-8 encoding through
 * HttpRequestClass.GetHttpWebResponseMethodIsPostOld, and turns the response into a model with
 * ConvertResponseToModel. The ApiData classes that call ApiCore pass an endpoint name, but this
 * class builds the full URL itself. Failure handling differs by method: some rethrow, some log and
 * return null, and some let exceptions pass straight through.
 */
using veldaza.DallaVel.Model;
using NLog;
using System;
using System.Net;
using System.Text;

namespace veldaza.DallaVel.Core.ApiData
{
    /// <summary>
    /// 账单Api接口类
    /// </summary>
    public class BillCore
    {
        /// <summary>
        /// One NLog logger shared by all instances; only SubmitBills writes to it.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="auch">权限模型</param>
        public void InsertAuch(AuchTab auch)
        {
            string authUrl = Globals.Url + "api/Auch/PostAddAuchTab";

            try
            {
                HttpWebResponse response = HttpRequestClass.GetHttpWebResponseMethodIsPostOld(authUrl, auch, null, null, Encoding.UTF8);

                // The converted AuchTab is thrown away, so the only result the caller sees is an
                // exception.
                HttpRequestClass.ConvertResponseToModel<AuchTab>(response);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 用户权限验证
        /// </summary>
        /// <param name="user">用户模型</param>
        /// <returns>成功标识</returns>
        public bool PostUserAuth(AuthUser user)
        {
            string getAuthUrl = Globals.Url + "api/Sel/PostUserAuth";
            HttpWebResponse authResponse = HttpRequestClass.GetHttpWebResponseMethodIsPostOld(getAuthUrl, user, null, null, Encoding.UTF8);
            // Success means the response converts to a non-null UserTab, even though an AuthUser
            // is posted. There is no try block, so request and conversion exceptions reach the
            // caller.
            if (HttpRequestClass.ConvertResponseToModel<UserTab>(authResponse) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 提交账单
        /// </summary>
        /// <param name="model">账单模型</param>
        /// <returns>账单</returns>
        public UserBills SubmitBills(UserBills model)
        {
            try
            {
                UserBills bills = new UserBills();
                string submitUrl = Globals.Url + "api/UserBills/PostAddUserBills";
                HttpWebResponse submitResponse = HttpRequestClass.GetHttpWebResponseMethodIsPostOld(submitUrl, model, null, null, Encoding.UTF8);
                bills = HttpRequestClass.ConvertResponseToModel<UserBills>(submitResponse);
                return bills;
            }
            catch (Exception e)
            {
                // On any failure the error is logged and null is returned, so callers must check
                // for null rather than catch.
                logger.Error("提交订单异常：" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// 提交用户账单
        /// </summary>
        /// <param name="userBillsCount">订单模型</param>
        /// <returns>用户账单</returns>
        public UserBills UBC(UserBillsCount userBillsCount)
        {
            string ubcUrl = Globals.Url + "api/UBC/Post";

            HttpWebResponse ubcResponse = HttpRequestClass.GetHttpWebResponseMethodIsPostOld(ubcUrl, userBillsCount, null, null, Encoding.UTF8);

            // The caller gets whatever the conversion yields, including null. There is no try
            // block, so exceptions propagate.
            UserBills bills = HttpRequestClass.ConvertResponseToModel<UserBills>(ubcResponse);

            if (bills != null)
            {
                return bills;
            }
            else
            {
                return null;
            }

        }
    }
}
