using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 教育行业活动分页: the rows of one page and the total count.
    /// </summary>
    public class GetEducationActivityPageOutputModel
    {
        public int Count { get; set; }
        public List<EducationActivityModel> Models { get; set; }
    }
}
