/*
 * Runs the Unity training programs through the single Instance. StartUnity sets the run's state
 * and Launch starts the exe and shows the mask; OnReceived, on the socket's side, splits what
 * arrives into lines and Handle acts on each. A record opens on "Ready" and closes on "Finished",
 * and recordId lets steps through only in between; each new start overwrites the last run's state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using NLog;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.View;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// Starts the Unity training programs. While one runs, the main window shows its mask
    /// ("MagicControl" 93 when it starts, 94 once it has connected, 95 when it has ended).
    /// A program started for a task talks to the Unity socket (App.UnitySocket) in lines of JSON
    /// (UnitySocketFromTypeModel): it says "Ready" and is sent its task (UnitySocketToInitModel);
    /// in practice and exams each "Step" it sends becomes a step of the student's record and its
    /// "Finished" the record's totals (StudentCore's CreateStuRecord, CreateStuStep, SubStuRecord).
    /// </summary>
    public class UnitySocketCenter
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static UnitySocketCenter Instance { get; } = new UnitySocketCenter();

        private readonly StudentCore studentCore = new StudentCore();
        /// <summary>
        /// Holds text after the last newline until the rest of its line arrives.
        /// </summary>
        private readonly StringBuilder received = new StringBuilder();
        private SocketHelper socket;
        /// <summary>
        /// The context Launch was called on, used to post the 94 mask message back to it from the
        /// socket's thread.
        /// </summary>
        private SynchronizationContext ui;
        /// <summary>The task of the program started last; null for a tool started on its own.</summary>
        private UnitySocketToInitModel init;
        private bool keepRecord;
        /// <summary>
        /// recordId is 0 whenever no record is open, and Step and Finished are ignored then.
        /// </summary>
        private int virExecId, execType, taskType, recordId;

        /// <summary>Starts the training tool exe on its own, with no task.</summary>
        public void StartUnity(string exe)
        {
            // With no init, a "Ready" from this program only lifts the connecting mask; nothing is
            // sent or recorded.
            init = null;
            Launch(exe);
        }

        public void StartUnity(TaskItemModel task, UnityModeEnum mode)
        {
            // Tasks send "0" as their exam time; exams send their TimeLong.
            StartTask(task.UnityToolCode, task.UnityTaskCode, task.Id, task.TaskType, mode, "0");
        }

        public void StartUnity(TaskExamModel exam, UnityModeEnum mode)
        {
            StartTask(exam.TaskItem.UnityToolCode, exam.TaskItem.UnityTaskCode, exam.Id, exam.TaskType, mode, exam.TimeLong.ToString());
        }

        /// <summary>
        /// Starts the downloaded tool for one of its tasks. Practice and exams keep a record of
        /// the exercise (execType 1) or exam (2) with that id.
        /// </summary>
        private void StartTask(string toolCode, string taskCode, int execId, int type, UnityModeEnum mode, string examTime)
        {
            UserVbDes tool = TaskManager.Instance.GetCompletedUserVbDes().FirstOrDefault(x => x.vbCode == toolCode);
            // The tool must be among the completed downloads; otherwise the user is told, nothing
            // starts and no mask shows.
            if (tool == null)
            {
                JMessageBox.Show(true, "请先在教具商城下载此任务的教具。");
                return;
            }
            // Subscribes only when App.UnitySocket is set and differs from the one held, so
            // repeated starts on the same socket add no more handlers.
            if (socket != App.UnitySocket && App.UnitySocket != null)
            {
                socket = App.UnitySocket;
                socket.Received += OnReceived;
            }
            init = new UnitySocketToInitModel
            {
                ExamTime = examTime,
                Mode = ((int)mode).ToString(),
                TaskID = taskCode,
                UserID = Globals.LoginUser.UserId.ToString(),
                UserName = Globals.LoginUser.Name
            };
            // Teaching keeps no record; practice is exercise type 1 and exams type 2.
            keepRecord = mode != UnityModeEnum.Teaching;
            virExecId = execId;
            execType = mode == UnityModeEnum.Exam ? 2 : 1;
            taskType = type;
            // Reset so that, until the new program says Ready, no Step or Finished is written to
            // the last run's record.
            recordId = 0;
            // The exe is UserDataPath\Data\Download\TOOLCODE\NAME.exe, NAME being the download's
            // vbName.
            Launch(Path.Combine(Globals.UserDataPath + "\\Data\\Download\\", toolCode, tool.vbName + ".exe"));
        }

        private void Launch(string exe)
        {
            // Captured on the caller's thread because Handle runs on the socket's thread; if the
            // caller has no context it is null and Handle skips the 94 message.
            ui = SynchronizationContext.Current;
            Messenger.Default.Send(93, "MagicControl");
            try
            {
                Process process = Process.Start(exe);
                process.EnableRaisingEvents = true;
                // Exited is raised on another thread, so the 95 that lifts the mask is sent on the
                // UI thread.
                process.Exited += (s, e) => DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(95, "MagicControl"));
            }
            catch (Exception ex)
            {
                logger.Error("启动教具失败：" + exe + " " + ex.Message);
                // A failed start lifts the mask at once, since no Exited will follow.
                Messenger.Default.Send(95, "MagicControl");
            }
        }

        /// <summary>Takes the complete lines of what the program sent.</summary>
        private void OnReceived(Socket from, string text)
        {
            // The lock keeps the buffer and the handling of its lines in order if receives
            // overlap.
            lock (received)
            {
                received.Append(text);
                string all = received.ToString();
                // With buffer "{A}\n{B" the last newline is at index 3: "{A}" is handled and "{B"
                // stays for the next receive; with no newline nothing is handled yet.
                int end = all.LastIndexOf('\n');
                if (end < 0)
                    return;
                received.Remove(0, end + 1);
                foreach (string line in all.Substring(0, end).Split('\n').Where(l => l.Trim().Length > 0))
                {
                    try
                    {
                        // Each line is one JSON message; a bad line is logged and the remaining
                        // lines still run.
                        Handle(JsonConvert.DeserializeObject<UnitySocketFromTypeModel>(line));
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Unity消息处理失败：" + line + " " + ex.Message);
                    }
                }
            }
        }

        private static T Detail<T>(UnitySocketFromTypeModel message)
        {
            // Detail arrives untyped, so it is turned to text and parsed again as T.
            return JsonConvert.DeserializeObject<T>(message.Detail.ToString());
        }

        private void Handle(UnitySocketFromTypeModel message)
        {
            switch (message.MessageType)
            {
                case "Ready":
                    if (ui != null)
                        ui.Post(m => Messenger.Default.Send(94, "MagicControl"), null);
                    if (init == null)
                        return;
                    // The record is made before the task goes out, so recordId is set before the
                    // program can send its first Step.
                    if (keepRecord)
                        recordId = Convert.ToInt32(studentCore.CreateStuRecord(virExecId, execType));
                    // The trailing newline ends the message, as in what the program sends.
                    socket.Send(JsonConvert.SerializeObject(init) + "\n");
                    break;
                case "Step":
                    if (recordId == 0)
                        return;
                    UnitySocketStepModel step = Detail<UnitySocketStepModel>(message);
                    // ErrorInfo goes as JSON text, and every step carries the task type kept at
                    // start.
                    studentCore.CreateStuStep(new CreateStuStep_StuPost
                    {
                        RecordId = recordId,
                        Step = new CreateStuStep_StuItem
                        {
                            DataRecord = step.DataRecord,
                            Description = step.Description,
                            ErrorInfo = JsonConvert.SerializeObject(step.ErrorInfo),
                            FullScore = step.FullScore,
                            IsStandard = step.IsStandard,
                            OperateTime = step.OperateTime,
                            OperationStandard = step.OperationStandard,
                            Score = step.Score,
                            StepInfo = step.StepInfo,
                            TaskType = taskType,
                            ToolAngleSet = step.ToolAngleSet,
                            ToolUse = step.ToolUse,
                            ToolValueSet = step.ToolValueSet,
                            WorkingOrder = step.WorkingOrder
                        }
                    });
                    break;
                case "Finished":
                    if (recordId == 0)
                        return;
                    UnitySocketFinishedModel finished = Detail<UnitySocketFinishedModel>(message);
                    // RadarMap is sent as is when it is already a string and serialized to JSON
                    // otherwise.
                    studentCore.SubStuRecord(new SubStuRecord_StuPost
                    {
                        Id = recordId,
                        ComplianceRate = Convert.ToDouble(finished.ComplianceRate),
                        MissionType = finished.MissionType,
                        NormalTime = finished.NormalTime,
                        OperateTime = Convert.ToInt32(finished.OperateTime),
                        OperateType = finished.OperateType,
                        RadarMap = finished.RadarMap as string ?? JsonConvert.SerializeObject(finished.RadarMap),
                        TotalScore = finished.TotalScore,
                        TotalTime = finished.TotalTime,
                        TrainingType = finished.TrainingType
                    });
                    // Closes the record so any later message of this run writes nothing.
                    recordId = 0;
                    break;
            }
        }
    }
}
