/*
 * Request body for creating a transcoding job: the pipeline name, the source key, and the target
 * key with its preset name. MediaSearchJobResultModel reuses Source and Target.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public class MediaCreateJobParamModel
    {
        /// <summary>
        /// 第2步，得到媒体处理创建的流水线名，值为pipelineName。
        /// </summary>
        public string pipelineName { get; set; }
        public Source source { get; set; }
        public Target target { get; set; }
    }
    public class Source {
        public string sourceKey { get; set; }
    }
    public class Target {
        public string targetKey { get; set; }
        public string presetName { get; set; }

    }
}
