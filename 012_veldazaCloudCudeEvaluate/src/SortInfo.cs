/*
 * Serializable, bindable sort record for one item. Sort holds a number and sortString a prefix,
 * both raising change notifications, and ToString joins them, so prefix Q with Sort 3 gives Q3.
 */
using ssk.Model;
using System;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class SortInfo : abstractBaseInfo
    {

        public SortInfo()
        {

        }
        public SortInfo(string header)
        {
            sortString = header;
        }
        private int _Sort;
        public int Sort
        {
            get
            {
                return _Sort;
            }
            set
            {
                _Sort = value;
                NotifyPropertyChanged("Sort");
            }
        }

        /// <summary>
        /// Plain auto-property without change notification; IItem.Up and Down read it as the item's
        /// list index.
        /// </summary>
        public int Order { get; set; }
        private string _sortString;
        public string sortString
        {
            get
            {
                return _sortString;
            }
            set
            {
                _sortString = value;
                NotifyPropertyChanged("sortString");
            }
        }
        string bingName;
        public string BingName
        {
            get
            {
                return bingName;
            }
            set
            {
                bingName = value;
                NotifyPropertyChanged("BingName");
            }
        }
        public override string ToString()
        {
            return sortString + Sort;
        }
    }
}
