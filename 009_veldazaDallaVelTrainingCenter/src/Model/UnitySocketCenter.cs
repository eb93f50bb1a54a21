using System;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using NLog;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// Starts the Unity training programs. While one runs, the main window shows its mask
    /// ("MagicControl" 93 when it starts, 95 when it has ended).
    /// </summary>
    public class UnitySocketCenter
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static UnitySocketCenter Instance { get; } = new UnitySocketCenter();

        /// <summary>Starts the training tool exe on its own, with no task.</summary>
        public void StartUnity(string exe)
        {
            Messenger.Default.Send(93, "MagicControl");
            try
            {
                Process process = Process.Start(exe);
                process.EnableRaisingEvents = true;
                process.Exited += (s, e) => DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(95, "MagicControl"));
            }
            catch (Exception ex)
            {
                logger.Error("启动教具失败：" + exe + " " + ex.Message);
                Messenger.Default.Send(95, "MagicControl");
            }
        }
    }
}
