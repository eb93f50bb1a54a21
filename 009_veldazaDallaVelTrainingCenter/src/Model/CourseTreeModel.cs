/*
 * Node of a recursive course tree, made for binding to a tree or checkbox view. Each node holds a
 * list of child nodes and a link back to its parent, and every property raises PropertyChanged
 * when set. Nothing here keeps the two directions consistent or passes a check state up or down
 * the tree, so callers that build or tick nodes must do both.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 课程树
    /// </summary>
    public class CourseTreeModel : ObservableObject
    {
        /// <summary>
        /// 孩子
        /// </summary>
        private List<CourseTreeModel> children;

        /// <summary>
        /// 编号
        /// </summary>
        private int id;

        /// <summary>
        /// 是不是选中
        /// </summary>
        private bool? isChecked;

        /// <summary>
        /// 名称
        /// </summary>
        private string name;


        /// <summary>
        /// Stays null unless assigned, and setting Children does not fill it in, so whoever builds
        /// the tree sets it on each child.
        /// </summary>
        private CourseTreeModel parent;


        /// <summary>
        /// As a plain List, adding or removing children raises no notification; only assigning a
        /// new list updates bound views.
        /// </summary>
        public List<CourseTreeModel> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
                RaisePropertyChanged(() => Children);
            }
        }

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

        /// <summary>
        /// Nullable, so it can carry the null value that a three-state WPF CheckBox shows as
        /// indeterminate.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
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

        public CourseTreeModel Parent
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
    }
}
