/*
 * Node of a tree of selectable items, with a code, a name, a string Type, an integer FaultType, a
 * list of child Items and a Parent link. Setting IsChecked also fires OnChecked, so an owner
 * subscribed to each node learns of every selection change without watching PropertyChanged. Items
 * start enabled, unchecked and with a height of 100.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 分类项
    /// </summary>
    public class FaultItemModel : ObservableObject
    {
        /// <summary>
        /// 分类项CODE
        /// </summary>
        private string faultCode;

        /// <summary>
        /// 有错误项名称
        /// </summary>
        private string faultName;

        /// <summary>
        /// 子项
        /// </summary>
        private List<FaultItemModel> items;

        /// <summary>
        /// Not set when a node is added to Items, so whoever builds the tree must assign it.
        /// </summary>
        private FaultItemModel parent;

        /// <summary>
        /// 类型
        /// </summary>
        private string type;
        /// <summary>
        /// 有错误项CODE
        /// </summary>
        public string FaultCode
        {
            get
            {
                return faultCode;
            }
            set
            {
                faultCode = value;
                RaisePropertyChanged(() => FaultCode);
            }
        }
        /// <summary>
        /// 有错误项名称
        /// </summary>
        public string FaultName
        {
            get
            {
                return faultName;
            }
            set
            {
                faultName = value;
                RaisePropertyChanged(() => FaultName);
            }
        }
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// Raises no notification and is separate from the string Type; nothing here keeps the two
        /// in step.
        /// </summary>
        public int FaultType
        {
            get;set;
        }

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        private bool isChecked = false;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
                // Fires after PropertyChanged, so handlers already read the new value. It fires on
                // every assignment, including false and repeats of the same value, so handlers
                // check IsChecked on the sender themselves.
                OnChecked?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Defaults to 100 when never set.
        /// </summary>
        private double itemHeight = 100;
        /// <summary>
        /// 选项高
        /// </summary>
        public double ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                itemHeight = value;
                RaisePropertyChanged(() => ItemHeight);
            }
        }
        /// <summary>
        /// 子项
        /// </summary>
        public List<FaultItemModel> Items
        {
            // A plain List, so adding children raises nothing; only assigning a new list notifies.
            get
            {
                return items;
            }
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public FaultItemModel Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                RaisePropertyChanged(() => Parent);
            }
        }

        /// <summary>
        /// Each subscriber stays reachable through this node until it unsubscribes.
        /// </summary>
        public event EventHandler OnChecked;

        private string radioGroupName;

        /// <summary>
        /// Stored and notified only; nothing here makes items that share a group name exclude one
        /// another.
        /// </summary>
        public string RadioGroupName
        {
            get
            {
                return radioGroupName;
            }
            set
            {
                radioGroupName = value;
                RaisePropertyChanged(() => RadioGroupName);
            }
        }
    }
}
