/*
 * Represents one directory node in a course-project tree bound to a WPF tree view. Each node holds
 * children of the same type in TreeCourseProjectModelList, with Level and ParentId recorded beside
 * them. Selection, hover, expansion, the visibility flag and its enabled and Visibility states all
 * raise change notifications through ViewModelBase. The node commands for expanding, adding
 * children, deleting, renaming, toggling visibility, opening, copying and pasting are assigned
 * from outside.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    public class TreeCourseProjectModel : ViewModelBase
    {
        public int Id { get; set; }

        private string _name;
        public string Name 
        {
            // The stored name is kept as given but trimmed on every read, so "  Unit 1 " reads as
            // "Unit 1"; null stays null.
            get { return _name != null ? _name.Trim() : null; }
            set 
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Level is stored as given; nothing here derives it from the node's depth in the tree.
        /// </summary>
        private int _level;
        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                NotifyPropertyChanged("Level");
            }
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set 
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        private bool _isMouseOver = false;
        public bool IsMouseOver
        {
            get { return _isMouseOver; }
            set
            {
                _isMouseOver = value;
                NotifyPropertyChanged("IsMouseOver");
            }
        }

        private bool _isNodeExpanded = false;
        public bool IsNodeExpanded
        {
            get { return _isNodeExpanded; }
            set
            {
                _isNodeExpanded = value;
                NotifyPropertyChanged("IsNodeExpanded");
            }
        }

        /// <summary>
        /// ParentId and the parent's child list are set separately, and nothing here keeps them in
        /// step.
        /// </summary>
        private int _parentId;
        public int ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
                NotifyPropertyChanged("ParentId");
            }
        }

        private int _cubeCourseId;
        public int CubeCourseId
        {
            get { return _cubeCourseId; }
            set
            {
                _cubeCourseId = value;
                NotifyPropertyChanged("CubeCourseId");
            }
        }

        private int _directoryType;
        public int DirectoryType
        {
            get { return _directoryType; }
            // DirectoryType and Order raise no change notification, so a change after binding is
            // not shown.
            set { _directoryType = value; }
        }

        public int Order { get; set; }

        private bool _isView;
        public bool IsView
        {
            get { return _isView; }
            set
            {
                _isView = value;
                NotifyPropertyChanged("IsView");
            }
        }

        /// <summary>
        /// Starts true, and IsViewVisibility starts Visible, so the visibility toggle is shown and
        /// usable until something turns it off.
        /// </summary>
        private bool _isViewEnabled = true;
        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                _isViewEnabled = value;
                NotifyPropertyChanged("IsViewEnabled");
            }
        }

        private Visibility _isViewVisibility = Visibility.Visible;
        public Visibility IsViewVisibility
        {
            get { return _isViewVisibility; }
            set
            {
                _isViewVisibility = value;
                NotifyPropertyChanged("IsViewVisibility");
            }
        }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 展开子集
        /// </summary>
        public ICommand TreeViewItemOpenExpandelCommand { get; set; }

        /// <summary>
        /// 添加资源子集
        /// </summary>
        public ICommand TreeViewItemAddResChildCommand { get; set; }

        /// <summary>
        /// 添加任务子集
        /// </summary>
        public ICommand TreeViewItemAddTaskChildCommand { get; set; }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand TreeViewItemDeleteCommand { get; set; }

        /// <summary>
        /// 重命名文件夹
        /// </summary>
        public ICommand TreeViewItemRenameCommand { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public ICommand TreeViewItemIsViewCommand { get; set; }

        /// <summary>
        /// 双击打开
        /// </summary>
        public ICommand DoubleClickOpenCommand { get; set; }

        /// <summary>
        /// 拷贝
        /// </summary>
        public ICommand TreeViewItemCopyCommand { get; set; }

        /// <summary>
        /// 粘贴
        /// </summary>
        public ICommand TreeViewItemPasteCommand { get; set; }

        /// <summary>
        /// Starts as an empty collection, so a leaf node has zero children rather than null.
        /// </summary>
        private ObservableCollection<TreeCourseProjectModel> _treeCourseProjectModelList = new ObservableCollection<TreeCourseProjectModel>();
        public ObservableCollection<TreeCourseProjectModel> TreeCourseProjectModelList
        {
            get { return _treeCourseProjectModelList; }
            set
            {
                // Replacing the collection raises no change notification, so a bound tree keeps
                // the old children. Changes made inside the existing ObservableCollection do reach
                // the tree.
                _treeCourseProjectModelList = value;
            }
        }
    }
}
