/*
 * Course-structure node for the question bank, linked to its parent through ParentId. Its title
 * and question count refresh bound views when they change. Setting IsChecked to true passes the
 * node's Id to CheckedAction, so the owner learns which structure was picked. Editing and deletion
 * go through commands that the owner supplies.
 */
using ssk.Model;
using System;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>
    /// 课程结构题库类型
    /// </summary>
    public class QuestionBankStuctModel: abstractBaseInfo
    {
        /// <summary>
        /// 课程结构Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 课程结构父Id
        /// </summary>
        public int ParentId { get; set; }
        /// <summary>
        /// 课程结构标题
        /// </summary>
        private string _title;
        /// <summary>
        ///  课程结构标题
        /// </summary>
        public string Title
        {
            get {
                return this._title;
            }
            set {
                // The setter notifies even when the title is unchanged.
                this._title = value; 
                NotifyPropertyChanged("Title");
            }    
        }
        /// <summary>
        /// 题目数
        /// </summary>
        private int _questionCount;
        /// <summary>
        /// 题目数
        /// </summary>
        public int QuestionCount
        {
            get
            {
                return this._questionCount;
            }
            set
            {
                // Because this setter notifies, a count changed after the node is shown updates
                // the view.
                this._questionCount = value;
                NotifyPropertyChanged("QuestionCount");
            }
        }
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
                // Comparing with true keeps null and false from firing the callback. A second set
                // to true fires it again, because the old value is not checked.
                if (_isChecked==true)
                {
                    if (CheckedAction != null)
                    {
                        // The node's own Id is reported, not ParentId.
                        CheckedAction(Id);
                    }
                }
                // The view is notified only after the callback returns.
                NotifyPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 编辑题目
        /// </summary>
        public ICommand EditorCommand { get; set; }
        /// <summary>
        /// 删除题目
        /// </summary>
        public ICommand DeleteCommand { get; set; }
    }
}
