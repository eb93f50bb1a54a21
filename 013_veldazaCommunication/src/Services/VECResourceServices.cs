/*
 * Sends an edited resource record as a request body and reports a nonzero int result to the
 * caller's action, logging failures.
 */
using System;
using veldaza.DallaVel.Model.WebModel;
using System.Runtime.Remoting.Messaging;
using log4net;

namespace veldaza.Communication.Services
{
    public class VECResourceServices
    {

        ///<summary>
        ///编辑资源文件信息
        ///</summary>
        public void UpdateVECResources(VECResourcesPageModel myResourcesModel, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            CommandInfo command = TerminalPool.CommandList["UpdateVECResources"].SetValue(null, myResourcesModel);
            // Log fields are set inline on the command. Task type and activity type are passed as
            // empty strings.
            TerminalPool.AsyncRead<int>(command.SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", ""), (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    int jsonData = func.EndInvoke(iar);
                    // A zero result never reaches the action, so the caller cannot tell it apart
                    // from a logged failure.
                    if (jsonData != 0)
                    {
                        action(jsonData);
                    }
                }
                catch (Exception e)
                {

                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }
    }
}
