/*
 * Loads the filter lists and the test-box resource list from the server at Globals.Url.
 * InitScreeningData runs three private loaders in order: professions, types and systems. Each
 * loader first checks that the base URL is reachable, fetches its list with HttpRequestClass, and
 * on success replaces the matching CacheCore list. InitScreeningData discards the loaders' return
 * values, so its only effect is these cache updates. Exceptions are caught and ignored, and a
 * loader that fails leaves its cached list as it was.
 */
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.Model;
using System;
using System.Collections.ObjectModel;
using System.Net;

namespace veldaza.DallaVel.Core.ApiData
{
    /// <summary>
    /// 资源API接口类
    /// </summary>
    public class ResourceCore
    {
        /// <summary>
        /// 初始化筛选数据(专业、学科、系统)(来自网络)
        /// </summary>
        public void InitScreeningData()
        {
            InitNetPro();
            InitNetType();
            InitNetSys();
        }

        /// <summary>
        /// 初始化专业(从资源服务器获取)
        /// </summary>
        /// <returns>ObservableCollection专业集合</returns>
        ObservableCollection<Parent> InitNetPro()
        {
            // If CheckUrlVisit reports the server unreachable, this returns null and leaves the
            // cached list unchanged.
            if (!NetWorkCheck.CheckUrlVisit(Globals.Url, 5))
                return null;
            ObservableCollection<Parent> vm = new ObservableCollection<Parent>();
            try
            {
                string recvUrl = Globals.Url + "api/Professional/GetProfessionalList";
                HttpWebResponse engineResponse = HttpRequestClass.GetHttpWebResponseMethodIsGet(recvUrl);
                vm = HttpRequestClass.ConvertResponseToModel<ObservableCollection<Parent>>(engineResponse);
                // The cache is reset only after the conversion succeeds, so a failed GET keeps the
                // previously cached professions.
                CacheCore.ResetPro(vm);
            }
            catch (Exception)
            {
            }
            return vm;
        }

        /// <summary>
        /// 初始化课程类型(从资源服务器获取)
        /// </summary>
        /// <returns>ObservableCollection课程类型集合</returns>
        ObservableCollection<Parent> InitNetType()
        {
            if (!NetWorkCheck.CheckUrlVisit(Globals.Url, 5))
                return null;
            ObservableCollection<Parent> vm = new ObservableCollection<Parent>();
            try
            {
                string recvUrl = Globals.Url + "api/vbType/GetvbTypeList";
                HttpWebResponse engineResponse = HttpRequestClass.GetHttpWebResponseMethodIsGet(recvUrl);
                vm = HttpRequestClass.ConvertResponseToModel<ObservableCollection<Parent>>(engineResponse);
                // Runs only after the conversion, so a failure above leaves the cached types as
                // they were.
                CacheCore.ResetType(vm);
            }
            catch
            {
            }
            return vm;
        }

        /// <summary>
        /// 获取系统(返回来自资源服务器的数据集)
        /// </summary>
        /// <returns>系统类型集合数据</returns>
        ObservableCollection<Parent> InitNetSys()
        {
            if (!NetWorkCheck.CheckUrlVisit(Globals.Url, 5))
                return null;
            ObservableCollection<Parent> vm = new ObservableCollection<Parent>();
            try
            {
                string recvUrl = Globals.Url + "api/SysType/GetSysTypeList";
                HttpWebResponse engineResponse = HttpRequestClass.GetHttpWebResponseMethodIsGet(recvUrl);
                vm = HttpRequestClass.ConvertResponseToModel<ObservableCollection<Parent>>(engineResponse);
                // Same ordering as the other loaders: the cached systems change only after a
                // successful fetch.
                CacheCore.ResetSys(vm);
            }
            catch
            { }
            return vm;
        }

        /// <summary>
        /// 获取网络端(资源API)试验箱数据
        /// </summary>
        /// <returns>可用资源列表</returns>
        public ObservableCollection<UserVbDes> GetNetSources()
        {
            ObservableCollection<UserVbDes> res = new ObservableCollection<UserVbDes>();
            try
            {
                // Unlike the Init loaders, an unreachable server yields an empty collection here,
                // not null.
                if (!NetWorkCheck.CheckUrlVisit(Globals.Url, 5))
                    return res;

                Model.MyUserVbDesApi param = new Model.MyUserVbDesApi();

                // The body carries a fixed UserId of 1 together with this machine's MAC address
                // from Globals.LocalMacAddress.
                param.UserId = 1;

                param.macAdr = Globals.LocalMacAddress;

                string recvUrl = Globals.Url + "api/UserVbDes/PostUserVbDesList";
                // Uses the plain POST helper, not the PostOld variant that BillCore uses.
                HttpWebResponse engineResponse = HttpRequestClass.GetHttpWebResponseMethodIsPost(recvUrl, param);
                res = HttpRequestClass.ConvertResponseToModel<ObservableCollection<UserVbDes>>(engineResponse);
            }
            catch (Exception)
            {

            }
            // If anything above throws, res is still the empty collection created at the start.
            return res;
        }


    }
}
