/*
 * Provides a generic list result that holds items alongside a separate total count.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class OutItemsModel<T>
    {
        public int TotalCount { get; set; }
        public IList<T> Items { get; set; }
    }

}
