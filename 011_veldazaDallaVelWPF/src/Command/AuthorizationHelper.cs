/*
 * Sends authorization-code commands to the server and collects facts about the local machine
 * through WMI and MD5. Each server call goes through TerminalPool.Read with a named entry from
 * TerminalPool.CommandList, so the result is whatever that command returns, read as the requested
 * type. The WMI helpers catch every exception and return "unknow" instead, so callers always get a
 * string back.
 */
using System;
using veldaza.DallaVel.Model;
using veldaza.Communication;
using veldaza.Transmission;
using Microsoft.Win32;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using veldaza.ResLibrary.Model;

namespace veldaza.DallaVel.WPF.Command
{
    public class AuthorizationHelper
    {
        /// <summary>
        /// 获取授权码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static AuthorizationInfo GetUserAuthorizationNumber(int id)
        {
            //获取授权号码
            AuthorizationInfo authorizationInfo = TerminalPool.Read<AuthorizationInfo>(TerminalPool.CommandList["GetUserAuthorizationNumber"].SetValue(id.ToString()));
            if (authorizationInfo == null) return null;
            return authorizationInfo;
        }

        /// <summary>
        /// 生成授权码(过去授权码)
        /// </summary>
        /// <param name="model"></param>
        public static string GenerateCode(GenerateCodeModel model)
        {
           
            // The model goes in as the second argument to SetValue, with null as the first, the
            // same shape the preview-count command in CommonMethod uses.
            string strResult =TerminalPool.Read<string>(TerminalPool.CommandList["GenerateCode"].SetValue(null,model));
            return strResult;

        }


        /// <summary>
        /// 客户端判断用户授权码是否在数据库中
        /// </summary>
        /// <param name="equipmentNumber"></param>
        /// <returns></returns>
        public static string CheckUserAuthorizeExist(string equipmentNumber)
        {
            return TerminalPool.Read<string>(TerminalPool.CommandList["CheckUserAuthorizeExist"].SetValue(equipmentNumber));
        }
        /// <summary>
        /// 计算MD5
        /// </summary>
        /// <param name="toCryString"></param>
        /// <returns></returns>
        public static string GetMD5Str(string toCryString)
        {
            var md5Crypto = new MD5CryptoServiceProvider();
           // On .NET Framework, Encoding.Default is the system code page, so non-ASCII text hashes
           // differently on machines with different code pages. The result is 32 uppercase hex
           // digits, with BitConverter's dashes removed.
           return BitConverter.ToString(md5Crypto.ComputeHash(Encoding.Default.GetBytes(toCryString))).Replace("-", "").ToUpper();
         
        }
        /// <summary>
        /// CPU序列号不可靠，该方法取主板ID
        /// </summary>
        /// <returns></returns>
        public static string GetMotherBoardId()
        {
            try
            {
                string mbid = "";
                ManagementClass mc = new ManagementClass("WIN32_BaseBoard");
                ManagementObjectCollection moc = mc.GetInstances();
                // Only the first board instance is read. With no instance, mbid stays empty and ""
                // is returned. If its SerialNumber is null, Trim throws and the catch returns
                // "unknow".
                foreach (var mo in moc)
                {
                    mbid = (string)mo.Properties["SerialNumber"].Value;
                    break;
                }
                moc = null;
                mc = null;
                return mbid.Trim();
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 获取本机用户名
        /// </summary>
        public static string GetUserName()
        {
            try
            {
                string user = "";
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                // There is no break here, so with several instances the last one's UserName wins.
                // A null UserName throws on ToString and yields "unknow".
                foreach (var mo in moc)
                {
                    user = mo["UserName"].ToString();
                }
                moc = null;
                mc = null;
                return user.Trim();
            }
            catch
            {
                return "unknow";
            }
            finally
            {
            }
        }

        
    }

}
