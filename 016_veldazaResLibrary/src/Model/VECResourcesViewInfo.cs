/*
 * View model for a resource: it copies a VECResourcesInfo's data onto itself and pairs it with an
 * IResExtend object, which receives part of the same data and does the actual downloading.
 * Property setters raise change notifications through the inherited NotifyPropertyChanged. The
 * local picture path is mirrored onto the IResExtend object whenever one is attached.
 */
using veldaza.ResLibrary.Interface;
using System;
using System.Windows;
using veldaza.ResLibrary.Model;

namespace veldaza.ResLibrary.Model
{
    [Serializable]
    public class VECResourcesViewInfo : VECResourcesInfo
    {
        public IResExtend iResExtend { get; set; }

        /// <summary>
        /// Leaves iResExtend null, so Download throws a NullReferenceException until iResExtend is
        /// set; localPicturePath is guarded against this.
        /// </summary>
        public VECResourcesViewInfo()
        {
                   
        }
        /// <summary>
        /// 网络化推送课件的视图对象
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ResExtend"></param>
        public VECResourcesViewInfo(VECResourcesInfo info, IResExtend ResExtend)
        {
            // Both arguments must be non-null: info is read field by field, and ResExtend is
            // written to before it is stored.
            this.Id = info.Id;
            this.Name = info.Name;
            this.Type = info.Type;
            this.ResType= info.ResType;
            this.ShortIntroduction = info.ShortIntroduction;
            this.FileName = info.FileName;
            this.Size = info.Size;
            this.MajorId = info.MajorId;
            this.MajorId2 = info.MajorId2;
            this.FileAttr = info.FileAttr;
            this.PaidBy = info.PaidBy;
            this.Price = info.Price;
            this.CreateTime = info.CreateTime;
            this.Creator = info.Creator;
            this.UploadState = info.UploadState;
            this.TaskId = info.TaskId;
            this.UpdateTime = info.UpdateTime;
            this.IsDel = info.IsDel;
            this.IsPublish = info.IsPublish;
            this.EnterpriseId = info.EnterpriseId;
            this.PicturePath = info.PicturePath;
            this.ServerPath = info.ServerPath;
            this.HttpPath = info.HttpPath;
            this.sourcestaus = info.sourcestaus;
            // The status is written onto ResExtend directly because iResExtend is not assigned
            // until the next statement.
            ResExtend.sourcestaus = info.sourcestaus;

            this.iResExtend = ResExtend;
            // Only these identity and display fields are mirrored onto iResExtend; the rest stay
            // on this object alone.
            iResExtend.Id = Id;
            iResExtend.Name = this.Name;
            iResExtend.MajorId = info.MajorId;
            iResExtend.MajorId2 = info.MajorId2;
            iResExtend.PicturePath = info.PicturePath;
            iResExtend.Type = info.Type;
        }

        public void Download( string serverPath, string localPath)
        {
            this.iResExtend.Download( serverPath, localPath);
        }

        /// <summary>
        /// 视图的单个对象属性
        /// </summary>
        string _localPicturePath;
        public string localPicturePath
        {
            get { return _localPicturePath; }
            set
            {
                _localPicturePath = value;
                // The null check lets the path be set on objects built with the parameterless
                // constructor.
                if (iResExtend != null) { iResExtend.localPicturePath = value; }
                NotifyPropertyChanged("localPicturePath");
            }
        }

        private System.Windows.Visibility _LoadingVisibility;//进度条显示
        public System.Windows.Visibility LoadingVisibility
        {
            get { return _LoadingVisibility; }
            // Notification is raised on every assignment, even when the value is unchanged.
            set { _LoadingVisibility = value; NotifyPropertyChanged("LoadingVisibility"); }
        }
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        private System.Windows.Visibility downloadVisibility;

        public System.Windows.Visibility DownloadVisibility
        {
            get { return downloadVisibility; }
            set { downloadVisibility = value; NotifyPropertyChanged("DownloadVisibility"); }
        }

        private System.Windows.Visibility addToPPTVisibility;

        public System.Windows.Visibility AddToPPTVisibility
        {
            get { return addToPPTVisibility; }
            set { addToPPTVisibility = value; NotifyPropertyChanged("AddToPPTVisibility"); }
        }

        public string Test
        {
            get { return "AAAA"; }
        }
    }

}
