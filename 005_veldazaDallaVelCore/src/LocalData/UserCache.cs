using System.Collections.ObjectModel;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// 登录用户缓存: the users who signed in on this machine, read at first use and written when
    /// the program exits.
    /// </summary>
    public class UserCache
    {
        private const string FileName = "UserCache.json";
        private static readonly object locker = new object();
        private static UserCache instance;

        public static UserCache Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                        instance = new UserCache();
                }
                return instance;
            }
        }

        /// <summary>Reads the users written last.</summary>
        public UserCache()
        {
            Users = LocalFile.Read<ObservableCollection<UserCacheModel>>(FileName) ?? new ObservableCollection<UserCacheModel>();
        }

        public ObservableCollection<UserCacheModel> Users { get; set; }

        public void Write()
        {
            LocalFile.Write(FileName, Users);
        }
    }
}
