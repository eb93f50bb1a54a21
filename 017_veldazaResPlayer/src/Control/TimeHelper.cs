using System;

namespace veldaza.Utility.Control
{
    public static class TimeHelper
    {
        /// <summary>
        /// The time now as digits from the year down (yyyyMMddHHmmss) cut to length: 8 gives the date.
        /// Stamps of one length sort as their times do.
        /// </summary>
        public static string GetTimeStamp(int length)
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss").Substring(0, length);
        }
    }
}
