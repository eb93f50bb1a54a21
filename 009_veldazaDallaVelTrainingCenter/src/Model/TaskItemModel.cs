/*
 * Models a task item for WPF binding. Most properties write a backing field and raise MvvmLight's
 * property-changed event, while ItemHeight, PointType and RoleType are plain auto-properties with
 * no notification. Setting Status also derives a display label into StatusValue, so a bound view
 * gets two notifications: one for the code and one for the label.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// Task实体
    /// </summary>
    public class TaskItemModel : ObservableObject
    {

		#region 构造函数

		/// <summary>
		/// Sets nothing, so every field starts at its default: Status is 0, but StatusValue is null
		/// rather than the label for 0 until Status is first assigned.
		/// </summary>
		public TaskItemModel()
		{

		}

		#endregion

		#region 属性

		#region CreationTime

		private string creationTime;

		/// <summary>
		/// 创建时间
		/// </summary>
		public string CreationTime
		{
			get
			{
				return creationTime;
			}
			set
			{
				creationTime = value;
				RaisePropertyChanged(() => CreationTime);
			}
		}

		#endregion

		#region Id

		private int id;

		/// <summary>
		/// 任务ID
		/// </summary>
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

		#endregion

		#region Image

		private BitmapImage image;

		/// <summary>
		/// 任务图片
		/// </summary>
		public BitmapImage Image
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
				RaisePropertyChanged(() => Image);
			}
		}

		#endregion

		#region IsChecked

		private bool isChecked;

		/// <summary>
		/// 是否选中
		/// </summary>
		public bool IsChecked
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

		#endregion

		#region ItemHeight

		/// <summary>
		/// ItemHeight
		/// </summary>
		public int ItemHeight
		{
			get;
			set;
		}

		#endregion

		#region PointType

		/// <summary>
		/// 标准或重点
		/// </summary>
		public int PointType
		{
			get;
			set;
		}

		#endregion

		#region RoleType

		/// <summary>
		/// 角色类型（2-教师任务，3-学生任务）
		/// </summary>
		public int RoleType
		{
			get;
			set;
		}

		#endregion

		#region Status

		private int status;

		/// <summary>
		/// 状态（0-未发布、1-进行中、2-已结束）
		/// </summary>
		public int Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
				RaisePropertyChanged(() => Status);

				// Reads back through the getter, which returns the value just stored. Example:
				// Status = 1 sets StatusValue to the in-progress label, while Status = 5 falls to
				// default and gets the unknown label.
				switch (Status)
				{
					case 0:
						StatusValue = "未发布";
						break;
					case 1:
						StatusValue = "进行中";
						break;
					case 2:
						StatusValue = "已结束";
						break;
					default:
						StatusValue = "未知";
						break;
				}
			}
		}

		#endregion

		#region StatusValue

		private string statusValue;

		/// <summary>
		/// 任务状态值
		/// </summary>
		public string StatusValue
		{
			get
			{
				return statusValue;
			}
			// The public setter lets callers overwrite the label directly; the next Status
			// assignment replaces it again.
			set
			{
				statusValue = value;
				RaisePropertyChanged(() => StatusValue);
			}
		}

		#endregion

		#region TaskType

		private int taskType;

		/// <summary>
		/// 任务类型
		/// </summary>
		public int TaskType
		{
			get
			{
				return taskType;
			}
			set
			{
				taskType = value;
				RaisePropertyChanged(() => TaskType);
			}
		}

		#endregion

		#region Title

		/// <summary>
		/// 任务名称
		/// </summary>
		public string Title
		{
			// Backed by the title field declared at the end of the class rather than beside the
			// property.
			get
			{
				return title;
			}
			set
			{
				title = value;
				RaisePropertyChanged(() => Title);
			}
		}

		#endregion

		#region UnityTaskCode

		private string unityTaskCode;

		/// <summary>
		/// Unity任务Code
		/// </summary>
		public string UnityTaskCode
		{
			get
			{
				return unityTaskCode;
			}
			set
			{
				unityTaskCode = value;
				RaisePropertyChanged(() => UnityTaskCode);
			}
		}

		#endregion

		#region UnityToolCode

		private string unityToolCode;

		/// <summary>
		/// Unity工具Code
		/// </summary>
		public string UnityToolCode
		{
			get
			{
				return unityToolCode;
			}
			set
			{
				unityToolCode = value;
				RaisePropertyChanged(() => UnityToolCode);
			}
		}

		#endregion

		#endregion

		#region 私有字段

		string title;

		#endregion
	}
}
