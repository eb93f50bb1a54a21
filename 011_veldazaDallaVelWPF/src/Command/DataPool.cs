/*
 * Keeps a process-wide cache of CubeResourceModel items fetched per parent id, and refreshes a
 * parent from the server at most once per DATA_LENGTH seconds. GetCubeResourceList runs
 * GetWebCubeResourceList through a delegate's BeginInvoke and hands completion to the caller's
 * AsyncCallback. The fetch, the merge and the filtering run under the lock on obj.
 */
using veldaza.DallaVel.Model.WebModel;
using veldaza.Communication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace veldaza.DallaVel.WPF.Command
{

    public static class DataPool
    {
        static DataPool()
        {
            OnCompleted = null;
            connection_time = DateTime.Now.AddHours(-1);
            DataLife = new Dictionary<int, DateTime>();
            cubeResourceList = new HashSet<CubeResourceModel>();

        }
        public static event EventHandler OnCompleted;
        public static object obj = new object();
        static readonly int DATA_LENGTH = 60;//数据刷新频率（S）
        static DateTime connection_time;

        public static HashSet<CubeResourceModel> cubeResourceList;
        /// <summary>
        /// Maps a parent id to the time of its last successful fetch. A missing entry forces a
        /// fetch.
        /// </summary>
        static Dictionary<int, DateTime> DataLife;

        static long GetMaxUpdateTime<T>(int parentId)
        {
            var entity = cubeResourceList.Where(m => m.ParentId == parentId).OrderByDescending(a => a.UpdateTime).FirstOrDefault();
            if (entity == null) return -1;
            return entity.UpdateTime;
        }

        static IEnumerable<CubeResourceModel> GetWebCubeResourceList(int parentId)
        {
            lock (obj)
            {
                // Example: a parent fetched 30 seconds ago is served from cubeResourceList, while
                // one fetched 61 seconds ago is fetched again.
                if (!DataLife.ContainsKey(parentId)
                    || (DateTime.Now - DataLife[parentId]).TotalSeconds > DATA_LENGTH)
                {
                    var taskList = TerminalPool.Read<IEnumerable<CubeResourceModel>>(TerminalPool.CommandList["GetCubeResource"].SetValue(parentId.ToString()));
                    // A null reply returns null without updating DataLife, so the next call asks
                    // the server again.
                    if (taskList == null) return null;
                    foreach (var item in taskList)
                    {
                        // Items are replaced by Id rather than added, so a refreshed item is not
                        // stored twice. Items the server no longer returns stay in the cache.
                        var entity = cubeResourceList.FirstOrDefault(m => m.Id == item.Id);
                        if (entity != null) cubeResourceList.Remove(entity);
                        cubeResourceList.Add(item);
                    }
                    if (!DataLife.ContainsKey(parentId))
                        DataLife.Add(parentId, DateTime.Now);
                    else
                        DataLife[parentId] = DateTime.Now;
                }
                // Returns a separate list sorted by UpdateDate, newest first, so the caller can
                // enumerate it after the lock is released.
                return cubeResourceList.Where(m => m.ParentId == parentId).OrderByDescending(m => m.UpdateDate).ToList();
            }

        }

        public delegate IEnumerable<CubeResourceModel> OnRead(int parentId);

        /// <summary>
        /// T only constrains callers and is not used in the body. The callback receives an
        /// IAsyncResult, and the list comes from EndInvoke on the OnRead delegate.
        /// </summary>
        public static void GetCubeResourceList<T>(int parentId, AsyncCallback callback) where T : CubeResourceModel
        {
            lock (obj)
            {
                OnRead read = new OnRead(GetWebCubeResourceList);
                read.BeginInvoke(parentId, callback, null);
            }
        }

    }
}
