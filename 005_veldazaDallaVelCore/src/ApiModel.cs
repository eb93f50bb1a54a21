using System;


namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// Api访问对象
    /// </summary>
    public class ApiModel
    {
        /// <summary>
        /// 接口别名
        /// </summary>
        public String Key { get; set; }

        /// <summary>
        /// 接口类型
        /// </summary>
        public String Type { get; set; }

        /// <summary>
        /// 接口访问地址
        /// </summary>
        public String Value { get; set; }

        
    }
}
