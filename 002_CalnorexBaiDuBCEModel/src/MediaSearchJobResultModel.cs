/*
 * Result of a transcoding job query: the job's source and target, its status string, an error code
 * and message, and start, end and create times kept as strings.
 */
namespace Calnorex.BaiDuBCE.Model
{
    public class MediaSearchJobResultModel
    {
        public string jobId { get; set; }
        public string pipelineName { get; set; }
        public Source source { get; set; }
        public Target target { get; set; }
        public string jobStatus { get; set; }
        public Error error { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string createTime { get; set; }
    }
    public class Error {
        public string code { get; set; }
        public string message { get; set; }
    }
}
