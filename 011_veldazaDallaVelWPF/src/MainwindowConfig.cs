/*
 * Serializable holder for the main window's cache resource folder; Globals.GetConfig fills
 * CacheResource from LocalFilePath when loading returns none.
 */
using System;

namespace veldaza.DallaVel.WPF
{
    [Serializable]
    public class MainwindowConfig
    {
        private string _CacheResource;
        public string CacheResource
        {
            get
            {
                return _CacheResource;
            }
            set
            {
                _CacheResource = value;
            }
        }
    }
}
