/*
 * Hosts an editor page for a task file, saves it to a new file in the cache's TaskFile folder,
 * uploads that file and records the upload before closing with a true dialog result. The task type
 * decides the file extension, the save button colour and the page: types 1, 3 and 4 use
 * EvaluateMain, and type 2 uses PageTraining. Editing an existing task first finds a local copy,
 * downloading it when it is absent, and only then navigates through StarShow. Saving runs through
 * btnSave_Click, which reads the shared evaluation view models, releases the shared lock stream
 * and calls UpLoad. UploadModel_OnComplate then fills in the resource record, copies the file and
 * sets DialogResult.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.ViewModel;
using veldaza.CloudCude.Evaluate;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
	public partial class CreateTaskWindow:CustomerWindow
	{
		/// <summary>
		/// Holds the task type. Values outside 1 to 4 leave SaveLocalPath null, and the
		/// constructors then load no page.
		/// </summary>
		private int _taskType { get; set; }
		/// <summary>
		/// Path of the existing task file opened for editing. It comes from the model, from the
		/// last segment of OriginUrl, or from the finished download.
		/// </summary>
		public string LocalPath { get; set; }
		/// <summary>
		/// Each window gets a fresh Guid name, so saves never overwrite another file. For example,
		/// type 1 gives &lt;cache&gt;\TaskFile\&lt;guid&gt;.jgw.
		/// </summary>
		public string SaveLocalPath { get; set; }
		/// <summary>
		/// Set only when the upload completes.
		/// </summary>
		public string Url{ get; set; }
		public string ItemTitle{ get; set; }
		/// <summary>
		/// Copied from CheckLoginWrite only on the save path for types 1, 3 and 4. Type 2 leaves it
		/// unchanged.
		/// </summary>
		public bool IsValidate { get; set; }
		ProjectTaskModel _taskModel;
		private string _testTitle;
		private int _limitMin;
		private bool isChecked;
		private int _viewAnswer;
		/// <summary>
		/// Captured at save time. UpLoad reads the name, the redo flag and the time limit from it.
		/// </summary>
		public veldaza.CloudCude.Evaluate.PageViewModel pageViewModel = null;
		public veldaza.CloudCude.Evaluate.PageTrainingViewModel pageTrainingViewModel = null;
		/// <summary>
		/// Creates a new task. The title argument reaches only the type 2 page.
		/// </summary>
		public CreateTaskWindow(int _taskType,string title)
		{
			this._taskType = _taskType;
			InitializeComponent();
			this.DataContext =  new BaseWindowViewModel();

			// The folder must exist before a save writes to SaveLocalPath.
			if (!Directory.Exists(Globals.appCachePath + "\\TaskFile\\"))
			{
				Directory.CreateDirectory(Globals.appCachePath + "\\TaskFile\\");
			}
		   
			if (_taskType == 1)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgw";
				this.Title = "创建练习";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4882DA"));
			}
			else if (_taskType == 2)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgt";
				this.Title = "创建小组测评";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#39B19D"));
			}
			else if (_taskType == 3)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jge";
				this.Title = "创建课堂互动";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ECC81F"));
			}
			else if (_taskType == 4)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgs";
				this.Title = "创建测试";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E46C53"));
			}
			// New tasks open the page with a null file path, so the page starts empty.
			switch (this._taskType)
			{
				case 1:
				case 3:
				case 4:
					EvaluateMain page = new EvaluateMain(_taskType, null, null, 0, false, 0);
					frame.Navigate(page);
					break;
				case 2:
					PageTraining pageObject = new PageTraining(title, null);
					frame.Navigate(pageObject);
					break;
			}

		}
		/// <summary>
		/// Edit constructor. It navigates to no page itself, because DownLoadTaskFile shows the
		/// page once the file is local. Saving still writes a new Guid file rather than LocalPath.
		/// </summary>
		public CreateTaskWindow(ProjectTaskModel _taskModel)
		{
			this._taskModel = _taskModel;
			this._taskType=this._taskModel.TaskType;
			InitializeComponent();
			this.DataContext = new BaseWindowViewModel();
			if (!Directory.Exists(Globals.appCachePath + "\\TaskFile\\"))
			{
				Directory.CreateDirectory(Globals.appCachePath + "\\TaskFile\\");
			}
		   
			if (_taskType == 1)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgw";
				this.Title = "编辑练习";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4882DA"));
			}
			else if (_taskType == 2)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgt";
				this.Title = "编辑小组测评";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#39B19D"));
			}
			else if (_taskType == 3)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jge";
				this.Title = "编辑课堂互动";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ECC81F"));
			}
			else if (_taskType == 4)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgs";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E46C53"));
				this.Title = "编辑测试";
			}
			// LocalPath is set before the download because DownLoadTaskFile derives a path only
			// when this is empty.
			LocalPath = _taskModel.LocalPath;
			CheckLoginWrite.IsChecked =_taskModel.IsValidate;
			DownLoadTaskFile(_taskModel);
		}
		/// <summary>
		/// New-task constructor that forwards the test title, time limit, checkbox flag and answer
		/// setting to EvaluateMain. Type 2 ignores them and builds PageTraining(0).
		/// </summary>
		public CreateTaskWindow(int taskType, string testTitle, int limitMin, bool isChecked, int viewanswer)
		{
			this._taskType = taskType;
			this._testTitle = testTitle;
			this._limitMin = limitMin;
			this.isChecked = isChecked;
			this._viewAnswer = viewanswer;
			InitializeComponent();
			this.DataContext = new BaseWindowViewModel();
			if (!Directory.Exists(Globals.appCachePath + "\\TaskFile\\"))
			{
				Directory.CreateDirectory(Globals.appCachePath + "\\TaskFile\\");
			}

			if (_taskType == 1)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgw";
				this.Title = "创建练习";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4882DA"));
			}
			else if (_taskType == 2)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgt";
				this.Title = "创建小组测评";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#39B19D"));
			}
			else if (_taskType == 3)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jge";
				this.Title = "创建课堂互动";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ECC81F"));
			}
			else if (_taskType == 4)
			{
				SaveLocalPath = Globals.appCachePath + "\\TaskFile\\" + Guid.NewGuid() + ".jgs";
				this.Title = "创建测试";
				btnSave.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E46C53"));
			}
			switch (this._taskType)
			{
				case 1:
				case 3:
				case 4:
					EvaluateMain page = new EvaluateMain(taskType, null, _testTitle, _limitMin, isChecked, _viewAnswer);
					frame.Navigate(page);
					break;
				case 2:
					PageTraining pageObject = new PageTraining(0);
					frame.Navigate(pageObject);
					break;
			}
		}
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			//强制文本框失去焦点，以便保存更改的内容
			tbFouces.Focus();
			switch (this._taskType)
			{
				case 1:
				case 3:
				case 4:
					// Reads the title from the shared evaluateViewModel, not from the page object.
					// An empty title shows a message and nothing is saved.
					if (string.IsNullOrEmpty(veldaza.CloudCude.Evaluate.Globals.evaluateViewModel.pageViewModel.EName))
					{
						MessageBox.Show("请输入标题!");
					}
					else if (!veldaza.CloudCude.Evaluate.Globals.evaluateViewModel.TaskSave(SaveLocalPath))
					{
						// A failed TaskSave returns with nothing uploaded, so the window stays
						// open for another attempt.
						return;
					}
					else if (File.Exists(SaveLocalPath))
					 {
						pageViewModel = veldaza.CloudCude.Evaluate.Globals.evaluateViewModel.pageViewModel;
						// The shared stream is released and Globals.LocalPath cleared before
						// uploading, the same release that OnClosed performs.
						if (veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream != null)
						{
							veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Dispose();
							veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Close();
							veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream = null;
						}
						veldaza.CloudCude.Evaluate.Globals.LocalPath = "";
						UpLoad(SaveLocalPath);
						IsValidate = CheckLoginWrite.IsChecked.Value;
						ItemTitle = pageViewModel.EName;
					}
					break;
				// Type 2 follows the same steps, but uses the PageTrainingViewModel singleton and
				// CreateTaskSave.
				case 2:
					if (string.IsNullOrEmpty(veldaza.CloudCude.Evaluate.PageTrainingViewModel.Instance.Title))
					{
						MessageBox.Show("请输入标题!");
					}
					else if (!veldaza.CloudCude.Evaluate.PageTrainingViewModel.Instance.CreateTaskSave(SaveLocalPath))
					{
						return;
					}
					else if (File.Exists(SaveLocalPath))
					 {
						pageTrainingViewModel =veldaza.CloudCude.Evaluate.PageTrainingViewModel.Instance;
						if (veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream != null)
						{
							veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Dispose();
							veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Close();
							veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream = null;
						}
						veldaza.CloudCude.Evaluate.Globals.LocalPath = "";
						UpLoad(SaveLocalPath);
						ItemTitle= pageTrainingViewModel.Title;
					}
					break;
			}
		}
		/// <summary>
		/// 下载任务Jg文件
		/// </summary>
		/// <param name="taskModel"></param>
		private void DownLoadTaskFile(ProjectTaskModel taskModel)
		{
			try
			{
				// Takes the local name from the URL's last segment. For example, an OriginUrl
				// ending in "/files/b.jgw" gives <cache>\b.jgw. A URL ending in "/" gives an empty
				// name and returns with no page shown.
				if (string.IsNullOrEmpty(LocalPath))
				{
					string url = taskModel.OriginUrl;
					LocalPath = url.Substring(url.LastIndexOf("/") + 1);
					if (string.IsNullOrEmpty(LocalPath))
						return;
					LocalPath = Globals.appCachePath + "\\" + LocalPath;

				}

				// A cached copy is shown at once. Otherwise the file is downloaded, and the page
				// opens when the download finishes.
				if (File.Exists(LocalPath))
				{
					StarShow();
				}
				else
				{
					TransMissionInfo repModel = new TransMissionInfo()
					{
						Id = taskModel.Id,
						Name = taskModel.Name,
						Url = taskModel.OriginUrl,
						LocalPath = LocalPath,
					};
					
					// The handler is attached before Download so that the change of Status to
					// Complete is not missed.
					taskModel.DownloadModel = new DownloadModel<object>(repModel, 0);
					taskModel.DownloadModel.Status = DownloadStatus.Wait;
					taskModel.DownloadModel.PropertyChanged += DownModel_PropertyChanged;
					taskModel.DownloadModel.Download();
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one from a null OriginUrl, is logged and swallowed,
				// which leaves the window without a page.
				ILog log = LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);
			}
		}
		/// <summary>
		/// Reacts only when Status becomes Complete. Other statuses, including failures, leave the
		/// window without a page.
		/// </summary>
		void DownModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DownloadModel<Object> model = sender as DownloadModel<Object>;
			switch (e.PropertyName)
			{
				case "Status":
					if (model.Status == DownloadStatus.Complete)
					{
						// Uses the path reported by the download model, which is the file actually
						// written.
						LocalPath = model.LocalPath;
						StarShow();
					}

					break;
			}
		}
		private void StarShow()
		{
			// Runs the navigation on the UI thread, because this is reached from the download's
			// PropertyChanged handler as well as from the constructor.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				switch (_taskType)
				{
					case 1:
					case 3:
					case 4:
						EvaluateMain page = new EvaluateMain(_taskType, LocalPath, null, 0, false, 0);
						frame.Navigate(page);
						break;
					case 2:
						PageTraining pageObject = new PageTraining(LocalPath);
						frame.Navigate(pageObject);
						break;
				}
			}));


		}
		/// <summary>
		/// 上传文件保存到云平台
		/// </summary>
		/// <param name="localPath"></param>
		private void UpLoad(string localPath)
		{
			// Defaults are name empty, time limit 0 and redo allowed. Only types other than 2 read
			// the redo flag, and only type 4 reads a time limit.
			string name = string.Empty;
			int timeLimit = 0;
			bool isRedoAllowed = true;
			if (_taskType == 2)
			{
				name = pageTrainingViewModel.Title;
			}
			else
			{
				name = pageViewModel.EName;
				isRedoAllowed = pageViewModel.IsRedoAllowed;
			}


			if (_taskType == 4)
			{
				timeLimit = pageViewModel.TimeLimit;
			}

			// The MD5 of the saved file becomes the model's HashCode and names the cache file.
			// btnSave passes SaveLocalPath as localPath, so the hash and the upload refer to the
			// same file.
			string hash = Calnorex.BaiDuBCE.HashUtils.GetMD5HashFromFile(SaveLocalPath);
			var model = new UploadModel<object>(new TransMissionInfo
			{
				Id = 0,
				Name = name,
				LocalPath = localPath,
				LocalThumbnail = "",
				ResType = this.GetResType(localPath),
				IsPublic = false
			});
			model.HashCode = hash;
			model.CacheFilePath = Globals.appCachePath + "\\" + hash;
			// The handler is subscribed before Start, so the completion is always seen.
			model.OnComplate += UploadModel_OnComplate;
			model.Start(0);
		}
		private void UploadModel_OnComplate(object sender, EventArgs args)
		{
			UploadModel<object> model = sender as UploadModel<object>;
			Url = model.Url;
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				model.CubeResourceRecordModel.FileName = model.Name;
				model.CubeResourceRecordModel.FileType = model.FileType;
				model.CubeResourceRecordModel.Hash = model.HashCode;
				model.CubeResourceRecordModel.Size = model.Size;
				model.CubeResourceRecordModel.Url = model.Url;
				// Inserts the record through the InsertCubeResourceRecord command and keeps the
				// returned id on the record.
				model.CubeResourceRecordModel.Id = TerminalPool.Write<int>(TerminalPool.CommandList["InsertCubeResourceRecord"].SetValue(null, model.CubeResourceRecordModel));

				//复制文件
				string url = model.Url;
				// Copies the saved file into the cache under the uploaded URL's last segment. For
				// example, a URL ending in "/x/abc.jgw" gives <cache>\abc.jgw. An empty segment
				// returns before DialogResult, so the window stays open.
				string fileName = url.Substring(url.LastIndexOf("/") + 1);
				if (string.IsNullOrEmpty(fileName)) return;
				fileName = veldaza.DallaVel.WPF.Globals.appCachePath + "\\" + fileName;
				if (File.Exists(fileName))
				{
					File.Delete(fileName);
				}
				File.Copy(SaveLocalPath, fileName, true);

				// Setting DialogResult to true closes a window shown with ShowDialog, which then
				// runs OnClosed.
				this.DialogResult = true;
			}));
		}

		/// <summary>
		/// Matches the lowercased extension, dot included, against FileTypeList. For example,
		/// "f.JGW" looks up ".jgw". No match returns "other". A path without a dot throws in
		/// Substring, and that case is logged and returns "".
		/// </summary>
		private string GetResType(string path)
		{
			try
			{

				FileTypeInfo fileType = Globals.FileTypeList.Find(model => model.Extend == path.Substring(path.LastIndexOf(".")).ToLower());
				
				if (fileType == null)
				{
					return "other";
				}

				return fileType.ResType;
			}
			catch (Exception ex)
			{
				ILog log = LogManager.GetLogger("Error");
				log.Error(ex.Message, ex);

			}
			return "";
		}
			

		/// <summary>
		/// Also releases the shared stream when the window closes without saving.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			//离线锁定文件释放
			if (veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream != null)
			{
				veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Dispose();
				veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Close();
				veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream = null;
			}
			base.OnClosed(e);
		}
	   
	}
}
