using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.TrainingTask
{
    /// <summary>
    /// 能力评价-项目训练-学生报告情况-UI层名义子类
    /// </summary>
    public class GetPTTaskStuResultReportOutput
    {
        /// <summary>
        /// 学生ID
        /// </summary>
        public long StuId { get; set; }

        /// <summary>
        /// 学号
        /// </summary>
        public string StudentNumber { get; set; }

        /// <summary>
        /// 学生姓名
        /// </summary>
        public string StuName { get; set; }

        /// <summary>
        /// 项目训练-工位Id
        /// </summary>
        public int? PTWorkplaceId { get; set; }

        /// <summary>
        /// 工位组别名
        /// </summary>
        public string PTWorkplaceName { get; set; }

        /// <summary>
        /// 项目训练组ID
        /// </summary>
        public int? PTTaskGroupId { get; set; }

        /// <summary>
        /// 项目训练组
        /// </summary>
        public string PTTaskGroupName { get; set; }

        /// <summary>
        /// 项目训练组-教师分数
        /// </summary>
        public decimal PTScore { get; set; }

        /// <summary>
        /// 项目训练组-教师评价
        /// </summary>
        public string PTComment { get; set; }

        /// <summary>
        /// 项目训练-报告数据Id
        /// </summary>
        public int? PTReportId { get; set; }

        /// <summary>
        /// 项目训练-报告分数
        /// </summary>
        public decimal PTReportScore { get; set; }

        /// <summary>
        /// 总分 = 项目组教师评分+个人报告的分数
        /// </summary>
        public decimal PTTotalScore { get; set; }

        /// <summary>
        /// 项目训练开始时间
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// 项目训练结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 学生项目训练图片地址
        /// </summary>
        public List<string> PTReportUserImgs { get; set; }

        /// <summary>
        /// 项目训练任务录屏视频集合
        /// </summary>
        public List<PTTaskVideoDto> PTTaskVideos { get; set; }
    }
}
