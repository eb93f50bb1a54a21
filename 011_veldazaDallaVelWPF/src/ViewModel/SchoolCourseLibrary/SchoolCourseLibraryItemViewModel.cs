/*
 * Backs the view of one course in the shared course library: it loads the course's directory tree,
 * lists the resources or tasks of the chosen folder, keeps a breadcrumb in step, and opens, copies
 * or downloads resources. IntializeData resets state and fetches the flat directory list on a
 * worker task, then builds the tree under the course package and loads its root. NavigateCommand,
 * SelectedDirectoryCommand and opening a folder all set SelectedNavigateID and then call
 * GetDirectoryResources or GetDirectoryTasks. Server calls run off the UI thread, and
 * worker-thread changes to bound collections go through the dispatcher. Loads check
 * SelectedNavigateID or a stop flag so that results for a folder the user has left are dropped.
 * Download state comes from the local file check in InitModel and from the static DownloadPool
 * events, which the constructor subscribes to and UnSubscribe releases.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.View.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.Transmission;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary
{
	public class SchoolCourseLibraryItemViewModel : BaseViewModel
	{
		/// <summary>
		/// Subscribes to the static pool events, so the pool holds a reference to this instance
		/// until UnSubscribe is called.
		/// </summary>
		public SchoolCourseLibraryItemViewModel()
		{
			DownloadPool.DownloadCompleted += this.DownloadPool_DownloadCompleted;
			DownloadPool.ReMoveComPleted += this.DownloadPool_ReMoveComPleted;
		}

		/// <summary>
		/// Resets all per-course state, seeds the two fixed breadcrumb entries, and starts the
		/// directory fetch on a worker task. It returns before any data arrives, so callers see
		/// empty lists at first.
		/// </summary>
		public void IntializeData(int _courseID, string name, BitmapImage bitmapImage, Visibility isCourseCoverVisibility)
		{
			this.CourseID = _courseID;
			this.CoursePackageID = 0;
			this.ShareCourseDirectory = null;
			this.ShowItemControl = this.resourceOrFolderListControl;
			this.CoursePackageDirectoryList.Clear();
			this.ResourceOrFolderModelList.Clear();
			this.NavigateList.Clear();
			this.SelectedDirectoryNavigateList.Clear();
			// Entry 0 is the library root; NavigateCommand treats ID 0 as a request to leave the
			// course view.
			this.NavigateList.Add(new NavigateModel
			{
				ID = 0,
				Name = "共享课程库",
				NavigateCommand = this.NavigateCommand
			});
			// ID -1 stands for the course itself until the package ID is known; NavigateCommand
			// swaps it for CoursePackageID on click.
			this.NavigateList.Add(new NavigateModel
			{
				ID = -1,
				Name = name,
				NavigateCommand = this.NavigateCommand
			});
			// Holds the course ID only until the fetch below finds the package ID and replaces it.
			this.SelectedNavigateID = this.CourseID;
			try
			{
                Task.Factory.StartNew(delegate()
				{
					GetMyCourseAllDirectorysOutput dataList = base.GetDataList<GetMyCourseAllDirectorysOutput>("GetMyCourseAllDirectorys", new string[]
					{
						this.CourseID.ToString()
					}, null);
					if (dataList != null)
					{
						this.ShareCourseDirectory = dataList;
						// The package ID is taken from the first directory's ParentId. With no
						// directories, CoursePackageID stays 0 and nothing is loaded.
						if (this.ShareCourseDirectory.Children.Any<MyCourseDirectoryDto>())
						{
							this.CoursePackageID = this.ShareCourseDirectory.Children[0].ParentId;
							this.SelectedNavigateID = this.CoursePackageID;
							this.GetDirectoryResources(this.CoursePackageID);
						}
						foreach (MyCourseDirectoryDto myCourseDirectoryDto in this.ShareCourseDirectory.Children)
						{
							myCourseDirectoryDto.SelectedDirectoryCommand = this.SelectedDirectoryCommand;
							// Only directories directly under the package become tree roots;
							// deeper ones are attached by FindDownward.
							if (myCourseDirectoryDto.ParentId == this.CoursePackageID)
							{
                                // Invoke is synchronous, so the list is fully filled before the
                                // loop below reads it on this worker thread.
                                Application.Current.Dispatcher.Invoke(new Action(delegate()
								{
									this.CoursePackageDirectoryList.Add(myCourseDirectoryDto);
								}), new object[0]);
							}
						}
						foreach (MyCourseDirectoryDto myCourseDirectoryDto2 in this.CoursePackageDirectoryList)
						{
							this.FindDownward(this.ShareCourseDirectory.Children, myCourseDirectoryDto2);
						}
					}
					else
					{
						// If the fetch returns nothing, the parent page switches back to the
						// library list.
						PageSchoolCourseLibraryViewModel.Instance.ShowSchoolCourseLibraryControl = PageSchoolCourseLibraryViewModel.Instance.schoolCourseLibraryControl;
					}
				});
			}
			catch (Exception ex)
			{
				log4net.ILog log = log4net.LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// Builds the tree depth first from the flat list by attaching every entry whose ParentId
		/// equals the item's Id, then recursing into each child. For example, with A(parent P),
		/// B(parent A) and C(parent B), A.Children gets B and B.Children gets C.
		/// </summary>
		private void FindDownward(List<MyCourseDirectoryDto> directoryList, MyCourseDirectoryDto directoryItem)
		{
			List<MyCourseDirectoryDto> list = (from d in directoryList
			where d.ParentId == directoryItem.Id
			select d).ToList<MyCourseDirectoryDto>();
			foreach (MyCourseDirectoryDto child in list)
			{
				Application.Current.Dispatcher.Invoke(new Action(delegate()
				{
					// Children is changed on the UI thread because the tree is bound to the view.
					directoryItem.Children.Add(child);
				}), new object[0]);
			}
			foreach (MyCourseDirectoryDto directoryItem2 in list)
			{
				this.FindDownward(directoryList, directoryItem2);
			}
		}

		/// <summary>
		/// Starts a resource load for parentID. The lock lets only one load fill the list at a
		/// time, and a load that reaches the lock after the user has moved on skips its work.
		/// </summary>
		private void GetDirectoryResources(int parentID)
		{
			// Clears right away so the old folder's items vanish while the new load waits.
			Application.Current.Dispatcher.Invoke(new Action(delegate()
			{
				this.ResourceOrFolderModelList.Clear();
			}), new object[0]);
			this.IsNoDataVisibility = Visibility.Collapsed;
			// Asks a load still in flight to stop. That load checks isStop before and after the
			// server call and before each item. Each load clears the flag as it takes the lock, so
			// a stop meant for the load before it does not reach it.
			if (this.task != null && !this.task.IsCompleted)
			{
				this.isStop = true;
			}
			this.task = new Task(delegate()
			{
				lock (this.lockObj)
				{
					this.isStop = false;
					// A load queued behind the lock is dropped if the selection changed while it
					// waited.
					if (parentID == this.SelectedNavigateID)
					{
						Application.Current.Dispatcher.Invoke(new Action(delegate()
						{
							// Cleared again inside the lock because a load that stopped midway may
							// already have added items after the first clear.
							this.ResourceOrFolderModelList.Clear();
						}), new object[0]);
						this.GetDirectoryResource(parentID);
					}
				}
			});
			this.task.Start();
		}

		/// <summary>
		/// Fetches one folder's resources and adds them one by one on the UI thread. It exits early
		/// whenever isStop is set before or after the server call, or between items.
		/// </summary>
		private void GetDirectoryResource(int parentID)
		{
			if (this.isStop)
			{
				return;
			}
			PageResourceListOutModel dataList = base.GetDataList<PageResourceListOutModel>("GetResourceList", new string[]
			{
				parentID.ToString(),
				"0",
				"9999"
			}, null);
			if (this.isStop)
			{
				return;
			}
			if (dataList != null)
			{
				// An empty result shows the no-data message; nothing else marks it.
				if (!dataList.Items.Any<ProjectResourceModel>())
				{
					this.IsNoDataVisibility = Visibility.Visible;
				}
				foreach (ProjectResourceModel projectResourceModel in dataList.Items)
				{
					if (this.isStop)
					{
						Console.WriteLine(4);
						break;
					}
					// Each item is added at least 20 ms after the previous one, and a stop request
					// is seen between items.
					Thread.Sleep(20);
					this.InitModel(projectResourceModel);
					Application.Current.Dispatcher.Invoke(new Action(delegate()
					{
						this.ResourceOrFolderModelList.Add(projectResourceModel);
					}), new object[0]);
				}
			}
		}

		/// <summary>
		/// Wires a freshly fetched resource to this view model's commands and open handler, and
		/// sets its icons and download state. Any exception is logged and leaves the item partly
		/// set up.
		/// </summary>
		private void InitModel(ProjectResourceModel resModel)
		{
			try
			{
				resModel.EventOpenCommand += this.ResModel_EventOpenCommand;
				resModel.CopyCommand = this.CopyCommand;
				resModel.DownloadCommand = this.DownloadCommand;
				resModel.OpenFolderCommand = this.OpenFolderCommand;
				// resOrDirType 0 means folder; any other value is treated as a file.
				resModel.FileEnum = ((resModel.resOrDirType == 0) ? FileEnum.Folder : FileEnum.File);
				if (resModel.FileEnum == FileEnum.File)
				{
					// Looks up the file type by the lowercased Type, falling back to the Other
					// entry when no extension matches.
					FileTypeInfo fileTypeInfo = Globals.FileTypeList.Find((FileTypeInfo model) => model.Extend == resModel.Type.ToLower());
					if (fileTypeInfo == null)
					{
						fileTypeInfo = Globals.FileTypeList.Find((FileTypeInfo model) => model.fileTypeEnum == FileTypeEnum.Other);
					}
					resModel.FileTypeEnum = fileTypeInfo.fileTypeEnum;
					resModel.ListIcon = fileTypeInfo.ListIcon;
					resModel.TileIcon = fileTypeInfo.TileIcon;
					if (resModel.FileTypeEnum == FileTypeEnum.Image)
					{
						// Thumbnails are requested at 53 by 60. The callback replaces TileIcon
						// only when a non-empty path to an existing file comes back.
						CommonMethod.GetImageResThumbnail(resModel.Url, resModel, delegate(string thumb, object res)
						{
							if (!string.IsNullOrEmpty(thumb))
							{
								if (File.Exists(thumb))
								{
									ProjectResourceModel projectResourceModel = res as ProjectResourceModel;
									if (projectResourceModel != null)
									{
										projectResourceModel.TileIcon = thumb;
									}
								}
							}
						}, 53.0, 60.0);
					}
					// A file already on disk is marked downloaded. Otherwise an entry in the pool
					// with the same Id links the item to that running download.
					DownloadModel<object> downloadModel = CommonMethod.LocalFileIsExists(resModel.HashCode, resModel.ResType, CommonMethod.GetIsPublic(resModel.ResOwner), resModel.Id);
					if (downloadModel != null)
					{
						resModel.LocalPath = downloadModel.LocalPath;
						resModel.IsDownloaded = true;
					}
					else
					{
						DownloadModel<object> downloadModel2 = DownloadPool.DownloadList.FirstOrDefault((DownloadModel<object> d) => d.Id == resModel.Id);
						if (downloadModel2 != null)
						{
							resModel.IsDownloadStarted = true;
							resModel.DownloadModel = downloadModel2;
						}
					}
				}
				else
				{
					// Folders get the folder icons and no download state.
					FileTypeInfo fileTypeInfo = Globals.FileTypeList.Find((FileTypeInfo model) => model.fileEnum == FileEnum.Folder);
					resModel.ListIcon = fileTypeInfo.ListIcon;
					resModel.TileIcon = fileTypeInfo.TileIcon;
				}
			}
			catch (Exception ex)
			{
				log4net.ILog log = log4net.LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// Loads a task directory's tasks on a worker task. There is no lock or stop flag here;
		/// each item is added only if parentID is still the selection when its dispatcher call
		/// runs, so a stale load adds nothing.
		/// </summary>
		private void GetDirectoryTasks(int parentID)
		{
            Application.Current.Dispatcher.Invoke(new Action(delegate()
			{
				this.TaskModelList.Clear();
			}), new object[0]);
			this.IsNoDataVisibility = Visibility.Collapsed;
            Task.Factory.StartNew(delegate()
			{
				// Passes the directory ID followed by fixed arguments to the server call; a null
				// result leaves the list empty without showing the no-data message.
				PageTaskListOutModel dataList = base.GetDataList<PageTaskListOutModel>("GetTasksInProject", new string[]
				{
					parentID.ToString(),
					0.ToString(),
					"0",
					"9999",
					"0"
				}, null);
				if (dataList != null)
				{
					if (!dataList.Items.Any<ProjectTaskModel>())
					{
						this.IsNoDataVisibility = Visibility.Visible;
					}
					foreach (ProjectTaskModel projectTaskModel in dataList.Items)
					{
						this.InitTaskModel(projectTaskModel);
                        Application.Current.Dispatcher.Invoke(new Action(delegate()
						{
							if (parentID == this.SelectedNavigateID)
							{
								this.TaskModelList.Add(projectTaskModel);
							}
						}), new object[0]);
					}
				}
			});
		}

		/// <summary>
		/// Tasks only need the preview command, which ShowPreviewCommand routes by task type.
		/// </summary>
		private void InitTaskModel(ProjectTaskModel taskModel)
		{
			try
			{
				taskModel.ShowPreviewCommand = this.ShowPreviewCommand;
			}
			catch (Exception ex)
			{
				log4net.ILog log = log4net.LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// The pool reports a finished download with the DownloadModel as sender. Only an item in
		/// the currently shown list with the same Id is updated; items in other folders pick up the
		/// file later through InitModel's local file check.
		/// </summary>
		private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
		{
			try
			{
                DownloadModel<object> downLoadModel = sender as DownloadModel<object>;
				if (downLoadModel != null)
				{
                    ProjectResourceModel projectResourceModel = this.ResourceOrFolderModelList.FirstOrDefault((ProjectResourceModel m) => m.Id == downLoadModel.Id);
					if (projectResourceModel != null)
					{
						projectResourceModel.IsDownloaded = true;
						projectResourceModel.LocalPath = downLoadModel.LocalPath;
						Globals.ShowToolTip(string.Format("资源：{0}，下载完成。", downLoadModel.Name));
					}
				}
			}
			catch (Exception ex)
			{
				log4net.ILog log = log4net.LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// When a download is removed from the pool, the matching shown item is marked not started,
		/// so it can be downloaded again.
		/// </summary>
		private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
		{
			try
			{
                DownloadModel<object> downLoadModel = sender as DownloadModel<object>;
				if (downLoadModel != null)
				{
					foreach (ProjectResourceModel projectResourceModel in this.ResourceOrFolderModelList)
					{
						if (projectResourceModel != null && projectResourceModel.Id == downLoadModel.Id)
						{
							projectResourceModel.IsDownloadStarted = false;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				log4net.ILog log = log4net.LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// Raised when a resource is opened. Files are played, streamed or downloaded; folders are
		/// entered and the breadcrumb is rebuilt.
		/// </summary>
		private void ResModel_EventOpenCommand(object sender, EventArgs e)
		{
			ProjectResourceModel projectResourceModel = sender as ProjectResourceModel;
			if (projectResourceModel == null)
			{
				return;
			}
            switch (projectResourceModel.FileEnum)
            {
                case FileEnum.File:
                    try
                    {
                        if (projectResourceModel.IsDownloaded)
                        {
                            // A file recorded as downloaded but gone from disk is reset to not
                            // downloaded and is not opened this time.
                            if (!File.Exists(projectResourceModel.LocalPath))
                            {
                                projectResourceModel.LocalPath = "";
                                projectResourceModel.IsDownloaded = false;
                                return;
                            }
                            CommonMethod.OpenPlayer(projectResourceModel.LocalPath);
                        }
                        else
                        {
                            // A download already in progress makes the open do nothing.
                            if (projectResourceModel.IsDownloadStarted)
                            {
                                return;
                            }
                            // Files with extension .mp4 are streamed from Url instead of
                            // downloaded; the comparison ignores case.
                            if (projectResourceModel.Extend.ToLower() == ".mp4")
                            {
                                CommonMethod.PlayerVideo(projectResourceModel.Url, projectResourceModel.Name);
                            }
                            else
                            {
                                this.DownloadModel(projectResourceModel);
                            }
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        log4net.ILog log = log4net.LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                        return;
                    }
                case FileEnum.Folder:
                    break;
                default:
                    return;
            }
			try
			{
				// Selection is set before the load so GetDirectoryResources' check against
				// SelectedNavigateID passes.
				this.SelectedNavigateID = projectResourceModel.Id;
				this.GetDirectoryResources(projectResourceModel.Id);
				// The breadcrumb is rebuilt as this folder plus its ancestors found by
				// FindDirectoryParent, then copied into NavigateList.
				this.SelectedDirectoryNavigateList.Clear();
				this.SelectedDirectoryNavigateList.Add(new NavigateModel
				{
					ID = projectResourceModel.Id,
					Name = projectResourceModel.Name,
					NavigateCommand = this.NavigateCommand
				});
				this.FindDirectoryParent(projectResourceModel.ParentId);
				this.RefreshNavigate();
			}
			catch (Exception ex2)
			{
				log4net.ILog log2 = log4net.LogManager.GetLogger("Error");
				log2.Error(ex2.Message, ex2);
			}
		}

		/// <summary>
		/// Handles breadcrumb clicks. ID 0 leaves the course; ID -1 means the course package; any
		/// other ID trims the breadcrumb back to the clicked entry and loads that folder.
		/// </summary>
		public ICommand NavigateCommand
		{
			get
			{
				if (this._navigateCommand == null)
				{
					this._navigateCommand = new RelayCommand(delegate(object param)
					{
						if (param == null)
						{
							return;
						}
						NavigateModel navigateModel = param as NavigateModel;
						if (navigateModel != null)
						{
							if (navigateModel.ID == 0)
							{
								PageSchoolCourseLibraryViewModel.Instance.ShowSchoolCourseLibraryControl = PageSchoolCourseLibraryViewModel.Instance.schoolCourseLibraryControl;
								return;
							}
							if (navigateModel.ID == -1)
							{
								// This rewrites the entry's own ID, so after the first click the
								// course entry carries CoursePackageID.
								navigateModel.ID = this.CoursePackageID;
							}
							// Clicking the entry already shown does nothing, so no reload happens.
							if (navigateModel.ID == this.SelectedNavigateID)
							{
								return;
							}
							this.SelectedNavigateID = navigateModel.ID;
							// Removes entries from the end down to index 2 until the clicked one
							// is found. For example, [root, course, A, B, C] with A clicked
							// becomes [root, course, A]. Clicking the course entry finds no match
							// and leaves only the two fixed entries.
							for (int i = this.NavigateList.Count - 1; i >= 2; i--)
							{
								if (this.NavigateList[i].ID == navigateModel.ID)
								{
									break;
								}
								this.NavigateList.RemoveAt(i);
							}
							// Keeps the saved breadcrumb in step, since Refresh reads its last
							// entry.
							this.SelectedDirectoryNavigateList = this.NavigateList.Skip(2).ToList<NavigateModel>();
							// DirectoryType 4 marks a task directory, shown with the task list
							// instead of the resource list.
							if (navigateModel.DirectoryType == 4)
							{
								this.ShowItemControl = this.taskListControl;
								this.GetDirectoryTasks(navigateModel.ID);
								return;
							}
							this.ShowItemControl = this.resourceOrFolderListControl;
							this.GetDirectoryResources(navigateModel.ID);
						}
					});
				}
				return this._navigateCommand;
			}
		}

		/// <summary>
		/// Handles a click on a node of the directory tree. It picks the task or resource view by
		/// DirectoryType, loads it, and rebuilds the breadcrumb from the node up through its
		/// ancestors.
		/// </summary>
		public ICommand SelectedDirectoryCommand
		{
			get
			{
				if (this._selectedDirectoryCommand == null)
				{
					this._selectedDirectoryCommand = new RelayCommand(delegate(object param)
					{
						if (param == null)
						{
							return;
						}
						MyCourseDirectoryDto myCourseDirectoryDto = param as MyCourseDirectoryDto;
						if (myCourseDirectoryDto != null)
						{
							// Re-selecting the current node is ignored.
							if (myCourseDirectoryDto.Id != this.SelectedNavigateID)
							{
								this.SelectedNavigateID = myCourseDirectoryDto.Id;
								if (myCourseDirectoryDto.DirectoryType == 4)
								{
									this.ShowItemControl = this.taskListControl;
									this.GetDirectoryTasks(myCourseDirectoryDto.Id);
								}
								else
								{
									this.ShowItemControl = this.resourceOrFolderListControl;
									this.GetDirectoryResources(myCourseDirectoryDto.Id);
								}
								this.SelectedDirectoryNavigateList.Clear();
								this.SelectedDirectoryNavigateList.Add(new NavigateModel
								{
									ID = myCourseDirectoryDto.Id,
									DirectoryType = myCourseDirectoryDto.DirectoryType,
									Name = myCourseDirectoryDto.Name,
									NavigateCommand = this.NavigateCommand
								});
								this.FindDirectoryParent(myCourseDirectoryDto.ParentId);
								this.RefreshNavigate();
							}
						}
					});
				}
				return this._selectedDirectoryCommand;
			}
		}

		/// <summary>
		/// Puts a single copy of the resource, in a one-item list, on the clipboard. The copy
		/// always has IsDownloadStarted false, whatever the source's state.
		/// </summary>
		public ICommand CopyCommand
		{
			get
			{
				if (this._copyCommand == null)
				{
					this._copyCommand = new RelayCommand(delegate(object param)
					{
						if (param == null)
						{
							return;
						}
						try
						{
							ProjectResourceModel projectResourceModel = param as ProjectResourceModel;
							if (projectResourceModel != null)
							{
                                List<ProjectResourceModel> list = new List<ProjectResourceModel>();
                                ProjectResourceModel projectResourceModel2 = new ProjectResourceModel();
								projectResourceModel2.Id = projectResourceModel.Id;
								projectResourceModel2.Name = projectResourceModel.Name;
								projectResourceModel2.FileEnum = projectResourceModel.FileEnum;
								projectResourceModel2.FileTypeEnum = projectResourceModel.FileTypeEnum;
								projectResourceModel2.IsDownloaded = projectResourceModel.IsDownloaded;
								projectResourceModel2.IsDownloadStarted = false;
								projectResourceModel2.ListIcon = projectResourceModel.ListIcon;
								projectResourceModel2.LocalPath = projectResourceModel.LocalPath;
								projectResourceModel2.ParentId = projectResourceModel.ParentId;
								projectResourceModel2.PicturePath = projectResourceModel.PicturePath;
								projectResourceModel2.resOrDirType = projectResourceModel.resOrDirType;
								projectResourceModel2.ResOwner = projectResourceModel.ResOwner;
								projectResourceModel2.ResType = projectResourceModel.ResType;
								projectResourceModel2.Size = projectResourceModel.Size;
								projectResourceModel2.Type = projectResourceModel.Type;
								projectResourceModel2.UpdateDate = projectResourceModel.UpdateDate;
								projectResourceModel2.Url = projectResourceModel.Url;
								list.Add(projectResourceModel2);
								// The false argument means the data is not kept on the clipboard
								// after the application exits.
								Clipboard.SetDataObject(list, false);
							}
						}
						catch (Exception ex)
						{
							log4net.ILog log = log4net.LogManager.GetLogger("Error");
							log.Error(ex.Message, ex);
						}
					});
				}
				return this._copyCommand;
			}
		}

		/// <summary>
		/// Downloads only files that have no download in progress; folders and items already
		/// started are ignored.
		/// </summary>
		public ICommand DownloadCommand
		{
			get
			{
				if (this._downloadCommand == null)
				{
					this._downloadCommand = new RelayCommand(delegate(object param)
					{
						if (param == null)
						{
							return;
						}
						ProjectResourceModel projectResourceModel = param as ProjectResourceModel;
						if (projectResourceModel != null && projectResourceModel.FileEnum == FileEnum.File && !projectResourceModel.IsDownloadStarted)
						{
							this.DownloadModel(projectResourceModel);
						}
					});
				}
				return this._downloadCommand;
			}
		}

		/// <summary>
		/// Opens Explorer with the downloaded file selected; nothing happens if LocalPath does not
		/// point to an existing file.
		/// </summary>
		public ICommand OpenFolderCommand
		{
			get
			{
				if (this._openFolderCommand == null)
				{
					this._openFolderCommand = new RelayCommand(delegate(object param)
					{
						if (param == null)
						{
							return;
						}
						ProjectResourceModel projectResourceModel = param as ProjectResourceModel;
						if (projectResourceModel != null && File.Exists(projectResourceModel.LocalPath))
						{
                            Process process = new Process();
							process.StartInfo.FileName = "explorer";
							process.StartInfo.Arguments = "/select," + projectResourceModel.LocalPath;
							process.Start();
						}
					});
				}
				return this._openFolderCommand;
			}
		}

		/// <summary>
		/// Only task types 1 to 4 open a preview; any other type is ignored.
		/// </summary>
		public ICommand ShowPreviewCommand
		{
			get
			{
				if (this._showPreviewCommand == null)
				{
					this._showPreviewCommand = new RelayCommand(delegate(object param)
					{
						ProjectTaskModel taskInfo = param as ProjectTaskModel;
						if (taskInfo != null)
						{
							int taskType = taskInfo.TaskType;
							switch (taskType)
							{
							case 1:
							case 2:
							case 3:
							case 4:
								ExerciseEvaluationViewModel.Instance.PreViewQuestion(taskInfo.TaskId, taskInfo.TaskType, null);
                                break;
							}
						}
					});
				}
				return this._showPreviewCommand;
			}
		}

		/// <summary>
		/// Walks up the flat directory list from parentID and inserts each ancestor at the front of
		/// the breadcrumb, stopping at the first ID not in the list. For example, C under B under
		/// A, with A's parent missing, gives [A, B, C]. It needs ShareCourseDirectory to be loaded.
		/// </summary>
		private void FindDirectoryParent(int parentID)
		{
			MyCourseDirectoryDto myCourseDirectoryDto = this.ShareCourseDirectory.Children.FirstOrDefault((MyCourseDirectoryDto c) => c.Id == parentID);
			if (myCourseDirectoryDto != null)
			{
				NavigateModel item = new NavigateModel
				{
					ID = myCourseDirectoryDto.Id,
					Name = myCourseDirectoryDto.Name,
					NavigateCommand = this.NavigateCommand
				};
				this.SelectedDirectoryNavigateList.Insert(0, item);
				this.FindDirectoryParent(myCourseDirectoryDto.ParentId);
			}
		}

		/// <summary>
		/// Keeps the two fixed entries at index 0 and 1 and replaces everything after them with the
		/// selected path.
		/// </summary>
		private void RefreshNavigate()
		{
            for (int i = this.NavigateList.Count - 1; i >= 2; i--)
            {
                this.NavigateList.RemoveAt(i);
            }
            foreach (NavigateModel item in this.SelectedDirectoryNavigateList)
            {
                this.NavigateList.Add(item);
            }
		}

		protected override void Refresh()
		{
			base.Refresh();
			// With no folder selected, the course root is reloaded.
			if (this.SelectedDirectoryNavigateList.Count == 0)
			{
				this.GetDirectoryResources(this.CoursePackageID);
				return;
			}
			// The last breadcrumb entry is the folder on screen, and its DirectoryType picks the
			// task or resource reload.
			NavigateModel navigateModel = this.SelectedDirectoryNavigateList[this.SelectedDirectoryNavigateList.Count - 1];
			if (navigateModel.DirectoryType == 4)
			{
				this.GetDirectoryTasks(navigateModel.ID);
			}
			else
			{
				this.GetDirectoryResources(navigateModel.ID);
			}
		}

		/// <summary>
		/// Queues a download of the resource in the shared pool. It returns without queuing when
		/// there is no download folder or the access check fails. The pool entry is built on a
		/// worker task and added on the UI thread, and completion comes back through
		/// DownloadPool_DownloadCompleted, matched by Id.
		/// </summary>
		private void DownloadModel(ProjectResourceModel model)
		{
			try
			{
				bool isPublic = CommonMethod.GetIsPublic(model.ResOwner);
				// A file already on disk is marked downloaded here.
				DownloadModel<object> downloadModel = CommonMethod.LocalFileIsExists(model.HashCode, model.Extend, isPublic, model.Id);
				if (downloadModel != null)
				{
					model.IsDownloaded = true;
					model.LocalPath = downloadModel.LocalPath;
				}
				string downLoadPath = CommonMethod.GetDownLoadPath();
				if (string.IsNullOrEmpty(downLoadPath))
				{
					return;
				}
				if (!CommonMethod.GetAuthValid(model.Extend, isPublic))
				{
					return;
				}
                Task task = new Task(delegate()
				{
					try
					{
						TransMissionInfo Info = new TransMissionInfo();
						Info.Id = model.Id;
						Info.IsPublic = isPublic;
						Info.LocalPath = CommonMethod.GetSaveFileName(downLoadPath, model.Name, model.Extend, Info.IsPublic);
						Info.Name = model.Name;
						Info.ResType = CommonMethod.GetResType(model.FileTypeEnum);
						Info.Url = model.Url;
						// Set before the pool entry exists, so a second open or download of this
						// item is ignored while it is being queued.
						model.IsDownloadStarted = true;
						Info.OperationSystem = Globals.OperationSystem;
						Info.SystemVersion = Globals.SoftVersion;
						Info.ModuleName = "共享课程库";
						Info.ObjectName = model.Name;
                        Application.Current.Dispatcher.Invoke(new Action(delegate()
						{
							model.DownloadModel = new DownloadModel<object>(Info, model.Id)
							{
								HashCode = model.HashCode
							};
							// Added on the UI thread, and the item keeps a reference to its pool
							// entry.
							DownloadPool.Add(model.DownloadModel);
						}), new object[0]);
						Globals.ShowToolTip(string.Format("资源：{0}，已添加到下载列表。", Info.Name));
					}
					catch (Exception ex)
					{
						log4net.ILog log = log4net.LogManager.GetLogger("Error");
						log.Error(ex.Message, ex);
					}
				});
				task.Start();
			}
			catch (Exception ex)
			{
				log4net.ILog log = log4net.LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// Detaches from the static pool events. Until this is called, the pool keeps this instance
		/// alive and keeps calling its handlers.
		/// </summary>
		public void UnSubscribe()
		{
			DownloadPool.DownloadCompleted -= this.DownloadPool_DownloadCompleted;
			DownloadPool.ReMoveComPleted -= this.DownloadPool_ReMoveComPleted;
		}

		/// <summary>
		/// Lazily created, shared instance; the setter can replace it, and a replaced instance
		/// keeps its pool subscriptions until UnSubscribe is called on it.
		/// </summary>
		public static SchoolCourseLibraryItemViewModel _instance = null;

		public static SchoolCourseLibraryItemViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
                    _instance = new SchoolCourseLibraryItemViewModel();
				}
				return _instance;
			}
			set { _instance = value; }
		} 

		/// <summary>
		/// The content control currently shown, either the resource list or the task list; a change
		/// is raised so the view swaps it.
		/// </summary>
		private ContentControl _showItemControl = null;

		public ContentControl ShowItemControl
		{
			get
			{
				return this._showItemControl;
			}
			set
			{
				this._showItemControl = value;
				base.RaisePropertyChanged("ShowItemControl");
			}
		}

        /// <summary>
        /// Both list controls are created once with the view model and swapped in through
        /// ShowItemControl, not rebuilt.
        /// </summary>
        public ResourceOrFolderListControl resourceOrFolderListControl { get; set; } = new ResourceOrFolderListControl();

        public TaskListControl taskListControl { get; set; } = new TaskListControl();

		private int CourseID { get; set; }

		private int CoursePackageID { get; set; }

		/// <summary>
		/// ID of the folder whose contents should be on screen; loads check it to drop results for
		/// folders the user has left.
		/// </summary>
		private int SelectedNavigateID { get; set; }

		/// <summary>
		/// Breadcrumb bound to the view: index 0 is the library root, index 1 the course, and the
		/// rest the selected path.
		/// </summary>
		private ObservableCollection<NavigateModel> _navigateList = new ObservableCollection<NavigateModel>();

		public ObservableCollection<NavigateModel> NavigateList
		{
			get
			{
				return this._navigateList;
			}
		}

        /// <summary>
        /// Filled and cleared only through the dispatcher when loads run on worker threads.
        /// </summary>
        private ObservableCollection<ProjectResourceModel> _resourceOrFolderModelList = new ObservableCollection<ProjectResourceModel>();

        public ObservableCollection<ProjectResourceModel> ResourceOrFolderModelList
		{
			get
			{
				return this._resourceOrFolderModelList;
			}
			set
			{
				this._resourceOrFolderModelList = value;
			}
		}

		/// <summary>
		/// Holds every directory of the course as a flat list in Children; FindDownward and
		/// FindDirectoryParent search it by Id and ParentId. It is null until the fetch in
		/// IntializeData succeeds.
		/// </summary>
		private GetMyCourseAllDirectorysOutput _shareCourseDirectory;

		public GetMyCourseAllDirectorysOutput ShareCourseDirectory
		{
			get
			{
				return this._shareCourseDirectory;
			}
			set
			{
				this._shareCourseDirectory = value;
				base.RaisePropertyChanged("ShareCourseDirectory");
			}
		}

		/// <summary>
		/// Roots of the directory tree, the directories directly under the course package.
		/// </summary>
		private ObservableCollection<MyCourseDirectoryDto> _coursePackageDirectoryList = new ObservableCollection<MyCourseDirectoryDto>();

		public ObservableCollection<MyCourseDirectoryDto> CoursePackageDirectoryList
		{
			get
			{
				return this._coursePackageDirectoryList;
			}
			set
			{
				this._coursePackageDirectoryList = value;
			}
		}

		private ObservableCollection<ProjectTaskModel> _taskModelList = new ObservableCollection<ProjectTaskModel>();

		public ObservableCollection<ProjectTaskModel> TaskModelList
		{
			get
			{
				return this._taskModelList;
			}
			set
			{
				this._taskModelList = value;
			}
		}

		/// <summary>
		/// Breadcrumb path below the two fixed entries, ordered from the top folder down to the
		/// selected one.
		/// </summary>
		private List<NavigateModel> SelectedDirectoryNavigateList { get; set; } = new List<NavigateModel>();

		/// <summary>
		/// The latest resource load, checked to decide whether a running load must be asked to
		/// stop.
		/// </summary>
		private Task task;

		/// <summary>
		/// Serializes resource loads so only one fills ResourceOrFolderModelList at a time.
		/// </summary>
		private object lockObj = new object();

		private bool isStop = false;

		/// <summary>
		/// Each command is created once on first read and reused, so items wired earlier share the
		/// same instance.
		/// </summary>
		private RelayCommand _navigateCommand = null;

		private RelayCommand _selectedDirectoryCommand = null;

		private RelayCommand _copyCommand = null;

		private RelayCommand _downloadCommand = null;

		private RelayCommand _openFolderCommand = null;

		private RelayCommand _showPreviewCommand = null;
	}
}
