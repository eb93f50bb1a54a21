using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Cache
{
    /// <summary>What the score windows read from the server once per run and then reuse.</summary>
    public static class DataCache
    {
        /// <summary>The teacher's comment templates for training reports; null until first read.</summary>
        public static List<string> PTTaskCommentTempList { get; set; }
    }
}
