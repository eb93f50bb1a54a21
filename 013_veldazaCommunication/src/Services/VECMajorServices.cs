/*
 * Requests the major list through TerminalPool's callback-based read and hands a non-null result
 * to the caller's action, logging any failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using veldaza.DallaVel.Model.WebModel;
using log4net;

namespace veldaza.Communication.Services
{
    public class VECMajorServices
    {
        /// <summary>
        ///获取专业列表
        /// </summary>
        /// <param name="action"></param>
        public void GetVECMajorsList(Action<IList<VECMajorModel>> action)
        {
            // SetValue with no arguments: this command takes neither positional values nor a body.
            CommandInfo command = TerminalPool.CommandList["GetVECMajorsList"].SetValue();
            TerminalPool.AsyncRead<IList<VECMajorModel>>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<IList<VECMajorModel>> func = (TerminalPool.OnRead<IList<VECMajorModel>>)result.AsyncDelegate;
                    IList<VECMajorModel> jsonData = func.EndInvoke(iar);
                    // A null list is dropped silently, so the action is then never called and the
                    // caller gets no signal.
                    if (jsonData != null)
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
