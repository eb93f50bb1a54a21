/*
 * Holds a course's attendance summary: an average attendance rate and per-student sign-in records,
 * with AttendanceRecord pairing a status with a count. Each student record binds a current status
 * and a popup of alternative statuses. Here the alternatives are computed in the SignStatusList
 * getter on every read, and the SignStatue setter only closes the popup and raises notifications
 * so bindings read the list again.
 */
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign
{
    public class GetCourseSignRecords : abstractBaseInfo
    {
        /// <summary>
        /// 签到打卡次数率
        /// </summary>
        public double AvgAttendanceRate { get; set; }

        public List<UserCourseSignRecord> UserCourseSignRecords { get; set; }


        public class UserCourseSignRecord : abstractBaseInfo
        {
            /// <summary>
            /// 学生名字
            /// </summary>
            public string UserName { get; set; }
            /// <summary>
            /// 学生id
            /// </summary>
            public long UserId { get; set; }

            /// <summary>
            /// 学号
            /// </summary>
            public string StudentNumber { get; set; }

            /// <summary>
            /// 签到打卡状态
            /// </summary>
            private SignStatue _signStatue;

            public SignStatue SignStatue
            {
                get { return _signStatue; }
                set
                {
                    _signStatue = value;
                    IsPopopChecked = false;
                    // Raising SignStatusList makes bindings re-read the getter, which rebuilds the
                    // list without the new status. SignStatue is raised afterwards.
                    NotifyPropertyChanged("SignStatusList");
                    NotifyPropertyChanged("SignStatue");
                }
            }


            /// <summary>
            /// 签到打卡状态
            /// </summary>
            private ObservableCollection<SignStatue> _signStatusList = new ObservableCollection<SignStatue>();

            /// <summary>
            /// 签到打卡状态
            /// </summary>
            public ObservableCollection<SignStatue> SignStatusList
            {
                get
                {
                    // Each read clears and refills the same collection from the current status, so
                    // the list always leaves out whatever status is set at the time. Any
                    // collection assigned through the setter is cleared and refilled the next time
                    // it is read. Clearing raises a reset event on the collection.
                    _signStatusList.Clear();
                    foreach (SignStatue signStatue in Enum.GetValues(typeof(SignStatue)))
                    {
                        if (signStatue == _signStatue)
                            continue;
                        _signStatusList.Add(signStatue);
                    }
                    return _signStatusList;
                }
                set
                {
                    _signStatusList = value;
                    NotifyPropertyChanged("SignStatusList");
                }
            }
            /// <summary>
            ///  弹出是否选中状态
            /// </summary>
            private bool _isPopopChecked = false;

            /// <summary>
            /// 弹出是否选中状态
            /// </summary>
            public bool IsPopopChecked
            {
                get { return _isPopopChecked; }
                set
                {
                    _isPopopChecked = value;
                    NotifyPropertyChanged("IsPopopChecked");
                }
            }

        }

        /// <summary>
        /// 历史签到记录
        /// </summary>
        public class AttendanceRecord
        {
            public SignStatue SignStatue { get; set; }

            public string SignStatueS => this.SignStatue.ToString();

            public int Times { get; set; }

        }
    }
}
