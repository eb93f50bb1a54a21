using System.Collections.Generic;

namespace veldaza.Communication.Model
{
    /// <summary>
    /// Login reply data. The constructor sets nothing, so the three lists stay null and the strings
    /// stay null unless each one is filled in. Callers must check for null before they enumerate
    /// Roles, Permissions or EnterpriseAuthClients.
    /// </summary>
    public class Authenticate2Result
    {
        /// <summary>
        /// Public and parameterless, so an instance can be created empty and its properties
        /// assigned one by one afterwards. Removing it, or adding another constructor without it,
        /// would stop that from working.
        /// </summary>
        public Authenticate2Result()
        {
        }

        /// <summary>
        /// 当前存储大小
        /// </summary>
        public decimal CurrentStorageSize { get; set; }

        /// <summary>
        /// 企业CRM Id
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// 企业的授权路由列表
        /// </summary>
        public List<string> EnterpriseAuthClients { get; set; }

        /// <summary>
        /// 企业Id，根据企业Id获取该企业对应的API URL
        /// </summary>
        public int EnterpriseId { get; set; }

        /// <summary>
        /// 是否为启用企业
        /// </summary>
        public bool EnterpriseIsActive { get; set; }

        /// <summary>
        /// 是否加密
        /// </summary>
        public bool EnterpriseIsEncryption { get; set; }

        /// <summary>
        /// 企业名称
        /// </summary>
        public string EnterpriseName { get; set; }

        /// <summary>
        /// 企业实训服务器地址（实训视频所在主机）
        /// </summary>
        public string EnterprisePTServerIP { get; set; }

        /// <summary>
        /// 企业访问路由
        /// </summary>
        public string EnterpriseRouteNode { get; set; }

        /// <summary>
        /// 网络地址
        /// </summary>
        public string EnterpriseUrl { get; set; }

        /// <summary>
        /// 最大存储大小
        /// </summary>
        public decimal MaxStorageSize { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 用户权限资源
        /// </summary>
        public List<string> Permissions { get; set; }

        /// <summary>
        /// 用户角色
        /// </summary>
        public List<string> Roles { get; set; }

        /// <summary>
        /// 访问服务的令牌，用于服务器端检查客户端身份
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 账户Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 用户图片
        /// </summary>
        public string UserImg { get; set; }

        /// <summary>
        /// 账户等级
        /// </summary>
        public int UserLevel { get; set; }

        /// <summary>
        /// 账户登录名
        /// </summary>
        public string UserName { get; set; }
    }
}
