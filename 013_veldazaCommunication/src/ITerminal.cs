using veldaza.Communication.Model;
using System.Collections.Generic;

namespace veldaza.Communication
{
    /// <summary>
    /// 终端
    /// </summary>
    public interface ITerminal
    {
        /// <summary>
        /// 登录信息
        /// </summary>
        Authenticate2Result LoginUserInfo { set; }


        /// <summary>
        /// 优先级
        /// </summary>
        int Priority { get; }
        /// <summary>
        /// 终端名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 读取
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="command">请求队列</param>
        /// <returns></returns>
        T Read<T>(CommandInfo command);
        /// <summary>
        /// 读取
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="command">请求队列</param>
        /// <param name="IsNew">是否强制重值本地数据缓存</param>
        /// <returns></returns>
        T Read<T>(CommandInfo command, out bool IsNew);
        /// <summary>
        /// 写入
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="command">请求队列</param>
        /// <param name="IsNew">是否强制重值本地数据缓存</param>
        /// <returns></returns>
        T Write<T>(CommandInfo command, bool IsNew = false);


        /// <summary>
        /// 返回发生新变更的缓存
        /// </summary>
        /// <returns></returns>
        HashSet<LocalCacheInfo> GetNewCache();
    }
}
