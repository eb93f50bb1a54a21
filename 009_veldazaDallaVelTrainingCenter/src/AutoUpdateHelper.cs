using System;
using System.IO;
using System.Reflection;
using AutoUpdate.Model;
using AutoUpdate.Util;
using NLog;
using veldaza.DallaVel.Core;

namespace veldaza.DallaVel.TrainingCenter
{
    /// <summary>
    /// The start's update check against the update service at the Url setting; the update itself
    /// is done by AutoUpdate.exe of the same folder.
    /// </summary>
    public class AutoUpdateHelper
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static AutoUpdateHelper Instance { get; } = new AutoUpdateHelper();

        private readonly string dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Puts in place the updater's own new files, which AutoUpdate.exe could not replace
        /// while it ran and left beside as NAME.new.
        /// </summary>
        public void UpdateSelf()
        {
            foreach (string file in Directory.GetFiles(dir, "AutoUpdate.*.new"))
            {
                string target = file.Substring(0, file.Length - ".new".Length);
                File.Delete(target);
                File.Move(file, target);
                logger.Info("更新程序已更新：" + Path.GetFileName(target));
            }
        }

        /// <summary>
        /// The update due for the app unique (its exe name without ".exe") at the version of its
        /// exe, or null when none is due or the service can't be reached.
        /// </summary>
        public UpdateModel Check(string unique)
        {
            try
            {
                return UpdateService.Check(Globals.Url, unique, AssemblyName.GetAssemblyName(Path.Combine(dir, unique + ".exe")).Version);
            }
            catch (Exception ex)
            {
                logger.Error("检查更新失败：" + ex.Message);
                return null;
            }
        }
    }
}
