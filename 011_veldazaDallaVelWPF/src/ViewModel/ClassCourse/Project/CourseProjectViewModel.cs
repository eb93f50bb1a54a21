/*
 * Keeps one course's project tree and the contents of whichever node is open, for the tree and
 * list views that bind to Instance. Initializetion must run first: it stores CourseId and
 * IsEditable, then LoadTree reads the flat DirectoryList, nests each directory under its parent
 * and hands every node the same cached commands. OpenProjectCommand sets SelectedProject, which
 * switches the three visibilities, and fills ResourceList (type 3) or TaskList (type 4) from the
 * platform. Node, resource and task commands send their change through TerminalPool, and most then
 * reload what changed or patch the local model. Downloads report back through
 * DownloadPool.DownloadCompleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using veldaza.Communication;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.View.ClassCourse.Project;
using veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage;
using veldaza.DallaVel.WPF.View.CourseSpace;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project
{
    /// <summary>
    /// The project tree of the course that is open: its projects (the top level) and their
    /// resource folders (DirectoryType 3) and task folders (DirectoryType 4) as the platform lists
    /// them for the teacher (DirectoryList), each under its parent, with the commands of a node
    /// (add a resource or task folder, rename, delete, show to students, reorder); the resources or
    /// tasks of the folder that is open with theirs (a task folder also creates its tasks, and a
    /// task is edited, started, ended, deleted, previewed, its scores shown); and the title of the
    /// task whose scores are exported. The tree changes only while the course has not ended.
    /// </summary>
    public class CourseProjectViewModel : BaseViewModel
    {
        public static CourseProjectViewModel _instance;

        /// <summary>
        /// Built on the first read when nothing is stored. The public setter, or the public
        /// _instance field, can swap it, and any newly built instance subscribes to
        /// DownloadPool.DownloadCompleted in its own constructor.
        /// </summary>
        public static CourseProjectViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CourseProjectViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>The course whose tree is shown.</summary>
        public int CourseId { get; private set; }

        /// <summary>Whether the tree may be changed: only while the course has not ended.</summary>
        public bool IsEditable { get; private set; }

        /// <summary>The projects at the top of the tree; each holds its folders.</summary>
        public ObservableCollection<TreeCourseProjectModel> TreeProjectList { get; } = new ObservableCollection<TreeCourseProjectModel>();

        /// <summary>The title a score export writes at the top of its sheet.</summary>
        public string ExportTaskTitle { get; set; }

        private TreeCourseProjectModel _selectedProject;
        /// <summary>The node that is open; null shows the projects.</summary>
        public TreeCourseProjectModel SelectedProject
        {
            get { return _selectedProject; }
            // Private, so only opening, reloading, deleting and initializing move it. Every set
            // also raises ProjectChildren and the three visibilities, because all four are
            // computed from this node; without that, bound views would keep showing the previous
            // one.
            private set
            {
                _selectedProject = value;
                RaisePropertyChanged("SelectedProject");
                RaisePropertyChanged("ProjectListVisibility");
                RaisePropertyChanged("ResourceVisibility");
                RaisePropertyChanged("TaskVisibility");
                RaisePropertyChanged("ProjectChildren");
            }
        }

        /// <summary>What the project list shows: the open project's folders, or the projects.</summary>
        public ObservableCollection<TreeCourseProjectModel> ProjectChildren
        {
            // With no node open this is TreeProjectList itself, so nodes added there show
            // directly; with project 5 open it is node 5's own child collection.
            get { return SelectedProject == null ? TreeProjectList : SelectedProject.TreeCourseProjectModelList; }
        }

        public Visibility ProjectListVisibility
        {
            // Exactly one of the three visibilities is Visible at a time: null or any type other
            // than 3 and 4 shows the project list, 3 shows the resources and 4 the tasks.
            get { return SelectedProject == null || (SelectedProject.DirectoryType != 3 && SelectedProject.DirectoryType != 4) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility ResourceVisibility
        {
            get { return SelectedProject != null && SelectedProject.DirectoryType == 3 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility TaskVisibility
        {
            get { return SelectedProject != null && SelectedProject.DirectoryType == 4 ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>The resources of the open resource folder.</summary>
        public ObservableCollection<ProjectResourceModel> ResourceList { get; } = new ObservableCollection<ProjectResourceModel>();

        /// <summary>The tasks of the open task folder.</summary>
        public ObservableCollection<ProjectTaskModel> TaskList { get; } = new ObservableCollection<ProjectTaskModel>();

        public CourseProjectViewModel()
        {
            // Completed downloads are matched to rows of ResourceList by Id in
            // DownloadPool_DownloadCompleted.
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
        }

        /// <summary>Loads the tree of the course.</summary>
        public void Initializetion(int courseId, bool isEditable)
        {
            // Set before LoadTree, which reads CourseId for its request and copies IsEditable onto
            // every node.
            CourseId = courseId;
            IsEditable = isEditable;
            LoadTree();
            // Cleared after the load, so a newly opened course starts at its projects even if a
            // node of an earlier course was open; LoadTree has already tried to find that node by
            // Id in the new tree.
            SelectedProject = null;
        }

        /// <summary>Reads the tree again, keeping which nodes are expanded.</summary>
        private void LoadTree()
        {
            // Expansion is remembered by Id before Clear, because the reload builds new node
            // objects. If nodes 12 and 40 were expanded, the new nodes 12 and 40 start expanded
            // and all others collapsed.
            var expanded = new HashSet<int>(AllNodes(TreeProjectList).Where(n => n.IsNodeExpanded).Select(n => n.Id));
            TreeProjectList.Clear();
            // A null reply leaves the tree empty and returns before SelectedProject is looked up
            // again, so it keeps pointing at the old node.
            List<TreeCourseProjectModel> directories = TerminalPool.Read<List<TreeCourseProjectModel>>(TerminalPool.CommandList["DirectoryList"].SetValue(CourseId.ToString()));
            if (directories == null)
            {
                return;
            }
            // Sorting by Order fixes sibling order, since each node is appended to its parent's
            // list or to the top level in this order. The parent is searched in the whole flat
            // list, so a child listed before its parent still lands under it.
            foreach (TreeCourseProjectModel directory in directories.OrderBy(d => d.Order))
            {
                directory.IsNodeExpanded = expanded.Contains(directory.Id);
                directory.IsViewEnabled = IsEditable;
                directory.TreeViewItemOpenExpandelCommand = OpenProjectCommand;
                directory.DoubleClickOpenCommand = OpenProjectCommand;
                directory.TreeViewItemAddResChildCommand = AddResChildCommand;
                directory.TreeViewItemAddTaskChildCommand = AddTaskChildCommand;
                directory.TreeViewItemRenameCommand = RenameCommand;
                directory.TreeViewItemDeleteCommand = DeleteCommand;
                directory.TreeViewItemIsViewCommand = IsViewCommand;
                // A node whose ParentId matches no listed directory, or only itself, becomes a
                // top-level project; the d != directory test keeps a node from being added to its
                // own children.
                TreeCourseProjectModel parent = directories.FirstOrDefault(d => d.Id == directory.ParentId && d != directory);
                if (parent == null)
                {
                    TreeProjectList.Add(directory);
                }
                else
                {
                    parent.TreeCourseProjectModelList.Add(directory);
                }
            }
            foreach (TreeCourseProjectModel project in TreeProjectList)
            {
                // Depth is set only after all nesting is done: projects get 0, their folders 1,
                // deeper folders 2 and so on.
                SetLevel(project, 0);
            }
            if (SelectedProject != null)
            {
                // The open node is swapped for the new object with the same Id. When it no longer
                // exists it becomes null, which shows the project list again.
                SelectedProject = AllNodes(TreeProjectList).FirstOrDefault(n => n.Id == SelectedProject.Id);
            }
        }

        private static void SetLevel(TreeCourseProjectModel node, int level)
        {
            node.Level = level;
            foreach (TreeCourseProjectModel child in node.TreeCourseProjectModelList)
            {
                SetLevel(child, level + 1);
            }
        }

        private static IEnumerable<TreeCourseProjectModel> AllNodes(IEnumerable<TreeCourseProjectModel> nodes)
        {
            // Pre-order walk: a project A holding folders B and C, with D under B, yields A, B, D,
            // C. It is lazy and recursive, so it follows the children as they are when it is
            // enumerated.
            return nodes.SelectMany(n => new[] { n }.Concat(AllNodes(n.TreeCourseProjectModelList)));
        }

        /// <summary>
        /// Adds a folder named name under parent (DirectoryType 3 for resources, 4 for tasks) and reads
        /// the tree again; false when the platform refused it.
        /// </summary>
        public bool AddChildProject(TreeCourseProjectModel parent, string name, int directoryType)
        {
            // The new folder's parent goes in CoursePackageId, whatever level parent is at.
            var model = new AddChildProjectPackageModel { CoursePackageId = parent.Id, Name = name, DirectoryType = directoryType };
            // The reply is read as the new folder's id; 0 is taken as a refusal, and nothing else
            // changes.
            int id = TerminalPool.Read<int>(TerminalPool.CommandList["AddChildProjectPackage"].SetValue(null, model)
                .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "添加_" + name));
            if (id == 0)
            {
                return false;
            }
            // Expanded before LoadTree so the set it captures includes the parent, which leaves
            // the new folder visible under it after the reload.
            parent.IsNodeExpanded = true;
            LoadTree();
            return true;
        }

        /// <summary>Sends the new order of a node's siblings (their ids, first to last).</summary>
        public void SetUpDownDirectory(UpDownDirectoryModel upDownDirectoryModel)
        {
            // The reply is not read, and neither the tree nor the order is reloaded here.
            TerminalPool.Read<int>(TerminalPool.CommandList["UpDownDirectory"].SetValue(null, upDownDirectoryModel));
        }

        /// <summary>Asks for a name and adds a folder of that type under the node.</summary>
        private void AddChildWithName(object param, int directoryType)
        {
            var parent = param as TreeCourseProjectModel;
            if (parent == null)
            {
                return;
            }
            // A finished course gets a message here, while rename and delete return silently.
            if (!IsEditable)
            {
                CustomerMssageBox.Info("课程已结束，不能修改");
                return;
            }
            var window = new AddChildProjectWindow(directoryType);
            if (window.ShowDialog() == true)
            {
                // window.name holds the name the dialog accepted; a refusal from the platform is
                // not reported to the user.
                AddChildProject(parent, window.name, directoryType);
            }
        }

        private RelayCommand _addResChildCommand;
        public ICommand AddResChildCommand
        {
            // Built once and cached, so every node of every reload holds this same instance; 3
            // makes a resource folder.
            get { return _addResChildCommand ?? (_addResChildCommand = new RelayCommand(param => AddChildWithName(param, 3))); }
        }

        private RelayCommand _addTaskChildCommand;
        public ICommand AddTaskChildCommand
        {
            // Cached like AddResChildCommand; 4 makes a task folder.
            get { return _addTaskChildCommand ?? (_addTaskChildCommand = new RelayCommand(param => AddChildWithName(param, 4))); }
        }

        private RelayCommand _renameCommand;
        /// <summary>Renames a node (ModifyDirOrRes, type 0) or a resource (type 1).</summary>
        public ICommand RenameCommand
        {
            get
            {
                return _renameCommand ?? (_renameCommand = new RelayCommand(param =>
                {
                    // The parameter may be a tree node or a resource row, since both are given
                    // this command; anything else, or a finished course, does nothing.
                    var node = param as TreeCourseProjectModel;
                    var res = param as ProjectResourceModel;
                    if ((node == null && res == null) || !IsEditable)
                    {
                        return;
                    }
                    // A resource is renamed in the dialog set up for type 3, and a node in the
                    // dialog for its own DirectoryType.
                    var window = new AddChildProjectWindow(node == null ? 3 : node.DirectoryType);
                    window.txtName.Text = node == null ? res.Name : node.Name;
                    if (window.ShowDialog() != true)
                    {
                        return;
                    }
                    var model = node == null
                        ? new ModifyDirOrResModel { DirOrResId = res.Id, DirOrResType = 1, NewName = window.name, ParentId = res.ParentId }
                        : new ModifyDirOrResModel { DirOrResId = node.Id, DirOrResType = 0, NewName = window.name, ParentId = node.ParentId };
                    // A nonzero reply means accepted. Only then is the local Name changed, with no
                    // reload, so the tree keeps its objects and the selection.
                    if (TerminalPool.Read<int>(TerminalPool.CommandList["ModifyDirOrRes"].SetValue(null, model)) != 0)
                    {
                        if (node == null)
                            res.Name = window.name;
                        else
                            node.Name = window.name;
                    }
                }));
            }
        }

        private RelayCommand _deleteCommand;
        /// <summary>Deletes a node with what it holds (DeleteResources, type 0), or a resource (type 1).</summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param =>
                {
                    var node = param as TreeCourseProjectModel;
                    var res = param as ProjectResourceModel;
                    // Confirmation is asked only after the type and course checks pass, and it
                    // names what will be deleted.
                    if ((node == null && res == null) || !IsEditable || !CustomerMssageBox.Question("确定删除“" + (node == null ? res.Name : node.Name) + "”吗？"))
                    {
                        return;
                    }
                    var item = node == null ? new CopyResourceModel { DirOrResId = res.Id, DirOrResType = 1 } : new CopyResourceModel { DirOrResId = node.Id, DirOrResType = 0 };
                    // The platform takes a list, which here always holds the single item; a 0
                    // reply leaves everything as it was.
                    if (TerminalPool.Read<int>(TerminalPool.CommandList["DeleteResources"].SetValue(null, new DeleteResourcesModel { ResourseLists = new List<CopyResourceModel> { item } })) == 0)
                    {
                        return;
                    }
                    if (node == null)
                    {
                        // A resource is simply dropped from the open list; the tree holds no
                        // resources, so it is not reloaded.
                        ResourceList.Remove(res);
                        return;
                    }
                    // AllNodes of the deleted node covers that node and every descendant. Deleting
                    // a project whose folder is open therefore also returns the view to the
                    // project list before the reload.
                    if (SelectedProject != null && AllNodes(new[] { node }).Contains(SelectedProject))
                    {
                        SelectedProject = null;
                    }
                    LoadTree();
                }));
            }
        }

        private RelayCommand _isViewCommand;
        /// <summary>Shows a node to the students or hides it, as its IsView now says.</summary>
        public ICommand IsViewCommand
        {
            get
            {
                return _isViewCommand ?? (_isViewCommand = new RelayCommand(param =>
                {
                    var node = param as TreeCourseProjectModel;
                    if (node == null)
                    {
                        return;
                    }
                    // Sends the node's Id and its IsView as it stands when the command runs; the
                    // reply is not read, and nothing is reloaded.
                    TerminalPool.Read<int>(TerminalPool.CommandList["ModifyProjectPackageView"].SetValue(null, new ModifyProjectPackageViewModel { CoursePackageDirId = node.Id, IsView = node.IsView }));
                }));
            }
        }

        private RelayCommand _openProjectCommand;
        /// <summary>Opens a node: a project shows its folders, a folder its resources or tasks.</summary>
        public ICommand OpenProjectCommand
        {
            get
            {
                return _openProjectCommand ?? (_openProjectCommand = new RelayCommand(param =>
                {
                    var node = param as TreeCourseProjectModel;
                    if (node == null)
                    {
                        return;
                    }
                    // Expanded too, and because LoadTree keeps expansion by Id, it stays expanded
                    // across later reloads.
                    node.IsNodeExpanded = true;
                    // Set before loading, because LoadResources and LoadTasks read
                    // SelectedProject.Id. A project (neither 3 nor 4) needs no load, since
                    // ProjectChildren already holds its folders.
                    SelectedProject = node;
                    if (node.DirectoryType == 3)
                    {
                        LoadResources();
                    }
                    else if (node.DirectoryType == 4)
                    {
                        LoadTasks();
                    }
                }));
            }
        }

        #region 资源
        /// <summary>Reads the resources of the open folder.</summary>
        public void LoadResources()
        {
            // Cleared first, so a null reply leaves the folder empty rather than showing the
            // previous folder's rows; IsNoDataVisibility is then left as it was.
            ResourceList.Clear();
            var page = GetDataList<PageResourceListOutModel>("GetResourceList", new[] { SelectedProject.Id.ToString(), "0", "9999" });
            if (page == null || page.Items == null)
            {
                return;
            }
            IsNoDataVisibility = page.Items.Any() ? Visibility.Collapsed : Visibility.Visible;
            foreach (ProjectResourceModel res in page.Items)
            {
                res.FileEnum = FileEnum.File;
                // The extension is lowercased before lookup, so a Type of MP4 is looked up as mp4.
                // A null Type is treated as empty, and no match falls back to the
                // FileTypeEnum.other entry.
                FileTypeInfo type = Globals.FileTypeList.Find(t => t.Extend == (res.Type ?? "").ToLower()) ?? Globals.FileTypeList.Find(t => t.fileTypeEnum == FileTypeEnum.other);
                // Icons stay unset only when even the fallback entry is missing.
                if (type != null)
                {
                    res.FileTypeEnum = type.fileTypeEnum;
                    res.ListIcon = type.ListIcon;
                    res.TileIcon = type.TileIcon;
                }
                // A file already stored locally, found by hash, type, public flag and id, marks
                // the row downloaded, so opening it plays the file without a new download.
                DownloadModel<object> local = CommonMethod.LocalFileIsExists(res.HashCode, res.Type, CommonMethod.GetIsPublic(res.ResOwner), res.Id);
                if (local != null)
                {
                    res.LocalPath = local.LocalPath;
                    res.IsDownloaded = true;
                }
                // Opening a row goes through Resource_EventOpenCommand. Download, delete, rename
                // and detail use the shared cached commands, so delete and rename here receive a
                // resource instead of a node.
                res.EventOpenCommand += Resource_EventOpenCommand;
                res.DownloadCommand = DownloadCommand;
                res.DeleteCommand = DeleteCommand;
                res.RenameCommand = RenameCommand;
                res.StuViewDetailCommand = StuViewDetailCommand;
                ResourceList.Add(res);
            }
        }

        /// <summary>Opens a downloaded resource in the player; one not yet here is downloaded first.</summary>
        private void Resource_EventOpenCommand(object sender, EventArgs e)
        {
            var res = sender as ProjectResourceModel;
            if (res == null)
            {
                return;
            }
            // Both checks are needed: a file removed from disk after it was marked downloaded is
            // downloaded again instead of being passed to the player.
            if (res.IsDownloaded && File.Exists(res.LocalPath))
            {
                // The preview is recorded on the platform before the player opens.
                CommonMethod.AddResUserPreview(res.Id);
                CommonMethod.OpenPlayer(res.LocalPath);
            }
            else
            {
                DownloadCommand.Execute(res);
            }
        }

        private RelayCommand _downloadCommand;
        /// <summary>Puts a resource into the download queue, into the folder the user picked.</summary>
        public ICommand DownloadCommand
        {
            get
            {
                return _downloadCommand ?? (_downloadCommand = new RelayCommand(param =>
                {
                    var res = param as ProjectResourceModel;
                    // IsDownloadStarted blocks queuing the same row twice while its download runs.
                    if (res == null || res.IsDownloadStarted)
                    {
                        return;
                    }
                    bool isPublic = CommonMethod.GetIsPublic(res.ResOwner);
                    // The authorization check uses the resource's extension and whether it is
                    // public; a failure stops here.
                    if (!CommonMethod.GetAuthValid(res.Extend, isPublic))
                    {
                        return;
                    }
                    string path = CommonMethod.GetDownLoadPath();
                    // An empty or null path stops before anything is queued and leaves
                    // IsDownloadStarted false.
                    if (string.IsNullOrEmpty(path))
                    {
                        return;
                    }
                    var info = new TransMissionInfo
                    {
                        Id = res.Id,
                        IsPublic = isPublic,
                        LocalPath = CommonMethod.GetSaveFileName(path, res.Name, res.Extend, isPublic),
                        Name = res.Name,
                        ResType = CommonMethod.GetResType(res.Extend),
                        Url = res.Url,
                        OperationSystem = Globals.OperationSystem,
                        SystemVersion = Globals.SoftVersion,
                        ModuleName = "我的课群",
                        ObjectName = res.Name
                    };
                    // The model carries res.Id, which DownloadPool_DownloadCompleted later matches
                    // against ResourceList, together with the resource's hash.
                    res.DownloadModel = new DownloadModel<object>(info, res.Id) { HashCode = res.HashCode };
                    // Marked as started before Add, so the row is already blocked when the pool
                    // begins.
                    res.IsDownloadStarted = true;
                    DownloadPool.Add(res.DownloadModel);
                }));
            }
        }

        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            var model = sender as DownloadModel<object>;
            // Only rows of the folder open when the download finishes are updated; after a switch
            // to another folder no row matches, and nothing changes.
            ProjectResourceModel res = model == null ? null : ResourceList.FirstOrDefault(r => r.Id == model.Id);
            if (res != null)
            {
                res.LocalPath = model.LocalPath;
                res.IsDownloaded = true;
            }
        }

        private RelayCommand _stuViewDetailCommand;
        /// <summary>Shows which students viewed a resource, and for how long.</summary>
        public ICommand StuViewDetailCommand
        {
            get
            {
                return _stuViewDetailCommand ?? (_stuViewDetailCommand = new RelayCommand(param =>
                {
                    var res = param as ProjectResourceModel;
                    if (res != null)
                    {
                        new ResStuViewWindow(res).ShowDialog();
                    }
                }));
            }
        }

        private RelayCommand _addResourceCommand;
        /// <summary>Imports resources or folders from the cloud, the libraries or the space into the open resource folder.</summary>
        public ICommand AddResourceCommand
        {
            get
            {
                return _addResourceCommand ?? (_addResourceCommand = new RelayCommand(param =>
                {
                    if (SelectedProject == null || !IsEditable)
                    {
                        return;
                    }
                    var window = new AddCloudResource(0);
                    // A cancelled dialog or an empty choice sends nothing.
                    if (window.ShowDialog() != true || !window.CheckCloudResOrDir.Any())
                    {
                        return;
                    }
                    // Every chosen item, resource or folder according to its Type, is imported
                    // under the open folder's Id.
                    var input = new CloudResOrDirsImportCourseInput { CloudResOrDirs = window.CheckCloudResOrDir, ParentDirId = SelectedProject.Id };
                    // The reply is not read; the list is reloaded either way to show what the
                    // platform now holds.
                    TerminalPool.Write<int>(TerminalPool.CommandList["CloudResOrDirsImportCourse"].SetValue(null, input));
                    LoadResources();
                }));
            }
        }
        #endregion

        #region 任务
        /// <summary>Reads the tasks of the open folder.</summary>
        public void LoadTasks()
        {
            // Follows the same pattern as LoadResources: the list is cleared first, and a null
            // page leaves it empty with IsNoDataVisibility unchanged.
            TaskList.Clear();
            var page = GetDataList<PageTaskListOutModel>("GetTasksInProject", new[] { SelectedProject.Id.ToString(), "0", "0", "9999" });
            if (page == null || page.Items == null)
            {
                return;
            }
            IsNoDataVisibility = page.Items.Any() ? Visibility.Collapsed : Visibility.Visible;
            foreach (ProjectTaskModel task in page.Items)
            {
                // Each task's actions follow IsEditable through IsCourseEndEnable; the commands
                // are the shared cached ones.
                task.IsCourseEndEnable = IsEditable;
                task.BeginTaskCommand = BeginTaskCommand;
                task.EndTaskCommand = EndTaskCommand;
                task.DeleteTaskCommand = DeleteTaskCommand;
                task.QrCodeCommand = QrCodeCommand;
                task.ShowPreviewCommand = ShowPreviewCommand;
                task.EditorTaskCommand = EditorTaskCommand;
                task.AgentCommand = AgentCommand;
                task.ShowScoreCommand = ShowScoreCommand;
                TaskList.Add(task);
            }
        }

        private RelayCommand _createTaskCommand;
        /// <summary>
        /// Creates a task of the type the parameter names (TaskType) in the open task folder: a test,
        /// exercise or classroom interaction in the platform's editor (TaskCreateDialog), a group
        /// training in the exercise editor's training page (CreateTaskWindow), posted with the file it saved.
        /// </summary>
        public ICommand CreateTaskCommand
        {
            get
            {
                return _createTaskCommand ?? (_createTaskCommand = new RelayCommand(param =>
                {
                    // The type comes from the parameter as a TaskType number, such as 2 for 小组测评,
                    // and is converted before the checks.
                    int taskType = Convert.ToInt32(param);
                    if (SelectedProject == null || !IsEditable)
                    {
                        return;
                    }
                    // A group training is built in CreateTaskWindow and posted by SaveTraining,
                    // which reloads the tasks itself. The other types post from their own dialog,
                    // and only a true result reloads here.
                    if (taskType == (int)TaskType.小组测评)
                    {
                        var window = new CreateTaskWindow(taskType, null);
                        if (window.ShowDialog() == true)
                        {
                            SaveTraining(window.pageTrainingViewModel, window.Url, null);
                        }
                    }
                    else if (new TaskCreateDialog(taskType, CourseId, SelectedProject.Id).ShowDialog() == true)
                    {
                        LoadTasks();
                    }
                }));
            }
        }

        private RelayCommand _editorTaskCommand;
        /// <summary>Edits a task: a group training in CreateTaskWindow, the others in TaskCreateDialog.</summary>
        public ICommand EditorTaskCommand
        {
            get
            {
                return _editorTaskCommand ?? (_editorTaskCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    if (task == null || !IsEditable)
                    {
                        return;
                    }
                    if (task.TaskType == (int)TaskType.小组测评)
                    {
                        var window = new CreateTaskWindow(task);
                        if (window.ShowDialog() == true)
                        {
                            SaveTraining(window.pageTrainingViewModel, window.Url, task);
                        }
                    }
                    else if (new TaskCreateDialog(task.TaskType, CourseId, SelectedProject.Id, task.TaskId, task.TimeLimit, task.Name, task.IsDisorder).ShowDialog() == true)
                    {
                        LoadTasks();
                    }
                }));
            }
        }

        /// <summary>
        /// Posts a group training that the exercise editor saved (its training page and the address of
        /// its uploaded file) into the open task folder, as a new task or in place of task, and reads
        /// the tasks again; the training's id, 0 when the platform refused it.
        /// </summary>
        public int SaveTraining(veldaza.CloudCude.Evaluate.PageTrainingViewModel training, string url, ProjectTaskModel task)
        {
            // Builds the request from the editor's page, the course, the open folder's Id and the
            // file address; a null model returns 0 without reloading.
            var model = CreateTask.SubjectiveJgtPageModel(training, CourseId, SelectedProject.Id, url);
            if (model == null)
            {
                return 0;
            }
            // With no task, a new training goes into the open folder; otherwise the existing one
            // is replaced by its Id and TaskId.
            int id = task == null ? CreateTask.SubjectiveJgtData(model) : CreateTask.SubjectiveEditorJgtData(model, task.Id, task.TaskId);
            // Reloads whatever id came back, so a refused save still refreshes the list.
            LoadTasks();
            return id;
        }

        private RelayCommand _agentCommand;
        /// <summary>Picks the agent student of each group of a group training.</summary>
        public ICommand AgentCommand
        {
            get
            {
                // The second delegate passes only group trainings (TaskType 2); the first casts
                // the parameter directly.
                return _agentCommand ?? (_agentCommand = new RelayCommand(
                    param => new GroupAgentWindow(((ProjectTaskModel)param).TaskId).ShowDialog(),
                    param => (param as ProjectTaskModel)?.TaskType == (int)TaskType.小组测评));
            }
        }

        private RelayCommand _showScoreCommand;
        /// <summary>Shows a task's scores, whose export is titled with its name: a group training's by group, the others' by student.</summary>
        public ICommand ShowScoreCommand
        {
            get
            {
                return _showScoreCommand ?? (_showScoreCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    if (task == null)
                    {
                        return;
                    }
                    // Stored before either score window opens, so an export started from it titles
                    // the sheet with this task's name.
                    ExportTaskTitle = task.Name;
                    if (task.TaskType == (int)TaskType.小组测评)
                    {
                        // Scores are loaded into the shared view model before its window is shown;
                        // the other types also pass TaskType and DiffType.
                        GroupExerciseScoreRecordViewModel.Instance.GetScoreSection(task.TaskId);
                        new GroupExerciseScoreRecordControl().ShowDialog();
                    }
                    else
                    {
                        ExerciseScoreRecordViewModel.Instance.GetScoreSection(task.TaskId, task.TaskType, task.DiffType);
                        new ExerciseScoreRecordControl().ShowDialog();
                    }
                }));
            }
        }

        /// <summary>Sends a task operation (start, close, delete) to the platform; false when refused.</summary>
        private static bool SendTaskOperation(string command, ProjectTaskModel task, int timeLimit = 0)
        {
            // Every operation sends the row's Id, TaskId and TaskType; timeLimit stays 0 for close
            // and delete.
            var model = new TaskOperationModel { Id = task.Id, TaskId = task.TaskId, TaskType = task.TaskType, TimeLimit = timeLimit };
            return TerminalPool.Read<int>(TerminalPool.CommandList[command].SetValue(null, model)) != 0;
        }

        /// <summary>Starts a task for the students, with the time limit of a test; false when refused.</summary>
        public bool BeginTask(ProjectTaskModel task, int timeLimit)
        {
            // A nonzero reply from SendTaskOperation means accepted; a refusal leaves the row
            // untouched.
            if (!SendTaskOperation("StartTaskInProject", task, timeLimit))
            {
                return false;
            }
            // Local fields change only after acceptance, with no reload: the chosen time limit,
            // and TaskStatus 1, which this class sets when a task starts.
            task.TimeLimit = timeLimit;
            task.TaskStatus = 1;
            return true;
        }

        private RelayCommand _beginTaskCommand;
        public ICommand BeginTaskCommand
        {
            get
            {
                return _beginTaskCommand ?? (_beginTaskCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    if (task == null)
                    {
                        return;
                    }
                    // The dialog starts from the task's current time limit and returns the chosen
                    // one in TimeLimit; BeginTask's result is not shown to the user.
                    var dialog = new TaskPublishDialog(task.TaskType, task.Name, task.TimeLimit);
                    if (dialog.ShowDialog() == true)
                    {
                        BeginTask(task, dialog.TimeLimit);
                    }
                }));
            }
        }

        private RelayCommand _endTaskCommand;
        public ICommand EndTaskCommand
        {
            get
            {
                return _endTaskCommand ?? (_endTaskCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    if (task == null || !CustomerMssageBox.Question("确定结束“" + task.Name + "”吗？"))
                    {
                        return;
                    }
                    if (SendTaskOperation("CloseTaskInProject", task))
                    {
                        // On acceptance TaskStatus becomes 2, the value this class sets when a
                        // task ends, without a reload.
                        task.TaskStatus = 2;
                    }
                }));
            }
        }

        private RelayCommand _deleteTaskCommand;
        public ICommand DeleteTaskCommand
        {
            get
            {
                return _deleteTaskCommand ?? (_deleteTaskCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    if (task == null || !CustomerMssageBox.Question("确定删除“" + task.Name + "”吗？"))
                    {
                        return;
                    }
                    if (SendTaskOperation("DelTaskInProject", task))
                    {
                        // The task is removed from the list only after the platform accepts; the
                        // tree is not touched.
                        TaskList.Remove(task);
                    }
                }));
            }
        }

        private RelayCommand _qrCodeCommand;
        /// <summary>Shows the code with which students open a task on their phones.</summary>
        public ICommand QrCodeCommand
        {
            get
            {
                return _qrCodeCommand ?? (_qrCodeCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    if (task != null)
                    {
                        // The code window gets the task's TaskId and TaskType.
                        new WindowTwoCode(task.TaskId, task.TaskType).ShowDialog();
                    }
                }));
            }
        }

        private RelayCommand _showPreviewCommand;
        public ICommand ShowPreviewCommand
        {
            get
            {
                return _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(param =>
                {
                    var task = param as ProjectTaskModel;
                    // Only the TaskType values 1 to 4 (练习, 小组测评, 课堂互动, 测试) are previewed; any
                    // other number does nothing.
                    if (task != null && task.TaskType >= 1 && task.TaskType <= 4)
                    {
                        ExerciseEvaluationViewModel.Instance.PreViewQuestion(task.TaskId, task.TaskType, null);
                    }
                }));
            }
        }
        #endregion
    }
}
