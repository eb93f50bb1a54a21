/*
 * A named notification with its payload kept as a string.
 */
using System;

namespace veldaza.DallaVel.WPF.Model.Notify
{
    public class NotifyModel
    {
        public String Name { get; set; }
        public string Data { get; set; }
    }
}
