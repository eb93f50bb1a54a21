using System;
using System.IO;
using System.Net;
using System.Text;
using AutoUpdate.Model;
using Newtonsoft.Json;

namespace AutoUpdate.Util
{
    /// <summary>
    /// The update information of an app and its files, from the platform's update service at
    /// serverUrl (the app's Url setting): api/AutoUpdate/GetUpdate lists the newest version and
    /// its files, api/AutoUpdate/GetUpdateFile gives one file as Base64.
    /// </summary>
    public static class UpdateService
    {
        /// <summary>
        /// The update due for appName at version, or null when the app is at LastVersion or later
        /// or the service knows no update for it.
        /// </summary>
        public static UpdateModel Check(string serverUrl, string appName, Version version)
        {
            UpdateModel model = JsonConvert.DeserializeObject<UpdateModel>(Get(serverUrl + "api/AutoUpdate/GetUpdate?appName=" + Uri.EscapeDataString(appName)));
            if (model == null || version >= Version.Parse(model.LastVersion))
                return null;
            model.Version = version.ToString();
            return model;
        }

        /// <summary>
        /// Writes the UpdateFiles of the update into dir and deletes its ExpiredFiles. The
        /// updater's own files (AutoUpdate.*) are in use while it runs: they are written beside
        /// as NAME.new, and the app moves them in place at its next start (UpdateSelf).
        /// </summary>
        public static void Apply(string serverUrl, string appName, UpdateModel model, string dir)
        {
            foreach (string file in model.UpdateFiles ?? new System.Collections.Generic.List<string>())
            {
                string text = Get(serverUrl + "api/AutoUpdate/GetUpdateFile?appName=" + Uri.EscapeDataString(appName) + "&file=" + Uri.EscapeDataString(file));
                string path = Path.Combine(dir, file);
                if (Path.GetFileName(file).StartsWith("AutoUpdate.", StringComparison.OrdinalIgnoreCase))
                    path += ".new";
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, Convert.FromBase64String(JsonConvert.DeserializeObject<string>(text)));
                LogUtil.LogInfo("更新文件：" + file);
            }
            foreach (string file in model.ExpiredFiles ?? new System.Collections.Generic.List<string>())
            {
                File.Delete(Path.Combine(dir, file));
                LogUtil.LogInfo("删除文件：" + file);
            }
        }

        private static string Get(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }
    }
}
