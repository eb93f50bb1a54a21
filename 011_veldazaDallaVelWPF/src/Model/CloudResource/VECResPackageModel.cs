/*
 * Describes one resource package by id and name, with a deleted flag and a selection flag. Only
 * IsSelected raises a change notification, so only it refreshes bound views live.
 */
using ssk.Model;

namespace veldaza.DallaVel.WPF.Model.CloudResource
{
    public class VECResPackageModel : abstractBaseInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsDel { get; set; }
        private bool _isSelected = false;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
