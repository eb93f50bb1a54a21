/*
 * Reads binary-serialized login and main-window settings from disk and runs the login check
 * against the server. GetCloudLoginConfig and GetMainwindowConfig follow the same pattern. Each
 * returns null when its file is absent, deserializes the file when it is present, and logs and
 * returns null when reading fails. Login stores the credentials in Authorization and sends an
 * Authenticate2 command through TerminalPool. It reports its outcome only through Globals: on
 * success LoginUserInfo is set and LoginMessageError is empty, and a failed check sets a message.
 * A null reply leaves the message empty and LoginUserInfo unchanged.
 */
using System;
using System.Linq;
using log4net;
using ssk;
using Serializer = ssk.Serializer;
using System.IO;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.Model;
using veldaza.Communication;
using LoginModel = veldaza.ResLibrary.Control.UserCommand.LoginModel;

namespace veldaza.DallaVel.WPF.Command
{
    public class CommanddOtherFuntion
    {
        /// <summary>
        ///  临时数据存储路径
        /// </summary>
        public static readonly string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Calnorex\\DallaVel";
        /// <summary>
        ///  用户登录信息存储文件
        /// </summary>
        public static readonly string LoginConfigPath = Globals.LoginConfigPath;
        /// <summary>
        ///  最后一次下载的文件
        /// </summary>
        public static readonly string AppItemConfigPath = Globals.appCachePath + "\\AppItemConfig.dat";
        /// <summary>
        ///  获取登录的配置信息
        /// </summary>
        /// <returns></returns>
        public static LoginConfig GetCloudLoginConfig()
        {
            // Stays null when the file is missing or deserialization throws, so callers must
            // handle a null result.
            LoginConfig _LoginConfig = null;
            if (File.Exists(LoginConfigPath))
            {
                try
                {
                    Stream myStream = new FileStream(LoginConfigPath, FileMode.Open, FileAccess.ReadWrite);
                    _LoginConfig = Serializer.Binary.BinaryDeserialize<LoginConfig>(myStream);
                }
                catch (Exception ex)
                {
                    // Failures go to the "Error" logger and are not rethrown, so the caller sees
                    // only the null result.
                    ILog logError = log4net.LogManager.GetLogger("Error");
                    logError.Error(ex.Message, ex);
                }
            }
            return _LoginConfig;
        }
        /// <summary>
        ///  得到界面配置
        /// </summary>
        public static MainwindowConfig GetMainwindowConfig(String Path)
        {
            MainwindowConfig _MainwindowConfig = null;
            if (File.Exists(Path))
            {
                try
                {
                    Stream myStream = new FileStream(Path, FileMode.Open, FileAccess.ReadWrite);
                    _MainwindowConfig = Serializer.Binary.BinaryDeserialize<MainwindowConfig>(myStream);
                }
                catch (Exception ex)
                {
                    ILog logError = log4net.LogManager.GetLogger("Error");
                    logError.Error(ex.Message, ex);
                }
            }
            return _MainwindowConfig;
        }
        /// <summary>
        ///  获得授权信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="Pwd"></param>
        /// <returns></returns>
        public static void Login(string userName,string Pwd)
        {
            // The credentials are stored before the request is sent, so they stay set even when
            // the checks below reject the login.
            Authorization.userName = userName;
            Authorization.pwd = Pwd;
            LoginModel model = new LoginModel()
            {
                UsernameOrEmailAddress = userName,
                Password = Pwd,
                TenancyName = "Default",
            };

            // Sends the Authenticate2 command with the login model and log arguments. A null
            // result skips every check below.
            veldaza.Communication.Model.Authenticate2Result authenticate2Result = TerminalPool.Read<veldaza.Communication.Model.Authenticate2Result>(TerminalPool.CommandList["Authenticate2"].SetValue(null, model).SetLogArgs(Globals.OperationSystem,Globals.SoftVersion,"登录模块","登录","",""));
            // Cleared before the checks so that a message from an earlier attempt does not
            // survive. Each failing check below sets its own message and returns at once.
            Globals.LoginMessageError = "";
            if (authenticate2Result != null)
            {
                // The checks run in a fixed order and the first failure decides the message: first
                // the client code "0001", then the role permission, then the user level or the
                // active flag.
                if (!authenticate2Result.EnterpriseAuthClients.Contains("0001"))
                {
                    Globals.LoginMessageError = "未开通云立方客户端权限";
                    return;
                }

                //判断教师权限
                if (GlobalVariable.IsETeacher)
                {
                    if (!authenticate2Result.Permissions.Contains("EJ.Login"))
                    {
                        Globals.LoginMessageError = "非老师角色不能登录";
                        return;
                    }
                }
                else
                {
                    if (!authenticate2Result.Permissions.Contains("EX.Login"))
                    {
                        Globals.LoginMessageError = "非学生角色不能登录";
                        return;
                    }
                }
                // In the teacher case a UserLevel of 0 is rejected. In the other case an inactive
                // enterprise is rejected with the same message.
                if (GlobalVariable.IsETeacher && authenticate2Result.UserLevel == 0)
                {
                    Globals.LoginMessageError = "该账号无法登录使用PC客户端";
                    return;
                }

                if (!GlobalVariable.IsETeacher && !authenticate2Result.EnterpriseIsActive)
                {
                    Globals.LoginMessageError = "该账号无法登录使用PC客户端";
                    return;
                }


                // Reached only when all checks pass. The shared encryption flag is then set from
                // the account's EnterpriseIsEncryption value.
                Globals.LoginUserInfo = authenticate2Result;
                veldaza.Communication.EncryGlobals.GetInstance().IsEncryption = Globals.LoginUserInfo.EnterpriseIsEncryption;
            }
        }
    }
}
