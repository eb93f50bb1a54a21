/*
 * Shows one task result passed in from a result list: a breadcrumb and a five-axis radar chart
 * with the average score. The constructor flag decides which list the back and breadcrumb commands
 * return to, exam or test, by sending 1 on the matching token. Each ResultCourseModel that arrives
 * on StuControlCollection rebuilds the breadcrumb and then the chart data. Once the chart item is
 * ready, a RadarChartLoaded message is sent.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.Controls;
using veldaza.DallaVel.TrainingCenter.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 学员的考核成绩分析
    /// </summary>
    public class StuCollectionTaskViewModel : ViewModelBase
    {
        Logger logger = LogManager.GetCurrentClassLogger();
        ResultCore core = new ResultCore();
        bool isExam=false;

        public StuCollectionTaskViewModel(bool isExam)
        {
            this.isExam = isExam;
            Messenger.Default.Register<ResultCourseModel>
            (
                 this,
                 "StuControlCollection",
                 StuControlCollection
            );
        }
        ObservableCollection<Navigation> navigations = new ObservableCollection<Navigation>();
        public ObservableCollection<Navigation> Navigations
        {
            get { return navigations; }
            set
            {
                navigations = value;
                RaisePropertyChanged(() => Navigations);
            }
        }
        /// <summary>
        /// Sets the third breadcrumb level. With three entries it renames the last one, with any
        /// other nonzero count it appends a level-3 Argument entry, and with none it does nothing.
        /// </summary>
        void ArgumentControl(string obj)
        {
            if (Navigations == null || Navigations.Count == 0) return;
            if (Navigations.Count == 3)
                Navigations[2].Name = obj;
            else
                Navigations.Add(new Navigation { Level = 3, Code = "Argument", Name = obj });
        }
        /// <summary>
        /// 练习考核分析
        /// 显示平均分+雷达图(五项数据显示平均分,5C分析成绩原始数据,取最近8次成绩显示)
        /// </summary>
        /// <param name="obj"></param>
        void StuControlCollection(ResultCourseModel obj)
        {
            // The breadcrumb is rebuilt from scratch each time. The course comes from the
            // logged-in user, and the task is labelled with its name plus the date in brackets.
            Navigations.Clear();
            Navigations.Add(new Navigation { Level = 1, Code=Globals.LoginUser.CourseId.ToString(), Name = Globals.LoginUser.CourseName });
            // TaskDate arrives as text, so it is parsed with Convert.ToDateTime before being
            // reformatted.
            string t1 = obj.TaskName + "[" + Convert.ToDateTime(obj.TaskDate).ToString("yyyy/MM/dd") + "]";
            Navigation nv2 = new Navigation { Level = 2, Code = obj.TaskId.ToString(), Name = t1 };
            Navigations.Add(nv2);

            InitChartRadarData(obj);
        }

        RelayCommand _goBackCommand;
        public RelayCommand GoBackCommand
        {
            get
            {
                return _goBackCommand ?? new RelayCommand(() =>
                {
                    // The exam list sends 2 on StuChoiceExamCollection to open this view; this
                    // command sends 1 on the exam or test token.
                    if (isExam)
                        Messenger.Default.Send<int>(1, "StuChoiceExamCollection");
                    else
                        Messenger.Default.Send<int>(1, "StuChoiceTestCollection");
                });
            }
            set { _goBackCommand = value; }
        }

        RelayCommand<Navigation> _navigationButtonCommand;
        /// <summary>
        /// 面包屑中的按钮事件
        /// </summary>
        public RelayCommand<Navigation> NavigationButtonCommand
        {
            get
            {
                return _navigationButtonCommand ?? new RelayCommand<Navigation>(
                    p =>
                    {
                        // Only the level-1 course entry navigates; the task and argument entries
                        // do nothing when clicked.
                        if (p.Level == 1)
                        {
                            if (isExam)
                                Messenger.Default.Send<int>(1, "StuChoiceExamCollection");
                            else
                                Messenger.Default.Send<int>(1, "StuChoiceTestCollection");
                        }

                    });
            }
            set { _navigationButtonCommand = value; }
        }

        List<ArgumentModel> argModelList;
        public List<ArgumentModel> ArgModelList
        {
            get { return argModelList; }
            set
            {
                argModelList = value;
                RaisePropertyChanged(() => ArgModelList);
            }
        }
        
        double avgScore;
        public double AvgScore
        {
            get
            {
                return avgScore;
            }
            set
            {
                avgScore = value;
                RaisePropertyChanged(() => AvgScore);
            }
        }
        List<ChartItem> chartItems;
        public List<ChartItem> ChartItems
        {
            get
            {
                return chartItems;
            }
            set
            {
                chartItems = value;
                RaisePropertyChanged(() => ChartItems);
            }

        }
        /// <summary>
        /// 显示雷达图
        /// </summary>
        void InitChartRadarData(ResultCourseModel model)
        {
            // The five names are in the same order as the five radar values added below, so each
            // label pairs with the value at the same index.
            ArgModelList = new List<ArgumentModel>();
            ArgModelList.Add(new ArgumentModel { Name = "工具使用" });
            ArgModelList.Add(new ArgumentModel { Name = "作业流程" });
            ArgModelList.Add(new ArgumentModel { Name = "操作规范" });
            ArgModelList.Add(new ArgumentModel { Name = "安全规范" });
            ArgModelList.Add(new ArgumentModel { Name = "时间控制" });

            // ChartItems is replaced before the try. When RadarMap is null, the chart ends up
            // empty and no RadarChartLoaded message is sent.
            ChartItems = new List<ChartItem>();
            // Convert.ToInt32 is applied before storing, so AvgScore carries a whole number even
            // though it is a double.
            AvgScore = Convert.ToInt32(model.AgvScore);
            try
            {
                if (model.RadarMap == null) return;
                // Radar values are scaled by 100, so a stored 0.75 appears as 75 on the chart.
                double d1 = model.RadarMap.ToolUse.RadarValue * 100;
                double d2 = model.RadarMap.OperatingProcess.RadarValue * 100;
                double d3 = model.RadarMap.OperationSpecification.RadarValue * 100;
                double d4 = model.RadarMap.SafetySpecification.RadarValue * 100;
                double d5 = model.RadarMap.TimeControl.RadarValue * 100;

                ChartItems.Add(
                new ChartItem
                {
                    Color = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFromString("#77DDDD")),
                    Name = Globals.LoginUser.Name,
                    Visibility = System.Windows.Visibility.Visible,
                    DataList = new List<ChartData>
                        {
                            new ChartData { Data = d1},
                            new ChartData { Data = d2},
                            new ChartData { Data = d3},
                            new ChartData { Data = d4},
                            new ChartData { Data = d5}
                        }
                }
            );

                // Sent only after ChartItems holds the student's series, with this view model as
                // the message body.
                Messenger.Default.Send<object>(this, "RadarChartLoaded");

            }
            catch (Exception)
            {

            }



        }

    }

}
