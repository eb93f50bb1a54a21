using System;
using System.Collections.Generic;
namespace Calnorex.BaiDuBCE.Model
{
    #region PutMultipartObjectRequest事件委托===================================================
    /// <summary>
    ///     初始化上传任务完成
    /// </summary>
    /// <param name="args"></param>
    public delegate void InitiateMultipartUploadFinishedEventHandler(InitiateMultipartUploadFinishedArgs args);


    /// <summary>
    ///     初始化上传任务完成消息
    /// </summary>
    public class InitiateMultipartUploadFinishedArgs : EventArgs
    {
        /// <summary>
        /// Set only when initiation succeeds; ex is never filled by the code shown.
        /// </summary>
        public string uploadId;
        public BaiDuBosException ex;
    }
    /// <summary>
    ///     上传整块Part事件委托
    /// </summary>
    /// <param name="args"></param>
    public delegate void UploadedPartEventHandler(UploadedPartEventHandlerArgs args);

    /// <summary>
    ///     上传整块Part事件传递消息
    /// </summary>
    [Serializable]
    public class UploadedPartEventHandlerArgs : EventArgs
    {
        /// <summary>
        ///     上传任务ID
        /// </summary>
        public string uploadId;

        /// <summary>
        ///     轮次
        /// </summary>
        public int round;

        /// <summary>
        ///     进度条
        /// </summary>
        public long process;

        /// <summary>
        ///     进度条最大值
        /// </summary>
        public long maxProcess;

        /// <summary>
        ///     块字节大小（)
        /// </summary>
        public long byteCount;

        /// <summary>
        ///     上传块返回响应结果（用于断点续传）
        /// </summary>
        public IList<BosUploadPartModel> resultPartModelsModels;
    }



    /// <summary>
    ///     完成批量上传事件委托
    /// </summary>
    /// <param name="args"></param>
    public delegate void CompletedPartEventHandler(CompletedPartEventHandlerArgs args);


    /// <summary>
    ///     完成批量上传传递消息
    /// </summary>
    [Serializable]
    public class CompletedPartEventHandlerArgs : EventArgs
    {
        /// <summary>
        ///     任务ID
        /// </summary>
        public string uploadId;

        /// <summary>
        /// bucket, key and eTag are copied from the completion response JSON.
        /// </summary>
        public string bucket;

        public string key;

        public string eTag;
    }


    /// <summary>
    ///     错误事件委托
    /// </summary>
    /// <param name="args"></param>
    public delegate void FaultEventHandler(FaultEventHandlerArgs args);


    /// <summary>
    ///     错误事件传递消息
    /// </summary>
    [Serializable]
    public class FaultEventHandlerArgs : EventArgs
    {
        /// <summary>
        ///     任务ID
        /// </summary>
        public string uploadId;

        /// <summary>
        ///     轮次
        /// </summary>
        public int round;

        /// <summary>
        ///     错误消息
        /// </summary>
        public string message;

        /// <summary>
        ///     错误
        /// </summary>
        public BaiDuBosException ex;
    }
    #endregion
}
