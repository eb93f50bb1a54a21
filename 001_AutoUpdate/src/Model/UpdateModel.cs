/*
 * Holds the update settings for one application: plain auto-properties for its name, code and
 * version, and notifying properties for the force and all flags, the version bounds and several
 * lists of files and paths. Each notifying setter stores the new value and then passes an
 * expression naming that property to the inherited OnPropertyChanged.
 */
using System;
using System.Collections.Generic;

namespace AutoUpdate.Model
{
    public class UpdateModel : PropertyChangedBase
    {
        /// <summary>
        /// AppName, AppCode and Version are plain auto-properties, so setting them raises no change
        /// notification.
        /// </summary>
        public string AppName { get; set; }
        private string AppCode { get; set; }
        public string Version { get; set; }
        private bool isForce = false;
        public bool IsForce { get { return isForce; } set { isForce = value; this.OnPropertyChanged(() => IsForce); } }
        private bool isAll = false;
        public bool IsAll { get { return isAll; } set { isAll = value; this.OnPropertyChanged(() => IsAll); } }
        private string lastVersion;
        public string LastVersion { get { return lastVersion; } set { lastVersion = value; this.OnPropertyChanged(() => LastVersion); } }
        private string minVersion;
        public string MinVersion { get { return minVersion; } set { minVersion = value; this.OnPropertyChanged(() => MinVersion); } }
        private List<string> excludeVersions;
        /// <summary>
        /// Only assigning a new list notifies. Adding or removing items in the list already held
        /// goes through no setter, so it raises no notification.
        /// </summary>
        public List<string> ExcludeVersions { get { return excludeVersions; } set { excludeVersions = value; this.OnPropertyChanged(() => ExcludeVersions); } }
        private List<string> expiredFiles;
        public List<string> ExpiredFiles { get { return expiredFiles; } set { expiredFiles = value; this.OnPropertyChanged(() => ExpiredFiles); } }
        private List<string> updateFiles;
        public List<string> UpdateFiles { get { return updateFiles; } set { updateFiles = value; this.OnPropertyChanged(() => UpdateFiles); } }
        private List<string> uninstallPaths;
        public List<string> UninstallPaths { get { return uninstallPaths; } set { uninstallPaths = value; this.OnPropertyChanged(() => UninstallPaths); } }
    }
}
