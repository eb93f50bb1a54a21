/*
 * Holds one integer, the course package resource id, and nothing else.
 */
namespace veldaza.DallaVel.WPF.Model
{
    public  class ResPreviewOutModel
    {
        /// <summary>
        /// 课程套餐资源Id
        /// </summary>
        public int CoursePackageResourceId { get; set; }
    }
}
