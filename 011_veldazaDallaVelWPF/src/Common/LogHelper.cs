/*
 * Writes errors to the log4net logger named "Error", the same logger the other helpers use. The
 * Exception overload records the message together with the exception.
 */
using System;
using log4net;

namespace veldaza.DallaVel.WPF.Common
{
    public class LogHelper
    {
        public static void Error(Exception ex)
        {
            ILog logger = LogManager.GetLogger("Error");
            logger.Error(ex.Message, ex);
        }

        public static void Error(string error)
        {
            ILog logger = LogManager.GetLogger("Error");
            logger.Error(error);
        }
    }
}
