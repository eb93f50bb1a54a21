namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// 数据大小(下载进度、速度、文件大小)
    /// </summary>
    public struct DataSize
    {
        public DataSize(long baseBValue)
        {
            BaseBValue = baseBValue;
        }

        /// <summary>
        /// 以B为单位的大小; default(DataSize) is 0 B.
        /// </summary>
        public long BaseBValue { get; }
    }
}
