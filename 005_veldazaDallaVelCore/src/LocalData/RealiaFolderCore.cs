using System.Collections.Generic;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// 实训室缓存: the local training rooms, read at first use and written when the program exits.
    /// </summary>
    public class RealiaFolderCore
    {
        private const string FileName = "RealiaFolder.json";
        private static readonly object locker = new object();
        private static RealiaFolderCore instance;

        public static RealiaFolderCore Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                        instance = new RealiaFolderCore();
                }
                return instance;
            }
        }

        /// <summary>Reads the rooms written last.</summary>
        public RealiaFolderCore()
        {
            Folders = LocalFile.Read<List<RealiaFolderModel>>(FileName) ?? new List<RealiaFolderModel>();
        }

        public List<RealiaFolderModel> Folders { get; set; }

        /// <summary>
        /// The rooms: names listed in VirtualRoom.json (beside the other caches), if present,
        /// offered as names for a new room.
        /// </summary>
        public List<VirtualRoomModel> GetVirtualRooms()
        {
            return LocalFile.Read<List<VirtualRoomModel>>("VirtualRoom.json") ?? new List<VirtualRoomModel>();
        }

        public void Write()
        {
            LocalFile.Write(FileName, Folders);
        }
    }
}
