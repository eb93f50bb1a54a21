/*
 * Supplies the machine details that ScriptCallbackManager.FindComputerInfo serializes to JSON for
 * the page. Only HostName is read from the machine, through Dns.GetHostName on every get; the
 * other properties return constant strings, so they give the same values on any machine.
 */
using System.Net;
using System.Net.NetworkInformation;
using veldaza.DallaVel.Core.Helper;
using System.Net.Sockets;
using System;
using System.Security.Policy;
using veldaza.DallaVel.Core;


namespace veldaza.DallaVel.TrainingCenter.Controls
{
    public class Computer
    {
        /// <summary>
        /// CPUId
        /// </summary>
        public string CPU_Id
        {
            get { return "1"; }
        }

        /// <summary>
        /// 硬盘Id
        /// </summary>
        public string Disk_Id
        {
            get { return "1"; }
        }

        /// <summary>
        /// 计算机名
        /// </summary>
        public string HostName
        {
            get { return Dns.GetHostName(); }
        }

        /// <summary>
        /// 网卡地址
        /// </summary>
        public string NetworkCard
        {
            get { return "1"; }
        }

        /// <summary>
        /// 主板信息
        /// </summary>
        public Tuple<string, string, string> SerialNumber_Manufacturer_Product
        {
            // A new tuple is built on each get, and FindComputerInfo reads it three times. Item1,
            // Item2 and Item3 fill the SerialNumber, Manufacturer and Product fields.
            get { return new Tuple<string, string, string>("1", "2", "3"); }
        }
    }
}
