/*
 * Navigation entry whose Name raises PropertyChanged when set, while Code, Level and Type are
 * plain values that bound views read only once.
 */
using GalaSoft.MvvmLight;
using System;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class Navigation : ObservableObject
    {
        private string name;

        public string Code { get; set; }
        public int Level { get; set; }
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
        public int Type { get; set; }
    }
}
