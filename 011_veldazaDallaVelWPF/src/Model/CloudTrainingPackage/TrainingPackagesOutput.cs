/*
 * Holds one electronic textbook with its id, name and directory child nodes, plus an IsSelected
 * flag that raises a change notification so a bound list can show selection.
 */
using ssk.Model;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CloudTrainingPackage
{
    /// <summary>
    /// 电子教材列表父节
    /// </summary>
    public class TrainingPackagesOutput : abstractBaseInfo
    {
        /// <summary>
        /// 电子教材编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 电子教材名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<TrainingPackagesDirsOutput> ptPackageDirs { get; set; }

        private bool _isSelected { get; set; }
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // The notification is raised on every assignment, even when the new value equals
                // the old one.
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
