/*
 * Bindable course entry holding an id, a name and an ordering number. Each setter stores its value
 * and then raises PropertyChanged for that property, even when the value is unchanged. Order is
 * only carried; nothing here sorts by it.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class CourseItemModel:ObservableObject
    {
        private int id;
        private string name;
        private int order;

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
                RaisePropertyChanged(() => Order);
            }
        }
    }
}
