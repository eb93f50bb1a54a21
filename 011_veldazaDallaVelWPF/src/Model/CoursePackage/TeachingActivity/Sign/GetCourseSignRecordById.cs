/*
 * Holds one sign-in session fetched by id: its name, time, class size and per-student records.
 * Each UserCourseSignRecord binds a current status and a popup listing the other statuses it can
 * switch to. Setting SignStatue closes the popup and rebuilds SignStatusList in place so the list
 * holds every SignStatue value except the current one. AttendanceRecord pairs a status with a
 * count.
 */
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign
{
    public class GetCourseSignRecordById
    {
        /// <summary>
        /// 主题
        /// </summary>
        public string SignName { get; set; }

        /// <summary>
        /// 班级人数
        /// </summary>
        public int CourseStudentCount { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime SignTime { get; set; }

        /// <summary>
        /// 记录
        /// </summary>
        public List<UserCourseSignRecord> CourseUserSignRecords { get; set; }


        public class UserCourseSignRecord : abstractBaseInfo
        {
            public int Id { get; set; }
            /// <summary>
            /// 学生名字
            /// </summary>
            public string UserName { get; set; }

            /// <summary>
            /// 学生id
            /// </summary>
            public long UserId { get; set; }

            public string UserImg { get; set; }

            /// <summary>
            /// 学号
            /// </summary>
            public string StudentNumber { get; set; }

            /// <summary>
            /// 签到打卡次数率
            /// </summary>
            public double AvgAttendanceRate { get; set; }

            /// <summary>
            /// 签到打卡状态
            /// </summary>
            private SignStatue _signStatue;

            public SignStatue SignStatue
            {
                get { return _signStatue; }
                set
                {
                    // The value is stored first because the loop below compares against
                    // _signStatue.
                    _signStatue = value;
                    // Closing the popup here means that picking a new status from the list also
                    // dismisses it.
                    IsPopopChecked = false;
                    // The same collection is cleared and refilled rather than replaced, so a bound
                    // list stays attached and receives the reset and add events. Until SignStatue
                    // is first assigned, the list is empty, even though the field already holds
                    // the enum's default value.
                    SignStatusList.Clear();
                    foreach (SignStatue signStatue in Enum.GetValues(typeof(SignStatue)))
                    {
                        // Every enum value equal to the current status is skipped. With N distinct
                        // values, the list ends up holding N − 1 of them.
                        if (signStatue == _signStatue)
                            continue;
                        SignStatusList.Add(signStatue);
                    }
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
                get { return _signStatusList; }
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

            /// <summary>
            /// Gives the enum member's name, or the plain number when the value matches no member.
            /// </summary>
            public string SignStatueS => this.SignStatue.ToString();

            public int Times { get; set; }
        }
    }
}
