using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using AutoUpdate.Model;
using AutoUpdate.Util;

namespace AutoUpdate
{
    /// <summary>
    /// AutoUpdate.exe NAME.exe: started by the app NAME.exe of the same folder when its update
    /// check finds an update. Asks the user, writes the new files, then starts the app again.
    /// The update service is the Url setting of the app's own config.
    /// </summary>
    public static class App
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string appPath = Path.Combine(dir, args[0]);
            string appName = Path.GetFileNameWithoutExtension(appPath);
            try
            {
                string serverUrl = ConfigurationManager.OpenExeConfiguration(appPath).AppSettings.Settings["Url"].Value;
                UpdateModel model = UpdateService.Check(serverUrl, appName, AssemblyName.GetAssemblyName(appPath).Version);
                if (model != null)
                {
                    LogUtil.LogInfo($"{appName} {model.Version} 可更新至 {model.LastVersion}");
                    var box = new MessageBoxView();
                    box.gridContent.Children.Add(new TextBlock { Text = $"{model.AppName} 有新版本 {model.LastVersion}，是否现在更新？", TextWrapping = TextWrapping.Wrap });
                    box.ShowDialog();
                    if (box.Result != MessageBoxResult.OK)
                    {
                        // Without the update the app would ask again at once: it stays closed.
                        LogUtil.LogInfo("用户取消更新");
                        return;
                    }
                    UpdateService.Apply(serverUrl, appName, model, dir);
                    LogUtil.LogInfo("更新完成");
                }
                Process.Start(appPath);
            }
            catch (Exception ex)
            {
                LogUtil.LogError("更新失败：" + ex.Message);
                MessageBox.Show("更新失败：" + ex.Message);
            }
        }
    }
}
