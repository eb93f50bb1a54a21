/*
 * Knowledge-point entry for a question-bank filter, checked by default. Setting IsChecked first
 * notifies the view and then passes the new value and BankKeyId to IsCheckedAction. This happens
 * for unchecking as well as checking.
 */
using ssk.Model;
using System;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>
    /// 题库知识点类型
    /// </summary>
    public class QuestionBankKnowledgeModel: abstractBaseInfo
    {
        /// <summary>
        /// 选中操作
        /// </summary>
        public Action<bool, string> IsCheckedAction { get; set; }
        /// <summary>
        /// 知识点Key
        /// </summary>
        public string BankKeyId { get; set; }
        /// <summary>
        /// 知识点标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 知识点所对应的题目数
        /// </summary>
        public int QuestionCount { get; set; }
        /// <summary>
        /// 绑定是否被选中
        /// </summary>
        private bool _isChecked=true;
        /// <summary>
        /// 绑定是否被选中
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
                // The callback runs on every set, even when the value has not changed, and only
                // when an action has been assigned.
                if (IsCheckedAction != null)
                {
                    IsCheckedAction(value, BankKeyId);
                }
            }
        }
        /// <summary>
        /// 知识点包裹类型标题
        /// </summary>
        public string KnowledgeTitle
        {
            get {
                // An entry whose key is "-2" shows an empty title while its Title stays as stored.
                // Every other key shows Title unchanged.
                if (BankKeyId== "-2")
                {
                    return "";
                }
                return Title;
            }
        }
    }
}
