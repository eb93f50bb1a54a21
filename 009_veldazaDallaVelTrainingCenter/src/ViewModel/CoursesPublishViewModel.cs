/*
 * Builds a two-level checklist of diagnosis points for one downloaded task and publishes the
 * checked entries as an exercise. The constructor calls InitData, which reads TaskSetting.xml and
 * picks a point type. GetFaultItems then fills FaultItemModel with one group node per member and
 * one leaf node per item. ComfirmCommand collects the checked leaves into a JSON list and sends
 * them through TaskCore.CreateVirToolExercise, marking the task's Status as 1 on success. Cancel,
 * reset and a successful publish each set IsEnabled to false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class CoursesPublishViewModel : ViewModelBase
    {
        private RelayCommand _cancelCommand, _comfirmCommand, _resetCommand;
        /// <summary>
        /// Root of the checklist tree: its Items are the group nodes, and each group's Items are
        /// the leaves that can be checked and published.
        /// </summary>
        private FaultItemModel faultItemModel = new FaultItemModel();
        private TaskItemModel taskItem;
        /// <summary>
        /// Starts true; every command that finishes its work sets it to false, and nothing here
        /// sets it back.
        /// </summary>
        private bool isEnabled = true;
        private Logger logger = LogManager.GetCurrentClassLogger();
        private Visibility itemVisibility;
        public CoursesPublishViewModel(TaskItemModel taskItem)
        {
            this.taskItem = taskItem;

            InitData();
        }
        public FaultItemModel FaultItemModel
        {
            get { return faultItemModel; }
            set
            {
                faultItemModel = value;
                this.RaisePropertyChanged(() => FaultItemModel);
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }
        public Visibility ItemVisibility
        {
            get { return itemVisibility; }
            set
            {
                itemVisibility = value;
                this.RaisePropertyChanged(() => ItemVisibility);
            }
        }

        /// <summary>
        /// Reuses the existing root when there is one, so a repeated call replaces the groups
        /// instead of appending to them. Type is stamped only on the leaves, not on the groups. An
        /// exception is logged and swallowed, keeping whatever groups were added before it.
        /// </summary>
        private void GetFaultItems(List<Member> members,int type)
        {
            if (this.FaultItemModel == null)
            {
                this.FaultItemModel = new FaultItemModel();
            }
            if (this.FaultItemModel.Items != null)
            {
                this.FaultItemModel.Items.Clear();
            }
            else
            {
                this.FaultItemModel.Items = new List<FaultItemModel>();
            }
            try
            {
                foreach (Member member in members)
                {


                    FaultItemModel faultItemModel = new FaultItemModel();
                    faultItemModel.FaultName = member.name;
                    faultItemModel.FaultCode = member.code;
                    faultItemModel.IsChecked = false;
                    faultItemModel.Items = new List<FaultItemModel>();
                    // Groups point to the root and leaves point to their group, so any node can
                    // walk back up the tree.
                    faultItemModel.Parent = this.FaultItemModel;


                    foreach (Item cb in member.Items)
                    {
                        FaultItemModel faultItemModel1 = new FaultItemModel();
                        faultItemModel1.FaultName = cb.name;
                        faultItemModel1.FaultCode = cb.code;
                        faultItemModel1.IsChecked = false;
                        faultItemModel1.Parent = faultItemModel;
                        faultItemModel1.FaultType = type;
                        faultItemModel.Items.Add(faultItemModel1);
                    }
                    // Height grows with the number of leaves; for example, a member with 3 items
                    // gets 60 + 32 * 3 = 156.
                    faultItemModel.ItemHeight = 60 + 32 * member.Items.Count;
                    this.FaultItemModel.Items.Add(faultItemModel);
                }
            }
            catch (Exception ex)
            {
                logger.Error("界面加载诊断数据异常：" + ex.Message);

            }
        }
        private void InitData()
        {
            // Path is the user data folder plus Data\Download\ plus the tool code. Only the first
            // subdirectory that GetDirectories returns is searched, and First requires at least
            // one to exist.
            DirectoryInfo dInfo = new DirectoryInfo(Globals.UserDataPath + "\\Data\\Download\\" + taskItem.UnityToolCode);
            var taskSettingPath = dInfo.GetDirectories().First().FullName + "\\TaskSetting.xml";
            // If the settings file is absent, a message is shown and the method returns before any
            // group is built.
            if (!File.Exists(taskSettingPath))
            {
                JMessageBox.Show(false, "教具异常，请卸载后重新下载使用。");
                return;
            }
            RealiaTaskXml realiaTaskXml = new RealiaTaskXml(taskSettingPath);
            // A point type of 1 means faults and is passed on as type 1. Every other value becomes
            // type 2. Both branches read the same DiagnosisPoints list; only the stamped type
            // differs.
            if(realiaTaskXml.DiagnosisPointType()==1)//故障
            {
                var faultItems = realiaTaskXml.DiagnosisPoints(taskItem.UnityTaskCode);
                this.GetFaultItems(faultItems,1);
            }
            else
            {
                var checkItems = realiaTaskXml.DiagnosisPoints(taskItem.UnityTaskCode);
                this.GetFaultItems(checkItems, 2);
            }
            
        }
        /// <summary>
        /// While the backing field is null, each read returns a new command. Once a command is
        /// assigned through the setter, that instance is returned instead.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        IsEnabled = false;
                    });
                }
                else
                {
                     return _cancelCommand;
                }
            }
            set { _cancelCommand = value; }
        }
        public RelayCommand ComfirmCommand
        {
            get
            {
                if (_comfirmCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        try
                        {
                            // Publishing is blocked unless at least one leaf is checked. All is
                            // also true for an empty sequence, so a tree with no leaves is blocked
                            // the same way.
                            if (this.FaultItemModel.Items.SelectMany(x => x.Items).All(x => x.IsChecked == false))
                            {
                                JMessageBox.Show(false, "请选择故障点，再发布");
                                return;
                            }
                            TaskCore taskCore = new TaskCore();
                            CreateVirToolExerciseParam param = new CreateVirToolExerciseParam();
                            param.VirToolTaskId = taskItem.Id;
                            param.TaskType = taskItem.TaskType;
                            List<TaskDetail> taskDetail = new List<TaskDetail>();
                            // Details are added in group order and then leaf order, keeping only
                            // the checked leaves.
                            foreach (var item1 in this.FaultItemModel.Items)
                            {
                                foreach (var item in item1.Items)
                                {
                                    if (item.IsChecked)
                                    {
                                        taskDetail.Add(new TaskDetail() { Code = item.FaultCode, Name = item.FaultName });
                                    }
                                }
                            }
                            // Sent as a JSON array of objects with Code and Name, for example
                            // [{"Code":"a","Name":"b"}] for one checked leaf.
                            param.DetailContent = JsonConvert.SerializeObject(taskDetail);
                            bool flag = taskCore.CreateVirToolExercise(param);
                            if (flag)
                            {
                                // The local task is marked as published only after the call
                                // reports success. On failure the tree and IsEnabled stay as they
                                // are, so the user can try again.
                                taskItem.Status = 1;
                                IsEnabled = false;
                            }
                            else
                            {
                                JMessageBox.Show(true, "练习发布失败。");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception thrown while building or sending the request is logged
                            // and reported with the same message as a failed call.
                            logger.Error("发布练习异常：" + ex.Message);
                            JMessageBox.Show(true, "练习发布失败。");
                        }
                    });
                }
                else
                {
                    return _comfirmCommand;
                }
            }
            set { _comfirmCommand = value; }
        }
        /// <summary>
        /// Like CancelCommand, this only sets IsEnabled to false; the checked state of the tree is
        /// left unchanged.
        /// </summary>
        public RelayCommand ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        IsEnabled = false;

                    });
                }
                else
                {
                    return _resetCommand;
                }
            }
            set { _resetCommand = value; }
        }
    }
}
