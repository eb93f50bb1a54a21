/*
 * Holds the option lists for question-bank filters: question types, cognition levels and
 * difficulties, each created empty in the constructor. Each ConfigSetting pairs a code with a
 * title. When it becomes checked it reports its code through CheckedAction, so the owner can react
 * to a selection without watching every item.
 */
using ssk.Model;
using System;
using System.Collections.ObjectModel;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    public class QuestionBankConfigModel
    {
        /// <summary>
        /// 题型列表
        /// </summary>
        public ObservableCollection<ConfigSetting> QuesTypeList { get; set; }
        /// <summary>
        /// 认知维度列表
        /// </summary>
        public ObservableCollection<ConfigSetting> CognitionList { get; set; }
        /// <summary>
        /// 题目难度列表
        /// </summary>
        public ObservableCollection<ConfigSetting> QuestionDifficultys { get; set; }
        public QuestionBankConfigModel()
        {
            QuesTypeList= new ObservableCollection<ConfigSetting>();
            CognitionList=new ObservableCollection<ConfigSetting>();
            QuestionDifficultys=new ObservableCollection<ConfigSetting>();
        }
    }
    /// <summary>
    /// 配置项
    /// </summary>
    public class ConfigSetting : abstractBaseInfo
    {
        /// <summary>
        /// 值
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 选中委托
        /// </summary>
        public Action<int> CheckedAction { get; set; }
        /// <summary>
        /// 绑定是否被选中
        /// </summary>
        private bool? _isChecked = false;
        /// <summary>
        /// 绑定是否被选中
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Only a set to true fires the callback. Setting false or null, as when another
                // option takes the check, only notifies the view. Setting true on an item that is
                // already checked fires the callback again, because the old value is not compared.
                if (_isChecked==true)
                {
                    if (CheckedAction != null)
                    {
                        CheckedAction(Code);
                    }
                }
                // The notification follows the callback, so the handler runs before the view sees
                // the new state.
                NotifyPropertyChanged("IsChecked");
            }
        }
    }
}
