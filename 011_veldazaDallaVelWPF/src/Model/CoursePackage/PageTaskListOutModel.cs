/*
 * Pairs one page of project task items with a TotalCount used for paging.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    public class PageTaskListOutModel
    {
        public int TotalCount { get; set; }
        public IList<ProjectTaskModel> Items { get; set; }
    }
}
