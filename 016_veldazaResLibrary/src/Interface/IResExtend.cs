/*
 * Contract for a downloadable resource item. It holds the item's id, name, type, server and local
 * paths, pictures and public or private source. It also holds its download status, speed,
 * progress, remaining time and lengths. Callers can start, stop, favorite or download the item,
 * and one Download overload takes explicit server and local paths. Progress, status changes,
 * deletion, folder opening and playing are reported through its events.
 */
namespace veldaza.ResLibrary.Interface
{
    using veldaza.ResLibrary;
    using System;

    public interface IResExtend
    {
        event Globals.OnDownloading Downloading;

        event Globals.OnDownloadStatusChanged DownloadStatusChanged;

        event Globals.OnEvented DeletedEvent;

        event Globals.OnEvented OpenFolderEvent;

        event Globals.OnEvented PlayerEvent;

        SourceStatus sourcestaus { get; set; }

        DownloadStatus Status { get; set; }

        int Id { get; set; }

        string localPath { get; set; }

        string serverPath { get; set; }

        string localPicturePath { get; set; }

        string PicturePath { get; set; }

        string Type { get; set; }

        TimeSpan RemainingTime { get; set; }

        string Name { get; set; }

        long DownloadCount { get; set; }

        string DownloadSpeed { get; set; }

        double DownloadProcess { get; set; }

        long FileLength { get; }

        long DownloadLength { get; }

        bool IsLogin { get; set; }
        
        void Download();

        void Download(string serverPath, string localPath);

        void Stop();

        void Favorites();
        
        void Start();

        int MajorId { get; set; }
        int MajorId2 { get; set; }
    }
}
