namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// Profile record from the cloud user service. The int fields UserId, Integral, Enterpriseid
    /// and UserIdForHead stay 0 when never set, so a 0 cannot be told apart from a missing value.
    /// String fields likewise stay null. Pwd holds the password as a plain string property.
    /// </summary>
    public class CustomerApiVEJGCloudModel
    {
        /// <summary>
        /// 人员编号
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 用户登录账号
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 用户真实姓名
        /// </summary>
        public string TrueName { get; set; }

        /// <summary>
        /// 用户积分
        /// </summary>
        public int Integral { get; set; }

        /// <summary>
        /// 个人口号，唯一标识
        /// </summary>
        public string UserUrl { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 学号
        /// </summary>
        public string SId { get; set; }

        /// <summary>
        /// 企业编码
        /// </summary>
        public int Enterpriseid { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 岗位名称
        /// </summary>
        public string JobName { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 企业名称
        /// </summary>
        public string EpsName { get; set; }

        /// <summary>
        /// 归属企业名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 用户头像编码
        /// </summary>
        public int UserIdForHead { get; set; }
    }
}
