/*
 * Holds one cloud-space entry, whose folder Type 0 matches ResourceClass.Folder. The parameterless
 * constructor leaves every property at its default (0, false, null); the positional one sets
 * twenty properties from its arguments. UpdateTime, HttpPath, ServerPath, VECResourcesId, Hash and
 * TrialStatus are never set by either constructor.
 */
using System;

namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>A resource or folder of the teacher's cloud space (Type 0 folder, 1 resource).</summary>
    public class CubeResourceModel
    {
        public CubeResourceModel()
        {
        }

        /// <summary>
        /// Copies each argument to the property of the same name; TrialStatus is not among them, so
        /// it stays 0, which reads as bought.
        /// </summary>
        public CubeResourceModel(int id, string name, string description, DateTime? createDate, DateTime? updateDate, bool published, bool deleted, int parentId, int order,
            int enterpriseId, int customerId, string icon, int type, string fileName, string fileType, string url, long size, int cubeResourceRecordId, string resOwner, string resType)
        {
            Id = id;
            Name = name;
            Description = description;
            CreateDate = createDate;
            UpdateDate = updateDate;
            Published = published;
            Deleted = deleted;
            ParentId = parentId;
            Order = order;
            EnterpriseId = enterpriseId;
            CustomerId = customerId;
            Icon = icon;
            Type = type;
            FileName = fileName;
            FileType = fileType;
            Url = url;
            Size = size;
            CubeResourceRecordId = cubeResourceRecordId;
            ResOwner = resOwner;
            ResType = resType;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        /// <summary>
        /// Kept apart from UpdateDate; the positional constructor fills UpdateDate but leaves this
        /// at 0.
        /// </summary>
        public long UpdateTime { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int ParentId { get; set; }
        public int Order { get; set; }
        public int EnterpriseId { get; set; }
        public int CustomerId { get; set; }
        public string Icon { get; set; }
        public int Type { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// HttpPath and ServerPath sit beside Url; the positional constructor fills only Url and
        /// leaves these null.
        /// </summary>
        public string HttpPath { get; set; }
        public string ServerPath { get; set; }
        /// <summary>
        /// A long, so sizes beyond the int range fit, unlike VECResourcesPageModel.Size, which is
        /// an int.
        /// </summary>
        public long Size { get; set; }
        public int CubeResourceRecordId { get; set; }
        public int? VECResourcesId { get; set; }
        public string ResOwner { get; set; }
        public string ResType { get; set; }
        public string Hash { get; set; }
        /// <summary>A cloud package resource's trial state: 0 bought, 1 trial, 2 refused.</summary>
        public int TrialStatus { get; set; }
    }
}
