/*
 * Process-wide flags and lists for the client, filled once in the static constructor.
 * ConnectSchoolServer updates IsConnectSchoolServer from a background ping, so the flag changes
 * some time after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using veldaza.DallaVel.WPF.Model;

namespace veldaza.DallaVel.WPF.Common
{
    public class GlobalVariable
    {
        public static IList<string> QuestionOptionHead { get; set; } = new List<string>();

        public static bool IsECourseAuthorization { get; set; } = false;

        //引导页
        public static GuideMaskModel GuideMask { get; set; }

        public static bool IsXpSystem { get; set; }

        public static bool IsETeacher { get; set; } = true;

        /// <summary>
        /// 系统初始化时为false
        /// </summary>
        public static bool IsConnectSchoolServer { get; set; }

        static GlobalVariable() {
            IsETeacher = true;
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            // Codes 65 to 90 are the ASCII capitals, so QuestionOptionHead holds the 26 letters
            // "A" to "Z" in order.
            for (int i = 65; i < 91; i++)
            {
               byte[] byteArray = new byte[] { (byte)i };
               QuestionOptionHead.Add(asciiEncoding.GetString(byteArray));
            }
        }

        /// <summary>
        /// 用于连接学校的服务器
        /// </summary>
        public static void ConnectSchoolServer() {
            if (Globals.LoginUserInfo == null) {
                return ;
            }

            if (!string.IsNullOrWhiteSpace(Globals.LoginUserInfo.EnterprisePTServerIP))
            {
                // Nothing happens when no one is logged in or the server IP is blank. The ping
                // waits at most 2000 ms. A reply other than Success clears the flag, while an
                // exception, such as a host that cannot be resolved, leaves it at its previous
                // value.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Ping p1 = new Ping();
                        PingReply reply = p1.Send(Globals.LoginUserInfo.EnterprisePTServerIP, 2000);
                        if (reply.Status == IPStatus.Success)
                        {
                            IsConnectSchoolServer = true;
                        }
                        else
                        {
                            IsConnectSchoolServer = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        log4net.ILog logger = log4net.LogManager.GetLogger("Error");
                        logger.Error(ex.Message, ex);
                    }

                });
            }           
        }
    }
}
