using System.Collections.ObjectModel;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// 筛选数据缓存: the last lists fetched from the resource server, replaced by each fetch.
    /// </summary>
    public static class CacheCore
    {
        /// <summary>
        /// 专业
        /// </summary>
        public static ObservableCollection<Parent> Pros { get; private set; }

        /// <summary>
        /// 课程类型
        /// </summary>
        public static ObservableCollection<Parent> Types { get; private set; }

        /// <summary>
        /// 系统
        /// </summary>
        public static ObservableCollection<Parent> Syss { get; private set; }

        public static void ResetPro(ObservableCollection<Parent> list)
        {
            Pros = list;
        }

        public static void ResetType(ObservableCollection<Parent> list)
        {
            Types = list;
        }

        public static void ResetSys(ObservableCollection<Parent> list)
        {
            Syss = list;
        }
    }
}
